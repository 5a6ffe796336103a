using Okta.Sdk.Model;

using System;
using System.Linq;

using System.Collections.Generic;
using System.Text.Json;

using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;


namespace BravaTia.Ldap.Okta.Extensions
{
  public static class UserExtensions
  {
    /// <summary>
    /// The profile fields named in keys (any case) that have a value, with camelCase keys and one
    /// value each; lookups in the result ignore case.
    /// </summary>
    public static IDictionary<string, ILdapAttribute> GetAttributes(this User user, string[] keys)
    {
      return JsonSerializer
        .Deserialize<IDictionary<string, string>>(JsonSerializer.Serialize(user.Profile))
        .Where(kvp => kvp.Value != null && keys.Contains(kvp.Key, StringComparer.OrdinalIgnoreCase))
        .ToDictionary(kvp => JsonNamingPolicy.CamelCase.ConvertName(kvp.Key), kvp => new OktaLdapAttribute(new []{kvp.Value}) as ILdapAttribute, StringComparer.OrdinalIgnoreCase);
    }
  }
}
