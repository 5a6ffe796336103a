/*
 * Numeric codes for audited events. The later names alias the earlier codes, and new events
 * continue from 9 to 15.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum AuditEvents
    {
        AgentUpdate = 0,
        AgentDelete = 1,
        DomainCreate = 2,
        DomainUpdate = 3,
        DomainDelete = 4,
        EntitiesRelationsAllDelete = 5,
        DssConfigChanged = 6,
        DssDbConfigChanged = 7,
        UploadCertificate = 8,
        // The service's names for the events above.
        AgentUpdated = AgentUpdate,
        AgentDeleted = AgentDelete,
        LdapDomainCreate = DomainCreate,
        LdapDomainUpdate = DomainUpdate,
        LdapDomainDelete = DomainDelete,
        DssEntitiesAndRelationsDeletedFromDss = EntitiesRelationsAllDelete,
        DssConfigurationChanged = DssConfigChanged,
        DssCertificateUploaded = UploadCertificate,
        /// <summary>
        /// From here on each code is a distinct event. AgentUpdated2 (14) is separate from
        /// AgentUpdated, which equals 0.
        /// </summary>
        AgentCreated = 9,
        NewAgentCreated = 10,
        AgentSyncsUpdated = 11,
        AgentGetConfiguration = 12,
        AgentPostStatistics = 13,
        AgentUpdated2 = 14,
        AgentAlert = 15,
    }
}
