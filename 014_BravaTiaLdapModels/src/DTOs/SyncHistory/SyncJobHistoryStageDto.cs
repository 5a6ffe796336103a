/*
 * One status step of a sync job, with the time it changed and any error message text.
 */
using BravaTia.Ldap.Models.Enum;
using System;

namespace BravaTia.Ldap.Models.DTOs.SyncHistory
{
    public class SyncJobHistoryStageDto
    {
        public SyncJobStatus Status { get; set; }
        public DateTime UpdateDate { get; set; }
        public string ErrorMessage { get; set; }
    }
}
