namespace BravaTia.ExtPlatformService.Models.Request
{
    /// <summary>
    /// The BravaTia server address to test or save, and whether it is reached with ACL.
    /// </summary>
    public class SaveConfigRequest
    {
        public string Address { get; set; }
        public bool UseAcl { get; set; }
    }
}
