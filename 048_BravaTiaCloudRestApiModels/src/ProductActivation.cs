namespace BravaTia.Cloud.RestApi.Models
{
    /// <summary>The message on the product activation topic.</summary>
    public class ProductActivationRequest
    {
        public string AccountId { get; set; }
        public CloudPortalProduct ProductType { get; set; }
    }

    /// <summary>The message sent back on the product activation status topic.</summary>
    public class ProductActivationStatusDto
    {
        public string AccountId { get; set; }
        public CloudPortalProduct ProductType { get; set; }
        public ProductActivationResultDto Status { get; set; }
    }

    public class ProductActivationResultDto
    {
        public CloudPortalActivationStatus Status { get; set; }
        public string StatusDescription { get; set; }
    }
}
