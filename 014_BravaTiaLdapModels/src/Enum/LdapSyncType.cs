using System;

namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// How objects from Ldap will be represented in BravaTia
    /// </summary>    
    [Flags]
    public enum LdapSyncType
    {
        /// <summary>
        /// Flags start at bit 1; Default means none is set.
        /// </summary>
        Default = 0,
        NoGroup = 1 << 1,
        FlatFixGroup = 1 << 2,
        OuGroup = 1 << 3,
        SecurityGroup = 1 << 4,
        DistributionGroup = 1 << 5,
        AttributeGroup = 1 << 6,
        CustomSchemaGroup = 1 << 7,

        // The agent's names (SyncLogicFactory): Attribute picks the plain SimpleSync, FlatFix the
        // fixed group, AttributeHierarchical the attribute groups, the other four the group tree.
        Attribute = NoGroup,
        FlatFix = FlatFixGroup,
        AttributeHierarchical = AttributeGroup,
        PureHierarchical = OuGroup,
        NestedContents = SecurityGroup,
        RolesHierarchical = DistributionGroup,
        FlatHierarchical = CustomSchemaGroup
    }
}
