/*
 * Response wrapper that pairs a list of ActiveProduct records with an error flag.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Class
{
    public class ActiveProductsResponse
    {
        public List<ActiveProduct> ActiveProducts { get; set; }
        public bool IsError { get; set; }
    }
}
