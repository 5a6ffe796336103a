using System;
using System.Security.Cryptography;
using System.Text;

namespace BravaTia.ClientHelper
{
    /// <summary>
    /// Decrypts the files that the client tools write encrypted (e.g. end-user-services-authorization.json):
    /// Base64 of a 16-byte IV followed by AES-CBC cipher text, zero-padded, keyed with SHA-256 of the key text.
    /// </summary>
    public static class ClientHelper
    {
        public static string DecryptString(string cipherText, string key)
        {
            var data = Convert.FromBase64String(cipherText.Trim());
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16), PaddingMode.Zeros));
        }
    }
}
