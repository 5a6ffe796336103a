namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// The lower case member domainDNS is kept as written; renaming it changes its text form.
    /// </summary>
    public enum LdapEntityType
    {
        SecurityGroup = 0,
        OrganizationalUnit = 1,
        DistributionGroup = 2,
        User = 3,
        Computer = 4,
        domainDNS = 5,
        VirtualGroup = 6,
        AdministrativeUnit = 7,
        Project = 8,
    }
}
