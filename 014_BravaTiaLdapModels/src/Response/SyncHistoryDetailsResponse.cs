/*
 * ErrorResponse returning sync job history stage DTOs in Stages.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.DTOs.SyncHistory;

namespace BravaTia.Ldap.Models.Response
{
    public class SyncHistoryDetailsResponse: ErrorResponse
    {
        public List<SyncJobHistoryStageDto> Stages { get; set; }
    }
}
