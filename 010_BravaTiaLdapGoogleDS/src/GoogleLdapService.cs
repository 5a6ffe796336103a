/*
 * Reads a Google Workspace directory through the Admin SDK Directory API and exposes it as
 * LDAP-style elements and browsable tree nodes. Lookups obtain a read-only DirectoryService from
 * GetService that impersonates the domain's user, and GoogleLdapWorker performs the paged loads.
 * Paths such as "ou=Sales" or "group=<email>" select what CheckConnection and GetTree inspect.
 * GeneratePath emits "users/", "groups/" and "orgunits" paths that FindObject parses back. Tree
 * nodes receive their child loaders as lambdas, and FindUsers loads usernames in filtered batches,
 * then fills each user's groups and org unit in parallel.
 */
using Google.Apis.Admin.Directory.directory_v1;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Http;
using Google.Apis.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
namespace BravaTia.Ldap.GoogleDS
{
    public class GoogleLdapService : BaseLdapServiceImplementation, ILdapService
    {
        /// <summary>
        /// Every requested scope is read-only, covering domains, org units, groups, group members
        /// and users.
        /// </summary>
        private readonly string[] _scopes = {
            DirectoryService.Scope.AdminDirectoryDomainReadonly,
            DirectoryService.Scope.AdminDirectoryOrgunitReadonly,
            DirectoryService.Scope.AdminDirectoryGroupReadonly,
            DirectoryService.Scope.AdminDirectoryGroupMemberReadonly,
            DirectoryService.Scope.AdminDirectoryUserReadonly,
        };
        public DirectorySyncSettings SyncSettings { get; }

        /// <summary>
        /// Admin SDK alias for the impersonated admin's own account, passed as the customer id to
        /// org unit and domain lookups.
        /// </summary>
        public const string Customer = "my_customer";
        /// <summary>
        /// Both prefixes are lowercase and callers lowercase the path before matching, so
        /// "OU=Sales" also selects org unit "Sales".
        /// </summary>
        private const string GroupPrefix = "group=";
        private const string OuPrefix = "ou=";


        private readonly AgentConfigApp _agentConfig;
        private readonly int _pageSize;
        private readonly LdapDomain _domain;

        /// <summary>
        /// Seconds; used when the configured GoogleClientTimeoutSec is 0.
        /// </summary>
        private const int DefaultClientTimeoutSec = 200;
        private readonly string[] _propertiesToSync;

        public GoogleLdapService(AgentConfigApp agentConfig, LdapDomain domain, SyncDef syncDef, int pageSize = 500)
        {
            SyncSettings = new GoogleDsSyncSettings();
            _agentConfig = agentConfig;
            _domain = domain;
            _pageSize = pageSize;
            // A null syncDef or null property list yields an empty array, which GetAttributes then
            // receives for every mapped object.
            _propertiesToSync = syncDef?.PropertiesToSync ?? [];
        }

        /// <summary>
        /// Builds a new DirectoryService on every call: reads credentials.json, passes it through
        /// Encryptor.SafeDecrypt, applies the scopes and impersonates _domain.UserName. The mapping
        /// helpers call this per group, member or org unit, so each of those repeats the file read.
        /// </summary>
        public DirectoryService GetService()
        {
            // The file must sit next to this assembly.
            var jsonCredentialsPath =
                Path.GetDirectoryName(Assembly.GetAssembly(typeof(GoogleLdapService)).Location) +
                Path.DirectorySeparatorChar + "credentials.json";
            var credentialsJson = Encryptor.SafeDecrypt(File.ReadAllText(jsonCredentialsPath));
            var credential = GoogleCredential
                .FromJson(credentialsJson)
                .CreateScoped(_scopes)
                .CreateWithUser(_domain.UserName);

            // A configured timeout of 0 falls back to 200 seconds; e.g. 60 gives each request from
            // this service a 60-second HTTP timeout through GoogleHttpClientFactory.
            return new DirectoryService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential,
                HttpClientFactory =
                    new GoogleHttpClientFactory(_agentConfig.GoogleClientTimeoutSec == 0
                        ? DefaultClientTimeoutSec
                        : _agentConfig.GoogleClientTimeoutSec),
                ApplicationName = "JALDEREN LDAP"
            });

        }

        /// <summary>
        /// Returns true when the named org unit, the named group or, with no path, the configured
        /// domain can be fetched; any exception, such as a missing credentials file or an API
        /// error, yields false instead of propagating.
        /// </summary>
        public bool CheckConnection(string path = null)
        {
            try
            {
                var service = GetService();
                // Check OU
                if (!string.IsNullOrEmpty(path) && path.ToLower().StartsWith(OuPrefix))
                {
                    // E.g. "ou=Sales/East" becomes org unit path "Sales/East", looked up under
                    // my_customer.
                    var orgUnitPath = path.Substring(OuPrefix.Length);
                    var orgUnitResult = service.Orgunits.Get(Customer, orgUnitPath).ExecuteAsync().GetAwaiter().GetResult();
                    return orgUnitResult != null;
                }
                // Check Group
                if (!string.IsNullOrEmpty(path) && path.ToLower().StartsWith(GroupPrefix))
                {
                    // The text after "group=" is used as the group key for Groups.Get.
                    var groupEmail = path.Substring(GroupPrefix.Length);
                    var group = service.Groups.Get(groupEmail).ExecuteAsync().GetAwaiter().GetResult();
                    return group != null;
                }
                // Check Org
                var domainRef = service.Domains.Get(Customer, _domain.DomainName);
                var domainResult = domainRef.ExecuteAsync().GetAwaiter().GetResult();

                return domainResult != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// A "group=" path returns that group's node directly; an "ou=" path or no path returns a
        /// root node that carries a child loader; any other non-empty path returns null.
        /// </summary>
        public TreeNode GetTree(string path, bool forCheck = false)
        {
            var service = GetService();

            var orgUnit = new OrgUnit();
            //Get OU
            if (!string.IsNullOrEmpty(path) && path.ToLower().StartsWith(OuPrefix))
            {
                var orgUnitPath = path.Substring(OuPrefix.Length);
                // First() throws when no org unit is returned, so an unknown OU path ends in an
                // exception rather than null.
                orgUnit = GoogleLdapWorker.LoadOrgUnits(service, Customer, orgUnitPath).First();
            }
            //Get Group
            else if (!string.IsNullOrEmpty(path) && path.ToLower().StartsWith(GroupPrefix))
            {
                var groupEmail = path.Substring(GroupPrefix.Length);
                var group = service.Groups.Get(groupEmail).ExecuteAsync().GetAwaiter().GetResult();
                // orgUnit is still the blank new OrgUnit here, so its OrgUnitPath is null and the
                // group's children become its members resolved to users.
                return MapGroup(group, orgUnit.OrgUnitPath, true);
            }
            // Get org data
            if (string.IsNullOrEmpty(path) || !string.IsNullOrEmpty(orgUnit.OrgUnitPath))
            {
                var root = new TreeNode(orgUnit.Name, new Dictionary<string, ILdapAttribute>(),
                    () =>
                    {
                        // Children are the users first, then groups found through those users'
                        // ids, then child org units looked up by this unit's id.
                        var users = GoogleLdapWorker.LoadAllUsers(service, _domain.DomainName, orgUnit.OrgUnitPath, _pageSize);
                        var groups = GoogleLdapWorker.LoadAllGroupsByUsers(service, users.Select(m => m.Id), _domain.DomainName, orgUnit.OrgUnitPath);
                        var orgUnits = GoogleLdapWorker.LoadOrgUnits(service, Customer, orgUnit.OrgUnitId);

                        return users.Select(MapUser)
                            .Concat(groups.Select(m => MapGroup(m, orgUnit.OrgUnitPath, false)))
                            .Concat(orgUnits.Select(m => MapOrgUnit(m, _domain.DomainName))).ToList();
                    });

                return root;
            }

            return null;
        }
        /// <summary>
        /// Accepts paths produced by GeneratePath, e.g. "orgunits/Sales" or "users/&lt;id&gt;"; the
        /// prefix test is case-sensitive and any other prefix returns null. The second mapper
        /// argument names the attribute used for the element's Name.
        /// </summary>
        public async Task<LdapElement> FindObject(string dbEntityPath)
        {
            var service = GetService();
            LdapElement ldapElement = null;
            if (dbEntityPath.StartsWith("orgunits/"))
            {
                var relativeDbEntityPath1 = dbEntityPath.Substring("orgunits/".Length);
                ldapElement = MapLdapElementToOu(
                    await service.Orgunits.Get(Customer, relativeDbEntityPath1).ExecuteAsync(), "orgunitpath");
            }
            else if (dbEntityPath.StartsWith("groups/"))
            {
                var relativeDbEntityPath2 = dbEntityPath.Substring("groups/".Length);
                ldapElement =
                    MapLdapElementToGroup(await service.Groups.Get(relativeDbEntityPath2).ExecuteAsync(), "email");
            }
            else if (dbEntityPath.StartsWith("users/"))
            {
                var relativeDbEntityPath3 = dbEntityPath.Substring("users/".Length);
                ldapElement = MapLdapElementToUser(await service.Users.Get(relativeDbEntityPath3).ExecuteAsync(),
                    "email");
            }
            return ldapElement;
        }

        /// <summary>
        /// Splits usernames into batches of GoogleUserBatchSize, loads each batch with one equality
        /// filter on usernameAttribute and returns one element per user found; a username with no
        /// match produces no element.
        /// </summary>
        public IEnumerable<LdapElement> FindUsers(string[] usernames, string usernameAttribute, string startDn = null, bool fillGroups = true)
        {
            var service = GetService();

            var result = new List<LdapElement>();
            var batchSize = Convert.ToInt32(_agentConfig.GoogleUserBatchSize);

            // Shared by all batches and parallel workers, keyed by the user's OrgUnitPath; a null
            // load result is stored as well, so that path is served from the cache afterwards.
            var orgUnitsCache = new ConcurrentDictionary<string, OrgUnit>();

            foreach (var batchOfUsernames in usernames.Batch(batchSize))
            {
                var filter = GoogleCdsFilters.MakeEqualItems(batchOfUsernames, usernameAttribute);

                var users =
                    GoogleLdapWorker.LoadUsersByFilter(service, _domain.DomainName, filter).ToArray();

                // Keys are the loaded User objects and values their mapped elements; the parallel
                // loop below sets Groups on the values.
                var userMap = users.ToDictionary(u => u, v => MapLdapElement(v, usernameAttribute));

                if (fillGroups)
                {
                    // Up to 10 users are processed at once; each worker writes only its own
                    // element's list, and the shared cache is a ConcurrentDictionary.
                    Parallel.ForEach(userMap, new ParallelOptions {MaxDegreeOfParallelism = 10}, item =>
                    {
                        item.Value.Groups = GoogleLdapWorker.LoadAllGroupsForObject(service, item.Key, null, _pageSize).Select(g => MapLdapElement(g, usernameAttribute)).ToList();
                        if (!string.IsNullOrEmpty(item.Key.OrgUnitPath))
                        {
                            // On a cache miss the leading character of OrgUnitPath is dropped,
                            // e.g. "/Sales" is loaded as "Sales".
                            var orgUnit = orgUnitsCache.TryGetValue(item.Key.OrgUnitPath, out var cachedOrgUnit) ? cachedOrgUnit : GoogleLdapWorker.LoadComplexOrgUnitByPath(service, Customer, item.Key.OrgUnitPath.Substring(1) ?? "");
                            if (orgUnit != null)
                            {
                                // The user's org unit is appended to its Groups list, named by
                                // usernameAttribute when the OU has that attribute, else by its
                                // path.
                                item.Value.Groups.Add(MapLdapElement(orgUnit, usernameAttribute));
                            }

                            orgUnitsCache[item.Key.OrgUnitPath] = orgUnit;
                        }
                    });
                }
                result.AddRange(userMap.Values);
            }
            return result;
        }

        public IEnumerable<LdapElement> FindComputers(string[] computerNames, string computerNameAttribute, string startDn = null, bool fillGroups = true)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Dispatches on the runtime type; anything other than User, Group or OrgUnit maps to null.
        /// </summary>
        private LdapElement MapLdapElement(object directoryObject, string attribute)
        {
            switch (directoryObject)
            {
                case User user:
                    return MapLdapElementToUser(user, attribute);
                case Group group:
                    return MapLdapElementToGroup(group, attribute);
                case OrgUnit orgUnit:
                    return MapLdapElementToOu(orgUnit, attribute);
            }

            return null;
        }

        /// <summary>
        /// Also loads the groups this group belongs to and maps each through MapLdapElement, which
        /// loads their groups in turn, so parent groups are fetched level by level up the
        /// hierarchy. Name is always the group's Email; usernameAttribute only reaches the nested
        /// mappings.
        /// </summary>
        private LdapElement MapLdapElementToGroup(Group group, string usernameAttribute)
        {
            var attributes = group.GetAttributes(_propertiesToSync);
            var path = GeneratePath(group);
            var groups = new List<LdapElement>();

            groups = GoogleLdapWorker.LoadAllGroupsForObject(GetService(), group, null, _pageSize)
                .Select(item => MapLdapElement(item, usernameAttribute)).ToList();
            LdapElement ldapElement = new()
            {
                Url = path,
                Attributes = attributes,
                Path = path,
                Name = group.Email,
                Groups = groups
            };

            return ldapElement;
        }

        private LdapElement MapLdapElementToOu(OrgUnit orgUnit, string attribute)
        {
            var attributes = orgUnit.GetAttributes(_propertiesToSync);
            var path = GeneratePath(orgUnit);
            // Falls back to OrgUnitPath when the attributes lack the requested one.
            var name = attributes.TryGetValue(attribute, out var nameAttrubute)
                ? nameAttrubute.GetStringValue()
                : orgUnit.OrgUnitPath;
            LdapElement ldapElement = new()
            {
                Url = path,
                Attributes = attributes,
                Path = path,
                Name = name
            };

            return ldapElement;
        }

        private LdapElement MapLdapElementToUser(User user, string usernameAttribute)
        {
            var attributes = user.GetAttributes(_propertiesToSync);
            var path = GeneratePath(user);

            // Falls back to PrimaryEmail when the attributes lack usernameAttribute.
            var name = attributes.TryGetValue(usernameAttribute, out var nameAttrubute)
                ? nameAttrubute.GetStringValue()
                : user.PrimaryEmail;
            LdapElement ldapElement = new()
            {
                Url = path,
                Attributes = attributes,
                Path = path,
                Name = name
            };

            return ldapElement;
        }

        /// <summary>
        /// The node is named by its path, e.g. "orgunits/Sales". When the child org units load as
        /// non-null, the children are this unit's users, the child unit nodes, then the users of
        /// those child units, so those users also appear under their own unit's node.
        /// </summary>
        private TreeNode MapOrgUnit(OrgUnit orgUnit, string domain)
        {
            IEnumerable<OrgUnit> orgUnits = null;
            var service = GetService();
            return new TreeNode(GeneratePath(orgUnit), orgUnit.GetAttributes(_propertiesToSync), () =>
            {
                orgUnits = GoogleLdapWorker.LoadOrgUnitOrgUnits(service, Customer, orgUnit.OrgUnitPath);
                if (orgUnits != null)
                {
                    return GoogleLdapWorker.LoadAllUsers(service, domain, orgUnit.OrgUnitPath, _pageSize).Select(MapUser)
                        .Concat(orgUnits.Select(m => MapOrgUnit(m, domain)))
                        .Concat(GoogleLdapWorker.LoadAllUsersForMultipleOrgUnits(service, orgUnits, _domain.DomainName, _pageSize).Select(MapUser)).ToList();
                }
                // A null child list leaves only this unit's own users.
                return GoogleLdapWorker.LoadAllUsers(service, domain, orgUnit.OrgUnitPath, _pageSize).Select(MapUser)
                    .ToList();
            });

        }

        /// <summary>
        /// Only members whose Type is "GROUP" get a loader; every other member is a leaf. mapUsers
        /// is carried into that group's GetGroupData.
        /// </summary>
        private TreeNode MapMember(Member member, bool mapUsers = false)
        {
            var service = GetService();
            if (member.Type == "GROUP")
            {
                return new TreeNode(GeneratePath(member), member.GetAttributes(_propertiesToSync), () => GetGroupData(service, member.Id, mapUsers));
            }

            return new TreeNode(GeneratePath(member), member.GetAttributes(_propertiesToSync), () => new List<TreeNode>(0));
        }

        private TreeNode MapUser(User user)
        {
            return new TreeNode(GeneratePath(user), user.GetAttributes(_propertiesToSync), () => new List<TreeNode>(0));
        }

        /// <summary>
        /// With no orgUnitPath the children are the group's members; with one, only users found
        /// both in the group and in that org unit.
        /// </summary>
        private TreeNode MapGroup(Group group, string orgUnitPath, bool mapUsers = false)
        {
            var service = GetService();
            return new TreeNode(GeneratePath(group), group.GetAttributes(_propertiesToSync), () => string.IsNullOrEmpty(orgUnitPath) ? GetGroupData(service, group.Id, mapUsers) : GoogleLdapWorker.LoadAllUsersCommonInOuAndGroup(service, group, orgUnitPath, _domain.DomainName, _pageSize).Select(MapUser).ToList());
        }

        /// <summary>
        /// mapUsers true resolves members to full user nodes; otherwise each member becomes a raw
        /// member node, and nested groups then expand with mapUsers false.
        /// </summary>
        private List<TreeNode> GetGroupData(DirectoryService service, string groupId, bool mapUsers)
        {
            if (mapUsers)
            {
                var members = GoogleLdapWorker.LoadAllGroupMembers(service, groupId, _pageSize).ToList();
                return GetUsersByMembers(service, members);
            }

            return GoogleLdapWorker.LoadAllGroupMembers(service, groupId, _pageSize).Select(x => MapMember(x)).ToList();
        }

        /// <summary>
        /// Members matched to a loaded user by PrimaryEmail are replaced by user nodes. E.g.
        /// members [a@x, team@x] where only a@x loads as a user give [member node team@x, user node
        /// a@x]. RemoveAll modifies the caller's list.
        /// </summary>
        private List<TreeNode> GetUsersByMembers(DirectoryService service, List<Member> members)
        {
            var users = GoogleLdapWorker.LoadUsersByMembers(service, members).ToList();
            members.RemoveAll(mem => users.Any(u => u.PrimaryEmail == mem.Email));
            return members.Select(x => MapMember(x, true)).Concat(users.Select(MapUser)).ToList();
        }

        /// <summary>
        /// Member paths use "groups/" for group members and "users/" otherwise, so FindObject
        /// resolves them by type. Org unit paths already start with '/', e.g. "/Sales" → "orgunits/Sales".
        /// </summary>
        private string GeneratePath(object item)
        {
            switch (item)
            {
                case User user:
                    return $"users/{user.Id}";
                case Group group:
                    return $"groups/{group.Id}";
                case Member member:
                    return member.Type == "GROUP" ? $"groups/{member.Id}" : $"users/{member.Id}";
                case OrgUnit orgUnit:
                    return "orgunits" + orgUnit.OrgUnitPath;
            }

            // Any other object type gets a null path.
            return null;
        }

    }
}
