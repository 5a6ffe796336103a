namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// ActiveDirectory = 0
    /// EDirectory = 1
    /// ApacheDs = 2
    /// AzureAd = 3
    /// GoogleCds = 4
    /// </summary>
    public enum LdapServerType
    {
        /// <summary>
        /// Values match the numbering in the summary above; Okta and Nis follow it.
        /// </summary>
        ActiveDirectory = 0,
        EDirectory = 1,
        ApacheDs = 2,
        AzureAd = 3,
        GoogleCds = 4,
        Okta = 5,
        Nis = 6
    }
}
