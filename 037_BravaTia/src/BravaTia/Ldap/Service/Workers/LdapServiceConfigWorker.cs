/*
 * Handles the service's configuration endpoints: saving general, database, auth and notification
 * settings, testing remote and database connections, listing candidate databases and uploading the
 * certificate. File-based settings go through _serviceConfig, whose Config is the live object.
 * General and database saves map changes onto a copy and persist it with WriteConfigFileAsync,
 * while approval processing, migration status and HasDssChangedCheck change the live Config in
 * place. Auth and notification settings are stored as JSON strings through _configWorker.
 * AppConfig.UseDsConnector chooses between two general-save paths, and the remote connection tests
 * return early in SaaS mode. Most public methods catch exceptions and report them through the
 * BaseWorker response helpers instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MySqlConnector;
using Newtonsoft.Json;
using BravaTia.Auth;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.Configs;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Infrastructure;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace BravaTia.Ldap.Service.Workers;

// ReSharper disable once InconsistentNaming
public class LdapServiceConfigWorker : BaseWorker, ILdapServiceConfigWorker
{
   /// <summary>
   /// Live service configuration: its Config is read and mutated in place by several methods, and
   /// WriteConfigFileAsync persists either it or a supplied copy.
   /// </summary>
   private readonly ILdapServiceConfigFactory _serviceConfig;
   private readonly IJalderenApiWorker _jalderenApiWorker;
   private readonly IMapper _mapper;
   private readonly IWebHostEnvironment _environment;
   private readonly IDalEntity _dalEntity;
   /// <summary>
   /// Concrete factory used for database checks: CheckDbConnection replaces its Config with the
   /// settings being tested, and the MySQL listing reads AllowMySqlNoneSsl from whatever Config it
   /// holds at that moment.
   /// </summary>
   private readonly LdapServiceConfigFactory _ldapServiceConfig;
   private readonly IHttpApiWorker _httpApiWorker;
   private readonly IAuditWorker _auditWorker;
   private readonly IConfigWorker _configWorker;

   public LdapServiceConfigWorker(ILogger<LdapServiceConfigWorker> logger,
      ILdapServiceAppConfig appConfig,
      ILdapServiceConfigFactory serviceConfig,
      IJalderenApiWorker jalderenApiWorker,
      IMapper mapper,
      IWebHostEnvironment environment,
      IDalEntity dalEntity,
      LdapServiceConfigFactory ldapServiceConfig,
      IHttpApiWorker httpApiWorker,
      IAuditWorker auditWorker,
      IConfigWorker configWorker)
      : base(logger, appConfig)
   {
      _serviceConfig = serviceConfig;
      _jalderenApiWorker = jalderenApiWorker;
      _mapper = mapper;
      _environment = environment;
      _dalEntity = dalEntity;
      _ldapServiceConfig = ldapServiceConfig;
      _httpApiWorker = httpApiWorker;
      _auditWorker = auditWorker;
      _configWorker = configWorker;
   }

   public async Task<GenericResponse> SaveGeneralConfigAsync(LdapServiceGeneralConfigDto config)
   {
      GenericResponse response;
      
      // DsConnector mode only writes the settings locally, while the other path must first be
      // approved by the remote server, so its save can fail on that remote call.
      if (AppConfig.UseDsConnector)
      {
         response = await SaveGeneralDsConnectorConfigAsync(config);
      }
      else
      {
         response = await SaveGeneralJalderenConfigAsync(config);
      }

      return response;
   }

   private async Task<GenericResponse> SaveGeneralDsConnectorConfigAsync(LdapServiceGeneralConfigDto config)
   {
      var logInfo = $"{config.GetJalderenConfigString()} {config.Kestrel}";
      Logger.LogInformation("SaveGeneralConfigAsync (DsConnector mode): config=" + logInfo);
      var response = new GenericResponse { BoolVal = true };

      try
      {
         // The certificate password is encrypted inside the incoming DTO before mapping, so the
         // written config holds it encrypted; a null password is encrypted as an empty string.
         // GetCurrentConfig reverses this.
         var encryptedPassword = Encryptor.Encrypt(config.Kestrel.CertPassword ?? "");
         config.Kestrel.CertPassword = encryptedPassword;
         // Changes are mapped onto a deep copy, so the live Config stays as it was if mapping or
         // writing throws.
         var newConfig = _serviceConfig.Config.DeepClone();
         _mapper.Map(config, newConfig);
         // No remote approval happens in this mode, so the copy is marked approved and the
         // migration flag is cleared directly.
         newConfig.LdapServiceApproved = true;
         newConfig.RequiredJalderenMigration = false;
         await _serviceConfig.WriteConfigFileAsync(newConfig);
         await _auditWorker.HandleAuditEventAsync(AuditEvents.DssConfigurationChanged, $"Dss Config Changed, New Dss config: {newConfig}");
      }
      catch (Exception e)
      {
         // The exception becomes an error on the response; a config file written before an audit
         // failure stays written.
         CreateErrorResponse(response, e, $"SaveGeneralConfigAsync (DsConnector mode) error. {config.GetJalderenConfigString()} {config.Kestrel}", "Save general configuration error");
      }

      return response;
   }

   /// <summary>
   /// Sequence: encrypt the password, map onto a copy, get remote approval, write the copy, then
   /// compare security settings and record an audit event.
   /// </summary>
   private async Task<GenericResponse> SaveGeneralJalderenConfigAsync(LdapServiceGeneralConfigDto config)
   {
      var logInfo = $"{config.GetJalderenConfigString()} {config.Kestrel}";
      Logger.LogInformation("SaveGeneralConfigAsync (BravaTia Server mode): config=" + logInfo);
      var response = new GenericResponse { BoolVal = true };

      try
      {
         var encryptedPassword = Encryptor.Encrypt(config.Kestrel.CertPassword ?? "");
         config.Kestrel.CertPassword = encryptedPassword;
         var newConfig = _serviceConfig.Config.DeepClone();
         _mapper.Map(config, newConfig);
         // An existing GUID is reused so a re-save keeps the same identity towards the server;
         // only a first save generates a new one.
         var guid = _serviceConfig.Config.LdapServiceGuid.IsNullOrEmpty() ? Guid.NewGuid().ToString() : _serviceConfig.Config.LdapServiceGuid;
         var url = $"{newConfig.LdapServiceHost}:{newConfig.Kestrel.Port}";
         // JalderenApprove replaces the initial response, so BoolVal, IntVal and any errors now
         // come from the server reply and its processing.
         response = await JalderenApprove(newConfig, guid, url);

         // After a failed approval nothing is written, so the stored config stays as it was.
         if (response.HasError)
         {
            return response;
         }

         newConfig.LdapServiceGuid = guid;
         newConfig.LdapServiceApproved = true;

         // The migration flag changes only when the reply carried a status; otherwise the value
         // copied from the current config is kept.
         if (response.IntVal != null)
         {
            var migrationStatus = (JalderenMigrationStatusType) response.IntVal.Value;
            newConfig.RequiredJalderenMigration = migrationStatus == JalderenMigrationStatusType.InProcess;
         }

         await _serviceConfig.WriteConfigFileAsync(newConfig);

         // The configured path is appended right after the port with no separator inserted, unlike
         // the test URLs below, which add a slash.
         var urlForGettingSecurityProperties = $"{newConfig.JalderenServiceHost}:{newConfig.JalderenServicePort}{AppConfig.GetSecurityPropertiesUrl}";
         Logger.LogInformation("Getting security properties from JALDEREN after dss approved...");
         var securityPropertiesResponse = await _httpApiWorker.GetSecurityPropertiesAsync(urlForGettingSecurityProperties);
         Logger.LogInformation($"Got security properties from JALDEREN after dss approved, secure mode = {securityPropertiesResponse.UseSecurity}");
         // The cache holds the auth settings in effect before this save. A missing entry falls
         // back to defaults so the comparison below can still run.
         var cachedAuthSettings = (AuthSettings)CacheHelper.GetObjectFromCache(CacheHelper.DssAuthSettings);
         if (cachedAuthSettings == null)
         {
            Logger.LogWarning("Couldn't retrieve auth settings from cache, will use default security properties");
            cachedAuthSettings = new AuthSettings();
         }
         var enableSecurityCache = Convert.ToBoolean(cachedAuthSettings.EnableSecurity);
         var enableSecurityFromJalderen = securityPropertiesResponse?.UseSecurity ?? false;
         // Only a switch from off to on is reported. Cache false and server true gives true, while
         // true to false, or no change, gives false.
         var secureModeChanged = !enableSecurityCache && enableSecurityFromJalderen;

         if (secureModeChanged)
         {
            Logger.LogInformation("Secure mode changed from false to true, go to Identity Service UI and configure security for DSS");
            // Callers can detect this marker in StringVal while the save itself still counts as
            // successful.
            response.StringVal = "SecureModeChanged";
         }

         await _auditWorker.HandleAuditEventAsync(AuditEvents.DssConfigurationChanged, $"Dss Config Changed, New Dss config: {newConfig}");
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, $"SaveGeneralConfigAsync (BravaTia Server mode) error. {config.GetJalderenConfigString()} {config.Kestrel}", "Save general configuration error");
      }

      return response;
   }
   
   public async Task<ErrorResponse> SaveAuthSectionAsync(ConfigureAuthRequest configureAuthRequest)
   {
      var response = new ErrorResponse();

      try
      {
         Logger.LogInformation($"Trying to proceed Auth configure request: {configureAuthRequest}");

         // Starts from defaults so a first save, with no stored record, still produces a complete
         // object.
         var configVal = new AuthSettings();
         var authJsonConfig = await _configWorker.GetConfigSettingByNameAsync(Utils.AuthJsonConfigName);

         if (authJsonConfig == null)
         {
            authJsonConfig = new ConfigSettings
            {
               ConfigName = Utils.AuthJsonConfigName,
               ConfigVal = ""
            };
         }
         else
         {
            // Existing settings are loaded so stored fields that are not assigned below keep their
            // values.
            configVal = JsonConvert.DeserializeObject<AuthSettings>(authJsonConfig.ConfigVal);
         }
         
         configVal.EnableSecurity = configureAuthRequest.EnableSecurity;
         configVal.Authority = configureAuthRequest.Authority;
         configVal.Audience = configureAuthRequest.Audience;
         configVal.ClientId = configureAuthRequest.ClientId;
         configVal.ClientSecret = configureAuthRequest.ClientSecret;
         configVal.ClientScope = configureAuthRequest.ClientScope;
         // The token endpoint always comes from Utils, never from the request.
         configVal.TokenEndpoint = Utils.TokenEndpoint;
         var authSettingsString = JsonConvert.SerializeObject(configVal);
         authJsonConfig.ConfigVal = authSettingsString;
         await _configWorker.SaveConfigSettingAsync(authJsonConfig);
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, $"SaveAuthSectionAsync error");
      }

      return response;
   }

   public async Task<JalderenTestConnectionResponse> TestJalderenConnectionAsync(JalderenConnectionServiceConfigDto config)
   {
      var response = new JalderenTestConnectionResponse();
      
      try
      {
         // In SaaS mode no remote call is made, and the result reports a matching GUID with no
         // migration needed.
         if (AppConfig.SaasMode) // saas mode
         {
            response = new JalderenTestConnectionResponse
            {
               SameGuid = true,
               NeedMigration = false
            };
            return response;
         }
         
         // The host is URL-decoded and written back into the DTO, so the error message below also
         // shows the decoded value.
         config.JalderenServiceHost = WebUtility.UrlDecode(config.JalderenServiceHost);
         var url = $"{config.JalderenServiceHost}:{config.JalderenServicePort}/{AppConfig.BravaTiaApiTestConnection}";
         // The stored GUID is passed along so the server side can compare it with the one it
         // knows.
         response = await _jalderenApiWorker.TestConnectionAsync(url, _serviceConfig.Config.LdapServiceGuid);
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, $"TestJalderenConnectionAsync error. config={config}", "Error test BravaTia connection");
      }

      return response;
   }

   public async Task<ErrorResponse> TestConnectivityUgsAsync(JalderenConnectionServiceConfigDto config)
   {
      var response = new ErrorResponse();
      
      try
      {
         // SaaS mode returns an empty response, which callers see as success.
         if (AppConfig.SaasMode) // saas mode
         {
            return response;
         }
         // Unlike TestJalderenConnectionAsync, the host is used as received, without URL decoding.
         var ugsUrl = $"{config.JalderenServiceHost}:{config.JalderenServicePort}/{AppConfig.UgsApiConnectivityCheck}";
         var checkUgs = await _httpApiWorker.CheckConnectivityUgs(ugsUrl);
         if (!checkUgs)
         {
            CreateErrorStatusResponse(response, HttpStatusCode.InternalServerError, "Unable connect to UGS, check logs for more details");
         }
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, "TestConnectivityUgsAsync error");
      }

      return response;
   }

   public ErrorResponse CheckDbConnection(LdapServiceDbConfigDto configDto)
   {
      var response = new ErrorResponse();
      // Mapping runs outside the try block, so a mapping failure reaches the caller instead of
      // becoming an error response.
      var newServiceConfig = _mapper.Map<LdapServiceConfig>(configDto);
      
      try
      {
         newServiceConfig.DbServer = WebUtility.UrlDecode(newServiceConfig.DbServer);
         newServiceConfig.DbName = WebUtility.UrlDecode(newServiceConfig.DbName);
         // The concrete factory's Config is replaced by the settings under test. The assignment is
         // kept after the call returns, whether or not the check passes.
         _ldapServiceConfig.Config = newServiceConfig;

         // A new builder is assembled from these settings for this one check.
         var requestSettings = new LdapServiceRequestSettings(new HttpContextAccessor());
         var sessionFactoryBuilder = new SessionFactoryBuilder(_ldapServiceConfig, null, requestSettings, new PersistenceConfigFactory(_ldapServiceConfig, AppConfig, requestSettings));

         // A false result becomes a service-unavailable response rather than an exception.
         if (!sessionFactoryBuilder.CheckDbConnection())
         {
            CreateServiceUnavailableResponse(response, "Cannot connect to DB");
         }
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, $"{nameof(CheckDbConnection)} error. {newServiceConfig.DbConfigString}", "Error check DB configuration");
      }

      return response;
   }

   public async Task<ErrorResponse> SaveDbConfigAsync(LdapServiceDbConfigDto config)
   {
      Logger.LogInformation($"SaveDbConfigAsync: config={config}");
      var response = new ErrorResponse();

      try
      {
         // Only the six connection fields compared in IsDbConnectionChanged count. When none of
         // them differ, nothing is tested or written, and an empty success response is returned.
         if (!IsDbConnectionChanged(config))
         {
            Logger.LogInformation("SaveDbConfigAsync: no any actual changed in DB");
            return response;
         }

         // A JSON round trip gives a separate copy of the live config for the mapping below.
         var serializedObject = JsonConvert.SerializeObject(_serviceConfig.Config);
         var newConfig = JsonConvert.DeserializeObject<LdapServiceConfig>(serializedObject);
         // The current MySQL SSL setting is copied into the DTO so the mapping keeps the stored
         // value instead of the request's, and a missing port becomes 0.
         config.AllowMySqlNoneSsl = _serviceConfig.Config.AllowMySqlNoneSsl;
         config.DbPort ??= 0;
         _mapper.Map(config, newConfig);
      
         // The DTO is tested, not newConfig, and the test also replaces the concrete factory's
         // Config. On failure, the config file is left unwritten.
         response = CheckDbConnection(config);
         if (response.HasError)
         {
            return response;
         }

         await _serviceConfig.WriteConfigFileAsync(newConfig, true);

         await _auditWorker.HandleAuditEventAsync(AuditEvents.DssDbConfigChanged, "Dss DB Config Changed, New DB config: " + config.GetDbConfigString());
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, "SaveDbConfigAsync error. " + config.GetDbConfigString(), "Error save Ldap service DB configuration");
      }

      return response;
   }

   public LdapServiceConfigResponse GetCurrentConfig(bool hideDbPassword = true)
   {
      var response = new LdapServiceConfigResponse();

      try
      {
         // Work happens on a deep copy, so masking the DB password and decrypting the certificate
         // password never touch the live config.
         response.Config = _serviceConfig.Config.DeepClone();
         if (hideDbPassword)
         {
            response.Config.DbPassword = "***";
         }

         // decrypting DSS certificate password
         string decryptedPassword;

         try
         {
            // Reverses the encryption applied when the general settings are saved.
            decryptedPassword = Encryptor.Decrypt(response.Config.Kestrel.CertPassword);
         }
         catch // password is clear text saved by previous versions of DSS
         {
            Logger.LogWarning("GetCurrentConfig::Decrypt error");
            decryptedPassword = response.Config.Kestrel.CertPassword;
         }

         response.Config.Kestrel.CertPassword = decryptedPassword;
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, "Error GetCurrentConfig", "Error get LdapService configuration");
      }

      return response;
   }

   public SecurityUrlResponse GetSecurityProperties()
   {
      var response = new SecurityUrlResponse();

      try
      {
         // A missing cache entry is turned into an exception so the catch block records the error.
         response = (SecurityUrlResponse) CacheHelper.GetObjectFromCache(CacheHelper.DssSecurityPropertiesKey);

         if (response == null)
         {
            // A new object is assigned before throwing because the cast left response null, and
            // the error is recorded on the object returned to the caller.
            response = new SecurityUrlResponse();
            throw new Exception("Couldn't retrieve security settings from cache");
         }

      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, "Error GetSecurityProperties", "Error get security properties from cache");
      }

      return response;
   }

   public async Task SaveRequiredJalderenMigration(bool status)
   {
      Logger.LogInformation($"SaveRequiredJalderenMigration: status={status}");
      // Changes the live config in place and writes it. Unlike most methods here, exceptions are
      // not caught.
      _serviceConfig.Config.RequiredJalderenMigration = status;
      await _serviceConfig.WriteConfigFileAsync(_serviceConfig.Config);
   }

   public async Task<DbNamesResponseDto> GetDbNamesFromServer(DbListRequest dbListRequest)
   {
      var response = new DbNamesResponseDto();

      try
      {
         IList<string> dbNamesResult;

         // Both MySQL types use the MySQL listing; every other database type goes to the SQL
         // Server listing.
         if (dbListRequest.DbType == DataBaseType.MySql || dbListRequest.DbType == DataBaseType.MySql8)
         {
            dbNamesResult = await GetDbNamesFromMySqlServer(dbListRequest);
         }
         else
         {
             dbNamesResult = await GetDbNamesFromMsSqlServer(dbListRequest);
         }

         // Example: if the prefix were cloud_, the names cloud_a and local_b would leave only
         // cloud_a.
         if (dbListRequest.GetOnlyCloudDbs)
         {
             dbNamesResult = dbNamesResult.Where(name => name.StartsWith(AppConfig.CloudDssDbPrefix)).ToList();
         }

         response.Items = dbNamesResult;
      }
      catch (Exception e)
      {
         // The full exception text goes into the logged message, while the second text is the one
         // meant for the user.
         CreateErrorResponse(response, e, $"Unable to retrieve the database names from {dbListRequest.DbServer}. Error: {e}",
            "Unable to connect to the specified server. Please verify the provided connection.");
      }

      return response;
   }

   private string GetMsSqlConnectionString(LdapServiceDbConfigDto configDto, string dbName = null)
   {
      SqlConnectionStringBuilder builder;

      // The MsSql type connects with integrated Windows security; any other type reaching this
      // method logs in with the DTO's user and password.
      if (configDto.DbType == DataBaseType.MsSql)
      {
         builder = new SqlConnectionStringBuilder
         {
            DataSource = configDto.DbServer,
            IntegratedSecurity = true,
            Encrypt = configDto.EncryptedConnectionSql,
            TrustServerCertificate = configDto.TrustServerCertificate
         };
      }
      else
      {
         builder = new SqlConnectionStringBuilder
         {
            DataSource = configDto.DbServer,
            UserID = configDto.DbUser,
            Password = configDto.DbPassword,
            IntegratedSecurity = false,
            Encrypt = configDto.EncryptedConnectionSql,
            TrustServerCertificate = configDto.TrustServerCertificate
         };
      }

      // Without a database name, the connection opens the login's default database, which is
      // enough for listing databases.
      if (!dbName.IsNullOrEmpty())
      {
         builder.InitialCatalog = dbName;
      }

      return builder.ConnectionString;
   }

   private async Task<IList<string>> GetDbNamesFromMsSqlServer(LdapServiceDbConfigDto configDto)
   {
      var dbNames = new List<string>();
      var relevantDbNames = new List<string>();

      try
      {
         var connectionString = GetMsSqlConnectionString(configDto);

         await using (var dbConnection = new SqlConnection(connectionString))
         {
            dbConnection.Open();
            // Only online databases are listed, and reader[0] below is the first column of
            // sys.databases, the database name.
            const string sqlCommandString = "SELECT * FROM sys.databases WHERE state_desc = 'ONLINE' AND database_id > 4";

            await using (var command = new SqlCommand(sqlCommandString, dbConnection))
            {
               await using var reader = command.ExecuteReader();
               while (reader.Read())
               {
                  dbNames.Add(reader[0].ToString());
               }
            }
         }

         // Each listed database is checked on its own connection, all at the same time, so the
         // result order follows completion, not listing order.
         await Task.WhenAll(dbNames.Select(async dbName =>
         {
            try
            {
               var dbConnectionString = GetMsSqlConnectionString(configDto, dbName);
               await using (var dbConnection = new SqlConnection(dbConnectionString))
               {
                  dbConnection.Open();
                  // A database is kept if its tables include all 12 listed names (COUNT(tbl)
                  // counts only matched names), or if it has no tables at all. Example: a database
                  // lacking t_version matches 11 names and is dropped.
                  const string command = "" +
                                         "SELECT [database_name] " +
                                         "FROM sys.tables AS t " +
                                         "CROSS JOIN(SELECT DB_NAME() AS[database_name]) AS d " +
                                         "LEFT JOIN(SELECT 't_active_users' AS tbl UNION ALL " +
                                         "SELECT 't_agents' AS tbl UNION ALL " +
                                         "SELECT 't_check_domains' AS tbl UNION ALL " +
                                         "SELECT 't_domains' AS tbl UNION ALL " +
                                         "SELECT 't_entities' AS tbl UNION ALL " +
                                         "SELECT 't_ldap_check' AS tbl UNION ALL " +
                                         "SELECT 't_scan_result' AS tbl UNION ALL " +
                                         "SELECT 't_sync_def' AS tbl UNION ALL " +
                                         "SELECT 't_sync_entities' AS tbl UNION ALL " +
                                         "SELECT 't_sync_job_history' AS tbl UNION ALL " +
                                         "SELECT 't_sync_jobs' AS tbl UNION ALL " +
                                         "SELECT 't_version' AS tbl" +
                                         ") AS x ON x.tbl = t.[name] " + 
                                         "GROUP BY [database_name] " +
                                         "HAVING COUNT([tbl]) = 12 " +
                                         "UNION " +
                                         "SELECT DB_NAME() AS[database_name] WHERE(SELECT COUNT(*) FROM sys.tables) = 0";

                  await using (var sqlCommand = new SqlCommand(command, dbConnection))
                  {
                     await using var reader = sqlCommand.ExecuteReader();
                     while (reader.Read())
                     {
                        // The lambdas run concurrently and List<T> is not thread-safe, so each add
                        // takes a lock on the shared list.
                        lock (relevantDbNames)
                        {
                           relevantDbNames.Add(reader[0].ToString());
                        }
                     }
                  }
               }
            }
            catch (Exception e)
            {
               // A database that cannot be opened or queried is left out instead of failing the
               // whole listing.
               Logger.LogError($"Unable to verify if {dbName} DB is relevant for DSS, skipping it. Error: {e}");
            }
         }));

         return relevantDbNames;
      }
      catch (Exception e)
      {
         Logger.LogError($"Unable to retrieve the database names from {configDto.DbServer}. Error: {e}");
         // Failures outside the per-database checks, such as the first server connection, are
         // logged and rethrown to GetDbNamesFromServer.
         throw;
      }
   }

   private async Task<IList<string>> GetDbNamesFromMySqlServer(DbListRequest dbListRequest)
   {
      var dbNames = new List<string>();
      // The upgrade listing accepts one more table count, 12, on top of the counts accepted for a
      // normal listing.
      var versionIds = dbListRequest.GetListForUpgrade ? " IN (0, 12, 13)" : " IN (0, 13)";
      // Each schema is joined with its tables and grouped, and HAVING keeps only schemas whose
      // COUNT(table_name) is in the chosen list. reader[0] below is SCHEMA_NAME.
      var sqlCommand =
         $"SELECT SCHEMA_NAME, COUNT(table_name) AS tbl_count " +
      "FROM information_schema.schemata AS s " +
      "LEFT JOIN information_schema.tables AS t ON SCHEMA_NAME = table_schema " +
      $@"LEFT JOIN (SELECT 't_active_users' AS tbl UNION ALL " +
      "SELECT 't_agents' AS tbl UNION ALL " +
      "SELECT 't_check_domains' AS tbl UNION ALL " +
      "SELECT 't_domains' AS tbl UNION ALL " +
      "SELECT 't_entities' AS tbl UNION ALL " +
      "SELECT 't_ldap_check' AS tbl UNION ALL " +
      "SELECT 't_scan_result' AS tbl UNION ALL " +
      "SELECT 't_sync_def' AS tbl UNION ALL " +
      "SELECT 't_sync_entities' AS tbl UNION ALL " +
      "SELECT 't_sync_job_history' AS tbl UNION ALL " +
      "SELECT 't_sync_jobs' AS tbl UNION ALL " +
      "SELECT 't_version' AS tbl UNION ALL " +
      "SELECT 't_config' AS tbl) AS x ON x.tbl = t.table_name " +
      $"GROUP BY SCHEMA_NAME HAVING COUNT(table_name) {versionIds}";

      // A command timeout of 0 lets the listing query run without a time limit.
      var builder = new MySqlConnectionStringBuilder
      {
         Server = dbListRequest.DbServer,
         Port = Convert.ToUInt32(dbListRequest.DbPort),
         UserID = dbListRequest.DbUser,
         Password = dbListRequest.DbPassword,
         DefaultCommandTimeout = 0, 
         IgnoreCommandTransaction = true,
         AllowUserVariables = true
      };

      // The SSL flag comes from the concrete factory's Config, which CheckDbConnection may have
      // replaced earlier.
      if (_ldapServiceConfig.Config.AllowMySqlNoneSsl)
      {
         builder.SslMode = MySqlSslMode.None;
      }

      var connectionString = builder.ToString();

      try
      {
         await using (var dbConnection = new MySqlConnection(connectionString))
         {
            dbConnection.Open();
            await using (var sqlMySqlCommand = new MySqlCommand(sqlCommand, dbConnection))
            {
               await using var reader = sqlMySqlCommand.ExecuteReader();
               while (reader.Read())
               {
                  dbNames.Add(reader[0].ToString());
               }
            }
         }

         return dbNames;
      }
      catch (Exception e)
      {
         Logger.LogError($"Unable to retrieve the database names from {dbListRequest.DbServer}. Error: {e}");
         throw;
      }
   }

   /// <summary>
   /// Builds the approval request, sends it, and lets ProcessJalderenApproveResponse apply the
   /// result to the live config or rewrite known errors.
   /// </summary>
   private async Task<GenericResponse> JalderenApprove(LdapServiceConfig config, string guid, string url)
   {
      Logger.LogDebug("JalderenApprove started. LdapServiceGuid = " + guid + ", url = " + url);

      var response = new GenericResponse();

      try
      {
         // StartTime is whole seconds since the Unix epoch, truncated to int.
         var approveRequest = new LdapServiceApproveRequest
         {
            Guid = guid,
            Url = url,
            StartTime = (int) DateTime.UtcNow.Subtract(DateTime.UnixEpoch).TotalSeconds
         };

         response = await _jalderenApiWorker.ApproveLdapService(approveRequest, config);

         // ReSharper disable once ConditionIsAlwaysTrueOrFalseAccordingToNullableAPIContract
         if (response == null)
         {
            throw new Exception("ApproveLdapService response is null");
         }

         // On success this updates the live config with the GUID, approval and URL, and it may
         // delete local LDAP entities.
         await ProcessJalderenApproveResponse(response, approveRequest);
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, $"JalderenApprove error", "JalderenApprove error");
      }

      return response;
   }

   private async Task ProcessJalderenApproveResponse(GenericResponse response, LdapServiceApproveRequest approveRequest)
   {
      // The request counts as approved only when there is no error and BoolVal is explicitly true;
      // a null or false BoolVal takes the error branch.
      if (!response.HasError &&
          response.BoolVal != null && response.BoolVal.Value)
      {
         Logger.LogDebug("ProcessJalderenApproveResponse started. approveRequest.Guid = " + approveRequest.Guid + ", approveRequest.Url = " + approveRequest.Url);

         _serviceConfig.Config.LdapServiceGuid = approveRequest.Guid;
         _serviceConfig.Config.LdapServiceApproved = true;
         // LdapServiceHost receives the host:port URL built by the caller.
         _serviceConfig.Config.LdapServiceHost = approveRequest.Url;
         
         CheckIfMigrationRequired(response);

         // SameGuidAsJalderenServer is the value stored by HasDssChangedCheck. When the server
         // knew a different GUID, all local LDAP entities are deleted.
         if (!_serviceConfig.Config.SameGuidAsJalderenServer)
         {
            await _dalEntity.DeleteAllLdapEntities();
         }
      }
      else
      {
         // Known rejections are rewritten into user-facing messages with specific status codes.
         // Any other failure is only logged and keeps its original content.
         if (response.ErrorType == ResponseErrorType.AlreadyExist)
         {
            response.ErrorMessages = new List<string> { "Another LdapService is pending approval" };
            response.ErrorStatusCode = HttpStatusCode.NotAcceptable;
         }
         else if (response.ErrorType == ResponseErrorType.SaaS &&
                  response.ErrorMessages.Contains("ProcessGetApprove error: ldap service rejected"))
         {
            // Reached only when the server's error list contains that exact message text.
            response.ErrorMessages = new List<string> { "Directory Synchronization Service was rejected." };
            response.ErrorStatusCode = HttpStatusCode.Conflict;
         }
         else
         {
            Logger.LogError($"ProcessJalderenApproveResponse error: {response}");
         }
      }
   }

   private void CheckIfMigrationRequired(GenericResponse response)
   {
      // Without a status, the existing migration flag is kept.
      if (response.IntVal == null)
      {
         return;
      }

      var migrationStatus = (JalderenMigrationStatusType) response.IntVal.Value;
      // Only InProcess sets the flag; every other status clears it.
      _serviceConfig.Config.RequiredJalderenMigration = migrationStatus == JalderenMigrationStatusType.InProcess;
   }

   private bool IsDbConnectionChanged(LdapServiceDbConfigDto newConfig)
   {
      // Any single differing field counts as a change. Fields outside these six, such as the SQL
      // Server encryption flags, are not compared, so a change to them alone is treated as no
      // change.
      if (_serviceConfig.Config.DbName != newConfig.DbName)
      {
         return true;
      }

      if (_serviceConfig.Config.DbPassword != newConfig.DbPassword)
      {
         return true;
      }

      if (_serviceConfig.Config.DbPort != newConfig.DbPort)
      {
         return true;
      }

      if (_serviceConfig.Config.DbServer != newConfig.DbServer)
      {
         return true;
      }

      if (_serviceConfig.Config.DbType != newConfig.DbType)
      {
         return true;
      }

      if (_serviceConfig.Config.DbUser != newConfig.DbUser)
      {
         return true;
      }

      return false;
   }

   public async Task<CertificatePathResponseDto> UploadConfigCertificate(IFormFile certificate)
   {
      Logger.LogDebug("Start uploading certificate to static files folder.");
      var response = new CertificatePathResponseDto();

      try
      {
         // The folder and file name are fixed, so each upload replaces the previous certificate;
         // FileMode.Create truncates any existing file.
         var certificateFolder = Path.Combine(_environment.ContentRootPath, "dss-certificate");
         var filePath = Path.Combine(certificateFolder, "certificate.pfx");
         if (!Directory.Exists(certificateFolder))
         {
            Directory.CreateDirectory(certificateFolder);
         }

         await using (var stream = new FileStream(filePath, FileMode.Create))
         {
            await certificate.CopyToAsync(stream);
         }

         // The absolute path is returned to the caller and also recorded in the audit event.
         response.CertificatePath = filePath;
         await _auditWorker.HandleAuditEventAsync(AuditEvents.DssCertificateUploaded, $"Certificate Uploaded, path: {filePath}");
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, "Unable to save the file to dss-certificate folder", "Unable to upload certificate.");
      }

      return response;
   }

   public async Task<DssChangedResponse> HasDssChangedCheck(JalderenConnectionServiceConfigDto dto)
   {
      Logger.LogDebug("HasDssChangedCheck started.");
      var response = new DssChangedResponse();
      
      try
      {
         // A service that was never approved, or has no GUID, has nothing to compare, so it
         // reports a match without asking the server.
         if (!_serviceConfig.Config.LdapServiceApproved  || string.IsNullOrEmpty(_serviceConfig.Config.LdapServiceGuid))
         {
            response.SameGuid = true;
            response.Guid = "";
            response.Approved = false;
         }
         else
         {
            response = await _jalderenApiWorker.GetCurrentApprovedDssGuidFromJalderen(dto);
            // An empty GUID from the server also counts as a match, so only a different non-empty
            // GUID marks the service as changed.
            response.SameGuid = string.IsNullOrEmpty(response.Guid) || string.Equals(response.Guid, _serviceConfig.Config.LdapServiceGuid);
         }
         // This flag is stored in the live config and written to the file. Approval processing
         // later reads it to decide whether local LDAP entities are deleted.
         _serviceConfig.Config.SameGuidAsJalderenServer = response.SameGuid;
         await _serviceConfig.WriteConfigFileAsync();
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, "Unable to check if GUIDs are the same.", "Unable to check if DSS has changed.");
      }

      return response;
   }

   public async Task<ErrorResponse> SaveNotificationConfigAsync(NotificationsConfigDto configDto)
   {
      Logger.LogDebug("SaveNotificationConfig started.");
      var response = new ErrorResponse();
      
      try
      {
         var settings = _mapper.Map<NotificationConfig>(configDto);

         var notificationsConfig = await _configWorker.GetConfigSettingByNameAsync(Utils.NotificationsJsonConfigName);

         // The stored record's Id is carried over, or null when none exists, so the save targets
         // the existing setting. The value is serialized with System.Text.Json, matching
         // GetNotificationConfigAsync.
         var newNotificationConfigSetting = new ConfigSettings
         {
            Id = notificationsConfig?.Id,
            ConfigName = Utils.NotificationsJsonConfigName,
            ConfigVal = JsonSerializer.Serialize(settings)
         };
         
         await _configWorker.SaveConfigSettingAsync(newNotificationConfigSetting);
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, $"Unable to save notifications config");
      }

      return response;
   }

   public async Task<NotificationConfigResponse> GetNotificationConfigAsync()
   {
      Logger.LogDebug("SaveNotificationConfig started.");
      var response = new NotificationConfigResponse();
      
      try
      {
         var notificationsConfigVal = await _configWorker.GetConfigSettingByNameAsync(Utils.NotificationsJsonConfigName);
         // No stored record yields a default config rather than null.
         response.Config = notificationsConfigVal == null? new NotificationConfig() : JsonSerializer.Deserialize<NotificationConfig>(notificationsConfigVal.ConfigVal);
      }
      catch (Exception e)
      {
         CreateErrorResponse(response, e, $"Unable to save notifications config");
      }

      return response;
   }
}
