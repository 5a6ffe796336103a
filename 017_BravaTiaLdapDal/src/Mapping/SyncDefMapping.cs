/*
 * Maps SyncDef to t_sync_def with eager loading; only the identity id is declared, so this mapping
 * persists no other property.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using BravaTia.Ldap.Models.SyncDefinition;
using System;

namespace BravaTia.Ldap.Dal.Mapping
{
    public class SyncDefMapping : ClassMapping<SyncDef>
    {
        public SyncDefMapping()
        {
            Table("t_sync_def");

            Lazy(false);

            Id(x => x.SyncDefId, map => map.Generator(Generators.Identity));
        }
    }

}
