using System;
using System.Collections.Generic;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Common.Comparers
{
    /// <summary>Entities are the same directory object when their LdapUniqueId matches, ignoring case.</summary>
    public class LdapEntityKeyComparer : IEqualityComparer<LdapEntity>
    {
        public virtual bool Equals(LdapEntity x, LdapEntity y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return string.Equals(x.LdapUniqueId, y.LdapUniqueId, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(LdapEntity obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.LdapUniqueId ?? string.Empty);
        }
    }

    /// <summary>The same object with the same data: name, types, e-mail and change date.</summary>
    public class LdapEntitiyDataComparer : LdapEntityKeyComparer
    {
        public override bool Equals(LdapEntity x, LdapEntity y)
        {
            return base.Equals(x, y) && (ReferenceEquals(x, y) ||
                   x.Name == y.Name && x.EntityType == y.EntityType && x.BravatiaObjectType == y.BravatiaObjectType &&
                   x.Email == y.Email && x.WhenChanged == y.WhenChanged);
        }
    }

    /// <summary>The same object with the same ShouldBeSync flag.</summary>
    public class LdapEntityShouldBeSyncComparer : LdapEntityKeyComparer
    {
        public override bool Equals(LdapEntity x, LdapEntity y)
        {
            return base.Equals(x, y) && (ReferenceEquals(x, y) || x.ShouldBeSync == y.ShouldBeSync);
        }
    }

    /// <summary>Relations are the same when path (ignoring case) and sync definition match.</summary>
    public class LdapSyncEntityKeyComparer : LdapBasicSyncEntitiyComparer
    {
    }

    /// <summary>The same relation with the same ShouldBeSync flag.</summary>
    public class LdapSyncEntityShouldBeSyncComparer : IEqualityComparer<LdapSyncEntity>
    {
        private static readonly LdapSyncEntityKeyComparer KeyComparer = new();

        public bool Equals(LdapSyncEntity x, LdapSyncEntity y)
        {
            return KeyComparer.Equals(x, y) && x.ShouldBeSync == y.ShouldBeSync;
        }

        public int GetHashCode(LdapSyncEntity obj)
        {
            return KeyComparer.GetHashCode(obj);
        }
    }
}
