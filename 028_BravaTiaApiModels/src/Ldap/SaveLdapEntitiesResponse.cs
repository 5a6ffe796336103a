/*
 * Returns saved LDAP entities as a map from string keys to integer values.
 */
using System.Collections.Generic;
using BravaTia.ApiModels.Common.Response;

namespace BravaTia.ApiModels.Ldap
{
    public class SaveLdapEntitiesResponse : IApiResponse
    {
        public Dictionary<string, int> EntitiesMap { get; set; }
    }
}
