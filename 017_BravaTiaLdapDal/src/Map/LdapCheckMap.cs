/*
 * Maps LdapCheck to t_ldap_check: an LDAP path, its validity result, its check date and agent id,
 * and a reference to its domain.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Dal.Map
{
    public class LdapCheckMap : ClassMap<LdapCheck>
    {
        public LdapCheckMap()
        {
            Table("t_ldap_check");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.CheckId).GeneratedBy.Native("GEN_T_LDAP_CHECK").Column("check_id");

            Map(x => x.LdapPath, "ldap_path").Length(4001);
            Map(x => x.IsValid, "is_valid");
            Map(x => x.CheckDate, "check_date");
            Map(x => x.Checked, "checked");
            Map(x => x.AgentId, "agent_id");

            // The domain is fetched in the same query through a join and never proxied;
            // Cascade.None means saving or deleting a check leaves the domain row untouched.
            References(x => x.Domain)
                .Column("domain_id")
                .Fetch.Join()
                .Not.LazyLoad()
                .Cascade.None();
        }
    }
}
