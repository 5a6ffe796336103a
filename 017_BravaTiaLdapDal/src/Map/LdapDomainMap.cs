/*
 * Maps LdapDomain to t_domains, storing the connection settings for each domain: credentials,
 * server type, SSL flag, port and client and tenant settings.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Dal.Map
{
    public class LdapDomainMap : ClassMap<LdapDomain>
    {
        public LdapDomainMap()
        {

            Table("t_domains");
            LazyLoad();
            DynamicUpdate();

            // Explicit polymorphism makes NHibernate return LdapDomain rows only from queries that
            // name LdapDomain itself, not from queries on a base class or interface it implements.
            Polymorphism.Explicit();

            Id(x => x.DomainId).GeneratedBy.Native("GEN_T_DOMAINS").Column("DomainId");
            Map(x => x.UserName, "username").Length(500);
            Map(x => x.Password, "password").Length(500);
            Map(x => x.DomainName, "domain_name").Length(500);
            Map(x => x.Type, "ldap_server_type").CustomType<LdapServerType>();
            Map(x => x.LdapOverSsl, "ldap_over_ssl");
            Map(x => x.Port, "port");
            Map(x => x.ClientId, "client_id").Length(500);
            Map(x => x.ClientSecret, "client_secret").Length(500);
            Map(x => x.TenantId, "tenant_id").Length(500);
        }
    }
}
