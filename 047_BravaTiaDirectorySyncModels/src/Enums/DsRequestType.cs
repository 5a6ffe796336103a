namespace BravaTia.DirectorySyncModels.Enums
{
    /// <summary>
    /// What a DsRequest carries. The directory-sync topic and the LDAP connector topic use
    /// different words for the same four kinds of change, so each pair shares one value.
    /// </summary>
    public enum DsRequestType
    {
        NewEntities = 1,
        AddNewEntities = NewEntities,
        ChangedEntities = 2,
        UpdateExistingEntities = ChangedEntities,
        ChangedSyncEntities = 3,
        UpdateSyncEntities = ChangedSyncEntities,
        DeletedSyncEntities = 4,
        DeleteSyncEntities = DeletedSyncEntities
    }
}
