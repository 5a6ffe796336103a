using BravaTia.Ldap.Models.Interface;
using System;
using System.Text;

namespace BravaTia.Ldap.Models.LdapModels
{
    /// <summary>
    /// Wraps a Novell attribute, or a plain array of string values given to the string-array
    /// constructor.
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
            // Built from a null attribute or null values, both getters return empty arrays.
            return _attribute?.StringValueArray ?? _values ?? Array.Empty<string>();
        }

        public byte[][] GetByteArrays()
        {
            return _attribute?.ByteValueArray
                ?? (_values == null ? Array.Empty<byte[]>() : Array.ConvertAll(_values, v => Encoding.UTF8.GetBytes(v)));
        }
    }
}
