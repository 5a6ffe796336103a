/*
 * Describes one pooled feature with its name, version, vendor, additional key, license type and
 * active flag, and the server it belongs to as a ServerDictionary holding an id and name.
 */
namespace BravaTia.Shared.Models.Server.Responses
{
    public class PooledFeatureLookupResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Vendor { get; set; }
        public string AdditionalKey { get; set; }
        public int LicenseType { get; set; }
        public ServerDictionary Server { get; set; }
        public bool IsActive { get; set; }
    }

    public class ServerDictionary
    {
        public int ServerId { get; set; }
        public string ServerName { get; set; }
    }
}
