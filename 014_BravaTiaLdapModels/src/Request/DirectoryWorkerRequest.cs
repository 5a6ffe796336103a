/*
 * Bundles a customer name with a list of directory entities and a list of updated-entity records.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Models.Request
{
    public class DirectoryWorkerRequest
    {
        public string CustomerName { get; set; }

        public IList<UpdatedEntities> UpdatedEntities { get; set; }

        public IList<DirectoryEntity> Entities { get; set; }
    }
}
