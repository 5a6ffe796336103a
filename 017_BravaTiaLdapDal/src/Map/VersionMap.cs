/*
 * Maps LdapServiceVersion to t_version, keyed by the version name string, with the four version
 * number parts and a last-updated time.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Dal.Map
{
    public class VersionMap : ClassMap<LdapServiceVersion>
    {
        public VersionMap()
        {
            Table("t_version");
            LazyLoad();
            DynamicUpdate();

            Map(x => x.Major).Column("major");
            Map(x => x.Minor).Column("minor");
            Map(x => x.Build).Column("build");
            Map(x => x.Revision).Column("revision");
            // No generator, so the id is assigned: VersionName must be set before saving.
            Id(x => x.VersionName).Column("version_name");
            Map(x => x.LastUpdated).Column("last_updated");
        }
    }
}
