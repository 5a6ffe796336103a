using BravaTia.Ldap.Models.Interface;
using System;

namespace BravaTia.Ldap.Models.LdapModels
{
    /// <summary>
    /// Wraps a Novell attribute; the string-array constructor stores values that the getters never
    /// read.
    /// </summary>
    public class LdapAttribute : ILdapAttribute
    {
        private readonly string[] _values;
        private readonly Novell.Directory.Ldap.LdapAttribute _attribute;

        public LdapAttribute(Novell.Directory.Ldap.LdapAttribute attribute)
        {
            _attribute = attribute;
        }

        public LdapAttribute(string[] values)
        {
            _values = values;
        }

        public string[] GetStringValues()
        {
            // Built from values, or from a null attribute, both getters return empty arrays.
            return _attribute?.StringValueArray ?? Array.Empty<string>();
        }

        public byte[][] GetByteArrays()
        {
            return _attribute?.ByteValueArray ?? Array.Empty<byte[]>();
        }
    }
}
