/*
 * Builds a filter that matches an attribute against any of the listed values.
 */
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.Models.LdapModels
{
	public static class AzureAdFilters
	{
        private static string EscapeFilter(string source)
        {
            return source.Replace("'", "''").Replace("#", "%23").Replace("&", "%26");
        }

		public static string Make(string attribute, IEnumerable<string> values)
		{
            // Attribute mail with values a and b'c gives mail eq 'a' or mail eq 'b''c'. An empty
            // value list gives an empty string.
            return string.Join(" or ", values.Select(v => $"{attribute} eq '{EscapeFilter(v)}'"));
		}
	}
}
