/*
 * Data record for one product, with a string id, a name, and numeric type and activation codes.
 */
namespace BravaTia.Ldap.Models.Class
{
    public class ActiveProduct
    {
        public string Id { get; set; }
        public string ProductName { get; set; }
        public int ProductType { get; set; }
        public int ActivationStatus { get; set; }
    }
}
