/*
 * Contract for a directory service implementation: it exposes its DirectorySyncSettings, checks
 * connections, builds a TreeNode from a path, and looks up single objects, users or computers. It
 * extends IBaseLdapServiceImplementation, so callers set its sync type through the same reference.
 * Each user or computer lookup takes an array of names, the attribute to match them against, an
 * optional start DN, and a fillGroups flag that defaults to true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Models.Interface
{
    public interface ILdapService : IBaseLdapServiceImplementation
    {
        DirectorySyncSettings SyncSettings { get; }

        /// <summary>
        /// Check and retrieve connection params from JALDEREN Server 6.0 and above
        /// </summary>
        /// <returns></returns>
        bool CheckConnection(string path = null);

        TreeNode GetTree(string path, bool forCheck = false);

        Task<LdapElement> FindObject(string dbEntityPath);
        IEnumerable<LdapElement> FindUsers(string[] usernames, string usernameAttribute, string startDn = null, bool fillGroups = true);

        IEnumerable<LdapElement> FindComputers(string[] computerNames, string computerNameAttribute, string startDn = null, bool fillGroups = true);
    }
}
