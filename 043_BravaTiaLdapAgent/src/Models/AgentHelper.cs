/*
 * Helpers for registering the agent with the Ldap Service, and for logging and process memory.
 * SendRegistrationReq posts the agent config and retries once with a renewed JWT on 401. It checks
 * the reply body with IfHasError and, on success, passes it to SaveAgentIdAndStatus, which writes
 * the returned id and Registered status back into the config file. HasConnectionData gates the
 * request on host and port. GetDefaultLogger picks the NLog config by hosting environment, and
 * FlushMemory raises the process's minimum working set.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using NLog;
using NLog.Web;
using BravaTia.Ldap.Agent.Models.Interface;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Agent.Models
{
    public class AgentHelper
    {
        /// <summary>
        /// Changes lcConfig in place. AgentId changes only when the response carries NewObjectId,
        /// otherwise the existing id is kept. Status becomes Registered either way, and then the
        /// whole config is persisted to configPath.
        /// </summary>
        public int SaveAgentIdAndStatus(string response, LdapAgentConfig lcConfig, string configPath, Logger loggerHelper)
        {
            var resObj = JsonConvert.DeserializeObject<BaseResponse>(response);

            if (resObj.NewObjectId != null)
            {
                lcConfig.AgentId = (int)resObj.NewObjectId;
            }
            lcConfig.Status = AgentStatus.Registered;

            SerializeWorker.SaveConfigJsonToFile(lcConfig, configPath);

            loggerHelper.Info($"saved info: agentId = {lcConfig.AgentId}; status = [{(int)lcConfig.Status}]");

            return lcConfig.AgentId;
        }

        public static Logger GetDefaultLogger()
        {
            // Only the exact value "Development" selects NLog.dev.config; an unset or any other
            // value falls back to NLog.config.
            var isDevEnv = System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") == Environments.Development;
            var nlogConfig = isDevEnv ? "NLog.dev.config" : "NLog.config";
            return NLogBuilder.ConfigureNLog(nlogConfig).GetCurrentClassLogger();
        }

        public static bool HasConnectionData(LdapAgentConfig lcConfig, Logger loggerHelper)
        {
            // Port 0 counts as unset, as does a host that IsNullOrEmpty flags. The failure is
            // logged here, so callers only need to branch on the result.
            if (lcConfig.LdapServiceHost.IsNullOrEmpty() || lcConfig.LdapServicePort == 0)
            {
                loggerHelper.Error("Ldap Agent has not valid connection data for sending requests to Ldap Service");
                return false;
            }
            return true;
        }

        public static bool IfHasError(string response, string logMessage, Logger loggerHelper)
        {
            var resObj = JsonConvert.DeserializeObject<BaseResponse>(response);
            // The log receives logMessage followed by the server's ErrorMessage, while the caller
            // only gets the boolean.
            if (resObj.HasError)
            {
                var errorMessage = logMessage + resObj.ErrorMessage;
                loggerHelper.Error(errorMessage);

                return true;
            }

            return false;
        }

        public static async Task<string> SendRegistrationReq(AgentConfigApp confObj, IHttpHelper httpHelper, LdapAgentConfig lcConfig,
            string jwt, Logger loggerHelper)
        {
            loggerHelper.Info($"send registration request for AgentId {lcConfig.AgentId} started");

            var result = "OK";

            var jsonPath = confObj.ConfigPath;
            var registerApiPath = confObj.RegisterApiPath;

            // A Deleted agent, or one without connection data, skips the request entirely and
            // returns the initial "OK".
            if (lcConfig.Status != AgentStatus.Deleted)
            {
                if (HasConnectionData(lcConfig, loggerHelper))
                {
                    var response = await httpHelper.PostHttpObject(lcConfig, registerApiPath, lcConfig, jwt, confObj);

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //in case of return code 401 we need to try to REFRESH Jwt from LSService and send request to LSService again

                        var renewedJwt = await httpHelper.ReNewJwt(lcConfig, confObj, jwt, loggerHelper);

                        // There is only one retry: if the renewed JWT is also refused, this second
                        // response falls through to the error branch below.
                        response = await httpHelper.PostHttpObject(lcConfig, registerApiPath, lcConfig, renewedJwt, confObj);
                    }

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        var logMessage = $"Ldap Service returned 'HasError' in method SendRegistrationReq while Register Agent on server (AgentId={lcConfig.AgentId}): ";
                        if (IfHasError(content, logMessage, loggerHelper))
                        {
                            // The caller gets only the prefix, without the server's ErrorMessage,
                            // which went to the log, and the config file is not updated.
                            return logMessage;
                        }

                        var aHelper = new AgentHelper();
                        aHelper.SaveAgentIdAndStatus(content, lcConfig, jsonPath, loggerHelper);

                        result = "OK";
                    }
                    else
                    {
                        // Any other non-success status becomes the return value, e.g. "Error from
                        // Server while REGISTER agent 5: NotFound; Not Found".
                        var errMsg = $"Error from Server while REGISTER agent {lcConfig.AgentId}: {response.StatusCode}; {response.ReasonPhrase}";

                        loggerHelper.Error(errMsg);

                        result = errMsg;
                    }
                }
            }

            loggerHelper.Info($"send registration request for AgentId {lcConfig.AgentId} finished");
            
            return result;
        }

        public static void FlushMemory()
        {
            var loggerHelper = GetDefaultLogger();

            try
            {
                Process proc = Process.GetCurrentProcess();

                loggerHelper.Debug($"Current MinWorkingSet = {proc.MinWorkingSet}; MaxWorkingSet = {proc.MaxWorkingSet} (bytes)");

                // Half of MaxWorkingSet becomes the new minimum, e.g. a 1,413,120-byte maximum
                // gives 706,560. Any exception is logged and swallowed, so callers never see a
                // failure.
                var wSize = ((int)proc.MaxWorkingSet >> 1);

                proc.MinWorkingSet = (IntPtr)wSize;
            }
            catch (Exception ex)
            {
                loggerHelper.Error(ex, "Error while trying Flush Memory for process");
            }
        }
    }
}
