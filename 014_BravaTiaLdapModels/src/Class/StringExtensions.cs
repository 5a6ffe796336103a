/*
 * Truncate keeps at most maxLength characters of a string.
 */
namespace BravaTia.Ldap.Models.Class
{
    public static class StringExtensions
    {
        public static string Truncate(this string str, int maxLength) {
            // For null input, str?.Length is null, and null > maxLength is false, so the method
            // returns null unchanged; "abcdef" with a maxLength of 3 gives "abc".
            return str?.Length > maxLength ? str.Substring(0, maxLength) : str;
        }
    }
}
