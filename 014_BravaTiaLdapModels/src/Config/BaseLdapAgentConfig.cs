/*
 * Serializable base for an agent's identity, status and scheduling options. Every member is
 * virtual, and Status, AlertEnabled and AllowParallel are nullable so they can stay unset.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Config
{
    [Serializable]
    public class BaseLdapAgentConfig
    {
        public virtual int AgentId { get; set; }
        public virtual AgentStatus? Status { get; set; }
        public virtual string AgentName { get; set; }
        public virtual string AgentDescription { get; set; }
        public virtual int RequestIntervalSec { get; set; }
        public virtual bool? AlertEnabled { get; set; }
        public virtual bool? AllowParallel { get; set; }
        public virtual string LogLevel { get; set; }
    }
}
