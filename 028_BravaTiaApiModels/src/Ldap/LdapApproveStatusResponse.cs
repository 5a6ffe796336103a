/*
 * Reports an LDAP approval state with its identifier, URL and start time, and serializes itself to
 * JSON.
 */
using Newtonsoft.Json;
using BravaTia.ApiModels.Common.Response;

namespace BravaTia.ApiModels.Ldap
{
    public class LdapApproveStatusResponse : IApiResponse
    {
        public string Guid { get; set; }
        public string Url { get; set; }
        public bool Approved { get; set; }
        /// <summary>
        /// Nullable, so an unset start time stays null.
        /// </summary>
        public int? StartTime { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
