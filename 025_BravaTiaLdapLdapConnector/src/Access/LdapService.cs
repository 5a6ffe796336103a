/*
 * Chooses one directory backend in the constructor from domain.Type and forwards every member,
 * including SyncSettings, to it unchanged. Active Directory gets MsDirectoryWorker. Azure, Google,
 * Okta and NIS get their own services. Any other type falls to NovellDirecoryWorker. Because the
 * choice is fixed at construction, changing the domain type requires a new LdapService.
 */
using NLog;
using BravaTia.Ldap.AzureAd;
using BravaTia.Ldap.DirectoryServices;
using BravaTia.Ldap.GoogleDS;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Nis;
using BravaTia.Ldap.Okta;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.LdapConnector.Access;

public class LdapService : ILdapService, IBaseLdapServiceImplementation
{
    private readonly ILdapService _ldapImplementation;

    /// <summary>
    /// Read from the backend on each access, so it reflects whatever that backend holds at that
    /// moment.
    /// </summary>
    public DirectorySyncSettings SyncSettings => _ldapImplementation.SyncSettings;

    public LdapService(ILogger log, LdapDomain domain, AgentConfigApp configApp, SyncDef ldapSyncDefinition = null)
    {
        // Types absent from this switch, such as OpenLdap, reach the default NovellDirecoryWorker.
        switch (domain.Type)
        {
            case LdapServerType.ActiveDirectory:
                _ldapImplementation = new MsDirectoryWorker(log, domain, configApp, ldapSyncDefinition);
                break;
            case LdapServerType.Azure:
                // The Azure service takes only tenant, client id and secret from the domain, not
                // the whole LdapDomain.
                AzureAdConfiguration config = new()
                {
                    TenantId = domain.TenantId,
                    ClientSecret = domain.ClientSecret,
                    ClientId = domain.ClientId
                };
                // The same 500 is passed to the Azure, Google and Okta services. NIS and the LDAP
                // workers take no such argument.
                _ldapImplementation = new AzureLdapService(config, log, configApp, ldapSyncDefinition, 500);
                break;
            case LdapServerType.Google:
                _ldapImplementation = new GoogleLdapService(configApp, domain, ldapSyncDefinition, 500);
                break;
            case LdapServerType.Okta:
                _ldapImplementation = new OktaLdapService(configApp, domain, ldapSyncDefinition, 500);
                break;
            case LdapServerType.Nis:
                _ldapImplementation = new NisLdapService(configApp, domain, ldapSyncDefinition);
                break;
            default:
                // The log is passed only to this worker, MsDirectoryWorker and the Azure service.
                // Google, Okta and NIS receive no logger.
                _ldapImplementation = new NovellDirecoryWorker(log, domain, configApp, ldapSyncDefinition);
                break;
        }
    }

    public void SetSyncType(LdapCommonSyncType syncType)
    {
        _ldapImplementation.SetSyncType(syncType);
    }

    public bool CheckConnection(string path = null)
    {
        return _ldapImplementation.CheckConnection(path);
    }

    public TreeNode GetTree(string path, bool forCheck = false)
    {
        return _ldapImplementation.GetTree(path, forCheck);
    }

    public IEnumerable<LdapElement> FindUsers(string[] usernames, string usernameAttribute, string startDn = null, bool fillGroups = true)
    {
        return _ldapImplementation.FindUsers(usernames, usernameAttribute, startDn, fillGroups);
    }

    public IEnumerable<LdapElement> FindComputers(string[] computerNames, string computerNameAttribute, string startDn = null, bool fillGroups = true)
    {
        return _ldapImplementation.FindComputers(computerNames, computerNameAttribute, startDn, fillGroups);
    }

    /// <summary>
    /// Awaits the backend and returns its result, so backend exceptions surface here.
    /// </summary>
    public async Task<LdapElement> FindObject(string dbEntityPath)
    {
        return await _ldapImplementation.FindObject(dbEntityPath);
    }
}
