/*
 * Declares the asynchronous operations of a NIS directory client: a connection check, user and
 * group reads, membership lookups in both directions and a hierarchy read, plus two enums that
 * classify results.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface;
using Renci.SshNet.Common;
using Renci.SshNet;

namespace BravaTia.Ldap.Nis
{
    public interface INisClient
    {
        Task<bool> CheckConnection();
        /// <summary>
        /// The result is typed object and comes paired with a PathType, so callers have to cast it
        /// themselves; startPath defaults to null.
        /// </summary>
        Task<(object result, PathType pathType)> GetHierarchy(string? startPath = null);
        Task<List<NisUser>> GetUsersByGroup(string groupName);
        Task<List<NisGroup>> GetGroups();
        Task<List<NisUser>> GetUsers();
        Task<(List<NisUser> users, List<NisGroup> groups)> GetUsersAndGroups();
        Task<NisUser> GetUserByName(string name);
        Task<NisGroup> GetGroupByName(string name);
        Task<List<NisGroup>> GetGroupsByUser(string userName);
    }

    public enum NisEntityType
    {
        User,
        Group
    }

    public enum PathType
    {
        OneUser,
        OneGroup,
        AllUsers,
        AllGroups,
        FullTree
    }
}
