/*
 * Rewrites the lines of a kettle properties file so that its database and run settings match one
 * BravaTiaServerConnectionDetails. A table maps each property name to a function that reads its
 * value from the stored details, the Kestrel endpoint or the local IP. ProcessKettleFileLines
 * stores the details and adjusts the password, host and port. It then streams the file back,
 * blanking keys of the other database type and filling the active ones, and finally appends any
 * mapped keys the file lacked. GetValue reads the stored details, so it depends on that method
 * having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.BravaTia;

namespace BravaTia.ExtPlatformService.Common
{
    public class KettleProcessor
    {
        private readonly IWritableOptions<KestrelConfig> _kestrelConfig;
        private readonly ICryptoService _cryptoService;
        private readonly Dictionary<string, Func<BravaTiaServerConnectionDetails, string>> _kettlePropertiesMapping;
        private BravaTiaServerConnectionDetails _connectionDetails;

        public KettleProcessor(IWritableOptions<KestrelConfig> kestrelConfig, ICryptoService cryptoService)
        {
            _kestrelConfig = kestrelConfig;

            // The injected crypto service gets its key and IV here, so every later Encrypt call
            // uses EncryptKeys.
            cryptoService.Key = EncryptKeys.Key;
            cryptoService.Iv = EncryptKeys.Iv;
            _cryptoService = cryptoService;

            // Keys are property names as they appear before "=". MySQL and MSSQL keys read the
            // same fields, so only the prefix decides which set a line belongs to. EXT_PLAT_URL is
            // the Kestrel HTTP URL with each "*" replaced by the local IP. The encrypt and trust
            // flags default to "False" when they are unset.
            _kettlePropertiesMapping =
                new Dictionary<string, Func<BravaTiaServerConnectionDetails, string>>
                {
                    {"MySQL_HOST", properties => properties.Host},
                    {"MySQL_PORT", properties => properties.Port},
                    {"MySQL_USER", properties => properties.UserName},
                    {"MySQL_DB", properties => properties.DbName},
                    {"MySQL_PASS", properties => properties.Password},
                    {"MSSQL_HOST", properties => properties.Host},
                    {"MSSQL_INST", properties => properties.InstanceName},
                    {"MSSQL_DB", properties => properties.DbName},
                    {"MSSQL_PORT", properties => properties.Port},
                    {"MSSQL_USER", properties => properties.UserName},
                    {"MSSQL_PASS", properties => properties.Password},
                    {"MSSQ_INTEGRATED_SECURITY", properties => properties.IntegratedSecurity ? "1" : ""},
                    {"EXECUTION_ID", properties => properties.SyncId.ToString()},
                    {"EXT_PLAT_URL", properties => _kestrelConfig?.Value?.Endpoints?.Http?.Url.Replace("*", Utils.GetLocalIpAddress())},
                    {"CUSTOMER_ID", properties => properties.CustomerName?.ToString()},
                    {"DB_IN_MS_SQL_ENCRYPT", properties => properties.Encrypt?.ToString() ?? "False"},
                    {"DB_IN_MS_SQL_TRUST_CERTIFICATE", properties => properties.TrustServerCertificate?.ToString() ?? "False"},
                };
        }

        /// <summary>
        /// This is an iterator: nothing below runs, not even the password change, until the result
        /// is enumerated.
        /// </summary>
        public IEnumerable<string> ProcessKettleFileLines(BravaTiaServerConnectionDetails connectionDetails,
            string[] fileLines)
        {
            _connectionDetails = connectionDetails;

            // The caller's object is changed in place. With integrated security the password is
            // cleared; otherwise it is replaced by its encrypted form, and a null password is
            // encrypted as empty.
            _connectionDetails.Password = connectionDetails.IntegratedSecurity
                ? ""
                : _cryptoService.Encrypt(_connectionDetails.Password ?? "");

            // property prefixes that should be emptied in kettle.properties file
            string[] prefixesToNullify;
            // property prefix that should be replaced by default values
            string prefixToUpdate;

            // Determine which properties should be nullified and which one should be used as default
            if (_connectionDetails.DbType == "MySql" || _connectionDetails.DbType == "MariaDB")
            {
                prefixesToNullify = new[] {"MSSQ", "DB_IN_MS_SQL"};
                prefixToUpdate = "MySQL";
            }
            else
            {
                // Any other DbType is treated as MSSQL. The MSSQ prefix covers both the MSSQL_
                // keys and MSSQ_INTEGRATED_SECURITY.
                prefixesToNullify = new[] {"MySQL"};
                prefixToUpdate = "MSSQ";

                var (dbHost, dbPort) = FindMSSQLConnectionHostAndPort();

                _connectionDetails.Host = dbHost;
                // A port taken from the host string is used only when both Port and InstanceName
                // are empty. For example, Host "db,1500" gives Host "db" and Port "1500", while an
                // instance name leaves Port empty.
                _connectionDetails.Port = string.IsNullOrEmpty(_connectionDetails.Port) &&
                    string.IsNullOrEmpty(_connectionDetails.InstanceName)
                    ? dbPort
                    : _connectionDetails.Port;
            }

            // Process the file property by property
            var existingKettleProperties = new List<string>();
            for (int i = 0; i < fileLines.Length; i++)
            {
                var line = fileLines[i];
                // The key is the text before the first "="; a line with no "=", such as a blank
                // line, is its own key.
                var start = line.Split("=".ToCharArray())[0];

                // nullify unuseful properties
                if (prefixesToNullify.Any(x => line.StartsWith(x)))
                {
                    yield return start + "=";
                }

                // Replace property by default value
                else if ((line.StartsWith(prefixToUpdate)) ||
                    line.StartsWith("EXECUTION_ID") ||
                    line.StartsWith("EXT_PLAT_URL") ||
                    line.StartsWith("CUSTOMER_ID") ||
                    line.StartsWith("DB_IN_MS_SQL_ENCRYPT") ||
                    line.StartsWith("DB_IN_MS_SQL_TRUST_CERTIFICATE"))
                {
                    // A prefixed key with no mapping, such as MySQL_OTHER, is written with an
                    // empty value.
                    var value = GetValue(start);
                    yield return start + "=" + value;
                }
                else
                {
                    yield return line;
                }

                // Every key seen, in any branch, counts as present for the append step.
                existingKettleProperties.Add(start);
            }

            // Missing mapped keys are appended with their mapped values for both database types,
            // because blanking applies only to lines read from the file.
            var propertiesToAdd = _kettlePropertiesMapping.Keys.Except(existingKettleProperties);
            foreach (var kettleProperty in propertiesToAdd)
            {
                var value = GetValue(kettleProperty);
                yield return kettleProperty + "=" + value;
            }
        }

        private string GetValue(string start)
        {
            // Unknown keys give an empty string.
            return _kettlePropertiesMapping.TryGetValue(start, out var func) ? func.Invoke(_connectionDetails) : string.Empty;
        }

        private (string, string) FindMSSQLConnectionHostAndPort()
        {
            var splitted = _connectionDetails?.Host.Split(',');
            var host = splitted![0];
            // With no comma in the host, port 1433 is assumed.
            var port = splitted.Length > 1 ? splitted[1] : "1433";
            return (host, port);
        }
    }
}
