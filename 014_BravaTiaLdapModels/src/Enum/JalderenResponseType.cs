/*
 * Response type codes with fixed, non-consecutive values: 27 for an error and 624 to 626.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum JalderenResponseType
    {   
        Error = 27,
        LdapSaveEntitiesResponse = 624,
        LdapGetActiveObjectsResponse = 625,
        LdapSaveServiceConfigResponse = 626,
    }
}
