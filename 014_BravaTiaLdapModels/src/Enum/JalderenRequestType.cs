/*
 * Numeric request type codes from 0 to 9. The aliases reuse codes 1, 2, 4, 7 and 8.
 */
namespace BravaTia.Ldap.Models.Enum
{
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
        // The service's names for the requests above.
        SaveLdapStructure = SaveEntities,
        ActiveObjectsRequest = GetActiveObjects,
        JobStatus = CheckJobStatus,
        JalderenApprove = RequestApprove,
        GetApprovedDssInfo = LdapServiceGetCurrentApprovedRequest,
        /// <summary>
        /// A new code, 9, not an alias of SaveEntities, even though it sits among the aliases.
        /// </summary>
        SaveStructureResult = 9,
    }
}
