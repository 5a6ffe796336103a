/*
 * Runs connectivity checks that the server requests against directory domains and start paths,
 * then posts the results back. Execute loads the local config and a token. DoLdapChecks fetches
 * the check list, but only for Installed agents with connection data. For each entry, CheckDomains
 * and CheckItems decrypt the secrets, test the connection through LdapService, write the outcome
 * onto the same objects and encrypt the secrets again. SendChecksResult then posts the whole
 * response to the domains or the items endpoint. Program.CheckDomainQueue and
 * Program.CheckPathQueue hold the ids under test, and an id already present is marked unchecked
 * and skipped. LdapCheckJobFactory resolves LdapCheckJob from the service provider so its
 * IHttpHelper is injected.
 */
using Microsoft.Extensions.DependencyInjection;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Agent.Models.Interface;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.LdapConnector;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using Quartz;
using Quartz.Spi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Agent.Jobs
{
    /// <summary>
    /// This job has no DisallowConcurrentExecution, so runs may overlap. The shared Program queues
    /// are how an id already under test gets skipped.
    /// </summary>
    public class LdapCheckJob : IJob
    {
        private readonly IHttpHelper _httpHelper;
        private string _jwt;
        private NLog.Logger _logger;

        public LdapCheckJob(IHttpHelper httpHelper)
        {
            _httpHelper = httpHelper;
            _logger = AgentHelper.GetDefaultLogger();
        }

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                JobDataMap dataMap = context.MergedJobDataMap;
                var config = (Microsoft.Extensions.Configuration.IConfigurationRoot)dataMap["config"];

                _logger = Program.Logger;

                var confObj = new AgentConfigApp(config);

                var lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(confObj.ConfigPath);

                _jwt = SerializeWorker.GetJwt();

                await DoLdapChecks(lcConfig, confObj, _logger);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error occured while executing job LdapCheckJob.");
            }
        }

        /// <summary>
        /// Type "Domains" selects the domains endpoint, and any other value selects the items
        /// endpoint; either way the whole response object, with both lists, is posted. A 401 gets
        /// one token renewal and one retry, and an error flag in the body is only logged.
        /// </summary>
        public async Task SendChecksResult(string type, LdapAgentConfig lcConfig, AgentConfigApp confObj, LdapCheckResponse ldapCheckResponse, NLog.Logger logger)
        {
            string postUrl = type == "Domains" ? confObj.PostApiChecksDomainsPath : confObj.PostApiChecksItemsPath;
            var httpResponseMessage = await _httpHelper.PostHttpObject(lcConfig, postUrl, ldapCheckResponse, _jwt, confObj);

            if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
            {
                var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, logger);


                httpResponseMessage = await _httpHelper.PostHttpObject(lcConfig, postUrl, ldapCheckResponse, newJwt, confObj);
            }

            if (httpResponseMessage.IsSuccessStatusCode)
            {
                var responseString = await httpResponseMessage.Content.ReadAsStringAsync();

                AgentHelper.IfHasError(responseString, $"Ldap Service returned 'HasError' in method DoLdapChecks while sending {type} checks results (AgentId={lcConfig.AgentId}): ", logger);
            }
            else
            {
                string logMessage = $"Error from Server while POST Ldap {type} Checks REQUEST for agent: {httpResponseMessage.StatusCode}; {httpResponseMessage.ReasonPhrase}";
                logger.Error(logMessage);
            }
        }

        /// <summary>
        /// Returns an empty LdapCheckResponse when the agent is not Installed, when the GET fails,
        /// or when the service reports an error. Otherwise it returns the deserialized list with
        /// the outcomes filled in. Domains are checked and posted before items.
        /// </summary>
        public async Task<LdapCheckResponse> DoLdapChecks(LdapAgentConfig lcConfig, AgentConfigApp confObj, NLog.Logger logger)
        {
            var ldapCheckResponse = new LdapCheckResponse();

            if (lcConfig.Status == AgentStatus.Installed && AgentHelper.HasConnectionData(lcConfig, logger))
            {
                // The configured path holds an "{agentId}" placeholder that is replaced with this
                // agent's id.
                var getApiChecksPath = confObj.GetApiChecksPath.Replace("{agentId}", lcConfig.AgentId.ToString());

                var httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getApiChecksPath, _jwt, confObj);

                if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, logger);

                    httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getApiChecksPath, newJwt, confObj);
                }

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    var responseString = await httpResponseMessage.Content.ReadAsStringAsync();

                    if (AgentHelper.IfHasError(responseString, $"Ldap Service returned 'HasError' in method DoLdapChecks while getting checks list from server (AgentId={lcConfig.AgentId}): ", logger))
                    {
                        return ldapCheckResponse;
                    }

                    ldapCheckResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LdapCheckResponse>(responseString);

                    // The null-conditional test skips both a null list and an empty one.
                    if (ldapCheckResponse.Domains?.Count > 0)
                    {
                        CheckDomains(ldapCheckResponse, confObj, logger);

                        await SendChecksResult("Domains", lcConfig, confObj, ldapCheckResponse, logger);
                    }

                    if (ldapCheckResponse.Items?.Count > 0)
                    {
                        CheckItems(ldapCheckResponse, confObj, logger);

                        await SendChecksResult("Items", lcConfig, confObj, ldapCheckResponse, logger);
                    }
                }
                else
                {
                    string logMessage =
                        "Error from Server while GET Ldap Checks REQUEST for agent: " +
                        httpResponseMessage.StatusCode + "; " +
                        httpResponseMessage.ReasonPhrase;
                    logger.Error(logMessage);
                }
            }

            return ldapCheckResponse;
        }

        private void CheckDomains(LdapCheckResponse ldapCheckResponse, AgentConfigApp confObj, NLog.Logger logger)
        {
            // The loop runs over a copy, but the domain objects themselves are changed, so the
            // outcomes and re-encrypted secrets are what SendChecksResult posts.
            foreach (var domain in ldapCheckResponse.Domains.ToList())
            {
                var checkDomainId = domain.DomainId.ToString();

                // Example: if id "7" is already in the queue, domain 7 is reported with Checked
                // '0' and Valid '0' and is not tested.
                if (Program.CheckDomainQueue.Contains(checkDomainId))
                {
                    domain.Checked = '0';
                    domain.Valid = '0';

                    continue;
                }

                Program.CheckDomainQueue.Add(checkDomainId);
                var encryptedPswd = domain.Password;               
                // The plaintext is needed by LdapService; both secrets are encrypted again before
                // the domain is posted back.
                domain.Password = Encryptor.SafeDecrypt(encryptedPswd);
                domain.ClientSecret = Encryptor.SafeDecrypt(domain.ClientSecret);
                domain.Port = domain.GetPortNumber();

                var svc =  new LdapService(logger, domain, confObj);

                // A false result gives Checked '1' and Valid '0'; a true result gives '1' and '1'.
                var isChecked = svc.CheckConnection("");

                if (!isChecked)
                {
                    domain.Checked = '1';
                    domain.Valid = '0';

                    _logger.Warn($"Failed validation of domain {domain.DomainName}");
                }
                else
                {
                    domain.Checked = '1';
                    domain.Valid = '1';

                    _logger.Info($"Successfully validated domain {domain.DomainName}");
                }                

                domain.Password = Encryptor.SafeEncrypt(domain.Password);
                domain.ClientSecret = Encryptor.SafeEncrypt(domain.ClientSecret);

                // The id is freed once the domain's outcome is written and its secrets are
                // encrypted again.
                Program.CheckDomainQueue.Remove(checkDomainId);
            }
        }

        private void CheckItems(LdapCheckResponse ldapCheckResponse, AgentConfigApp confObj, NLog.Logger logger)
        {
            foreach (var item in ldapCheckResponse.Items.ToList())
            {
                var checkPathId = item.CheckId.ToString();

                if (Program.CheckPathQueue.Contains(checkPathId))
                {
                    item.Checked = false;
                    item.IsValid = false;

                    continue;
                }

                Program.CheckPathQueue.Add(checkPathId);

                var domain = item.Domain;
                // Unlike the other secrets, the password here goes through Decrypt rather than
                // SafeDecrypt. Both secrets are encrypted again after the check.
                domain.Password = Encryptor.Decrypt(domain.Password);
                domain.ClientSecret = Encryptor.SafeDecrypt(domain.ClientSecret);
                domain.Port = domain.GetPortNumber();

                var path = item.LdapPath;

                var svc = new LdapService(logger, domain, confObj);

                var isChecked = svc.CheckConnection("");

                // Stays false unless the path check below succeeds. Together with isChecked it
                // selects exactly one of three outcomes: InvalidDomain, InvalidPath or valid.
                bool isStartNodeValid = false;

                if (isChecked)
                {
                    try
                    {

                        // An empty path fails at once for most server types. For AzureAD,
                        // GoogleCDS, Okta and JumpCloud it is still passed to GetTree.
                        if (string.IsNullOrEmpty(path) &&
                            domain.Type != LdapServerType.AzureAD &&
                            domain.Type != LdapServerType.GoogleCDS &&
                            domain.Type != LdapServerType.Okta &&
                            domain.Type != LdapServerType.JumpCloud)
                        {
                            isStartNodeValid = false;
                            logger.Error("Checking Start Node Path failed for " + item.LdapPath + ". It's empty");
                        }
                        else
                        {
                            var treeNode = svc.GetTree(path, true);

                            // A null tree counts as invalid only for AzureAD, Okta and GoogleCDS.
                            // For JumpCloud and other types, only an exception from GetTree marks
                            // the path invalid.
                            if (domain.Type == LdapServerType.AzureAD && treeNode == null)
                            {
                                isStartNodeValid = false;
                                logger.Error("Checking Start Node Path failed (AzureAd) for " + item.LdapPath);
                            }
                            else if (domain.Type == LdapServerType.Okta && treeNode == null)
                            {
                                isStartNodeValid = false;
                                logger.Error("Checking Start Node Path failed (Okta) for " + item.LdapPath);
                            }
                            else if (domain.Type == LdapServerType.GoogleCDS && treeNode == null)
                            {
                                isStartNodeValid = false;
                                logger.Error("Checking Start Node Path failed (Google CDS) for " + item.LdapPath);
                            }
                            else
                            {
                                isStartNodeValid = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from GetTree end up as InvalidPath here and do not reach
                        // Execute.
                        isStartNodeValid = false;
                        logger.Error(e, "Checking Start Node Path failed for " + item.LdapPath);                        
                    }
                }

                // A connection failure is reported as InvalidDomain, and the path is never tried.
                if (!isChecked)
                {
                    item.Checked = true;
                    item.IsValid = false;
                    item.Status = LdapCheckStatus.InvalidDomain;
                    _logger.Warn($"Failed validation of start node path {item.LdapPath} with reason: InvalidDomain");
                }

                if (isChecked && !isStartNodeValid)
                {
                    item.Checked = true;
                    item.IsValid = false;
                    item.Status = LdapCheckStatus.InvalidPath;
                    _logger.Warn($"Failed validation of start node path {item.LdapPath} with reason: InvalidPath");
                }

                if (isChecked && isStartNodeValid)
                {
                    item.Checked = true;
                    item.IsValid = true;
                    _logger.Info($"Successfully validated start node path {item.LdapPath}");
                }

                // Encrypted again whatever the outcome. Because item.Domain is changed in place,
                // these values are the ones posted back.
                domain.Password = Encryptor.SafeEncrypt(domain.Password);
                domain.ClientSecret = Encryptor.SafeEncrypt(domain.ClientSecret);

                Program.CheckPathQueue.Remove(checkPathId);
            }
        }        
    }

    /// <summary>
    /// Quartz calls NewJob for each firing. Resolving from the service provider gives LdapCheckJob
    /// its constructor-injected IHttpHelper.
    /// </summary>
    public class LdapCheckJobFactory : IJobFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public LdapCheckJobFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            // GetService returns null when LdapCheckJob is not registered in the container.
            return _serviceProvider.GetService<LdapCheckJob>();
        }

        /// <summary>
        /// LdapCheckJob does not implement IDisposable, so for it this disposes nothing.
        /// </summary>
        public void ReturnJob(IJob job)
        {
            (job as IDisposable)?.Dispose();
        }
    }
}
