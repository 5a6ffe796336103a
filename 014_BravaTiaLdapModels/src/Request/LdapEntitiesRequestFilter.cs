/*
 * Filter criteria for listing entities, each of them nullable so that it can be left unset.
 */
using System;
using System.Collections.Generic;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.Request
{
    public class LdapEntitiesRequestFilter
    {
        public int? SyncId { get; set; }
        
        public string EntityName { get; set; }
        
        public BravaTiaObjectTypes? Type { get; set; }
        
        public DateTime? SyncDateFrom { get; set; }
        
        public LdapEntitiesFilterType? ShowFilter { get; set; }
        
        public int? DomainId { get; set; }

        public string ParentName { get; set; }

        public int? AgentId { get; set; }
        
        /// <summary>
        /// A missing SyncId prints as 0 through GetValueOrDefault, while other null values print as
        /// empty text. DomainId and AgentId are left out of the output.
        /// </summary>
        public override string ToString()
        {
            return $"SyncDefId={SyncId.GetValueOrDefault()}, EntityName={EntityName}, ParentName={ParentName}, Type={Type}, SyncDateFrom={SyncDateFrom}, ShowFilter={ShowFilter}";
        }
    }
}
