namespace BravaTia.Cloud.RestApi.Models
{
    /// <summary>Activated has the value of CloudPortalActivationStatus.Done.</summary>
    public enum BravaTiaActivationStatus
    {
        Activated = 1
    }
}
