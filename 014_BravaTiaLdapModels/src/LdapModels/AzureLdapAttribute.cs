/*
 * Wraps one string as an ILdapAttribute. A null value is stored as empty, string reads strip
 * leading and trailing '#' characters, and byte reads return a single empty array.
 */
using BravaTia.Ldap.Models.Interface;
using System;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class AzureLdapAttribute : ILdapAttribute
    {
        private readonly string _value;

        public AzureLdapAttribute(string value)
        {
            _value = value ?? string.Empty;
        }

        public string[] GetStringValues()
        {
            return new[] { _value.Trim('#') };
        }

        public byte[][] GetByteArrays()
        {
            return new[] { new byte[0] };
        }
    }
}
