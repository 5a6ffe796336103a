/*
 * Runs database upgrade, deletion and batch cloud-upgrade requests and turns their outcome into
 * HTTP-style responses. ProcessUpgradeAsync picks either the caller's config or a MySQL config
 * built from the factory settings for a cloud customer, and stores it in _dbConfig. It then has
 * DbServerCreator build the IDbServer, optionally creates the database and hands the server to
 * DbUpgradeProcess.RunUpgrade. Firebird pools are cleared around the upgrade.
 * ProcessUpgradeAllCloudDbAsync upgrades cloud databases one after another, retries failures once
 * when they are few, and merges the results into one UpgradeAllCloudDbResponse.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.DbTools.DbServersImplementation;
using BravaTia.Ldap.DbTools.Interface;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Response;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using FirebirdSql.Data.FirebirdClient;

namespace BravaTia.Ldap.DbTools
{
    public class UpgradeService : IUpgradeService
    {
        private readonly ILogger<UpgradeService> _logger;
        private readonly ILdapServiceAppConfig _appConfig;
        private readonly ILdapServiceConfigFactory _configFactory;
        private readonly IKafkaWorker _kafkaWorker;
        /// <summary>
        /// Written at the start of each ProcessUpgradeAsync call and read by
        /// BuildConfiguredDbServer, so it holds the config of the latest upgrade call on this
        /// instance.
        /// </summary>
        private LdapServiceDbConfigDto _dbConfig;

        public UpgradeService(ILogger<UpgradeService> logger, ILdapServiceAppConfig appConfig, ILdapServiceConfigFactory configFactory, IKafkaWorker kafkaWorker)
        {
            _logger = logger;
            _appConfig = appConfig;
            _configFactory = configFactory;
            _kafkaWorker = kafkaWorker;
        }

        /// <summary>
        /// Run all steps in order to update DB version
        /// 1 - create dbTools object
        /// 2 - get db version
        /// 3 - get upgrade script list
        /// 4 - sort upgrade script list
        /// 5 - start execute non queries per DB type and return execute success/failure
        /// 6 - update version in ld_version db
        /// </summary>
        public async Task<BaseResponse> ProcessUpgradeAsync(AssemblyName assembly, LdapServiceDbConfigDto dbConfig, string customerName = "", bool needCreateDb = false, CancellationToken? cancellationToken = null, bool clearEntitiesRelations = false)
        {
            var response = new BaseResponse();
            try
            {
                // An empty customer name uses the caller's dbConfig and writes the factory's SSL
                // and certificate flags into that same object. A null dbConfig throws
                // NullReferenceException here, which the catch below turns into an error response.
                if (customerName.IsNullOrEmpty())
                {
                    _dbConfig = dbConfig;
                    var appConfig = _configFactory.Config;
                    _dbConfig.AllowMySqlNoneSsl = appConfig.AllowMySqlNoneSsl;
                    _dbConfig.EncryptedConnectionSql = appConfig.EncryptedConnectionSql;
                    _dbConfig.TrustServerCertificate = appConfig.TrustServerCertificate;
                }
                else
                {
                    // A cloud customer always gets a MySQL database named by the cloud prefix plus
                    // the customer name, for example dss_ and 42 give dss_42, with server and
                    // login taken from the factory config.
                    var config = _configFactory.Config;
                    _dbConfig = new LdapServiceDbConfigDto
                    {
                        DbName = _appConfig.CloudDssDbPrefix + customerName,
                        DbType = DataBaseType.mysql,
                        DbServer = config.DbServer,
                        DbPort = config.DbPort,
                        DbUser = config.DbUser,
                        DbPassword = config.DbPassword,
                        AllowMySqlNoneSsl = config.AllowMySqlNoneSsl,
                        EncryptedConnectionSql = config.EncryptedConnectionSql,
                        TrustServerCertificate = config.TrustServerCertificate,
                    };
                }

                var scriptFolder = _appConfig.DbUpgradeScriptsFolderPath;
                string version = assembly.Version.ToString();
                var ldapServiceVersion = new Version(assembly.Version.Major, assembly.Version.Minor, assembly.Version.Build, 0);

                _logger.LogInformation("Start upgrade. New DB version=" + version + ". New DbConfig=" + _dbConfig.GetDbConfigString());

                var upgradeProcess = new DbUpgradeProcess();

                // When needCreateDb is set, the database is created inside this call, before the
                // first cancellation check.
                IDbServer selectedServer = BuildConfiguredDbServer(ldapServiceVersion, scriptFolder, needCreateDb, clearEntitiesRelations);

                const string upgradeErrorMessage = "Failed running DB upgrade. Reason: failed Building selected db as configured in BravaTia DB configuration";
                // Cancellation is checked only between steps; RunUpgrade gets no token, so an
                // upgrade that has started runs to its end first.
                cancellationToken?.ThrowIfCancellationRequested();
                if (selectedServer == null)
                    throw new Exception(upgradeErrorMessage);

                // Clears the pool of the opposite Firebird server type, as
                // ClearFbPoolBeforeUpgrade explains.
                if (selectedServer is FirebirdServerDb fbServer)
                    ClearFbPoolBeforeUpgrade(fbServer.ConnectionString);

                cancellationToken?.ThrowIfCancellationRequested();
                bool upgradeSucceeded = await upgradeProcess.RunUpgrade(selectedServer, ldapServiceVersion);
                cancellationToken?.ThrowIfCancellationRequested();

                // Runs whether RunUpgrade returned true or false; if it throws, this is skipped.
                if (selectedServer is FirebirdServerDb firebirdServer)
                    ClearFbPoolAfterUpgrade(firebirdServer.ConnectionString);

                cancellationToken?.ThrowIfCancellationRequested();
                if (!upgradeSucceeded)
                    throw new Exception(upgradeErrorMessage);

                response.StatusCode = HttpStatusCode.OK;
                _logger.LogInformation("Finish DB upgrade.");
            }
            catch (OperationCanceledException e)
            {
                _logger.LogError("Upgrade DB for customer " + customerName + " reached timeout: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                // Only the exact standard NullReferenceException text is reported as a missing
                // database path; every other message passes through unchanged with status 500.
                var errorMessage = e.Message == "Object reference not set to an instance of an object." ? "Could not find the database at path that you've provided." : e.Message;
                response.ErrorMessage = errorMessage;
                response.HasError = true;
                response.StatusCode = HttpStatusCode.InternalServerError;
                _logger.LogError(e, "DB Upgrade Error");
            }

            return response;
        }

        /// <summary>
        /// Deletes the cloud MySQL database named by the prefix plus customerName; an empty
        /// customerName targets the database named by the prefix alone. Nothing is awaited, so the
        /// work runs synchronously. Success gives 204, and any failure gives a 500 response.
        /// </summary>
        public async Task<BaseResponse> ProcessDeleteDbAsync(AssemblyName assembly, string customerName = "")
        {
            var response = new BaseResponse();
            try
            {
                var config = _configFactory.Config;
                var dbConfig = new LdapServiceDbConfigDto
                {
                    DbName = _appConfig.CloudDssDbPrefix + customerName,
                    DbType = DataBaseType.mysql,
                    DbServer = config.DbServer,
                    DbPort = config.DbPort,
                    DbUser = config.DbUser,
                    DbPassword = config.DbPassword,
                    AllowMySqlNoneSsl = config.AllowMySqlNoneSsl,
                    EncryptedConnectionSql = config.EncryptedConnectionSql,
                    TrustServerCertificate = config.TrustServerCertificate,
                };
                _logger.LogInformation("Start delete DB for customer " + customerName);
                var scriptFolder = _appConfig.DbUpgradeScriptsFolderPath;
                const string upgradeErrorMessage = "Failed running DB delete. Reason: failed Building selected db as configured in DB configuration";
                var ldapServiceVersion = new Version(assembly.Version.Major, assembly.Version.Minor, assembly.Version.Build, 0);

                var serverCreator = new DbServerCreator(ldapServiceVersion, dbConfig, scriptFolder);
                IDbServer selectedServer = serverCreator.CreateDbServer();
                if (selectedServer == null)
                    throw new Exception(upgradeErrorMessage);

                selectedServer.DeleteDb();

                _logger.LogInformation("Finish DB delete for customer " + customerName + ".");
                response.StatusCode = HttpStatusCode.NoContent;
            }
            catch (Exception e)
            {
                var errorMessage = e.Message == "Object reference not set to an instance of an object." ? "Could not find the database at path that you've provided." : e.Message;
                response.ErrorMessage = errorMessage;
                response.HasError = true;
                response.StatusCode = HttpStatusCode.InternalServerError;
                _logger.LogError(e, "DB Delete Error");
            }

            return response;
        }

        /// <summary>
        /// Only names that start with the cloud prefix are upgraded, one at a time. First-pass
        /// failures are retried once, and only when they are under 30% of the cloud databases. With
        /// 10 databases, 2 failures (2 &lt; 3) are retried, while 3 failures (3 &lt; 3 is false)
        /// are reported as they are. A retry result replaces the first attempt whatever its
        /// outcome, and is never retried again.
        /// </summary>
        public async Task<UpgradeAllCloudDbResponse> ProcessUpgradeAllCloudDbAsync(AssemblyName assembly, IList<string> dbNames)
        {
            var upgradeResponses = new List<Tuple<string, BaseResponse>>();
            var retryUpgradeDbList = new List<Tuple<string, BaseResponse>>();
            var cloudDbNames = dbNames.Where(db => db.StartsWith(_appConfig.CloudDssDbPrefix)).ToList();

            if (!cloudDbNames.Any())
            {
                return new UpgradeAllCloudDbResponse
                {
                    SuccessMessages =
                    {
                        "There are no Cloud DataBases to Upgrade"
                    },
                    SuccessStatusCode = HttpStatusCode.OK
                };
            }

            foreach (var cloudDb in cloudDbNames)
            {
                var cloudUpgradeDbResult = await ProcessUpgradeOneCloudDBAsync(assembly, cloudDb);

                // if there was an error, put aside the database to process it later
                if (cloudUpgradeDbResult.Item2.HasError)
                    retryUpgradeDbList.Add(cloudUpgradeDbResult);
                else
                    upgradeResponses.Add(cloudUpgradeDbResult);
            }

            // retry all the databases that failed the first upgrade only in case less than 30% of all cloud databases failed upgrade.
            if (retryUpgradeDbList.Any() && retryUpgradeDbList.Count < cloudDbNames.Count * 0.3)
            {
                _logger.LogInformation("ProcessUpgradeAllCloudDbAsync. Program will attempt to upgrade databases which upgrade failed first time.");
                foreach (var dbToRetry in retryUpgradeDbList)
                {
	                var cloudUpgradeDbResult = await ProcessUpgradeOneCloudDBAsync(assembly, dbToRetry.Item1);
	                upgradeResponses.Add(cloudUpgradeDbResult);
                }

            }
            else if (retryUpgradeDbList.Any())
            {
                _logger.LogInformation("ProcessUpgradeAllCloudDbAsync. The program will not attempt to upgrade databases which upgrade failed first time as too many of them failed.");
                upgradeResponses.AddRange(retryUpgradeDbList);
            }

            return ProcessUpgradeAllDbResponse(upgradeResponses);
        }

        /// <summary>
        /// Removing the prefix turns, for example, dss_42 into 42; Replace removes every
        /// occurrence, not only the leading one. The null config makes ProcessUpgradeAsync build
        /// the cloud config from that id.
        /// </summary>
        private async Task<Tuple<string, BaseResponse>> ProcessUpgradeOneCloudDBAsync(AssemblyName assembly, string cloudDbName)
        {
            var stopwatch = Stopwatch.StartNew();
            var customerId = cloudDbName.Replace(_appConfig.CloudDssDbPrefix, "");
            var cloudUpgradeDbResult = await ProcessUpgradeAsync(assembly, null, customerId);
            _logger.LogInformation($"Finished Updating Database for customer: {customerId}; Time = {stopwatch.Elapsed.ToString()};");

            return new Tuple<string, BaseResponse>(customerId, cloudUpgradeDbResult);
        }

        /// <summary>
        /// Reads _dbConfig, so it must run after ProcessUpgradeAsync has set the field. With
        /// needCreateDb true and no server built, CreateDb throws NullReferenceException before the
        /// caller's null check, and this is reported as the missing-path message.
        /// </summary>
        private IDbServer BuildConfiguredDbServer(Version ldapServiceVersion, string scriptFolder, bool needCreateDb, bool clearEntitiesRelations)
        {
            var serverCreator = new DbServerCreator(ldapServiceVersion, _dbConfig, scriptFolder);
            
            var server = serverCreator.CreateDbServer();
            
            if (needCreateDb)
                server.CreateDb(clearEntitiesRelations);
                
            return server;
        }

        /// <summary>
        /// Workaroud, due to the fact that Clear Pool doesn't work for Embedded servers.
        /// Changing Server type to clear the pool, then restoring the original values
        /// </summary>
        /// <param name="connectionString"></param>
        private void ClearFbPoolBeforeUpgrade(string connectionString)
        {
            var connectionStringBuilder = new FbConnectionStringBuilder(connectionString);
            // A second builder is made from the first one's string, so flipping ServerType leaves
            // the original string untouched.
            var connection = new FbConnectionStringBuilder(connectionStringBuilder.ConnectionString);
            // Embedded becomes Default and any other type becomes Embedded; ClearPool is then
            // called on an unopened connection built from the flipped string.
            connection.ServerType = (connectionStringBuilder.ServerType == FbServerType.Embedded) ? FbServerType.Default : FbServerType.Embedded;
            FbConnection.ClearPool(new FbConnection(connection.ConnectionString));
        }

        private void ClearFbPoolAfterUpgrade(string connectionString)
        {
            // Clears the pool for the unchanged string the upgrade used.
            FbConnection.ClearPool(new FbConnection(connectionString));
        }

        /// <summary>
        /// Each result becomes one message naming the customer and the status code. ErrorStatusCode
        /// ends as the status of the last failure, and SuccessStatusCode is 207 when any entry
        /// failed and 200 otherwise. For example, three successes and one failure give three
        /// success messages, one error message and 207.
        /// </summary>
        private static UpgradeAllCloudDbResponse ProcessUpgradeAllDbResponse(List<Tuple<string, BaseResponse>> responses)
        {
            var response = new UpgradeAllCloudDbResponse();

            foreach (var tuple in responses)
            {
                var customerId = tuple.Item1;
                var dbResult = tuple.Item2;
                var responseCode = dbResult.StatusCode;
                var needError = dbResult.HasError;
                var messageBeginning = $"Upgrading Database for customer {customerId} ended with status code {responseCode}: ";

                if (needError)
                {
                    var message = messageBeginning + dbResult.ErrorMessage;
                    response.ErrorMessages.Add(message);
                    response.ErrorStatusCode = dbResult.StatusCode;
                }
                else
                {
                    var message = messageBeginning + "DataBase was Successfully Upgraded";
                    response.SuccessMessages.Add(message);
                }
            }

            response.SuccessStatusCode = response.ErrorMessages.Any()
                    ? HttpStatusCode.MultiStatus
                    : HttpStatusCode.OK;

            return response;
        }
    }
}
