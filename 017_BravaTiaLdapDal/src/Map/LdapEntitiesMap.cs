/*
 * Maps LdapEntity to t_entities, one row per directory object, unique by ldap_unique_id and owning
 * its LdapSyncEntity rows, which load eagerly with it. LdapEntityDtoMap maps the same table, so
 * column changes here must be made there as well.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Dal.Map
{
    public class LdapEntitiesMap : ClassMap<LdapEntity>
    {
        public LdapEntitiesMap()
        {
            Table("t_entities");
            DynamicUpdate();

            Id(x => x.Id).GeneratedBy.Native("gen_ldap_ent_id").Column("Id");

            // UniqueKey declares the t_entities_uq_ldap_unique_id constraint for schema
            // generation. With that constraint in place, the database rejects inserting an
            // ldap_unique_id that already exists.
            Map(x => x.LdapUniqueId)
                .Column("ldap_unique_id")
                .UniqueKey("t_entities_uq_ldap_unique_id")
                .Not.Nullable()
                .Length(900);

            Map(x => x.Name)
                .Column("name")
                .Not.Nullable()
                .Length(500);

            Map(x => x.EntityType)
                .Column("entity_type")
                .Not.Nullable()
                .CustomType(typeof(LdapEntityType));

            Map(x => x.ShouldBeSync)
                .Column("should_be_sync")
                .Not.Nullable()
                .Length(1);

            Map(x => x.BravatiaObjectType)
                .Column("bravatia_object_type")
                .Not.Nullable()
                .CustomType(typeof(BravaTiaObjectTypes));

            Map(x => x.BravatiaObjectId)
                .Column("bravatia_object_id");

            Map(x => x.LastSyncDate)
                .Column("last_sync_date")
                .Not.Nullable();

            Map(x => x.WhenChanged)
                .Column("when_changed");

            Map(x => x.LastSyncId)
                .Column("last_sync_id");

            Map(x => x.Email)
                .Column("email");

            // Inverse means t_sync_entities.entity_id is written from each LdapSyncEntity's Entity
            // reference, not from this collection; DeleteOrphan deletes a sync entity once it is
            // removed from the collection.
            HasMany(x => x.SyncEntities)
                .KeyColumn("entity_id")
                .Inverse()
                .Cascade.DeleteOrphan()
                .Not.LazyLoad();
        }
    }
}
