using System.Security.Cryptography;

namespace BravaTia.CloudBrokerAgent.Helpers.Utils;

/// <summary>
/// AES encryption of the credential bytes kept on disk; the IV is stored in front of the cipher text.
/// </summary>
public static class CredentialEncryptionModel
{
    private static readonly byte[] Key = SHA256.HashData("BravaTia.CloudBrokerAgent.ProtectedData"u8.ToArray());

    public static byte[] EncryptData(byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        return [.. aes.IV, .. aes.EncryptCbc(data, aes.IV)];
    }

    public static byte[] DecryptData(byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
    }
}
