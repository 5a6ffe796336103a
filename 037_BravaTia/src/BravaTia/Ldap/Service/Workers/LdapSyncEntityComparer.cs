/*
 * Two sync entities count as equal when their own entity types match and their parents' entity
 * types match; a missing entity or parent compares as a null type.
 */
using BravaTia.Ldap.Models.LdapModels;
using System.Diagnostics.CodeAnalysis;

namespace BravaTia.Ldap.Service.Workers;

public class LdapSyncEntityComparer : IEqualityComparer<LdapSyncEntity>
{
    public bool Equals(LdapSyncEntity? x, LdapSyncEntity? y)
    {
        return x.Entity?.EntityType == y.Entity?.EntityType && x.ParentLdapSyncEntity?.Entity?.EntityType == y.ParentLdapSyncEntity?.Entity?.EntityType;
    }

    public int GetHashCode([DisallowNull] LdapSyncEntity obj)
    {
        return obj.GetHashCode();
    }
}
