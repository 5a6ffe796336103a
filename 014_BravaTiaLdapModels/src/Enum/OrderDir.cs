/*
 * Sort direction, 1 for ascending and 2 for descending; Ascending aliases Asc.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum OrderDir
    {
        Asc = 1,
        Desc = 2,
        Ascending = Asc
    }
}
