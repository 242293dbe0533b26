// Stand-in for the host order framework (MarsFramework), which can't be had here: the plug-in
// interface, what the host hands a plug-in, its event log, its status table and its key store,
// with only the members that the plug-in, its example and its tests use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Maritz.MMS.Entities.Order;
using Maritz.MMS.Entities.Performance;
using Maritz.MMS.Entities.Performance.Interfaces;

namespace MarsFramework.Interfaces
{
    public interface IOrderImpl
    {
        SubmitOrdersSearchResult SubmitOrders(MarsFramework.Entities.ImplementationDataObject data);

        OrderStatusSearchResult GetOrderStatus(MarsFramework.Entities.ImplementationDataObject data);

        OrderStatusExtendedSearchResult GetOrderStatusExtended(MarsFramework.Entities.ImplementationDataObject data);

        UpdateOrdersSearchResult UpdateOrders(MarsFramework.Entities.ImplementationDataObject data);

        UpdatePendingFraudOrderSearchResult UpdatePendingFraudOrder(MarsFramework.Entities.ImplementationDataObject data);

        CancelOrdersSearchResult CancelOrders(MarsFramework.Entities.ImplementationDataObject data);

        NotifyOrderFulfillmentSearchResult NotifyOrderFulfillment(MarsFramework.Entities.ImplementationDataObject data);

        OrderLinePricingSearchResult GetOrderLinePricing(MarsFramework.Entities.ImplementationDataObject data);
    }
}

namespace MarsFramework.Entities
{
    public class ImplementationDataObject
    {
        public object MethodData { get; set; }

        public ApplicationData appData { get; set; }

        public IEvent iEvent { get; set; }
    }

    public class ApplicationData
    {
        public ApplicationData()
        {
            attributes = new Dictionary<string, string>();
        }

        /// <summary>The application's attributes by code, as the host fills them.</summary>
        public Dictionary<string, string> attributes { get; set; }

        public string GetAttributeValueByCd(string attributeCd)
        {
            string value;
            return attributes.TryGetValue(attributeCd, out value) ? value : null;
        }
    }
}

namespace MarsFramework.Helpers
{
    /// <summary>
    /// The host's statuses, each "code|detail template|status message".
    /// </summary>
    public static class ErrorFields
    {
        public const string SUCCESS = "100|The request succeeded|SUCCESS";
        public const string FAILOVER_SUCCESS = "101|The request succeeded through a failover|FAILOVER_SUCCESS";
        public const string INVALID_REQUEST = "102|{ExternalServiceCallName} refused the request with {ErrorCode}: {ErrorDescription}|INVALID_REQUEST";
        public const string ORDER_REQUIRED = "103|An order entry with an item and its customizations is required|ORDER_REQUIRED";
        public const string PARTICIPANT_ERROR = "104|The participant's contact information is required|PARTICIPANT_ERROR";
        public const string FIELD_TOO_LONG = "105|{RequiredFieldName} is longer than {MaximumLength} characters|FIELD_TOO_LONG";
        public const string INVALID_DATA_TYPE = "106|{RequiredFieldName} is not a number|INVALID_DATA_TYPE";
        public const string MISSING_REQUIRED_FIELD = "107|{RequiredFieldName} is required|MISSING_REQUIRED_FIELD";
        public const string INVALID_TRANSACTIONID = "108|The transaction id was already used|INVALID_TRANSACTIONID";
        public const string UNKNOWN_ERROR = "109|An unknown error occurred|UNKNOWN_ERROR";
        public const string PROCESS_FAILURE = "110|{ExternalServiceCallName} failed with {ErrorCode}: {ErrorDescription}|PROCESS_FAILURE";
        public const string NOT_IMPLEMENTED = "111|The operation is not implemented|NOT_IMPLEMENTED";
        public const string TIMEOUT = "118|{ExternalServiceCallName} did not answer in time|TIMEOUT";
        public const string SUBSYTEM_EXCEPTION = "500|{ExternalServiceCallName} failed with {ErrorCode}: {ErrorDescription}|SUBSYTEM_EXCEPTION";
    }

    /// <summary>
    /// The host's event log: each entry and event is one plain line on standard error.
    /// </summary>
    public static class EventServiceHelper
    {
        private static readonly Dictionary<string, int> serviceIds = new Dictionary<string, int>();

        public static void MakeLogEntry(string message, IEvent mmsEvent, Exception exception, string source, Severity severity)
        {
            Write(severity, mmsEvent, source + ": " + message + ": " + exception.GetType().Name + ": " + exception.Message);
        }

        public static void MakeLogEntry(string message, IEvent mmsEvent, string source, object data, Severity severity)
        {
            Write(severity, mmsEvent, source + ": " + message + ": " + data);
        }

        public static void CreateEvent(MMSEvent mmsEvent)
        {
            Write(Severity.Information, mmsEvent, "event of service " + mmsEvent?.ServiceID + ": " + mmsEvent?.Mode);
        }

        /// <summary>Each service code gets the next id when it is first asked for.</summary>
        public static int GetServiceIdFromServiceCode(string serviceCode)
        {
            lock (serviceIds)
            {
                if (!serviceIds.ContainsKey(serviceCode))
                    serviceIds.Add(serviceCode, serviceIds.Count + 1);
                return serviceIds[serviceCode];
            }
        }

        private static void Write(Severity severity, IEvent mmsEvent, string text)
        {
            Console.Error.WriteLine("{0} {1} {2}", severity, mmsEvent == null ? "-" : mmsEvent.TransactionID.ToString(), text);
        }
    }
}

namespace MarsFramework.Cryptography
{
    /// <summary>
    /// The host's key store. The stand-in's own key is AES-256-CBC with the ASCII key
    /// "host-stand-in-key-for-aes-256-01" and IV "host-stand-in-iv", PKCS7 padding.
    /// </summary>
    public static class AESEncryptionDecryption
    {
        public static string DecryptStringFromBytes_Aes(byte[] cipherText)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Encoding.ASCII.GetBytes("host-stand-in-key-for-aes-256-01"), Encoding.ASCII.GetBytes("host-stand-in-iv")))
            using (StreamReader reader = new StreamReader(new CryptoStream(new MemoryStream(cipherText), decryptor, CryptoStreamMode.Read)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
