/*
 * Turns an LDAP service database configuration into an IDbServer. The constructor captures the
 * version, script folder, config and a connection string from Utils.GetConnectionString.
 * CreateDbServer then builds a credentials object for the configured DataBaseType and passes it
 * with those values to the matching server class. Both SQL Server types share SqlServerDb but
 * receive different credentials classes, while MySql and MySqlReadOnly are handled identically.
 */
using System;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.DbTools.DbServersImplementation;
using BravaTia.Ldap.DbTools.Interface;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.DbTools
{
    public class DbServerCreator
    {
        private readonly DataBaseType _databaseType;
        private readonly string _connectionString;
        private readonly Version _ldapServiceVersion;
        private readonly LdapServiceDbConfigDto _ldapServiceConfig;
        private readonly string _scriptFolder;
        private static readonly Logger Logger = Tools.GetDefaultLogger();

        /// <summary>
        /// The connection string is fixed here at construction, while the credentials are read from
        /// the stored config each time CreateDbServer runs.
        /// </summary>
        public DbServerCreator(Version ldapServiceVersion, LdapServiceDbConfigDto ldapServiceConfig, string scriptFolder)
        {
            _connectionString = Utils.GetConnectionString("", ldapServiceConfig.CreateConfigFromDto(),"ldap_db_");
            _databaseType = ldapServiceConfig.DbType;
            _ldapServiceVersion = ldapServiceVersion;
            _ldapServiceConfig = ldapServiceConfig;
            _scriptFolder = scriptFolder;
        }

        /// <summary>
        /// Credentials are built before the type check. An unsupported type therefore first logs an
        /// error in BuildConnectionCredentials and then throws ArgumentException here.
        /// </summary>
        public IDbServer CreateDbServer()
        {
            var connectionCredentials = BuildConnectionCredentials();
            switch (_databaseType)
            {
                case DataBaseType.SqlServer:
                    return new SqlServerDb(connectionCredentials, _ldapServiceVersion, _scriptFolder, _connectionString);
                // Same server class as SqlServer; only the credentials differ, since they carry no
                // user name or password.
                case DataBaseType.MsSql2005_32Express:
                    return new SqlServerDb(connectionCredentials, _ldapServiceVersion, _scriptFolder, _connectionString);

                case DataBaseType.MySql:
                case DataBaseType.MySqlReadOnly:
                    // The AllowMySqlNoneSsl flag from the config is passed only to the MySql
                    // server class.
                    return new MySqlServerDb(
                        connectionCredentials, _ldapServiceVersion, _scriptFolder, _ldapServiceConfig.AllowMySqlNoneSsl, _connectionString);

                case DataBaseType.Firebird:
                    return new FirebirdServerDb(connectionCredentials, _ldapServiceVersion, _scriptFolder, _connectionString);

                default:
                    throw new ArgumentException("Invalid  type", "type");
            }
        }

        /// <summary>
        /// Copies the config fields each database type needs into its own credentials subclass. The
        /// log lines include server, database and user name but never the password. Types not
        /// handled here produce null.
        /// </summary>
        private AbstractConnectionCredentials BuildConnectionCredentials()
        {
            Logger.Debug($"Building connection credentials in order to connect to configured db {_databaseType.ToString()}");
            AbstractConnectionCredentials connectionCredentials = null;

            switch (_databaseType)
            {
                case DataBaseType.Firebird:
                    // The configured database name is used as the Firebird path, and ServerType is
                    // true only when FirebirdDbType equals 1.
                    var fbConnectionCredentials = new FirebirdConnectionCredentials()
                    {
                        FbPath = _ldapServiceConfig.DbName,
                        UserName = _ldapServiceConfig.DbUser,
                        Password = _ldapServiceConfig.DbPassword,
                        ServerType = (_ldapServiceConfig.FirebirdDbType == 1)
                    };
                    connectionCredentials = fbConnectionCredentials;
                    Logger.Debug($"Building connection credentials object for {_databaseType.ToString()}, dbName: {fbConnectionCredentials.FbPath}," +
                        $"User name {connectionCredentials.UserName}");
                    break;
                case DataBaseType.SqlServer:
                    var sqlConnectionCredentials = new SqlServerConnectionCredentials()
                    {
                        Server = _ldapServiceConfig.DbServer,
                        DbName = _ldapServiceConfig.DbName,
                        UserName = _ldapServiceConfig.DbUser,
                        Password = _ldapServiceConfig.DbPassword,
                        EncryptConnection = _ldapServiceConfig.EncryptedConnectionSql,
                        TrustServerCertificate = _ldapServiceConfig.TrustServerCertificate
                    };
                    connectionCredentials = sqlConnectionCredentials;
                    Logger.Debug($"Building connection credentials for {_databaseType.ToString()}, server: {connectionCredentials.Server}," +
                        $"DBname {sqlConnectionCredentials.DbName},User {connectionCredentials.UserName}");
                    break;
                case DataBaseType.MsSql2005_32Express:
                    // Only server, database name and encryption settings are set, so UserName and
                    // Password stay null.
                    var sqlExpressConnectionCredentials = new SqlServerWinConnectionCredentials()
                    {
                        Server = _ldapServiceConfig.DbServer,
                        DbName = _ldapServiceConfig.DbName,
                        EncryptConnection = _ldapServiceConfig.EncryptedConnectionSql,
                        TrustServerCertificate = _ldapServiceConfig.TrustServerCertificate
                    };
                    connectionCredentials = sqlExpressConnectionCredentials;
                    Logger.Debug($"Building connection credentials for {_databaseType.ToString()}, server: {connectionCredentials.Server}," +
                        $"DBname {sqlExpressConnectionCredentials.DbName}");
                    break;
                case DataBaseType.MySql:
                case DataBaseType.MySqlReadOnly:
                    // Only this branch sets Port, converting the DbPort value to a string; the
                    // other types leave it null.
                    var mySqlConnectionCredentials = new MySqlConnectionCredentials
                    {
                        Server = _ldapServiceConfig.DbServer,
                        Port = _ldapServiceConfig.DbPort.ToString(),
                        DbName = _ldapServiceConfig.DbName,
                        UserName = _ldapServiceConfig.DbUser,
                        Password = _ldapServiceConfig.DbPassword
                    };
                    Logger.Debug($"Building connection credentials for {_databaseType.ToString()}, server: {mySqlConnectionCredentials.Server}," +
                        $"DBname {mySqlConnectionCredentials.DbName},UserId {mySqlConnectionCredentials.UserName}");
                    connectionCredentials = mySqlConnectionCredentials;
                    break;
                default:
                    Logger.Error($"Got Invalid DB type while trying build connection credentials");
                    break;
            }

            return connectionCredentials;
        }

    }
}
