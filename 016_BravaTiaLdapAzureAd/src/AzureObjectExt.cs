/*
 * Turns any object into a case-insensitive map of lower-cased attribute names. It reflects on the
 * compile-time type's public string and int properties, then adds extra property names.
 */
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.AzureAd
{
    public static class AzureObjectExt
    {
        public static IDictionary<string, ILdapAttribute> GetAttributes<T>(this T user, string[]? additionalProperties)
        {
            // Uses typeof(T), not the runtime type. Extra names that match a property name,
            // ignoring case, are read only once.
            return typeof(T).GetProperties()
                .Where(p =>
                    p.PropertyType == typeof(string) ||
                    p.PropertyType == typeof(int) ||
                    p.PropertyType == typeof(int?))
                .Select(x => x.Name)
                .Concat(additionalProperties ?? Array.Empty<string>())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    p => p.ToLower(),
                    p => user.GetCompositePropertyAttribute(p),
                    StringComparer.OrdinalIgnoreCase
                );
        }
    }
}
