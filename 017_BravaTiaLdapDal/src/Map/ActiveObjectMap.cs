/*
 * Maps ActiveObject rows in t_active_users for NHibernate, loading instances lazily and writing
 * only the changed columns on update.
 */
using FluentNHibernate.Mapping;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Dal.Map
{
    public class ActiveObjectMap : ClassMap<ActiveObject>
    {
        public ActiveObjectMap()
        {
            Table("t_active_users");
            LazyLoad();
            DynamicUpdate();

            Id(x => x.ObjectId).GeneratedBy.Native("GEN_T_ACTIVE_USERS").Column("ObjectId");

            Map(x => x.ObjectName, "object_name").Length(500);
            Map(x => x.ObjectUpdateDate, "object_update_date");
            // CustomType with the enum makes NHibernate store the numeric value of
            // ActiveObjectType instead of the enum name.
            Map(x => x.ObjectType, "object_type").CustomType<ActiveObjectType>();
        }
    }
}
