/*
 * Reads a DirectoryEntry's relative id from its objectSid and the distinguished-name part of its
 * path. GetDn builds on GetLdapPath and trims the slash that GetLdapPath leaves at the front.
 */
using System.DirectoryServices;
using System.Security.Principal;
using System.Web;

namespace BravaTia.Ldap.Models.LdapModels
{
    public static class DirectoryEntryExt 
    {
        public static string GetRid(this DirectoryEntry directoryEntry)
        {
            // Null marks a missing or empty objectSid. An empty string is returned instead when
            // the first value is not a byte array.
            if (directoryEntry.Properties["objectSid"] == null || directoryEntry.Properties["objectSid"].Count == 0 )
            {
                return null;
            }
            if (directoryEntry.Properties["objectSid"][0] is byte[] sidBytes)
            {
                return new SecurityIdentifier(sidBytes, 0).GetObjectRid();
            }

            return string.Empty;
        }

        public static string GetDn(this DirectoryEntry directoryEntry)
        {
            return directoryEntry?.GetLdapPath()?.Trim('/');
        }

        public static string GetLdapPath(this DirectoryEntry directoryEntry)
        {
            var path = directoryEntry.Path;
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

            // Only this branch URL-decodes, and the path must parse as an absolute Uri or the
            // constructor throws.
            var uri = new System.Uri(path);
            return HttpUtility.UrlDecode(uri.AbsolutePath.Trim('/'));
        }
    }
}
