/*
 * ErrorResponse holding entity-with-sync-name DTOs in two forms: a plain list and a PaginatedList
 * page.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.DTOs.Entities;
using BravaTia.Ldap.Models.Pagination;

namespace BravaTia.Ldap.Models.Response
{
    public class LdapEntitiesResponse : ErrorResponse
    {
        public IList<LdapEntityWithSyncNameDto> LdapEntities { get; set; }

        public PaginatedList<LdapEntityWithSyncNameDto> PaginatedEntities { get; set; }
    }
}
