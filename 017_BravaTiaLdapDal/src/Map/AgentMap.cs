/*
 * Persists LdapAgentConfig to t_agents. The id comes from the database's native generator, named
 * GEN_T_AGENTS where the dialect uses sequences, and updates send only the changed columns.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Dal.Map
{
    public class AgentMap : ClassMap<LdapAgentConfig>
    {
        public AgentMap()
        {
            Table("t_agents");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.AgentId).GeneratedBy.Native("GEN_T_AGENTS").Column("AgentId");

            // Status is stored as the numeric value of AgentStatus, while LogLevel is a plain
            // string limited to 50 characters.
            Map(x => x.Status, "agent_status").CustomType<AgentStatus>();
            Map(x => x.AgentName, "agent_name").Length(100);
            Map(x => x.AgentDescription, "agent_description").Length(200);
            Map(x => x.AgentUpdateDate, "agent_update_date");
            Map(x => x.RequestIntervalSec, "request_interval_sec");
            Map(x => x.AllowParallel, "allow_parallel");
            Map(x => x.AlertEnabled, "alert_enabled");
            Map(x => x.LogLevel, "log_level").Length(50);
        }
    }
}
