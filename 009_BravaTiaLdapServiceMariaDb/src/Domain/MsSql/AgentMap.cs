/*
 * Tells Fluent NHibernate how agent records are stored in t_agents: the key, each column name and
 * length, and the status kept as a custom enum type.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Service.MariaDb.Domain.MsSql
{
    public class AgentMap : ClassMap<LdapAgentTransfer>
    {
        public AgentMap()
        {
            Table("t_agents");
            LazyLoad();
            DynamicUpdate();

            // Native leaves key generation to the database dialect; GEN_T_AGENTS names the
            // sequence or generator where the dialect uses one.
            Id(x => x.AgentId).GeneratedBy.Native("GEN_T_AGENTS").Column("AgentId");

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
