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
    }
}
