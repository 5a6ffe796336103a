/*
 * Flags for project sync types. Each type is a single bit from 1 << 1 upward, so types can be
 * combined with |; bit 0 is unused and NoProject is 0.
 */
using System;

namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Project sync types.
    /// </summary>    
    [Flags]
    public enum LdapProjectSyncType
    {
        NoProject = 0,
        FlatFixProject = 1 << 1,
        AttributeProject = 1 << 2,
        OuGroup = 1 << 3,
        SecurityGroup = 1 << 4,
        DistributionGroup = 1 << 5,
        CustomSchemaGroup = 1 << 6,

        // The agent's names (SyncLogicFactory.CreateProjectSyncLogic).
        FlatFix = FlatFixProject,
        Attribute = AttributeProject,
        PureHierarchical = OuGroup,
        NestedContents = SecurityGroup,
        /// <summary>
        /// Aliases DistributionGroup (1 &lt;&lt; 5), not AttributeProject.
        /// </summary>
        AttributeHierarchical = DistributionGroup,
        FlatHierarchical = CustomSchemaGroup,
    }
}
