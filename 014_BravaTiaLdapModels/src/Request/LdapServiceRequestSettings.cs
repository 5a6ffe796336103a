/*
 * Reads customer and user values for each request from the current HttpContext Items, so every
 * property reflects the request being handled.
 */
using Microsoft.AspNetCore.Http;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Models.Request
{
    public class LdapServiceRequestSettings : ILdapServiceRequestSettings
    {
        public const string NoneCustomerId = "none";
        public string CloudCustomerName { get; set; } = string.Empty;
        private readonly IHttpContextAccessor _accessor;

        public LdapServiceRequestSettings(IHttpContextAccessor accessor)
        {
            _accessor = accessor;
        }

        /// <summary>
        /// Falls back to CloudCustomerName when there is no HttpContext or no cloud_customer_name
        /// item. An item that is not a string would fail the cast.
        /// </summary>
        public string SaaSCustomerName => _accessor.HttpContext?.Items["cloud_customer_name"] == null
            ? CloudCustomerName
            : (string) _accessor.HttpContext?.Items["cloud_customer_name"];
        
        /// <summary>
        /// When there is no context or no item, this property and UserEmail return an empty string
        /// rather than null.
        /// </summary>
        public string UserName => _accessor.HttpContext?.Items["user_name"] == null
            ? ""
            : (string) _accessor.HttpContext?.Items["user_name"];
        
        public string UserEmail => _accessor.HttpContext?.Items["user_email"] == null
            ? ""
            : (string) _accessor.HttpContext?.Items["user_email"];
    }
}
