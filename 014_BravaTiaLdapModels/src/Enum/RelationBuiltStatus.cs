namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Values of the LdapSyncEntity.ShouldBeSync char flag.
    /// </summary>
    public static class RelationBuiltStatus
    {
        public const char Synced = '1';
    }
}
