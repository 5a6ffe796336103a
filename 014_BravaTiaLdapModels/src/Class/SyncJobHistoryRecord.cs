/*
 * Flat summary of one job run: job and sync definition ids, the status, start and end times, and
 * the sync name.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    public class SyncJobHistoryRecord
    {
        public int JobId { get; set; }
        public int SyncDefId { get; set; }
        public SyncJobStatus Status { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string SyncName { get; set; }
    }
}
