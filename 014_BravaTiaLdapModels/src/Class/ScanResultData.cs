/*
 * One chunk of a job's scan data, stored as a string and numbered by ChunkNumber within its
 * SyncJobData.
 */
namespace BravaTia.Ldap.Models.Class
{
    public class ScanResultData
    {
        public virtual int Id { get; set; }
        public virtual SyncJobData Job { get; set; }
        public virtual string ScanData { get; set; }
        public virtual int ChunkNumber { get; set; }
    }
}
