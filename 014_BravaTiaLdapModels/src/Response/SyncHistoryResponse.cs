/*
 * ErrorResponse holding sync job history DTOs both as a PaginatedList page and as a plain list.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.DTOs.SyncHistory;
using BravaTia.Ldap.Models.Pagination;

namespace BravaTia.Ldap.Models.Response
{
    public class SyncHistoryResponse : ErrorResponse
    {
        public PaginatedList<SyncJobHistoryDto> PaginatedSyncHistory { get; set; }

        public IList<SyncJobHistoryDto> SyncHistory { get; set; }
    }
}
