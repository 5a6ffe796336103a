/*
 * Turns an Okta group's profile into LDAP attributes: the profile is serialized to JSON, read back
 * as a string-to-string dictionary, and each key is camel-cased with its value wrapped as a
 * single-valued OktaLdapAttribute.
 */
using Okta.Sdk.Model;

using System.Linq;

using System.Collections.Generic;
using System.Text.Json;

using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;


namespace BravaTia.Ldap.Okta.Extensions
{
  public static class GroupExtensions
  {
    public static IDictionary<string, ILdapAttribute> GetAttributes(this Group group, IEnumerable<string> keys)
    {
      return JsonSerializer
        .Deserialize<IDictionary<string, string>>(JsonSerializer.Serialize(group.Profile))
        .ToDictionary(kvp => JsonNamingPolicy.CamelCase.ConvertName(kvp.Key), kvp => new OktaLdapAttribute(new []{kvp.Value}) as ILdapAttribute);
    }
  }
}
