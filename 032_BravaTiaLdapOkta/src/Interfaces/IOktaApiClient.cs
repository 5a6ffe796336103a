/*
 * Declares asynchronous Okta reads over the SDK's User and Group models: a connection check, paged
 * lists of all users, of all groups and of a group's members, single lookups by name, a user's
 * groups, and a batch lookup by usernames.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Okta.Sdk.Model;

namespace BravaTia.Ldap.Okta.Interfaces
{
    public interface IOktaApiClient
    {
        Task<bool> CheckConnection();
        Task<IEnumerable<User>> GetAllUsers(int pageSize, IEnumerable<string> propertiesToSync);
        Task<IEnumerable<Group>> GetAllGroups(int pageSize);
        Task<IEnumerable<User>> GetUsersByGroup(string groupId, int pageSize);
        Task<Group> GetGroupByName(string groupName);
        Task<User> FindUserByName(string username);
        Task<IEnumerable<Group>> GetUserGroups(User user);
        Task<IEnumerable<User>> FindUsersByName(IEnumerable<string> usernames);
    }
}
