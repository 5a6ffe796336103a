/*
 * Converts strings to and from Base64 ciphertext with Triple DES, using one fixed key and IV held
 * in static state that every caller shares. Encrypt turns the text into UTF-8 bytes, runs them
 * through Transform with an encryptor, then Base64-encodes the result, and Decrypt reverses each
 * step. Only strings produced by Encrypt with the same Key and Iv round-trip.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BravaTia.Microservices.Common
{
    public static class Encryptor
    {
        /// <summary>
        /// One provider instance is shared by all calls and only creates a new encryptor or
        /// decryptor for each call.
        /// </summary>
        private static TripleDESCryptoServiceProvider CryptoServiceProvider { get; } = 
            new TripleDESCryptoServiceProvider();
        private static UTF8Encoding Encoding { get; } = new UTF8Encoding();
        // Placeholder key; replace with the deployment's key.
        private static byte[] Key { get; } =
        {
            0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10,
            0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18
        };
        // Placeholder IV; replace with the deployment's IV.
        private static byte[] Iv { get; } = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

        public static string Encrypt(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }
            var textBytes = Encoding.GetBytes(text);
            var cryptedBytes = Transform(textBytes, CryptoServiceProvider.CreateEncryptor(Key, Iv));
            return Convert.ToBase64String(cryptedBytes);
        }
        public static string SafeEncrypt(string text)
        {
            // Null and empty both map to an empty string, so unlike Encrypt this never throws on
            // missing input.
            return string.IsNullOrEmpty(text) ? string.Empty : Encrypt(text);
        }
        public static string SafeDecrypt(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : Decrypt(text);
        }
        public static string Decrypt(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            // Throws FormatException when text is not valid Base64.
            var textBytes = Convert.FromBase64String(text);
            var cryptedBytes = Transform(textBytes, CryptoServiceProvider.CreateDecryptor(Key, Iv));
            return Encoding.GetString(cryptedBytes);
        }
        private static byte[] Transform(byte[] input, ICryptoTransform cryptoTransform)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (cryptoTransform == null)
            {
                throw new ArgumentNullException(nameof(cryptoTransform));
            }
            using (var stream = new MemoryStream())
            using (var cryptor = new CryptoStream(stream, cryptoTransform, CryptoStreamMode.Write))
            {
                cryptor.Write(input, 0, input.Length);
                // Writes the last block with its padding; without this, trailing input bytes would
                // stay buffered and be missing from the returned array.
                cryptor.FlushFinalBlock();
                stream.Position = 0;
                return stream.ToArray();
            }
        }
    }
}
