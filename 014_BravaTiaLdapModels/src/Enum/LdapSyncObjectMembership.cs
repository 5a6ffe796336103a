namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Which objects a sync includes.
    /// </summary>
    public enum LdapSyncObjectMembership
    {
        AllObjects = 0,
        ObjectsFromOUs = 1,
        ObjectsFromSecurityGroup = 2
    }
}
