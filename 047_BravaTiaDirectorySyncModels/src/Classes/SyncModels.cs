namespace BravaTia.DirectorySyncModels.Classes
{
    // The LDAP models map their own SyncJobData, SyncDef, LdapDomain and LdapAgentConfig onto
    // these by member name (ExternalVendorsObjectsMapping); no caller reads a member of them.

    public class SyncJobData
    {
    }

    public class SyncDef
    {
    }

    public class LdapDomain
    {
    }

    public class LdapAgentConfig
    {
    }
}
