using System;
using System.Collections.Generic;
using BravaTia.DirectorySyncModels.Enums;

namespace BravaTia.DirectorySyncModels.Classes
{
    /// <summary>One batch of changes for a customer; RequestType tells which list is filled.</summary>
    public class DsRequest
    {
        public string CustomerId { get; set; }
        public DsRequestType RequestType { get; set; }
        public List<DsEntity> DsEntities { get; set; }
        public List<DsSyncEntity> DsSyncEntities { get; set; }
        public DsAdditionalProperties DsAdditionalProperties { get; set; }
    }

    public class DsAdditionalProperties
    {
        public bool SetAsDefaultGroup { get; set; }
        public bool SetAsDefaultProject { get; set; }
        /// <summary>
        /// The sync definition's ObjectsTypeToSync (an enum of the LDAP models, which build on this
        /// assembly, so it is held as Enum here and serialized as its number).
        /// </summary>
        public Enum ObjectsTypeToSync { get; set; }
    }

    public class DsStructureResultRequest
    {
        public int JobId { get; set; }
        public DsSyncStructureResult SyncStructureResult { get; set; }
        public SyncDef Sync { get; set; }
    }

    public class DsSyncStructureResult
    {
        public List<DsEntity> NewEntities { get; set; }
        public List<DsEntity> ChangedEntities { get; set; }
        public List<DsSyncEntity> ChangedSyncEntities { get; set; }
        public List<DsSyncEntity> DeletedSyncEntities { get; set; }
        public Dictionary<string, Dictionary<string, string>> EntitiesUpdatedProperties { get; set; }
        public SyncJobData JobData { get; set; }
    }
}
