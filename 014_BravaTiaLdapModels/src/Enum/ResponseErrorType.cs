namespace BravaTia.Ldap.Models.Enum
{
    public enum ResponseErrorType
    {
        /// <summary>
        /// Numbers start at 1.
        /// </summary>
        General = 1,
        MissingJobChunks = 2,
        SyncNameAlreadyExists = 3,        
        AnotherLdapServicePendingApproval = 4,
        LdapError = General,
        /// <summary>The service reports missing chunks of a job; the agent then sends them again.</summary>
        BadRequest = MissingJobChunks,
        AlreadyExist = AnotherLdapServicePendingApproval,
        ValidationError = 5,
        SaaS = 6
    }
}
