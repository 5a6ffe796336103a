/*
 * Turns each value into an attribute=value string in input order, with no escaping. The list is
 * filled eagerly, so the input is enumerated once.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.LdapModels
{
    public static class GoogleCdsFilters
    {
        public static IEnumerable<string> MakeEqualItems(IEnumerable<string> objects, string attribute)
        {
            var attributeList = new List<string>();
            foreach (var obj in objects)
            {
                attributeList.Add($"{attribute}={obj}");
            }

            return attributeList;
        }
    }
}
