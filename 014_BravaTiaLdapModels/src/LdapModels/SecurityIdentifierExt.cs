using System.Security.Principal;

namespace BravaTia.Ldap.Models.LdapModels
{
    public static class SecurityIdentifierExt
    {
        /// <summary>
        /// Retrieves the Object RID from a given Security Identifier.
        /// </summary>
        /// <param name="securityIdentifier">Security identifier.</param>
        public static string GetObjectRid(this SecurityIdentifier securityIdentifier)
        {
            // The RID is the text after the last dash, such as "513" from S-1-5-21-1-2-3-513.
            var lastDashIndex = securityIdentifier.Value.LastIndexOf('-');

            // Return empty as no valid RID was found.
            if (lastDashIndex == -1)
                return string.Empty;
            // Extract the RID from the end.
            return securityIdentifier.Value.Substring(lastDashIndex + 1);
        }

        /// <summary>
        /// Gets the byte array from a Security Identifier value.
        /// </summary>
        /// <param name="securityIdentifier">Security identifier.</param>
        public static byte[] GetByteValue(this SecurityIdentifier securityIdentifier)
        {
            // The buffer size comes from BinaryLength, so GetBinaryForm fills it exactly from
            // offset 0.
            var arr = new byte[securityIdentifier.BinaryLength];
            securityIdentifier.GetBinaryForm(arr, 0);
            return arr;
        }
    }
}
