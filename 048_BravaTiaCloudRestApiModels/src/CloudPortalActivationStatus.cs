/*
 * Cloud portal activation states, with explicit values zero to two.
 */
namespace BravaTia.Cloud.RestApi.Models
{
    public enum CloudPortalActivationStatus
    {
        Pending = 0,
        Done = 1,
        Failed = 2
    }
}
