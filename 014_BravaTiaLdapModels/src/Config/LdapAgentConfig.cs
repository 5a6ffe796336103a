/*
 * Configuration of one LDAP agent. It extends BaseLdapAgentConfig with the LDAP service host and
 * port, Kestrel settings, and counts of domains and syncs, and is marked for serialization.
 */
using System;
using BravaTia.Ldap.Models.Attributes;

namespace BravaTia.Ldap.Models.Config
{
    [Serializable, AllowedBinaryDeserialization]
    public class LdapAgentConfig : BaseLdapAgentConfig
    {
        /// <summary>
        /// Defaults to the UTC time at which the object is constructed.
        /// </summary>
        public virtual DateTime AgentUpdateDate { get; set; } = DateTime.UtcNow;
        public virtual string LdapServiceHost { get; set; }
        public virtual int LdapServicePort { get; set; }

        public virtual KesterelConfig Kesterel { get; set; }
        

        /// <summary>
        /// An AgentId of 0 counts as new.
        /// </summary>
        public virtual bool IsNew => AgentId == 0;
        public virtual int DomainCount { get; set; }
        public virtual int SyncCount { get; set; }

        public override string ToString()
        {
            // Kesterel, DomainCount and SyncCount are not printed.
            return $"AgentId={AgentId}, Status={Status}, AgentName={AgentName}, AgentDescription={AgentDescription}, AgentUpdateDate={AgentUpdateDate}" +
                   $"RequestIntervalSec={RequestIntervalSec},LdapServiceHost={LdapServiceHost},LdapServicePort={LdapServicePort}," +
                   $"AllowParallel={AllowParallel}, AlertEnabled={AlertEnabled}";
        }
    }
}
