/*
 * Wraps a list of strings as an attribute, giving its values as a string array or as each value's
 * UTF-8 bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class OktaLdapAttribute: ILdapAttribute
    {
        private IList<string> _values;

        public OktaLdapAttribute(IList<string> values)
        {
            _values = values;
        }

        public string[] GetStringValues()
        {
            // The list is copied into a new array.
            return _values.ToArray();
        }

        public byte[][] GetByteArrays()
        {
            return _values.Select(x => Encoding.UTF8.GetBytes(x)).ToArray();
        }
    }
}
