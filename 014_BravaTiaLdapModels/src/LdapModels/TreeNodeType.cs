namespace BravaTia.Ldap.Models.LdapModels
{
    /// <summary>
    /// Types of tree node.
    /// </summary>
    public enum TreeNodeType
    {
        /// <summary>
        /// The only value defined is 0.
        /// </summary>
        Okta = 0
    }
}
