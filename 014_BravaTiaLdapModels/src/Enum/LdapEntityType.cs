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

        // The agent's (043) and the service's (037, 017) names for the types above. The agent's
        // switches name OrganizationalUnit, Organization, Container, Group and WindowsDomain apart.
        Group = SecurityGroup,
        Ou = OrganizationalUnit,
        Distribution = DistributionGroup,
        Organization = DistributionGroup,
        LocalGroup = DistributionGroup,
        Domain = domainDNS,
        WindowsDomain = domainDNS,
        /// <summary>Groups the agent makes itself (fixed flat group, attribute values).</summary>
        GroupOfNames = VirtualGroup,
        FlatFix = VirtualGroup,
        Attribute = VirtualGroup,
        Container = AdministrativeUnit,
        Named = Project,
        Qubes = Project,
    }
}
