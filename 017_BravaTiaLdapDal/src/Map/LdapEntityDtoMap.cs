/*
 * Gives a second, lighter mapping of t_entities as LdapEntityDto. It has the same id generator and
 * most of the columns, but no email, no sync-entity collection and no not-null or unique rules, so
 * loading it never pulls in sync entities.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Dal.Map
{
    public class LdapEntityDtoMap : ClassMap<LdapEntityDto>
    {
        public LdapEntityDtoMap()
        {
            Table("t_entities");
            LazyLoad();
            DynamicUpdate();
            // Sharing gen_ldap_ent_id with LdapEntitiesMap keeps the ids from both mappings in one
            // sequence where the dialect uses sequences.
            Id(x => x.Id).GeneratedBy.Native("gen_ldap_ent_id").Column("Id");

            Map(x => x.LdapUniqueId, "ldap_unique_id")
                .Length(900);

            Map(x => x.Name, "name")
                .Length(500);

            Map(x => x.EntityType, "entity_type")
                .CustomType(typeof(LdapEntityType));

            Map(x => x.ShouldBeSync, "should_be_sync");

            Map(x => x.BravatiaObjectType, "bravatia_object_type")
                .CustomType(typeof(BravaTiaObjectTypes));

            Map(x => x.BravatiaObjectId, "bravatia_object_id");
            Map(x => x.LastSyncDate, "last_sync_date");
            Map(x => x.WhenChanged, "when_changed");
            Map(x => x.LastSyncId, "last_sync_id");
        }
    }
}
