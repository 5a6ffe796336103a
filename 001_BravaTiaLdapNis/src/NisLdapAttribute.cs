/*
 * Holds a property's string values and returns them as strings or as UTF-8 byte arrays. A null
 * list gives empty arrays, not null.
 */
using BravaTia.Ldap.Models.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BravaTia.Ldap.Nis;

public class NisLdapAttribute : ILdapAttribute
{
    private readonly IList<string> _values;

    public NisLdapAttribute(IList<string> values)
    {
        _values = values;
    }

    /// <summary>
    /// String values of the attribute
    /// </summary>
    public string[] GetStringValues() => _values?.ToArray() ?? [];

    public byte[][] GetByteArrays() => _values?.Select(x => Encoding.UTF8.GetBytes(x)).ToArray() ?? [];
}
