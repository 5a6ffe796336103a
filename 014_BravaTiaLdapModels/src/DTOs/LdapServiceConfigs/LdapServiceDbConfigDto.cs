/*
 * Database connection settings for the LDAP service, convertible both ways to LdapServiceConfig.
 * The DTO form makes the port nullable.
 */
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.LdapServiceConfigs
{
    public class LdapServiceDbConfigDto
    {
        public DataBaseType DbType { get; set; }
        public string DbServer { get; set; }
        public int? DbPort { get; set; }
        public string DbName { get; set; }
        public string DbUser { get; set; }
        public string DbPassword { get; set; }
        /// <summary>
        /// Starts at 1 when built by the parameterless constructor. The config-based constructor
        /// overwrites it with the source value.
        /// </summary>
        public int FirebirdDbType { get; set; } = 1;
        public bool AllowMySqlNoneSsl { get; set; }
        public bool EncryptedConnectionSql { get; set; }
        public bool TrustServerCertificate { get; set; }

        /// <summary>
        /// Always prints *** in place of the password, so this string can be logged. Firebird type
        /// and the SSL and certificate flags are not included.
        /// </summary>
        private string DbConfigString => $"DbServer={DbServer},DbType={DbType},DbName={DbName},DbUser={DbUser},DbPassword=***,DbPort={DbPort}";
        public string GetDbConfigString() => DbConfigString;
        
        public LdapServiceDbConfigDto()
        {
        }

        /// <summary>
        /// Copies each connection field, password included, from an existing service config.
        /// </summary>
        public LdapServiceDbConfigDto(LdapServiceConfig config)
        {
           DbType = config.DbType;
           DbServer = config.DbServer;
           DbPort = config.DbPort;
           DbName = config.DbName;
           DbUser = config.DbUser;
           DbPassword = config.DbPassword;
           FirebirdDbType = config.FirebirdDbType;
           AllowMySqlNoneSsl = config.AllowMySqlNoneSsl;
           EncryptedConnectionSql = config.EncryptedConnectionSql;
           TrustServerCertificate = config.TrustServerCertificate;
        }

        /// <summary>
        /// Builds a new LdapServiceConfig from the fields. A null DbPort becomes 0 through
        /// GetValueOrDefault, so an unset port comes back as 0, while 3306 stays 3306.
        /// </summary>
        public LdapServiceConfig CreateConfigFromDto()
        {
            return new LdapServiceConfig
            {
                DbType = DbType,
                DbServer = DbServer,
                DbPort = DbPort.GetValueOrDefault(),
                DbName = DbName,
                DbUser = DbUser,
                DbPassword = DbPassword,
                FirebirdDbType = FirebirdDbType,
                AllowMySqlNoneSsl = AllowMySqlNoneSsl,
                EncryptedConnectionSql = EncryptedConnectionSql,
                TrustServerCertificate = TrustServerCertificate
            };
        }
    }
}
