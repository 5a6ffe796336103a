using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Microservices.Common;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BravaTia.Ldap.Common
{
    public static class Utils
    {
        // Names of the settings kept in the t_config table.
        public const string AuthJsonConfigName = "AuthJson";
        public const string NotificationsJsonConfigName = "NotificationsJson";
        public const string AttributesAdConfigName = "AttributesAd";
        public const string AttributesApacheDsConfigName = "AttributesApacheDs";
        public const string AttributesEdConfigName = "AttributesEd";
        public const string AttributesAzureAdConfigName = "AttributesAzureAd";
        public const string AttributesGdsConfigName = "AttributesGds";
        public const string AttributesOktaConfigName = "AttributesOkta";
        public const string AttributesNisConfigName = "AttributesNis";

        public const string EntityTableName = "t_entities";
        public const string SyncEntityTableName = "t_sync_entities";

        /// <summary>Appended to the identity server's Authority.</summary>
        public const string TokenEndpoint = "/connect/token";

        /// <summary>Put in place of a guid when the BravaTia server answers 401.</summary>
        public const string JalderenUnauthorizedResponse = "Unauthorized";

        /// <summary>Stands for a change date that the directory did not give.</summary>
        public static readonly DateTime DefaultOldDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public const int DelayMsForSavingAuthInDb = 10000;

        /// <summary>Result code of an LDAP server that cannot be reached.</summary>
        public const int LdapConnectErrorCode = 91;

        private const string AppSettingsFile = "appsettings.json";

        /// <summary>
        /// For a customer (SaaS) the database is dbPrefix + customer name, otherwise the configured
        /// DbName.
        /// </summary>
        public static string GetConnectionString(string customerName, LdapServiceConfig config, string dbPrefix)
        {
            var dbName = string.IsNullOrEmpty(customerName) ? config.DbName : dbPrefix + customerName;
            return BuildConnectionString(config, dbName);
        }

        public static string GetQuartzConnectionString(LdapServiceConfig config)
        {
            return BuildConnectionString(config, config.QuartzDbName);
        }

        private static string BuildConnectionString(LdapServiceConfig config, string dbName)
        {
            var builder = new DbConnectionStringBuilder();
            switch (config.DbType)
            {
                case DataBaseType.MsSqlWindowsAuth:
                case DataBaseType.MsSqlDbAuth:
                    builder["Data Source"] = config.DbPort > 0 ? $"{config.DbServer},{config.DbPort}" : config.DbServer;
                    builder["Initial Catalog"] = dbName;
                    if (config.DbType == DataBaseType.MsSqlWindowsAuth)
                    {
                        builder["Integrated Security"] = true;
                    }
                    else
                    {
                        builder["User ID"] = config.DbUser;
                        builder["Password"] = config.DbPassword;
                    }
                    builder["Encrypt"] = config.EncryptedConnectionSql;
                    builder["TrustServerCertificate"] = config.TrustServerCertificate;
                    break;
                case DataBaseType.MySql:
                case DataBaseType.MariaDb:
                    builder["Server"] = config.DbServer;
                    if (config.DbPort > 0) builder["Port"] = config.DbPort;
                    builder["Database"] = dbName;
                    builder["User ID"] = config.DbUser;
                    builder["Password"] = config.DbPassword;
                    if (config.AllowMySqlNoneSsl) builder["SslMode"] = "None";
                    break;
                case DataBaseType.Firebird:
                    builder["DataSource"] = config.DbServer;
                    if (config.DbPort > 0) builder["Port"] = config.DbPort;
                    builder["Database"] = dbName;
                    builder["User"] = config.DbUser;
                    builder["Password"] = config.DbPassword;
                    // FirebirdDbType 1 is the embedded server, as in the DB tools.
                    builder["ServerType"] = config.FirebirdDbType == 1 ? 1 : 0;
                    builder["Charset"] = "UTF8";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(config.DbType), config.DbType, "Unknown database type");
            }

            return builder.ConnectionString;
        }

        /// <summary>
        /// Reads a JSON file, which may carry /*...*/ comments; an encrypted file is decrypted
        /// first.
        /// </summary>
        public static T GetObjectFromFile<T>(string path, bool isEncrypted)
        {
            var text = File.ReadAllText(path);
            if (isEncrypted)
            {
                text = Encryptor.Decrypt(text);
            }

            return JsonConvert.DeserializeObject<T>(text);
        }

        public static byte[] Combine(byte[] first, byte[] second)
        {
            var result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// Lists of size items in order, the last one shorter: 250 items at 100 give 100, 100, 50.
        /// </summary>
        public static List<List<T>> SplitToLists<T>(this IEnumerable<T> source, int size)
        {
            return source.Chunk(size).Select(chunk => chunk.ToList()).ToList();
        }

        /// <summary>
        /// Pieces of chunkSize characters, the last one shorter; an empty text gives none.
        /// </summary>
        public static IEnumerable<string> SplitStringToChunks(string text, int chunkSize)
        {
            for (var i = 0; i < (text?.Length ?? 0); i += chunkSize)
            {
                yield return text.Substring(i, Math.Min(chunkSize, text.Length - i));
            }
        }

        /// <summary>The first IPv4 address of a running network interface; empty when there is none.</summary>
        public static string GetLocalIpAddress()
        {
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address?.ToString() ?? string.Empty;
        }

        /// <summary>The stored object of this type whose name matches, ignoring case; null when none does.</summary>
        public static ActiveObject FindUserByName(IEnumerable<ActiveObject> activeObjects, string name, ActiveObjectType type)
        {
            return activeObjects.FirstOrDefault(o => o.ObjectType == type &&
                                                     string.Equals(o.ObjectName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Empties the Auth section of appsettings.json once its values are kept in the database.</summary>
        public static void SetAuthSectionNullInConfigFile()
        {
            var path = Path.Combine(AppContext.BaseDirectory, AppSettingsFile);
            var settings = JObject.Parse(File.ReadAllText(path));
            settings["Auth"] = JValue.CreateNull();
            File.WriteAllText(path, settings.ToString(Formatting.Indented));
        }

        public static IConfigurationRoot GetConfigRoot()
        {
            return new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile(AppSettingsFile)
                .Build();
        }

        /// <summary>BinaryFormatter bytes of the object; the LDAP Service reads them with DeserializeAllowedType.</summary>
        public static byte[] ObjectToByteArray(object obj)
        {
            using var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, obj);
            return stream.ToArray();
        }

        /// <summary>
        /// Reads a change date as the directory readers give it ("dd/MM/yyyy HH:mm:ss", or an LDAP
        /// generalized time such as 20210305140709.0Z) as UTC; null when it does not parse.
        /// </summary>
        public static DateTime? GetDateTimeUtc(string value)
        {
            var formats = new[] { "dd/MM/yyyy HH:mm:ss", "yyyyMMddHHmmss.0Z", "yyyyMMddHHmmssZ" };
            if (DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date))
            {
                return date;
            }

            return null;
        }

        /// <summary>"LDAP://host:389/OU=a,DC=b" gives "OU=a,DC=b"; a text that is no URL is the path itself.</summary>
        public static string GetStartPathFromLdapString(string ldapString)
        {
            return Uri.TryCreate(ldapString, UriKind.Absolute, out var uri)
                ? HttpUtility.UrlDecode(uri.AbsolutePath.Trim('/'))
                : ldapString;
        }

        /// <summary>"LDAP://host:389/OU=a,DC=b" gives "host"; a text that is no URL gives an empty name.</summary>
        public static string GetDomainNameFromLdapString(string ldapString)
        {
            return Uri.TryCreate(ldapString, UriKind.Absolute, out var uri) ? uri.Host : string.Empty;
        }
    }
}
