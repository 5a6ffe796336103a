namespace BravaTia.Ldap.Models.LdapModels
{
    /// <summary>
    /// Types of tree node.
    /// </summary>
    public enum TreeNodeType
    {
        /// <summary>
        /// Okta is 0.
        /// </summary>
        Okta = 0,
        /// <summary>The Okta connector's root node.</summary>
        Domain = 1
    }
}
