namespace BravaTia.Cloud.RestApi.Models
{
    /// <summary>
    /// The cloud portal's products; the same numbers as BravaTiaProductType, as both are compared
    /// with ActiveProduct.ProductType.
    /// </summary>
    public enum CloudPortalProduct
    {
        Named = 1,
        Concurrent = 2,
        ONE = 3,
        Ldap = 4,
        Wan = 5,
        Chat = 6
    }
}
