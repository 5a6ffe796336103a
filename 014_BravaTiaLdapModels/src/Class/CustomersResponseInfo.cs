/*
 * Response wrapper that pairs a list of CloudAccount records with an error flag.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Class
{
    public class CustomersResponseInfo
    {
        public List<CloudAccount> CloudAccounts { get; set; }
        public bool IsError { get; set; }
    }
}
