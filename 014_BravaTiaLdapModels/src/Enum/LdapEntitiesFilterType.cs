/*
 * Which entities a listing shows: all of them, only synchronized ones, or only ignored ones.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum LdapEntitiesFilterType
    {
        All = 1,
        Synchronized = 2,
        Ignored = 3
    }
}
