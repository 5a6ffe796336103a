namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// ActiveDirectory = 0
    /// EDirectory = 1
    /// ApacheDs = 2
    /// AzureAd = 3
    /// GoogleCds = 4
    /// </summary>
    public enum LdapServerType
    {
        /// <summary>
        /// Values match the numbering in the summary above; Okta and Nis follow it.
        /// </summary>
        ActiveDirectory = 0,
        EDirectory = 1,
        ApacheDs = 2,
        AzureAd = 3,
        GoogleCds = 4,
        Okta = 5,
        Nis = 6,

        // The agent (043, 025, 011) and the service (037, 017) name the server types in their own
        // words; each name below shares the value of the type whose checks it takes part in.
        /// <summary>Read through the directory entry values, with name and whenChanged (SimpleSync).</summary>
        Novell = ActiveDirectory,
        /// <summary>Novell eDirectory: a bind name must start with "cn=", groups are found by groupMembership.</summary>
        NovellLdap = EDirectory,
        E_directory = EDirectory,
        /// <summary>Standard LDAP servers (OpenLDAP's slapd): group members are read from member / uniqueMember.</summary>
        OpenLdap = ApacheDs,
        Openldap = ApacheDs,
        Ldap = ApacheDs,
        // Cloud directories: the start path may be empty (agent LdapCheckJob, service
        // LdapCheckWorker and LdapCheckValidator).
        Azure = AzureAd,
        AzureAD = AzureAd,
        OpenLdapTest = AzureAd,
        /// <summary>Google: slashes in its start paths are kept as they are (SyncJobHelper, DalSyncDef).</summary>
        Google = GoogleCds,
        GoogleApps = GoogleCds,
        GoogleCDS = GoogleCds,
        GoogleDirectory = GoogleCds,
        GoogleWs = GoogleCds,
        Workspace = GoogleCds,
        NovellOpenLdap = GoogleCds,
        SunOneDirectory = GoogleCds,
        /// <summary>Okta: "users/{login}" paths, login and email names; slashes kept as they are.</summary>
        Slapd = Okta,
        FreeIpa = Okta,
        eDirectoryAgent = Okta,
        OpenDjDirectory = Okta,
        /// <summary>NIS: "users/{name}" paths and the username attribute.</summary>
        Lldap = Nis,
        JumpCloud = Nis,
        Aws_Ec2 = Nis,
        ApacheDS = Nis
    }
}
