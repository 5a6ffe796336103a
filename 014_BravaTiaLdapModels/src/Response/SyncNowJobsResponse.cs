/*
 * BaseResponse carrying SyncJobData entries in Jobs.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Models.Response
{
    public class SyncNowJobsResponse : BaseResponse
    {
        public IList<SyncJobData> Jobs { get; set; }

        public override string ToString()
        {
            // Entries are joined with ';', and a null Jobs is treated as empty, giving just "Sync
            // now jobs: ".
            return  "Sync now jobs: " + string.Join(";", Jobs ?? new List<SyncJobData>());
        }
    }
}
