/*
 * Reads one value from an ILdapAttribute by taking the last entry of its string or byte arrays.
 * The result is null when the array is empty.
 */
using BravaTia.Ldap.Models.Interface;
using System.Linq;

namespace BravaTia.Ldap.Models.LdapModels
{
    public static class LdapAttributeExt
    {
        public static string GetStringValue(this ILdapAttribute attribute)
        {
            return attribute.GetStringValues().LastOrDefault();
        }

        public static byte[] GetByteArrayValue(this ILdapAttribute attribute)
        {
            return attribute.GetByteArrays().LastOrDefault();
        }
    }
}
