/*
 * Maps ActiveObject to t_active_users using NHibernate mapping-by-code, loading entities directly
 * instead of as proxies.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using System;

namespace BravaTia.Ldap.Dal.Mapping
{
    public class ActiveObjectMapping : ClassMapping<ActiveObject>
    {
        public ActiveObjectMapping()
        {
            Table("t_active_users");

            Lazy(false);

            // Identity generator: the database assigns ObjectId, so the insert runs as soon as the
            // entity is saved.
            Id(x => x.ObjectId, map => map.Generator(Generators.Identity));

            Property(x => x.ObjectName, map => map.Column("object_name"));
            Property(x => x.ObjectUpdateDate, map => map.Column("object_update_date"));
            Property(x => x.ObjectType, map => map.Column("object_type"));
        }
    }
}
