/*
 * Holds the settings for one database connection: server, optional port, database, credentials,
 * TLS flags and pool limits. TrustServerCertificate starts true and Encrypt starts false, and the
 * pool and lifetime integers start at 0.
 */
namespace BravaTia.ExtPlatformService.Common.Helpers
{
    public class ConnectionProperties()
    {
        public string Server { get; set; }
        public string Database { get; set; }
        public string UserId { get; set; }
        private string _password { get; set; }
        public int? Port { get; set; }
        public bool TrustServerCertificate { get; set; } = true;
        public bool Encrypt { get; set; } = false;
        public string Password { get => _password; set => _password = value; }
        public int MaxPoolSize { get; set; }
        public int MinPoolSize { get; set; }
        public int ConnectionLifetime { get; set; }
        /// <summary>
        /// Lists only server, port, database and user, so the password, TLS flags and pool values
        /// never appear in this text; a null Port prints as "Port:" with nothing after it.
        /// </summary>
        public override string ToString()
        {
            return $"Server:{Server}, Port:{Port}, Database:{Database}, User:{UserId}";
        }
    }
}
