using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Common
{
    /// <summary>
    /// Base of the directory connectors: keeps the common sync type the agent sets. Connectors that
    /// list ILdapService themselves answer it with their own members; for the others (the Active
    /// Directory and Azure AD connectors) each interface call goes to the connector's public member
    /// of the same name, and FindComputers gives no elements where the connector has none.
    /// </summary>
    public abstract class BaseLdapServiceImplementation : ILdapService
    {
        public LdapCommonSyncType SyncType { get; private set; }

        public void SetSyncType(LdapCommonSyncType syncType)
        {
            SyncType = syncType;
        }

        DirectorySyncSettings ILdapService.SyncSettings => ((dynamic)this).SyncSettings;

        bool ILdapService.CheckConnection(string path) => ((dynamic)this).CheckConnection(path);

        TreeNode ILdapService.GetTree(string path, bool forCheck) => ((dynamic)this).GetTree(path, forCheck);

        Task<LdapElement> ILdapService.FindObject(string dbEntityPath) => ((dynamic)this).FindObject(dbEntityPath);

        IEnumerable<LdapElement> ILdapService.FindUsers(string[] usernames, string usernameAttribute, string startDn, bool fillGroups) =>
            ((dynamic)this).FindUsers(usernames, usernameAttribute, startDn, fillGroups);

        IEnumerable<LdapElement> ILdapService.FindComputers(string[] computerNames, string computerNameAttribute, string startDn, bool fillGroups) =>
            GetType().GetMethod(nameof(ILdapService.FindComputers)) == null
                ? Enumerable.Empty<LdapElement>()
                : ((dynamic)this).FindComputers(computerNames, computerNameAttribute, startDn, fillGroups);
    }
}
