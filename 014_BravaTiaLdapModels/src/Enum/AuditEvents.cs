namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Numbers identify recorded audit events; append new ones only.
    /// </summary>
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
    }
}
