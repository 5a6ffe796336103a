namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// The group-based sync types, as the SyncType numbers of LdapSyncType.
    /// </summary>
    public enum LdapSyncOperation
    {
        GroupMembers = LdapSyncType.SecurityGroup,
        LdapGroupTypeBuiltIn = LdapSyncType.DistributionGroup,
        LdapGroupTypeMemberAttribute = LdapSyncType.AttributeGroup
    }
}
