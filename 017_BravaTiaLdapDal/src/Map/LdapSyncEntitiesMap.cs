/*
 * Maps LdapSyncEntity to t_sync_entities, keyed by its LDAP path and forming a tree through
 * parent_ldap_path. Each row also points to its sync definition and its LdapEntity, both loaded
 * eagerly, and records sync flags and a date.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Dal.Map
{
    public class LdapSyncEntitiesMap : ClassMap<LdapSyncEntity>
    {
        public LdapSyncEntitiesMap()
        {
            Table("t_sync_entities");
            DynamicUpdate();

            // With Assigned, NHibernate never generates the id, so the caller must set Path before
            // saving.
            Id(x => x.Path).GeneratedBy.Assigned().Column("ldap_path").Length(4001);

            // A parent path with no matching row loads as a null parent instead of throwing, so
            // root rows and rows with a missing parent look the same.
            References(x => x.ParentLdapSyncEntity)
                .Column("parent_ldap_path")
                .NotFound.Ignore();

            References(x => x.LdapSyncDef)
                .Column("sync_def_id")
                .Not.Nullable()
                .Not.LazyLoad();
            References(x => x.Entity)
                .Column("entity_id")
                .Not.Nullable()
                .Not.LazyLoad();

            Map(x => x.ShouldBeSync)
                .Column("should_be_sync")
                .Not.Nullable()
                .Length(1);

            Map(x => x.LastSyncDate)
                .Column("last_sync_date")
                .Not.Nullable();

            Map(x => x.RelationBuiltInBravaTia)
                .Column("relation_built")
                .Not.Nullable()
                .Length(1);

            HasMany(x => x.ChildSyncEntities)
                .KeyColumn("parent_ldap_path")
                .Inverse();
        }
    }
}
