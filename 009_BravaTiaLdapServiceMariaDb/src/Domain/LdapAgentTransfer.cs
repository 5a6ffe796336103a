/*
 * Carries one agent row between databases during migration; its properties are virtual so
 * NHibernate can proxy them, and AgentUpdateDate starts as the UTC time at which the object is
 * constructed.
 */
using System;

namespace BravaTia.Ldap.Service.MariaDb.Domain
{
    [Serializable]
    public class LdapAgentTransfer
    {
        public virtual int AgentId { get; set; }
        public virtual Models.Enum.AgentStatus? Status { get; set; }
        public virtual string AgentName { get; set; }
        public virtual string AgentDescription { get; set; }
        public virtual int RequestIntervalSec { get; set; }
        public virtual bool? AlertEnabled { get; set; }
        public virtual bool? AllowParallel { get; set; }
        public virtual string LogLevel { get; set; }
        public virtual DateTime AgentUpdateDate { get; set; } = DateTime.UtcNow;
    }
}
