using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using System.Collections.Generic;
using System.Text.Json;

namespace BravaTia.Ldap.Nis
{
    public record NisUser(
        string Username,
        string Uid,
        string Gid,
        string? Gecos = null,
        string? HomeDir = null,
        string? Shell = null)
    {
        public IDictionary<string, ILdapAttribute> GetAttributes()
        {
            return new Dictionary<string, ILdapAttribute>
            {
                { JsonNamingPolicy.CamelCase.ConvertName(nameof(Username)), new NisLdapAttribute([Username]) },
                { JsonNamingPolicy.CamelCase.ConvertName(nameof(Uid)), new NisLdapAttribute([Uid]) },
                { JsonNamingPolicy.CamelCase.ConvertName(nameof(Gid)), new NisLdapAttribute([Gid]) },
                { JsonNamingPolicy.CamelCase.ConvertName(nameof(Gecos)), new NisLdapAttribute([Gecos ?? ""]) },
                { JsonNamingPolicy.CamelCase.ConvertName(nameof(HomeDir)), new NisLdapAttribute([HomeDir ?? ""]) },
                { JsonNamingPolicy.CamelCase.ConvertName(nameof(Shell)), new NisLdapAttribute([Shell ?? ""]) }
            };
        }

        public static NisUser MapInfoToUser(string info)
        {
            string[] output = info.Split(':');

            return new NisUser(output[0], output[2], output[3],
                output[4], output[5], output[6]);
        }

        public LdapElement ToLdapElement(string path, List<LdapElement>? groups = null)
            => new()
            {
                Url = path,
                Path = path,
                Attributes = GetAttributes(),
                Name = Username, 
                Groups = groups ?? new(),
            };

    }
}
