/*
 * Declares synchronous directory access: a connectivity check whose path is optional, and a tree
 * read for a given path.
 */
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Models.Interface.AgentWorkers;

public interface IDirectoryWorker
{
    bool CheckConnection(string path = null);
    TreeNode GetTree(string path);
}
