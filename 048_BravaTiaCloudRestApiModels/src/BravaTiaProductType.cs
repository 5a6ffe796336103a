/*
 * Product kinds with fixed, non-contiguous numbers: 1, 4 and 5.
 */
namespace BravaTia.Cloud.RestApi.Models
{
    public enum BravaTiaProductType
    {
        BravaTiaServer = 1,
        LDAPConnector = 4,
        DSSAPI = 5
    }
}
