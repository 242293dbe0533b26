// Stand-in for the supplier's order endpoint, which can't be had here. It listens with
// HttpListener on the prefix given on its command line, decrypts each form-posted
// EncryptedRequestToken with the supplier's key text, checks the RequestToken and confirms the
// order or answers the supplier's error code, and writes one line for each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Newtonsoft.Json;
using Veltalix.Helper;

namespace Supplier
{
    public class SupplierEndpoint : IDisposable
    {
        /// <summary>The supplier's key text; the AESKey setting carries it encrypted.</summary>
        public const string KeyText = "5f3c9a1e7b2d4068a1c3e5f7092b4d6e";

        /// <summary>The request's required fields, each with the supplier's error code.</summary>
        private static readonly (string Path, string Code)[] RequiredFields =
        {
            ("participantIdentifier/UserID", "1001"),
            ("participantIdentifier/CampaignCode", "1002"),
            ("participantIdentifier/SubCampaignCode", "1003"),
            ("orderShippingInformation/RecepientName", "1004"),
            ("orderShippingInformation/FirstName", "1005"),
            ("orderShippingInformation/LastName", "1006"),
            ("orderShippingInformation/AddressLine1", "1007"),
            ("orderShippingInformation/City", "1008"),
            ("orderShippingInformation/CountryCode", "1010"),
            ("orderShippingInformation/BusinessDayPhone", "1011"),
            ("orderShippingInformation/Email", "1012"),
            ("participantOrderDetails/OneFSOrderNumber", "1014"),
            ("participantOrderDetails/AcertifyFraudStatus", "1015"),
        };

        private static readonly (string Path, string Code)[] RequiredItemFields =
        {
            ("VendorName", "1017"),
            ("Catalogue", "1018"),
            ("Locale", "1019"),
            ("ItemSKU", "1020"),
            ("Quantity", "1021"),
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly TextWriter console;
        private readonly HashSet<string> confirmedTokens = new HashSet<string>();
        private int confirmationCount;

        public SupplierEndpoint(string prefix, TextWriter console)
        {
            this.console = console;
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            new SupplierEndpoint(args[0], Console.Out);
            Console.WriteLine("Supplier stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Dictionary<string, string> form = new StreamReader(context.Request.InputStream).ReadToEnd().Split('&').Select(pair => pair.Split('='))
                .GroupBy(pair => WebUtility.UrlDecode(pair[0])).ToDictionary(field => field.Key, field => WebUtility.UrlDecode(field.First().ElementAtOrDefault(1)));
            string token, projectIdentifier, encryptedRequestToken;
            form.TryGetValue("TokenForGC", out token);
            form.TryGetValue("ProjectIdentifier", out projectIdentifier);
            form.TryGetValue("EncryptedRequestToken", out encryptedRequestToken);

            XElement request = null;
            string reason = null;
            try
            {
                request = XElement.Parse(SecurityEncryptionDescryption.Decrypt(encryptedRequestToken, KeyText));
                if (request.Name != "RequestToken")
                    throw new XmlException("its root element is " + request.Name);
            }
            catch (Exception ex)
            {
                request = null;
                reason = "EncryptedRequestToken is not an encrypted RequestToken: " + ex.Message;
            }
            IEnumerable<XElement> items = request == null ? Enumerable.Empty<XElement>() : request.XPathSelectElements("participantOrderDetails/ItemInformation/Item");
            (string Path, string Code) missing = request == null ? default((string, string)) : RequiredFields.Where(field => string.IsNullOrEmpty((string)request.XPathSelectElement(field.Path)))
                .Concat(items.SelectMany(item => RequiredItemFields.Where(field => string.IsNullOrEmpty((string)item.Element(field.Path))))).FirstOrDefault();

            int status = 406;
            XElement answer;
            if (string.IsNullOrEmpty(projectIdentifier) || string.IsNullOrEmpty(token))
                answer = ErrorDetails("7777", "ProjectIdentifierOrTokenForGC", "ProjectIdentifier and TokenForGC are required");
            else if (request == null)
            {
                status = 400;
                answer = new XElement("Reason", reason);
            }
            else if (confirmedTokens.Contains(token))
                answer = ErrorDetails("0000", "TokenForGC", "TokenForGC " + token + " was already confirmed");
            else if (missing.Path != null)
                answer = ErrorDetails(missing.Code, missing.Path.Split('/').Last(), missing.Path.Split('/').Last() + " is required");
            else
            {
                status = 200;
                confirmedTokens.Add(token);
                answer = new XElement("OrderConfirmation", new XElement("GCRedemptionConfirmationNumber", "GC" + (++confirmationCount).ToString("D8")));
            }

            console.WriteLine("TokenForGC {0}: CPFNumber {1}, items [{2}] -> {3} {4}", token, request == null ? null : (string)request.XPathSelectElement("participantIdentifier/CPFNumber"),
                string.Join("; ", items.Select(item => string.Join(" ", item.Elements().Select(field => field.Name + "=" + field.Value)))), status, string.Join(" ", answer.DescendantsAndSelf().Where(element => !element.HasElements).Select(element => element.Value)));
            string body = status == 400 ? reason : JsonConvert.SerializeObject(new
            {
                TokenForGC = token,
                EncryptedResponseToken = SecurityEncryptionDescryption.Encrypt(new XElement("ResponseToken", answer).ToString(SaveOptions.DisableFormatting), KeyText)
            });
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 400 ? "text/plain" : "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static XElement ErrorDetails(string code, string identifier, string description)
        {
            return new XElement("ErrorDetails", new XElement("ErrorCode", code), new XElement("ErrorIdentifier", identifier), new XElement("ErrorDescription", description));
        }
    }
}
