/*
 * One row of sync job history: the job id, its definition id and name, the final status as text,
 * and the start and end times.
 */
using System;

namespace BravaTia.Ldap.Models.DTOs.SyncHistory
{
    public class SyncJobHistoryDto
    {
        public int JobId { get; set; }
        public int SyncDefId { get; set; }
        public string FinalStatus { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string SyncName { get; set; }
    }
}
