/*
 * Builds LDAP search filter strings in prefix notation, escaping values and attribute names with
 * EscapeLdapFilter. Group filters match members by DN. The MakeFilter variants OR together one
 * equality test per value, and byte values are written as backslash hex.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BravaTia.Ldap.Models.LdapModels
{
    public static class LdapFilters
    {
        public const string OnlyContainer =
            "(&(!(objectClass=user))(!(objectClass=computer))(!(objectClass=organizationalPerson))(!(objectClass=person))(!(objectClass=inetOrgPerson)))";

        public static string OnlyContainersInGroup(string groupDn)
        {
            // Uses the same exclusions as OnlyContainer plus a memberOf test, so only members of
            // the group that are not user, computer or person entries match.
            return
                "(&(!(objectClass=user))(!(objectClass=computer))(!(objectClass=organizationalPerson))(!(objectClass=person))(!(objectClass=inetOrgPerson))(memberOf=" +
                EscapeLdapFilter(groupDn) + "))";
        }

        public static string ChildrenOfGroup(string rid, string dn)
        {
            // With a rid, members whose primaryGroupID equals it also match, because in Active
            // Directory the primary group is held there rather than in memberOf. For example, rid
            // 1105 and DN CN=G give (|(memberOf=CN=G)(primaryGroupID=1105)).
            if (!string.IsNullOrEmpty(rid))
            {
                return "(|(memberOf=" + EscapeLdapFilter(dn) + ")(primaryGroupID=" + EscapeLdapFilter(rid) + "))";
            }
            return "(memberOf=" + EscapeLdapFilter(dn) + ")";
        }
        
        public static string EDirectoryChildrenOfGroup(string dn)
        {
            return "(groupMembership=" + EscapeLdapFilter(dn) + ")";
        }

        public static string MakeFilter(IEnumerable<string> elementValues, IEnumerable<string> objectClasses, string searchField)
        {
            // With values the result is (&(|(objectClass=a)(objectClass=b))(|(cn=x)(cn=y))). With
            // no values only the objectClass OR is returned, e.g. (|(objectClass=a)).
            if (elementValues.Any())
            {
                return
                    "(&(|" +
                    string.Join("", objectClasses.Select(c => "(objectClass=" + EscapeLdapFilter(c) + ")")) +
                    ")(|" +
                    string.Join("", elementValues.Select(e => "(" + EscapeLdapFilter(searchField) + "=" + EscapeLdapFilter(e) + ")")) +
                    "))";
            }
            return
                "(|" +
                string.Join("", objectClasses.Select(c => "(objectClass=" + EscapeLdapFilter(c) + ")")) +
                ")";
        }

        public static string MakeFilter<T>(IEnumerable<T> elementValues, string searchField, System.Func<T, string> mapper, bool escaped = true)
        {
            // The field name is always escaped. The escaped flag covers only the mapped values, so
            // mappers that already produce filter text pass false to avoid escaping twice. An
            // empty input gives (|).
            return
                "(|" +
                string.Join("", elementValues.Select(mapper).Select(e => "(" + EscapeLdapFilter(searchField) + "=" + (escaped ? EscapeLdapFilter(e) : e) + ")")) +
                ")";
        }

        public static string MakeStringFilter(IEnumerable<string> elementValues, string searchField)
        {
            // Escaping happens in the mapper, so a*b becomes a\2ab once. Escaping it again would
            // turn the backslash into \5c.
            return MakeFilter(elementValues, searchField, EscapeLdapFilter, false);
        }

        public static string MakeBinaryFilter(IEnumerable<byte[]> attributeValues, string attributeName)
        {
            // Hex escapes must reach the filter untouched, so their backslashes are not escaped a
            // second time.
            return MakeFilter(attributeValues, attributeName, ToLdapBinaryData, false);
        }

        private static string EscapeLdapFilter(string searchFilter)
        {
            // Each character is examined once, so backslashes added here are never escaped again.
            // a(b)* gives a\28b\29\2a, and '/' becomes \2f as well.
            var escapedFilter = new StringBuilder();
            foreach (var c in searchFilter)
            {
                switch (c)
                {
                    case '\\':
                        escapedFilter.Append("\\5c");
                        break;
                    case '*':
                        escapedFilter.Append("\\2a");
                        break;
                    case '(':
                        escapedFilter.Append("\\28");
                        break;
                    case ')':
                        escapedFilter.Append("\\29");
                        break;
                    case '\0':
                        escapedFilter.Append("\\00");
                        break;
                    case '/':
                        escapedFilter.Append("\\2f");
                        break;
                    default:
                        escapedFilter.Append(c);
                        break;
                }
            }
            return escapedFilter.ToString();
        }

        private static string ToLdapBinaryData(byte[] bytes)
        {
            // Writes each byte as a backslash and two lowercase hex digits, so bytes 0x01 and 0xAB
            // give \01\ab. An empty array gives an empty string.
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                hex.AppendFormat(@"\{0:x2}", b);
            }
            return hex.ToString();
        }
    }
}
