/*
 * Flat view of a sync job. SyncJobMapping fills SyncDefId and SyncDefName from the job's
 * SyncDefData and copies the other members by name.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.DbProjections.SyncJobs
{
    public class SyncJobProjectionDto
    {
        public int JobId { get; set; }
        public int SyncDefId { get; set; }
        public string SyncDefName { get; set; }
        public SyncJobStatus Status { get; set; }
        public DateTime JobUpdateDate { get; set; }
    }
}
