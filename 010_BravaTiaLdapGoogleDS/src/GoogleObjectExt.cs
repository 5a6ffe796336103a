using System;
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.GoogleDS
{
    public static class GoogleObjectExt
    {
        /// <summary>
        /// Keys are every public property name of T, lower-cased, plus the names in
        /// propertiesToSync. Names are de-duplicated ignoring case before lower-casing, so two names
        /// differing only in case share one key.
        /// </summary>
        public static IDictionary<string, ILdapAttribute> GetAttributes<T>(this T user, string[] propertiesToSync)
        {
            return typeof(T).GetProperties()
                .Select(x => x.Name.ToLower())
                .Concat(propertiesToSync)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToDictionary(p => p.ToLower(), x => user.GetCompositePropertyAttribute(x));
        }
    }
}
