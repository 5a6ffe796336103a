/*
 * Declares per-request identity settings, of which only CloudCustomerName is settable.
 */
namespace BravaTia.Ldap.Models.Interface;

public interface ILdapServiceRequestSettings
{
    string CloudCustomerName { get; set; }
    string SaaSCustomerName { get; }
    string UserName { get; }
    string UserEmail { get; }
}
