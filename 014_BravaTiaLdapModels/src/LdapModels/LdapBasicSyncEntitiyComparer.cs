/*
 * Treats two sync entities as equal when their paths match ignoring case and their sync definition
 * ids match. Hashing only the path stays consistent, because equal entities always have equal
 * paths.
 */
using System;
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class LdapBasicSyncEntitiyComparer : IEqualityComparer<LdapSyncEntity>
    {
        public bool Equals(LdapSyncEntity x, LdapSyncEntity y)
        {
            return x.Path.Equals(y.Path, StringComparison.OrdinalIgnoreCase) && x.LdapSyncDef.SyncDefId == y.LdapSyncDef.SyncDefId;
        }

        public int GetHashCode(LdapSyncEntity obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Path);
        }
    }
}
