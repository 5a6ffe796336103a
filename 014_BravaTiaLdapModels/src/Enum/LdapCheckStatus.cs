/*
 * Result of a domain check: 0 is unknown, and the other values name the failure.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum LdapCheckStatus
    {
        Unknown = 0,
        NoConnection = 1,
        InvalidDomain = 2,
        InvalidPath = 3
    }
}
