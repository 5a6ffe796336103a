/*
 * Serves Okta users and groups through the LDAP service interface: a browsable tree of TreeNodes,
 * single lookups by path, and batch user searches that can attach each user's groups. All Okta
 * access goes through one OktaApiClient, and the synchronous methods block on its tasks with
 * GetAwaiter().GetResult(). Entities are addressed by paths that MakePath writes as users/<login>
 * or groups/<name> and ParseStartNodePath reads back. User attributes are read with the sync
 * definition's PropertiesToSync, group attributes with the keys of SyncSettings' custom attribute
 * mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Okta.Sdk.Model;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Okta.Extensions;

namespace BravaTia.Ldap.Okta
{
    public class OktaLdapService : BaseLdapServiceImplementation, BravaTia.Ldap.Models.Interface.ILdapService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly OktaApiClient _oktaApiClient;
        private readonly AgentConfigApp _agentConfig;
        private readonly SyncDef _syncDef;

        /// <summary>
        /// Page size for every list call made through _oktaApiClient; 500 unless the constructor
        /// gets another value.
        /// </summary>
        private readonly int _pageSize;
        
        /// <summary>
        /// Path of the root node GetTree returns for an empty path.
        /// </summary>
        private readonly string _rootGroupsDn;
        /// <summary>
        /// User properties passed to User.GetAttributes; empty when no sync definition is given.
        /// </summary>
        private readonly string[] _propertiesToSync;
        public DirectorySyncSettings SyncSettings { get; }

        public OktaLdapService(AgentConfigApp agentConfig, LdapDomain domain, SyncDef syncDef, int pageSize = 500)
        {
            SyncSettings = new OktaSyncSettings();
            _agentConfig = agentConfig;
            _syncDef =  syncDef;
            _pageSize = pageSize;
            _rootGroupsDn = "groups/OktaRoot";
            _propertiesToSync = _syncDef?.PropertiesToSync ?? new string[] { };
            try
            {
                // The domain's ClientSecret is passed as the client's JSON web key; a failure here
                // is logged and rethrown.
                _oktaApiClient = new OktaApiClient(
                    domain.DomainName,
                    domain.ClientId,
                    domain.ClientSecret
                );
            }
            catch (System.Exception e)
            {
                Logger.Error(e, "Failed deserializing okta credentials and initializing the API client");
                throw;
            }
        }

        public bool CheckConnection(string path = null)
        {
            // With a path, a connection means FindObject found the entity; its failures surface as
            // exceptions rather than false.
            if (string.IsNullOrEmpty(path))
            {
                return _oktaApiClient.CheckConnection().GetAwaiter().GetResult();
            }

            var entity =  FindObject(path).GetAwaiter().GetResult();
            
            return entity is not null;
        }

        public TreeNode GetTree(string path, bool forCheck = false)
        {
            if (string.IsNullOrEmpty(path))
            {
                // Both list requests start here, before the node is built; the children function
                // only waits for them, so users are fetched even when they are not listed.
                var allGroupsRequest = _oktaApiClient.GetAllGroups(_pageSize);
                var allUsersRequest = _oktaApiClient.GetAllUsers(_pageSize, new List<string>());

                var customAttributes = new Dictionary<string, ILdapAttribute>();

                var subNodes = new Func<IEnumerable<TreeNode>>(() =>
                {
                    var groupTreeNodes = allGroupsRequest.GetAwaiter().GetResult().Select(MapGroup);

                    var objects = new List<TreeNode>();
                    // Top-level users are listed only when CreateGroupFromStartNode is '1'; a null
                    // _syncDef lists no top-level users.
                    if (_syncDef?.CreateGroupFromStartNode == '1')
                    {
                        var allUsers = allUsersRequest.GetAwaiter().GetResult();
                        var usersNodes = allUsers.Select(MapUser);
                        objects.AddRange(usersNodes);
                    }
                    
                    // Users, when listed, come before groups among the root's children.
                    objects.AddRange(groupTreeNodes);
                    return objects;
                });

                // The root node carries no attributes; its children come from subNodes when that
                // function runs.
                return new TreeNode(_rootGroupsDn, customAttributes, subNodes, TreeNodeType.Domain);
            }
            
            // A path such as users/jane or groups/Sales maps to that single user or group node.
            var (type, entityName) = ParseStartNodePath(path);
           
            switch (type)
            {
                case OktaEntityType.User:
                {
                    var userRequest = _oktaApiClient.FindUserByName(entityName);
                    var user = userRequest.GetAwaiter().GetResult();
                    
                    return MapUser(user);
                }
                case OktaEntityType.Group:
                {
                    var groupRequest = _oktaApiClient.GetGroupByName(entityName);
                    var group = groupRequest.GetAwaiter().GetResult();
                    return MapGroup(group);
                }
            }

            throw new OktaException($"GetTree failed for Okta");
        }

        public async Task<LdapElement> FindObject(string dbEntityPath)
        {
            // Path format errors are thrown here, outside the try, as plain exceptions; any
            // failure in the lookup is rethrown as OktaException with the original message.
            var (type, entityName) = ParseStartNodePath(dbEntityPath);

            try
            {
                switch (type)
                {
                    case OktaEntityType.User:
                    {
                        var user = await _oktaApiClient.FindUserByName(entityName);
                        return MapUserToLdapElement(user, string.Empty);
                    }
                    case OktaEntityType.Group:
                    {
                        var group = await _oktaApiClient.GetGroupByName(entityName);
                        return MapGroupToLdapElement(group, string.Empty);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new OktaException($"Could not find object {dbEntityPath}. Error: {ex.Message}");
            }

            throw new OktaException($"Could not find object {dbEntityPath}");
        }

        public IEnumerable<LdapElement> FindUsers(string[] usernames, string usernameAttribute, string startDn = null, bool fillGroups = true)
        {
            // Names are removed from a copy, so the array being iterated stays unchanged; each
            // duplicate occurrence is removed in turn.
            var usernamesList = new List<string>(usernames);
            foreach(var username in usernames) 
            {
                // Names containing a quote or backslash are dropped.
                if (OktaUnsupportedSymbols.Symbols.Any(symbol => username.Contains(symbol)))
                {
                    Logger.Warn($"Ignoring user '{username}' due to unsupported characters by Okta({string.Join(",", OktaUnsupportedSymbols.Symbols)})");
                    usernamesList.Remove(username);
                }
            }

            var result = new List<LdapElement>();

            // Each batch of names becomes one FindUsersByName request; names with no matching user
            // are simply absent from the result.
            var batchSize = Convert.ToInt32(_agentConfig.OktaUserBatchSize);
            foreach (var userBatch in usernamesList.Batch(batchSize))
            {
                var users = _oktaApiClient.FindUsersByName(userBatch).GetAwaiter().GetResult();

                // Keys are the User objects, values their LdapElement mapped with
                // usernameAttribute.
                var usersDictionary = users.ToDictionary(k => k, v => MapToLdapElement(v, usernameAttribute));

                if (fillGroups)
                {
                    // Up to 10 group lookups run at once; each writes only the Groups of its own
                    // element.
                    Parallel.ForEach(usersDictionary, new ParallelOptions { MaxDegreeOfParallelism = 10 }, item =>
                    {
                        var userGroups = _oktaApiClient.GetUserGroups(item.Key).GetAwaiter().GetResult();
                        var groupsList = userGroups.Select(x => MapGroupToLdapElement(x, usernameAttribute));
                        item.Value.Groups = groupsList.ToList();
                    });
                }

                result.AddRange(usersDictionary.Values);
            }
 
            return result;
        }
         
        public IEnumerable<LdapElement> FindComputers(string[] computerNames, string computerNameAttribute, string startDn = null, bool fillGroups = true)
        {
            // No computers are returned, whatever the arguments.
            return Enumerable.Empty<LdapElement>();
        }

        private TreeNode MapGroup(Group group)
        {
            var groupId = group.Id;

            // The group's members are loaded only when the children function runs, using the
            // captured group id.
            return new TreeNode(
                MakePath(group),
                group.GetAttributes(SyncSettings.CustomAttributeMappings.Keys.ToArray()),
                () =>
                {
                    var users = _oktaApiClient.GetUsersByGroup(groupId, _pageSize)
                        .GetAwaiter()
                        .GetResult()
                        .Select(MapUser)
                        .ToList();
                    return users.Any(m => m is null) ? new List<TreeNode>(0) : users;
                },
                TreeNodeType.Domain);
        }

        private TreeNode MapUser(User user)
        {
            // A user is a leaf whose children function returns an empty list.
            return new TreeNode(MakePath(user), user.GetAttributes(_propertiesToSync),
                () => new List<TreeNode>(0), TreeNodeType.Domain);
        }

        /// <summary>
        /// Paths take the forms groups/&lt;name&gt; and users/&lt;login&gt;, which
        /// ParseStartNodePath reads back.
        /// </summary>
        private static string MakePath(Group group)
        {
            return $"groups/{group.Profile.Name}";
        }
        private static string MakePath(User user)
        {
            return $"users/{user.Profile.Login}";
        }

        private (OktaEntityType, string) ParseStartNodePath(string path)
        {
            // Only the first two segments count: groups/Sales/x gives (Group, Sales). Prefixes
            // match case-sensitively, in singular or plural form.
            var nodes = path.Split('/');
            if(nodes.Length < 2)
            {
                throw new System.Exception("Bad format start node path");
            }

            var subDn = nodes[0];
            var value = nodes[1];
            
            switch (subDn)
            {
                case "groups":
                case "group":
                    return (OktaEntityType.Group, value);
                case "users":
                case "user":
                    return (OktaEntityType.User, value);
            }

            throw new System.Exception("Bad format start node path, invalid entity type, use: 'users/' or 'groups/'");
        }
        
        
        /// <summary>
        /// Dispatches on the runtime type; any other object maps to null.
        /// </summary>
        private LdapElement MapToLdapElement(object directoryObject, string attribute)
        {
            switch (directoryObject)
            {
                case User user:
                    return MapUserToLdapElement(user, attribute);

                case Group group:
                    return MapGroupToLdapElement(group, attribute);
            }

            return null;
        }

        private LdapElement MapGroupToLdapElement(Group group, string usernameAttribute)
        {
            var attributes = group.GetAttributes(SyncSettings.CustomAttributeMappings.Keys.ToArray());
            
            var path = MakePath(group);
            // A group element starts with an empty Groups list.
            return new LdapElement
            {
                Url = path,
                Attributes = attributes,
                Path = path,
                Name = group.Profile.Name,
                Groups = new List<LdapElement>()
            };
        }
        
        private LdapElement MapUserToLdapElement(User user, string usernameAttribute)
        {
            var attributes = user.GetAttributes(_propertiesToSync);
            
            string username;
            // The name comes from usernameAttribute when the user's attributes contain it, else
            // from the profile login; with no such key, login jane becomes the name jane.
            if (attributes.TryGetValue(usernameAttribute, out var ldapAttribute) )
            {
                username = ldapAttribute.GetStringValue();
            }
            else
            {
                username = user.Profile.Login;
            }
            
            var path = MakePath(user);
            // Groups is not set here; FindUsers fills it when fillGroups is true.
            return new LdapElement
            {
                Url = path,
                Attributes = attributes,
                Path = path,
                Name = username
            };
        }
    }
}
