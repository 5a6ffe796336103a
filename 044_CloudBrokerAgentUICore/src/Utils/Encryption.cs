namespace CloudBrokerAgentUI.Core.Utils;

/// <summary>
/// Secrets the UI sends to the agent (receiver client secrets, protected passwords): the agent reads
/// them with its own Helpers.Utils.Encryption, so both sides use that one.
/// </summary>
public static class Encryption
{
    public static string SafeEncrypt(string text) => BravaTia.CloudBrokerAgent.Helpers.Utils.Encryption.SafeEncrypt(text);

    public static string SafeDecrypt(string text) => BravaTia.CloudBrokerAgent.Helpers.Utils.Encryption.SafeDecrypt(text);
}
