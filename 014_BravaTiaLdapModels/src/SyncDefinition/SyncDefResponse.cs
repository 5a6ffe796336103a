/*
 * Response shapes for sync definitions. SyncDefListResponse can carry SyncDef entities, read DTOs,
 * export DTOs or a paginated page, and SyncDefResponse carries one GetSyncDefDto; both inherit
 * their errors from ErrorResponse.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.SyncDefinition
{
    public class SyncDefListResponse : ErrorResponse
    {
        public IList<SyncDef> Items { get; set; }

        public ICollection<GetSyncDefDto> ItemDtos { get; set; }

        public ICollection<ExportSyncDefDto> ExportItemDtos { get; set; }
        
        public PaginatedList<GetSyncDefDto> PaginatedItems { get; set; }
    }

    public class SyncDefResponse : ErrorResponse
    {
        public GetSyncDefDto Sync { get; set; }
    }
}
