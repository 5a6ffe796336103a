using BravaTia.Microservices.Common;

namespace BravaTia.CloudBrokerAgent.Helpers.Utils;

/// <summary>
/// Secrets kept in settings and sent by the UI, encrypted with the microservices' Encryptor.
/// </summary>
public static class Encryption
{
    public static string Encrypt(string text) => Encryptor.Encrypt(text);

    public static string SafeEncrypt(string text) => Encryptor.SafeEncrypt(text);

    public static string SafeDecrypt(string text) => Encryptor.SafeDecrypt(text);
}
