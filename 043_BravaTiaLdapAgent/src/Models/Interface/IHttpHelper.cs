/*
 * Contract for the agent's HTTP calls to the service, injected into the registration and
 * monitoring jobs. Every call takes the agent config, the settings object and an access token.
 */
using System.Threading.Tasks;
using NLog;
using System.Net.Http;
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Agent.Models.Interface
{
    public interface IHttpHelper
    {
        /// <summary>
        /// The jobs call this after a 401 and use the returned token for a single retry.
        /// </summary>
        Task<string> ReNewJwt(LdapAgentConfig lcConfig, AgentConfigApp confObj, string currentJwt, Logger logger);
        Task<HttpResponseMessage> GetHttpConfigResponse(LdapAgentConfig lcConfig, string getApiConfigPath, string accessToken, AgentConfigApp confObj);
        Task<HttpResponseMessage> GetHttpResponse(LdapAgentConfig lcConfig, string getApiPath, string accessToken, AgentConfigApp confObj);
        Task<HttpResponseMessage> PostHttpObject(LdapAgentConfig lcConfig, string postApiPath, object obj, string accessToken, AgentConfigApp confObj);
        Task<HttpResponseMessage> PostHttpByteArray(LdapAgentConfig lcConfig, string postApiPath, byte[] data, string accessToken, AgentConfigApp confObj);
    }
}
