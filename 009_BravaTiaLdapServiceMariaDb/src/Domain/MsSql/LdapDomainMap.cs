/*
 * Maps LDAP domain connection settings to the t_domains table: key, credentials, domain name,
 * server type, SSL flag and port, with only changed columns written on update.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Service.MariaDb.Domain.MsSql
{
    public class LdapDomainMap : ClassMap<LdapDomainTransfer>
    {
        public LdapDomainMap()
        {
            Table("t_domains");
            LazyLoad();
            DynamicUpdate();
            // Explicit polymorphism: queries on a base type or interface return this entity only
            // when it is named directly.
            Polymorphism.Explicit();

            Id(x => x.DomainId).GeneratedBy.Native("GEN_T_DOMAINS").Column("DomainId");

            Map(x => x.UserName, "username").Length(500);
            Map(x => x.Password, "password").Length(500);
            Map(x => x.DomainName, "domain_name").Length(500);
            Map(x => x.Type, "ldap_server_type").CustomType<LdapServerType>();
            Map(x => x.LdapOverSsl, "ldap_over_ssl");
            Map(x => x.Port, "port");
        }
    }
}
