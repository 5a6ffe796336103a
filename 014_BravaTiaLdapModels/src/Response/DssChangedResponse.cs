/*
 * ErrorResponse carrying SameGuid and Approved flags plus a Guid string.
 */
namespace BravaTia.Ldap.Models.Response
{
    public class DssChangedResponse : ErrorResponse
    {
        public bool SameGuid { get; set; }

        /// <summary>
        /// New guid.
        /// </summary>
        public string Guid { get; set; }

        public bool Approved { get; set; }
    }
}
