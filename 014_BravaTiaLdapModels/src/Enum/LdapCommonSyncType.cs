namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Common sync types used for all LDAP server variations and schemas
    /// </summary> 
    public enum LdapCommonSyncType
    {
        /// <summary>
        /// Single bits starting at bit 1, so 1 itself is never used.
        /// </summary>
        None = 0,
        NoContainer = 1 << 1,
        Flat = 1 << 2,
        Attribute = 1 << 3,
        OuGroup = 1 << 4,
        SecurityGroup = 1 << 5,
        DistributionGroup = 1 << 6,
        /// <summary>
        /// Combines all group kinds except NoContainer.
        /// </summary>
        CustomSchemaGroup = Flat | OuGroup | SecurityGroup | DistributionGroup | Attribute,

        // The agent's names (GroupSync, UsersOnlyGroupSync), matching those of LdapSyncType.
        FlatFix = Flat,
        AttributeHierarchical = Attribute,
        PureHierarchical = OuGroup,
        OrganizationUnit = OuGroup,
        NestedContents = SecurityGroup,
        Group = SecurityGroup,
        RolesHierarchical = DistributionGroup,
        FlatHierarchical = CustomSchemaGroup,
        /// <summary>No group sync type converts to these two.</summary>
        Users = 1 << 7,
        Computers = 1 << 8,
    }
}
