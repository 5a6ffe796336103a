/*
 * Approval request that carries a guid, a URL, an approved flag and an optional start time.
 */
using System;

namespace BravaTia.Ldap.Models.Request
{
    public class LdapServiceApproveRequest
    {
        public string Guid { get; set; }

        public string Url { get; set; }

        public bool Approved { get; set; }

        public int? StartTime { get; set; }

        /// <summary>
        /// Only Guid and Url appear in the output.
        /// </summary>
        public override string ToString()
        {
            return $"Guid={Guid}, Url={Url}";
        }
    }
}
