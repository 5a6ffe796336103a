/*
 * Splits distinguished names at their first comma that has no backslash before it, so escaped
 * commas stay inside values. GetParentsDn walks upward by calling GetParentDn repeatedly until it
 * returns empty. The two Uri helpers strip the scheme and host from a path to leave the DN.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class DistinguishedName
    {
        private DistinguishedName() { }

        public static string GetParentDn(string elementDistinguishedName)
        {
            if (string.IsNullOrEmpty(elementDistinguishedName))
            {
                return string.Empty;
            }

            var dn = elementDistinguishedName.Trim('/');
            var matchComma = Regex.Match(dn, @"(?<!\\),");
            // A single component such as DC=com has no parent and gives an empty string, which
            // ends the GetParentsDn loop. The lookbehind skips escaped commas, so CN=Smith\,
            // J,OU=Users gives OU=Users.
            if (!matchComma.Success)
            {
                return string.Empty;
            }
            if (dn.Length <= matchComma.Index + 1)
            {
                return string.Empty;
            }

            return dn.Substring(matchComma.Index + 1);
        }
        
        public static string ExtractName(string elementDistinguishedName)
        {
            if (string.IsNullOrEmpty(elementDistinguishedName))
            {
                return string.Empty;
            }

            var dn = elementDistinguishedName.Trim('/');
            var matchComma = Regex.Match(dn, @"(?<!\\),");
            // A lone component such as DC=com has no separating comma, so it yields an empty name
            // rather than com.
            if (!matchComma.Success)
            {
                return string.Empty;
            }

            // The value runs from just after the first '=' up to the separating comma, with
            // escapes kept. CN=John\, Smith,OU=x gives John\, Smith.
            var equalSymbolIndex = dn.IndexOf('=');
            var startIndex = equalSymbolIndex != -1 ? equalSymbolIndex + 1 : 0;
            
            if (dn.Length < matchComma.Index)
            {
                return  string.Empty;
            }

            return dn.Substring(startIndex, matchComma.Index - startIndex);
        }

        /// <summary>
        /// Lazily yields the ancestors, nearest first. CN=a,OU=b,DC=c gives OU=b,DC=c and then
        /// DC=c.
        /// </summary>
        public static IEnumerable<string> GetParentsDn(string elementDistinguishedName)
        {
            var parentDn = GetParentDn(elementDistinguishedName);
            while (!string.IsNullOrEmpty(parentDn))
            {
                yield return parentDn;
                parentDn = GetParentDn(parentDn);
            }
        }

        public static IEnumerable<string> GetCurrentAndParentsDn(string elementDistinguishedName)
        {
            // The element itself comes last, after all its ancestors in nearest-first order.
            return GetParentsDn(elementDistinguishedName).Concat(new[] {elementDistinguishedName});
        }

        public static string ExtractPathFromUri(string path)
        {
            // Uses the same path-stripping steps as GetLdapPath in DirectoryEntryExt, applied to a
            // raw path string.
            var ldapPrefixIndex = path.IndexOf("://", System.StringComparison.Ordinal);

            if (ldapPrefixIndex != -1)
            {
                ldapPrefixIndex += 3;
                ldapPrefixIndex = path.IndexOf('/', ldapPrefixIndex);
                if (ldapPrefixIndex == -1)
                {
                    return string.Empty;
                }

                if (path[path.Length - 1] != '/')
                {
                    return path.Substring(ldapPrefixIndex);
                }
                return path.Substring(ldapPrefixIndex, path.Length - ldapPrefixIndex - 1);
            }

            var uri = new System.Uri(path);
            return HttpUtility.UrlDecode(uri.AbsolutePath.Trim('/'));
        }

        public static string ExtractDnFromUri(string path) => (path?.IndexOf("://", System.StringComparison.Ordinal) ?? -1) is var ldapPrefixIndex && ldapPrefixIndex != -1
            ? ((path?.IndexOf('/', ldapPrefixIndex + 3) ?? -1) is var slashIndex && slashIndex != -1
                ? (path[path.Length - 1] == '/' ? path.Substring(slashIndex, path.Length - slashIndex - 1) : path.Substring(slashIndex)).Trim('/')
                : string.Empty
            ) : path?.Trim('/') ?? string.Empty;
    }
}
