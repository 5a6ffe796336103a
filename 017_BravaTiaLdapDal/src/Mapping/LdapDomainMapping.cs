/*
 * Maps LdapDomain to t_domains with mapping-by-code and eager loading, including the bind
 * credentials, server type, SSL flag and client id, secret and tenant columns.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using System;


namespace BravaTia.Ldap.Dal.Mapping
{
    public class LdapDomainMapping : ClassMapping<LdapDomain>
    {
        public LdapDomainMapping()
        {
            Table("t_domains");

            Lazy(false);

            // Native lets the dialect choose the strategy, unlike the Identity generator in the
            // other mapping-by-code classes.
            Id(x => x.DomainId, map => map.Generator(Generators.Native));
     
            
            Property(x => x.UserName, map => map.Column("username"));
            // Written and read as given; this mapping applies no conversion to Password or
            // ClientSecret.
            Property(x => x.Password, map => map.Column("password"));
            Property(x => x.DomainName, map => map.Column("domain_name"));
            Property(x => x.Type, map => map.Column("ldap_server_type"));
            Property(x => x.LdapOverSsl, map => map.Column("ldap_over_ssl"));

            Property(x => x.ClientId, map => map.Column("client_id"));
            Property(x => x.ClientSecret, map => map.Column("client_secret"));
            Property(x => x.TenantId, map => map.Column("tenant_id"));
        }
    }
}
