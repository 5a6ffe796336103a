/*
 * Which objects a sync takes: all objects, objects from OUs, or objects from a security group. The
 * later names alias these three values, 0, 1 and 2.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum LdapSyncObjectMembership
    {
        AllObjects = 0,
        ObjectsFromOUs = 1,
        ObjectsFromSecurityGroup = 2,
        All = AllObjects,
        /// <summary>
        /// Equals AllObjects (0), so by value it is not limited to users.
        /// </summary>
        Users = AllObjects,
        /// <summary>Objects under the start node only.</summary>
        OrganizationUnitOnly = ObjectsFromOUs,
        BaseDn = ObjectsFromOUs,
        OnlyInTreeNode = ObjectsFromOUs,
        WithoutGroup = ObjectsFromOUs,
        GroupOnly = ObjectsFromSecurityGroup
    }
}
