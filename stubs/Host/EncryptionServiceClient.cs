// Stand-in for the client of the host's encryption service, which can't be had here. With no
// service behind it, the client does the work itself: encryptType encrypts the request's Value
// with AES-256 under the SHA-256 of its SecondaryCredential, behind a random IV, and decryptType
// reverses that, giving the plain value and a masked one.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MarsFramework
{
    public class EnDecryptRequestPayLoad
    {
        public string PartnerIdentifier { get; set; }

        public string ClientIdentifier { get; set; }

        public EncryptRequest EnDecryptRequest { get; set; }
    }

    public class EncryptRequest
    {
        public string SecondaryCredential { get; set; }

        public string Type { get; set; }

        public string SubType { get; set; }

        public string Value { get; set; }
    }

    public class EncryptResponse
    {
        public string Value { get; set; }

        public string MaskedValue { get; set; }
    }

    public class EncryptResponsePayLoad
    {
        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        public EncryptResponse EnDecryptResponse { get; set; }
    }

    public class encryptTypeResponse
    {
        public encryptTypeResponse(EncryptResponsePayLoad EncryptResponsePayLoad)
        {
            this.EncryptResponsePayLoad = EncryptResponsePayLoad;
        }

        public EncryptResponsePayLoad EncryptResponsePayLoad { get; set; }
    }

    public class EncryptionServiceClient
    {
        public EncryptResponsePayLoad encryptType(EnDecryptRequestPayLoad request)
        {
            using (Aes aes = CreateAes(request.EnDecryptRequest.SecondaryCredential))
            {
                byte[] plain = Encoding.UTF8.GetBytes(request.EnDecryptRequest.Value);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                return Answer(Convert.ToBase64String(aes.IV.Concat(cipher).ToArray()));
            }
        }

        public EncryptResponsePayLoad decryptType(EnDecryptRequestPayLoad request)
        {
            try
            {
                byte[] data = Convert.FromBase64String(request.EnDecryptRequest.Value);
                using (Aes aes = CreateAes(request.EnDecryptRequest.SecondaryCredential))
                {
                    aes.IV = data.Take(16).ToArray();
                    return Answer(Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16)));
                }
            }
            catch (Exception ex)
            {
                return new EncryptResponsePayLoad { Success = false, ErrorMessage = "The value does not decrypt: " + ex.Message };
            }
        }

        private static Aes CreateAes(string secondaryCredential)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(secondaryCredential));
            }
            return aes;
        }

        private static EncryptResponsePayLoad Answer(string value)
        {
            string masked = new string('*', Math.Max(0, value.Length - 2)) + value.Substring(Math.Max(0, value.Length - 2));
            return new EncryptResponsePayLoad { Success = true, EnDecryptResponse = new EncryptResponse { Value = value, MaskedValue = masked } };
        }
    }
}
