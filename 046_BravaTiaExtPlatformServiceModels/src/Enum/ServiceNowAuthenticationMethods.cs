/*
 * BasicAuthentication is an alias of Basic, so both are zero; OAuth2 is one.
 */
namespace BravaTia.ExtPlatformService.Models.Enum
{
    public enum ServiceNowAuthenticationMethods
    {
        Basic = 0,
        BasicAuthentication = Basic,
        OAuth2 = 1
    }
}
