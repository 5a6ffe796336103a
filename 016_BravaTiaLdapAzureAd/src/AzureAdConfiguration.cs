/*
 * Holds the application credentials and tenant used to sign in to Microsoft Graph.
 */
namespace BravaTia.Ldap.AzureAd
{
    public class AzureAdConfiguration
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
    }
}
