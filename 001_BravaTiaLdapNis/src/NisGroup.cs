/*
 * Turns a colon-separated group line into a record and exposes it as an LDAP element.
 * MapInfoToGroup reads the name from field 0, the id from field 2 and comma-separated members from
 * field 3. ToLdapElement wraps each property in a NisLdapAttribute keyed by its camel-cased name.
 */
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Nis;

public record NisGroup(string Gid, string Name, string[] Members)
{
    public IDictionary<string, ILdapAttribute> GetAttributes() => new Dictionary<string, ILdapAttribute>
    {
        { JsonNamingPolicy.CamelCase.ConvertName(nameof(Gid)), new NisLdapAttribute([Gid]) },
        { JsonNamingPolicy.CamelCase.ConvertName(nameof(Name)), new NisLdapAttribute([Name]) },
        { JsonNamingPolicy.CamelCase.ConvertName(nameof(Members)), new NisLdapAttribute(Members ?? [])}
    };

    public static NisGroup MapInfoToGroup(string info)
    {
        var parts = info.Split(':');
        // A line with fewer than four fields throws here. For example, "staff:x:50:ann,bob" gives
        // Gid "50", Name "staff" and Members [ann, bob].
        return new NisGroup(parts[2], parts[0], ResolveMembers(parts[3]));
    }

    private static string[] ResolveMembers(string members)
    {
        // Outer trimming plus dropping empty entries turns " a,,b " into [a, b]; null or blank
        // input yields an empty array.
        var result = members?.TrimEnd()?.TrimStart()?.Split(',').Where(x => !string.IsNullOrEmpty(x))?.ToArray();
        if (result?.Any() != true)
        {
            return [];
        }
        return result;
    }

    public LdapElement ToLdapElement(string path) => new()
    {
        Url = path,
        Attributes = GetAttributes(),
        Path = path,
        Name = Name,
        Groups = new List<LdapElement>()
    };
}
