/*
 * BaseResponse holding LdapCheck items and CheckLdapDomain results.
 */
using BravaTia.Ldap.Models.Class;
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    public class LdapCheckResponse : BaseResponse
    {
        public IList<LdapCheck> Items { get; set; }

        public IList<CheckLdapDomain> Domains { get; set; }

        public override string ToString()
        {
            // A null list renders as empty; for example, items a and b with null Domains give
            // "Items: a ; b. Domains: ".
            var itemsErr = Items != null ? string.Join(" ; ", Items) : "";
            var domainErr = Domains != null ? string.Join(" ; ", Domains) : "";
            return "Items: " + itemsErr + ". Domains: " + domainErr; ;
        }
    }
}
