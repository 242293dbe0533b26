/*
 * Encrypts and decrypts strings with AES, using a key given as a hex string. Encrypt turns UTF-8
 * text into Base64 ciphertext, and Decrypt reverses it. Both pass the hex key through
 * StringToByteArray and use the resulting bytes as both Key and IV, so a round trip works only
 * with the same hex string on each side.
 */
#region Namespaces
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

#endregion 

namespace Veltalix.Helper
{
    public class SecurityEncryptionDescryption
    {
        // To decrypt
        public static string Decrypt(string cipherText, string EncryptionKey)
        {
            var fullCipher = Convert.FromBase64String(cipherText);            

            using (Aes encryptor = Aes.Create())
            {
                var _key = StringToByteArray(EncryptionKey);
                encryptor.Key = _key;
                // The IV must be 16 bytes, while the key may be 16, 24 or 32 bytes, so only a
                // 32-character hex key gets past both setters; any other length throws
                // CryptographicException.
                encryptor.IV = _key;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(fullCipher, 0, fullCipher.Length);
                        // Closing flushes the final block and removes the padding before
                        // ms.ToArray reads the plaintext.
                        cs.Close();
                    }
                    cipherText = Encoding.UTF8.GetString(ms.ToArray());                   
                }
            }
                        
            return cipherText;
        }

        // To encrypt
        public static string Encrypt(string clearText, string EncryptionKey)
        {
            byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                var _key = StringToByteArray(EncryptionKey);
                encryptor.Key = _key;
                encryptor.IV = _key;                

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                   
                }
            }
            
            return clearText;
        }

        // To convert into Byte Array
        public static byte[] StringToByteArray(string hex)
        {
            // Each two-character pair at an even offset is parsed as hex: "0A1F" gives offsets 0
            // and 2, which become bytes 0x0A and 0x1F. An odd-length string throws in Substring.
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }
    }
}
