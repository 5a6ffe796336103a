/*
 * Stores an ILogger passed to its constructor in a private readonly field; the class has no other
 * members.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface.AgentWorkers;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Agent.Workers
{
    public class NovellDirectoryWorker
    {
        private readonly ILogger _logger;

        public NovellDirectoryWorker(ILogger logger)
        {
            _logger = logger;
        }
    }
}
