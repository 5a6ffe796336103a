namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Named values of SyncDef.SyncType, which holds the raw LdapSyncType number, so they are
    /// compared with it as ints.
    /// </summary>
    public static class SyncType
    {
        /// <summary>One fixed group holds every object, so no wrapper group is kept.</summary>
        public const int GroupWrapperFixGroups = (int)LdapSyncType.FlatFixGroup;
    }
}
