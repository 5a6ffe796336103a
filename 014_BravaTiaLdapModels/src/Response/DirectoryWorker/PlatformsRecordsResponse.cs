/*
 * BaseResponse whose PlatformsRecords maps each PlatformType key to an int.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Response.DirectoryWorker
{

    public class PlatformsRecordsResponse : BaseResponse
    {
        public IDictionary<PlatformType, int> PlatformsRecords { get; set; }
    }
}
