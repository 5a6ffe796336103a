/*
 * Reversibly turns strings into Base64 TripleDES ciphertext and back, using UTF-8 as the text
 * encoding. Encrypt and Decrypt both route through Transform, which runs bytes through a
 * CryptoStream built from the shared provider and the static Key and Iv. Decrypt therefore only
 * reverses output that was produced with those same values.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BravaTia.Shared;

public static class Encryptor
{
    // Placeholder key material; replace with the deployment's own values.
    private static byte[] Key { get; } = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
    private static byte[] Iv { get; } = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

    private static TripleDESCryptoServiceProvider CryptoServiceProvider { get; } = new();
    private static UTF8Encoding Encoding { get; } = new();

    public static string Encrypt(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException(nameof(text));
        }

        // Empty input short-circuits to empty output, so an empty string is never padded into a
        // cipher block and round-trips as empty.
        if (text == "")
        {
            return "";
        }

        var bytes = Encoding.GetBytes(text);
        var encrypted = Transform(bytes, CryptoServiceProvider.CreateEncryptor(Key, Iv));
        return Convert.ToBase64String(encrypted);
    }

    public static string Decrypt(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException(nameof(text));
        }

        if (text == "")
        {
            return "";
        }

        // Throws FormatException when the text is not valid Base64.
        var bytes = Convert.FromBase64String(text);
        var decrypted = Transform(bytes, CryptoServiceProvider.CreateDecryptor(Key, Iv));
        return Encoding.GetString(decrypted);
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

        using var memoryStream = new MemoryStream();
        using var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);

        cryptoStream.Write(input, 0, input.Length);
        // FlushFinalBlock writes the padded last block; without it the trailing partial block
        // would be missing from the output.
        cryptoStream.FlushFinalBlock();

        memoryStream.Position = 0;

        return memoryStream.ToArray();
    }
}
