/*
 * Sends the LDAP agent's requests to the LDAP Service over HTTP. Each call builds a fresh
 * HttpClient from the agent and app config, with the base address, an optional timeout and a
 * bearer token, and disposes it once the response arrives. ReNewJwt obtains a new token through
 * the authentication endpoint and writes it to the JWT file. GetSecurityPropertiesAsync uses it to
 * retry once after a 401.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using BravaTia.Ldap.Agent.Models.Interface;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// Calls the LDAP Service at HttpProtocol://LdapServiceHost:LdapServicePort/ with the agent's JWT.
    /// </summary>
    public class HttpHelper : IHttpHelper
    {
        /// <summary>
        /// The protocol falls back to http when HttpProtocol is empty. A timeout that is missing,
        /// non-numeric or not positive leaves HttpClient's default in place, while "30" gives 30
        /// seconds.
        /// </summary>
        private static HttpClient CreateClient(LdapAgentConfig lcConfig, AgentConfigApp confObj, string accessToken)
        {
            var protocol = string.IsNullOrEmpty(confObj.HttpProtocol) ? "http" : confObj.HttpProtocol;
            var client = new HttpClient
            {
                BaseAddress = new Uri($"{protocol}://{lcConfig.LdapServiceHost}:{lcConfig.LdapServicePort}/")
            };
            if (int.TryParse(confObj.HttpTimeOutSeconds, out var timeout) && timeout > 0)
            {
                client.Timeout = TimeSpan.FromSeconds(timeout);
            }

            // Without a token no Authorization header is sent; ReNewJwt relies on this when it
            // posts credentials with a null token.
            if (!string.IsNullOrEmpty(accessToken))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            return client;
        }

        /// <summary>
        /// Asks the Service for a new token with Settings:UserName and the decrypted Settings:Password,
        /// stores it in the JWT file and returns it; on failure the current token is returned.
        /// </summary>
        public async Task<string> ReNewJwt(LdapAgentConfig lcConfig, AgentConfigApp confObj, string currentJwt, Logger logger)
        {
            try
            {
                var request = new AuthRequest { UserName = confObj.UserName, Password = Encryptor.SafeDecrypt(confObj.Password) };
                var response = await PostHttpObject(lcConfig, confObj.PostApiAuthPath, request, null, confObj);
                var content = await response.Content.ReadAsStringAsync();
                // A failed status is never deserialized, so an error body from the Service only
                // shows up in the log text.
                var authResponse = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<AuthResponse>(content) : null;
                if (authResponse == null || authResponse.HasError || string.IsNullOrEmpty(authResponse.Token))
                {
                    logger.Error($"Failed to renew JWT from Ldap Service: {response.StatusCode}; {authResponse?.ErrorMessage ?? content}");
                    return currentJwt;
                }

                // The file is written only after a usable token comes back, so a failed renewal
                // leaves the stored token untouched.
                await File.WriteAllTextAsync(confObj.JwtFilePath, authResponse.Token);
                logger.Info("JWT renewed from Ldap Service");
                return authResponse.Token;
            }
            catch (Exception e)
            {
                // Any exception, whether from the decrypt, the request or the file write, is
                // logged and the old token is returned, so callers never see an exception from
                // this method.
                logger.Error(e, "Error while renewing JWT from Ldap Service");
                return currentJwt;
            }
        }

        public Task<HttpResponseMessage> GetHttpConfigResponse(LdapAgentConfig lcConfig, string getApiConfigPath, string accessToken, AgentConfigApp confObj)
        {
            // The agent id is appended as is, so the path must already end in its separator:
            // "api/config/" with AgentId 7 gives "api/config/7".
            return GetHttpResponse(lcConfig, getApiConfigPath + lcConfig.AgentId, accessToken, confObj);
        }

        public async Task<HttpResponseMessage> GetHttpResponse(LdapAgentConfig lcConfig, string getApiPath, string accessToken, AgentConfigApp confObj)
        {
            // By default GetAsync completes only after the content is read into memory, so the
            // response stays readable after the client is disposed.
            using var client = CreateClient(lcConfig, confObj, accessToken);
            return await client.GetAsync(getApiPath);
        }

        public async Task<HttpResponseMessage> PostHttpObject(LdapAgentConfig lcConfig, string postApiPath, object obj, string accessToken, AgentConfigApp confObj)
        {
            using var client = CreateClient(lcConfig, confObj, accessToken);
            // The object is sent as JSON text encoded in UTF-8.
            var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
            return await client.PostAsync(postApiPath, content);
        }

        public async Task<HttpResponseMessage> PostHttpByteArray(LdapAgentConfig lcConfig, string postApiPath, byte[] data, string accessToken, AgentConfigApp confObj)
        {
            using var client = CreateClient(lcConfig, confObj, accessToken);
            var content = new ByteArrayContent(data);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            return await client.PostAsync(postApiPath, content);
        }

        /// <summary>
        /// Reads the Service's security properties; the token is renewed once after a 401. Any
        /// failure is thrown to the caller.
        /// </summary>
        public async Task<SecurityUrlResponse> GetSecurityPropertiesAsync(LdapAgentConfig agentConfig, AgentConfigApp confObj, Logger logger)
        {
            // The stored token is tried first. A second 401 after renewal, for instance when
            // renewal failed and returned the same token, makes EnsureSuccessStatusCode throw.
            var jwt = SerializeWorker.GetJwt();
            var response = await GetHttpResponse(agentConfig, confObj.GetApiSecurityProperties, jwt, confObj);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                jwt = await ReNewJwt(agentConfig, confObj, jwt, logger);
                response = await GetHttpResponse(agentConfig, confObj.GetApiSecurityProperties, jwt, confObj);
            }

            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<SecurityUrlResponse>(await response.Content.ReadAsStringAsync());
        }
    }
}
