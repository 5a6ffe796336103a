/*
 * Drops config entries whose key contains password, secret, .pem or oauthbearer.config, ignoring
 * case, so sasl.password goes while bootstrap.servers stays. A null config yields null.
 */
namespace BravaTia.Infrastructure.Messaging.Extensions
{
    internal static class ClientConfigExtensions
    {
        private static readonly string[] SecretKeyParts = ["password", "secret", ".pem", "oauthbearer.config"];

        internal static Dictionary<string, string>? WithoutSecrets(this IEnumerable<KeyValuePair<string, string>>? config)
            => config?
                .Where(entry => !SecretKeyParts.Any(part => entry.Key.Contains(part, StringComparison.OrdinalIgnoreCase)))
                .ToDictionary(entry => entry.Key, entry => entry.Value);
    }
}
