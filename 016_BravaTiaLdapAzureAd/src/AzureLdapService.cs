/*
 * Reads an Azure AD tenant through Microsoft Graph and presents it two ways: as a lazily expanded
 * tree of nodes and as flat LDAP-style elements. Each public operation builds a fresh Graph client
 * from the configured client credentials, and tree nodes hold factories that build another client
 * only when their children are requested. Objects are addressed by path strings from MakePath
 * ("users/" plus principal name, "groups/" or "adminunits/" plus object id). GetTree, FindObject
 * and FindObjectById parse those prefixes back to choose a lookup. Attribute sets in both forms
 * come from GetAttributes, widened by the keys of the sync settings' custom attribute mappings.
 */
using Microsoft.Graph;
using Microsoft.Identity.Client;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.AzureAd
{
    public class AzureLdapService : BaseLdapServiceImplementation
    {
        /// <summary>
        /// Shared by MakePath and the path parsers; the text after the prefix is the object id.
        /// </summary>
        private const string GroupPrefix = "groups/";
        private const string AdminUnitsPrefix = "adminunits/";

        private readonly AzureAdConfiguration _config;
        private readonly AgentConfigApp _agentConfig;
        /// <summary>
        /// Page size passed to every paged load call; the constructor defaults it to 500.
        /// </summary>
        private readonly int _pageSize;
        /// <summary>
        /// Extra user properties to request when loading users; stays null when no sync definition
        /// is given.
        /// </summary>
        private readonly string[] _propertiesToSync;
        private readonly ILogger _logger;

        /// <summary>
        /// Its CustomAttributeMappings keys are added as extra property names to every attribute
        /// set built here.
        /// </summary>
        public DirectorySyncSettings SyncSettings { get; }

        public AzureLdapService(AzureAdConfiguration config, ILogger logger, AgentConfigApp agentConfig, SyncDef syncDef, int pageSize = 500)
        {
            _config = config;
            _logger = logger;
            _pageSize = pageSize;
            _agentConfig = agentConfig;
            _propertiesToSync = syncDef?.PropertiesToSync;
            SyncSettings = new AzureAdSyncSettings();
        }

        /// <summary>
        /// With no path, succeeds when the organization query returns. With a path, succeeds only
        /// when FindObjectById resolves it, so only "groups/" and "adminunits/" paths can pass. Any
        /// exception is logged and turned into false.
        /// </summary>
        public bool CheckConnection(string? path = null)
        {
            try
            {
                var graphClient = MakeClient();
                if (string.IsNullOrEmpty(path))
                {
                    var organization = graphClient.Organization.Request().GetAsync().GetAwaiter().GetResult();
                    return organization != null;
                }

                var dbEntity = this.FindObjectById(path);
                return dbEntity != null;
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured when checking azure Ad connection. Path: {Path}, :  Message:{Message}, StackTrace: {Stacktrace}, InnerException: {InnerException}",
                            path, ex.Message, ex.StackTrace, ex.InnerException);
                return false;
            }
        }

        /// <summary>
        /// A new confidential client app and Graph client are built on every call, so nothing is
        /// cached between calls. The tenant is set only when configured, and the overall HTTP
        /// timeout is the agent setting read as seconds.
        /// </summary>
        private GraphServiceClient MakeClient()
        {
            var builder = ConfidentialClientApplicationBuilder.Create(_config.ClientId);
            if (!string.IsNullOrEmpty(_config.TenantId))
            {
                builder = builder.WithTenantId(_config.TenantId);
            }
            var app = builder.WithClientSecret(_config.ClientSecret).Build();
            var authProvider = new Microsoft.Graph.Auth.ClientCredentialProvider(app, "https://graph.microsoft.com/.default");
            var httpprovider=new HttpProvider() { OverallTimeout = TimeSpan.FromSeconds(_agentConfig.AzureAdClientTimeoutSec) };
            return new GraphServiceClient(authProvider, httpprovider);
        }
        public TreeNode? GetTree(string? path, bool forCheck = false)
        {
            var client = MakeClient();
            var organizationData = client.Organization.Request().GetAsync().GetAwaiter().GetResult();

            // Takes the first organization on the first page; its display name is the root node's
            // path.
            Microsoft.Graph.Organization org = organizationData.CurrentPage.First();
            // Either an empty path or the organization's display name in any letter case selects
            // the root, so both return the same node.
            if (string.IsNullOrEmpty(path) || path.Equals(org.DisplayName, StringComparison.CurrentCultureIgnoreCase))
            {
                return new TreeNode(
                    path: org.DisplayName,
                    attributes: new Dictionary<string, ILdapAttribute>(),
                    childrenNodesFactory: () =>
                    {
                        return client.LoadAllUsers(_pageSize, _propertiesToSync).Select(MapTreeNode)
                                    .Concat(client.LoadAllGroups(_pageSize).Select(MapTreeNode))
                                    .Concat(client.LoadAllAdministrativeUnits(_pageSize).Select(MapTreeNode))
                                    .ToList();
                    },
                    hasSubGroups: () => client.Groups.Request().Top(1).GetAsync().GetAwaiter().GetResult().Count > 0,
                    groups: () => client.LoadAllGroups(_pageSize).Select(MapGroup).ToList()
                );
            }

            // For example, "groups/1234" drops the seven-character prefix and looks up id "1234";
            // an unknown id gives null.
            if (path.StartsWith(GroupPrefix))
            {
                string rightPath = path.Substring(GroupPrefix.Length);
                var group = client.LoadGroupById(rightPath);
                if (group == null)
                {
                    return null;
                }
                return MapGroup(group);
            }

            if (path.StartsWith(AdminUnitsPrefix))
            {
                string rightPath = path.Substring(AdminUnitsPrefix.Length);
                var administrativeUnit = client.LoadAdministrativeUnitById(rightPath);
                if (administrativeUnit == null)
                {
                    return null;
                }
                return MapAu(administrativeUnit);
            }

            // Any other path, including a "users/" path, has no node.
            return null;
        }
        /// <summary>
        /// Users are leaves: no children and no groups.
        /// </summary>
        private TreeNode MapUser(User user)
        {
            return new TreeNode(
                path: MakePath(user),
                attributes: user.GetAttributes(this.SyncSettings.CustomAttributeMappings.Keys.ToArray()),
                childrenNodesFactory: () => new List<TreeNode>(0),
                hasSubGroups: () => false,
                groups: () => new List<TreeNode>(0)
            );
        }
        /// <summary>
        /// Picks the mapper by runtime type; any other kind of directory object maps to null.
        /// </summary>
        private TreeNode? MapTreeNode(DirectoryObject directoryObject)
        {
            switch (directoryObject)
            {
                case User u:
                    return MapUser(u);
                case Group g:
                    return MapGroup(g);
                case AdministrativeUnit a:
                    return MapAu(a);
                default:
                    return null;
            }
        }
        private TreeNode? MapAu(AdministrativeUnit administrativeUnit)
        {
            // The id is captured so the child factory can load the unit's members later, with its
            // own client, when the children are first asked for.
            var id = administrativeUnit.Id;
            return new TreeNode(
                path: MakePath(administrativeUnit),
                attributes: administrativeUnit.GetAttributes(this.SyncSettings.CustomAttributeMappings.Keys.ToArray()),
                childrenNodesFactory: () =>
                {
                    var client = MakeClient();
                    var members = client.LoadAdministrativeUnitMembers(id, _pageSize);
                    return members.Select(MapTreeNode).ToList();
                },
                hasSubGroups: () => false,
                groups: () => new List<TreeNode>(0)
            );
        }
        private TreeNode? MapGroup(Group group)
        {
            // The id is captured for the same deferred member load as for administrative units.
            var id = group.Id;
            return new TreeNode(
                path: MakePath(group),
                attributes: group.GetAttributes(this.SyncSettings.CustomAttributeMappings.Keys.ToArray()),
                childrenNodesFactory: () =>
                {
                    var client = MakeClient();
                    // Members that map to null (an unsupported object type) are left out; the
                    // remaining members are still reported as children.
                    List<TreeNode?> members = client.LoadAllMembers(id, _pageSize).Select(MapTreeNode).ToList();
                    if (members.Any(m => m == null))
                    {
                        members.RemoveAll(m => m == null);
                    }
                    return members;
                },
                hasSubGroups: () => false,
                groups: () => new List<TreeNode>(0)
            );
        }
        private static string MakePath(Group group)
        {
            return GroupPrefix + group.Id;
        }

        /// <summary>
        /// Users are addressed by principal name rather than id, which is why FindObject looks
        /// users up by userPrincipalName.
        /// </summary>
        private static string MakePath(User user)
        {
            return "users/" + user.UserPrincipalName;
        }
        private static string MakePath(AdministrativeUnit administrativeUnit)
        {
            return AdminUnitsPrefix + administrativeUnit.Id;
        }

        /// <summary>
        /// Maps a stored path back to a live object. The first of "users/" or "groups/" found
        /// anywhere in the path is taken as the prefix, and that many characters are cut from the
        /// start to get the value. A path with neither prefix yields null.
        /// </summary>
        public async Task<LdapElement?> FindObject(string dbEntityPath)
        {
            var client = MakeClient();
            var userAttribute = "userPrincipalName";

            string? prefix = new[] { "users/", GroupPrefix }.FirstOrDefault(dbEntityPath.Contains);
            string? path = !string.IsNullOrEmpty(prefix) ? dbEntityPath.Substring(prefix.Length) : null;

            switch (prefix)
            {
                case "users/":
                    {
                        // For example, "users/ann" gives the value "ann" and a filter on
                        // userPrincipalName; only the first user on the first page is mapped.
                        var filter = AzureAdFilters.Make(userAttribute, new[] { path });

                        var userData = await client.Users.Request().Filter(filter).GetAsync();
                        return userData.CurrentPage.Count > 0 ? MapLdapElementToUser(userData.CurrentPage.FirstOrDefault(), userAttribute) : null;
                    }
                case GroupPrefix:
                    {
                        // Groups are matched on mailNickname. The new visited set makes the mapper
                        // also load the group's groups recursively.
                        var filter = AzureAdFilters.Make("mailNickname", (new[] { path }));

                        var groupData = await client.Groups.Request().Filter(filter).GetAsync();

                        return groupData.CurrentPage.Count > 0 ? MapLdapElementToGroup(groupData.CurrentPage.FirstOrDefault(), userAttribute, new HashSet<string>()) : null;
                    }
 

                default:
                    return null;
            }
        }

        /// <summary>
        /// Same prefix parsing as FindObject, but for "groups/" and "adminunits/" with lookups by
        /// object id; CheckConnection relies on it.
        /// </summary>
        private LdapElement? FindObjectById(string dbEntityPath)
        {
            var client = MakeClient();
            string? prefix = new[] { GroupPrefix, AdminUnitsPrefix }.FirstOrDefault(dbEntityPath.Contains);
            string? path = !string.IsNullOrEmpty(prefix) ? dbEntityPath.Substring(prefix.Length) : null;
            switch (prefix)
            {
                case GroupPrefix:
                    {
                        // For a group this attribute only reaches the recursive mapping of its
                        // groups; the group's own name is always its mail nickname.
                        var userAttribute = "mailNickname";
                        var group = client.LoadGroupById(path);
                        return MapLdapElementToGroup(group,userAttribute, new HashSet<string>());
                    }
                case AdminUnitsPrefix:
                    {
                        // For a unit, the name is read from its displayName attribute when
                        // present.
                        var userAttribute = "displayName";
                        var adUnit = client.LoadAdministrativeUnitById(path);
                        return MapLdapElementToAdministrativeUnit(adUnit, userAttribute);
                    }
                default:
                    return null;
            }
        }
        /// <summary>
/// Searching for users by username. Fill groups in users LdapElement if fillGroups = true
/// </summary>
/// <param name="usernames"></param>
/// <param name="usernameAttribute"></param>
/// <param name="startDn"> default - scans globally (don't supported)</param>
/// <param name="fillGroups"></param>
/// <returns></returns>
        public IEnumerable<LdapElement?> FindUsers(string[] usernames, string usernameAttribute, string? startDn = null, bool fillGroups = true)
        {
            // One client serves all batches and all the parallel group loads.
            var client = MakeClient();
            List<LdapElement?> elements = new();

            // Usernames are sent in batches sized by AzureUserBatchSize, and each batch becomes
            // one filter and one paged load.
            int userBatchSize = Convert.ToInt32(_agentConfig.AzureUserBatchSize);
            foreach (var batch in usernames.Batch(userBatchSize))
            {
                var filter = AzureAdFilters.Make(usernameAttribute, batch);
                var userArray = client.LoadUsers(filter, _pageSize, _propertiesToSync, usernameAttribute).ToArray();
                // Keys are the loaded user objects, so each element stays paired with the user
                // whose groups are loaded into it.
                var userToLdapElement = userArray.ToDictionary(u => u, v => MapLdapElement(v, usernameAttribute));
                if (fillGroups)
                {
                    // Loads groups for up to ten users at once. Each user gets its own empty
                    // visited set, so cycle checks on nested groups do not carry over between
                    // users.
                    Parallel.ForEach(userToLdapElement, new ParallelOptions { MaxDegreeOfParallelism = 10 },
                    item =>
                    {
                        item.Value.Groups = client.LoadAllGroups(item.Key, _pageSize).Select(g => MapLdapElement(g, usernameAttribute, new())).ToList();
                    });
                }
                // Elements from every batch are appended; with fillGroups false they carry no
                // groups.
                elements.AddRange(userToLdapElement.Values);
            }
            return elements;
        }

        /// <summary>
        /// Only group mapping receives the visited set, so users and units never trigger recursive
        /// loads.
        /// </summary>
        private LdapElement? MapLdapElement(DirectoryObject directoryObject, string userNameAttribute, HashSet<string>? visitedGroupsUrls = null)
        {
            switch (directoryObject)
            {
                case User u:
                    return MapLdapElementToUser(u, userNameAttribute);
                case Group g:
                    return MapLdapElementToGroup(g, userNameAttribute, visitedGroupsUrls);
                case AdministrativeUnit au:
                    return MapLdapElementToAdministrativeUnit(au, userNameAttribute);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The name is the value of usernameAttribute when the attribute set has it. The lookup
        /// ignores case because GetAttributes builds the dictionary that way. Otherwise the display
        /// name is used.
        /// </summary>
        private LdapElement? MapLdapElementToAdministrativeUnit(AdministrativeUnit adminUnit, string usernameAttribute)
        {
            var attrs = adminUnit.GetAttributes(this.SyncSettings.CustomAttributeMappings.Keys.ToArray());
            var url = MakePath(adminUnit);
            return new LdapElement()
            {
                Url = url,
                Attributes = attrs,
                Path = url,
                Name = attrs.TryGetValue(usernameAttribute, out var usernameAttr) ? usernameAttr.GetStringValue() : adminUnit.DisplayName
            };
        }

        /// <summary>
        /// Same naming rule, falling back to the principal name; for example, usernameAttribute
        /// "userPrincipalName" finds the stored key "userprincipalname".
        /// </summary>
        private LdapElement? MapLdapElementToUser(User user, string usernameAttribute)
        {
            var attrs = user.GetAttributes(this.SyncSettings.CustomAttributeMappings.Keys.ToArray());
            var url = MakePath(user);
            return new LdapElement()
            {
                Url = url,
                Attributes = attrs,
                Path = url,
                Name = attrs.TryGetValue(usernameAttribute, out var usernameAttr) ? usernameAttr.GetStringValue() : user.UserPrincipalName
            };
        }

        /// <summary>
        /// The name is always the mail nickname, whatever usernameAttribute is. Groups of the group
        /// are loaded only when a visited set is supplied.
        /// </summary>
        private LdapElement? MapLdapElementToGroup(Group group, string usernameAttribute, HashSet<string>? visitedGroupsUrls = null)
        {
            var attrs = group.GetAttributes(this.SyncSettings.CustomAttributeMappings.Keys.ToArray());
            var url = MakePath(group);
            var element = new LdapElement
            {
                Url = url,
                Attributes = attrs,
                Path = url,
                Name = group.MailNickname
            };

            // Add returns false for a URL already in the set, so a group's groups are loaded only
            // once per set. For example, if LoadAllGroups links A to B and B back to A, A is
            // added, then B is added while A's groups load. A is then refused and only a warning
            // is logged, which ends the recursion. Because the set is shared across the whole
            // walk, a group reached a second time has no Groups filled. Each level builds a new
            // client.
            if (visitedGroupsUrls != null && visitedGroupsUrls.Add(url))
            {
                element.Groups = MakeClient().LoadAllGroups(group, _pageSize).Select(g => MapLdapElement(g, usernameAttribute, visitedGroupsUrls)).ToList();
            }
            else if (visitedGroupsUrls != null)
            {
                _logger.Warn("Group '{MainGroupUrl}' member groups were already scanned. They will not be scanned again", url);
            }

            return element;
        }
    }
}
