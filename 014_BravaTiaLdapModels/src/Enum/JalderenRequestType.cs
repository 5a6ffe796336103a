namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Numbers are sent in requests, so keep them stable.
    /// </summary>
    public enum JalderenRequestType
    {
        Error = 0,
        SaveEntities = 1,
        GetActiveObjects = 2,
        SaveLdapServiceApi = 3,
        CheckJobStatus = 4,
        GetScanResultAfterUpdate = 5,
        TestConnection = 6,
        RequestApprove = 7,
        LdapServiceGetCurrentApprovedRequest = 8,
    }
}
