/*
 * Maps the LdapAgentConfig settings to t_agents with mapping-by-code, with proxies disabled.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using System;

namespace BravaTia.Ldap.Dal.Mapping
{
    public class AgentMapping : ClassMapping<LdapAgentConfig>
    {
        public AgentMapping()
        {
            Table("t_agents");

            Lazy(false);

            // Identity generator: the database assigns AgentId, so the insert runs as soon as the
            // entity is saved.
            Id(x => x.AgentId, map => map.Generator(Generators.Identity));

            Property(x => x.Status, map => map.Column("agent_status"));
            Property(x => x.AgentName, map => map.Column("agent_name"));
            Property(x => x.AgentDescription, map => map.Column("agent_description"));
            Property(x => x.AgentUpdateDate, map => map.Column("agent_update_date"));
            Property(x => x.RequestIntervalSec, map => map.Column("request_interval_sec"));
        }
    }
}
