/*
 * Encrypts and decrypts strings with Triple DES and exchanges the ciphertext as Base64 text. Key
 * and Iv must be assigned before either call, because each call builds a transform from their
 * current values. Transform pushes the bytes through a CryptoStream and returns the result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BravaTia.ExtPlatformService.Models.Interface;

namespace BravaTia.ExtPlatformService.Common
{
    public class TripleDes :ICryptoService
    {
        public byte[] Key { get; set; }
        public byte[] Iv { get; set; }
        private TripleDESCryptoServiceProvider CryptoServiceProvider { get; } = new TripleDESCryptoServiceProvider();
        private UTF8Encoding Encoding { get; } = new UTF8Encoding();

        public string Encrypt(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // The text is UTF-8 encoded, so Decrypt restores the exact string when the same Key
            // and Iv are used.
            var input = Encoding.GetBytes(text);
            var output = Transform(input, CryptoServiceProvider.CreateEncryptor(Key, Iv));
            return Convert.ToBase64String(output);
        }

        public string Decrypt(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // Input that is not Base64 throws FormatException before any decryption.
            var input = Convert.FromBase64String(text);
            var output = Transform(input, CryptoServiceProvider.CreateDecryptor(Key, Iv));
            return Encoding.GetString(output);
        }

        private byte[] Transform(byte[] input, ICryptoTransform cryptoTransform)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (cryptoTransform == null)
            {
                throw new ArgumentNullException("cryptoTransform");
            }

            using (var memoryStream = new MemoryStream())
            using (
                var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
            {
                cryptoStream.Write(input, 0, input.Length);
                // FlushFinalBlock writes the padded last block; without it, the end of the output
                // would be missing from the array.
                cryptoStream.FlushFinalBlock();
                memoryStream.Position = 0;
                return memoryStream.ToArray();
            }
        }
    }
}
