/*
 * Adds a string extension that checks membership in a possibly null list.
 */
namespace BravaTia.Ldap.Nis;

public static class Helper
{
    public static bool ContainedIn(this string? source, IEnumerable<string>? list)
    {
        return !string.IsNullOrEmpty(source) && list != null && list.Contains(source);
    }
}
