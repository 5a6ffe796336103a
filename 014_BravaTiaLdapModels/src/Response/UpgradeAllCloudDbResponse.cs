/*
 * ErrorResponse adding SuccessMessages, initialized empty, and a SuccessStatusCode; HasError still
 * depends only on ErrorMessages.
 */
using System.Collections.Generic;
using System.Net;

namespace BravaTia.Ldap.Models.Response
{
    public class UpgradeAllCloudDbResponse : ErrorResponse
    {
        public List<string> SuccessMessages { get; set; } = new List<string>();

        public virtual HttpStatusCode SuccessStatusCode { get; set; }
    }
}
