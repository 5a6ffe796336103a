/*
 * ErrorResponse holding relation DTOs both as a plain list and as a PaginatedList page.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.DTOs.Entities;
using BravaTia.Ldap.Models.Pagination;

namespace BravaTia.Ldap.Models.Response
{
    public class LdapRelationsResponse : ErrorResponse
    {
        public IList<LdapRelationDto> LdapSyncEntities { get; set; }

        public PaginatedList<LdapRelationDto> PaginatedRelations { get; set; }
    }
}
