/*
 * Response wrapper that pairs a list of string ids with an error flag.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Class
{
    public class MasterIdResponse
    {
        public List<string> MasterIds { get; set; }
        public bool IsError { get; set; }
    }
}
