/*
 * Maps CheckLdapDomain to t_check_domains, a table apart from t_domains. It repeats the connection
 * columns and adds the check state: which agent checks the domain, whether it was checked, whether
 * it proved valid, and when.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Dal.Map
{
    public class CheckDomainMap : ClassMap<CheckLdapDomain>
    {
        public CheckDomainMap()
        {
            Table("t_check_domains");
            LazyLoad();
            DynamicUpdate();

            // The key column is check_domain_id rather than DomainId, and ids come from
            // GEN_T_CHECK_DOMAINS, so these ids are not shared with t_domains.
            Id(x => x.DomainId).GeneratedBy.Native("GEN_T_CHECK_DOMAINS").Column("check_domain_id");

            Map(x => x.UserName, "username").Length(500);
            Map(x => x.Password, "password").Length(500);
            Map(x => x.DomainName, "domain_name").Length(500);
            Map(x => x.Type, "ldap_server_type").CustomType<LdapServerType>();
            Map(x => x.LdapOverSsl, "ldap_over_ssl");
            Map(x => x.CheckAgentId, "check_agent_id");
            Map(x => x.Checked, "checked");
            Map(x => x.Valid, "valid");
            Map(x => x.UpdateDate, "update_date");
            Map(x => x.ClientId, "client_id");
            Map(x => x.ClientSecret, "client_secret");
            Map(x => x.TenantId, "tenant_id");
            Map(x => x.Port, "port");
        }
    }
}
