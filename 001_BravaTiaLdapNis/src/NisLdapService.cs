/*
 * Adapts a NIS directory, reached through an INisClient, to the LDAP service interfaces by turning
 * NIS users and groups into LdapElement results and TreeNode hierarchies. The synchronous
 * interface methods block on the client's async calls with GetAwaiter().GetResult(). BuildPath
 * writes entities as "users/<name>" or "groups/<name>". FindObject and FindUsers parse those
 * prefixes back, along with the singular "user/" and "group/", to decide what to load. Failures go
 * through LogAndThrow, which logs the message and then throws a plain Exception.
 */
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Nis;

public class NisLdapService : BaseLdapServiceImplementation, ILdapService, IBaseLdapServiceImplementation
{
    /// <summary>
    /// Prefixes that BuildPath puts before names. The trailing slash matters because FindUsers
    /// compares startDn against these exact strings.
    /// </summary>
    private const string UsersPath = "users/";
    private const string GroupsPath = "groups/";
    /// <summary>
    /// Path given to the root TreeNode of the all-users, all-groups and full-tree views.
    /// </summary>
    private const string NisStartNode = "NisStartNode/";

    private readonly INisClient _nisClient;
    private readonly AgentConfigApp _agentConfig;
    private readonly SyncDef _syncDef;
    private readonly string[] _propertiesToSync;
    private static readonly NLog.ILogger Logger = LogManager.GetCurrentClassLogger();

    public DirectorySyncSettings SyncSettings { get; }

    public NisLdapService(AgentConfigApp agentConfig, LdapDomain domain, SyncDef syncDef)
    {
        SyncSettings = new NisSyncSettings();
        _agentConfig = agentConfig;
        _syncDef = syncDef;
        // Never null: falls back to an empty array when syncDef or its PropertiesToSync is null.
        _propertiesToSync = syncDef?.PropertiesToSync ?? [];

        try
        {
            var decryptedPassword = domain.Password;
            // If SafeDecrypt throws, the stored password is passed on unchanged.
            try { decryptedPassword = Encryptor.SafeDecrypt(domain.Password); } catch { }

            _nisClient = new NisClient(domain.DomainName, domain.UserName, decryptedPassword, 22);
        }
        catch (Exception ex)
        {
            // Logged and rethrown, so no instance is created without a client.
            Logger.Error(ex, "Failed to create Nis Client.");
            throw;
        }
    }

    /// <summary>
    /// The path argument is ignored; this blocks until the client's own check completes.
    /// </summary>
    public bool CheckConnection(string path = null)
    {
        return _nisClient.CheckConnection().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Accepts paths like "groups/staff", which loads group "staff" through the client.
    /// ParseStartNodePath throws on any other leading segment.
    /// </summary>
    public async Task<LdapElement> FindObject(string dbEntityPath)
    {
        var (type, name) = ParseStartNodePath(dbEntityPath);

        return type switch
        {
            NisEntityType.User => await GetNisUserAsLdapElement(name),
            NisEntityType.Group => await GetNisGroupAsLdapElement(name),
            _ => LogAndThrow("Couldn't find the object " + dbEntityPath)
        };
    }

    /// <summary>
    /// Fetches all users and groups once and keeps only users whose names appear in usernames. The
    /// checks then run in order: a user path with a name, the bare group root, a group path with a
    /// name, and finally all users. For example, "groups/admins" misses the first two and reaches
    /// FindSpecificActiveGroup, while a bare "users/" falls through to FindAllActiveUsers.
    /// </summary>
    public IEnumerable<LdapElement> FindUsers(string[] usernames, string usernameAttribute, string startDn = null, bool fillGroups = true)
    {
        var (users, groups) = _nisClient.GetUsersAndGroups().GetAwaiter().GetResult();

        List<NisUser> activeUsers = users?
            .Where(x => Helper.ContainedIn(x.Username, usernames))
            .ToList() ?? [];

        if (string.IsNullOrEmpty(startDn))
        {
            return FindAllActiveUsers(activeUsers, groups, fillGroups);
        }

        if ((startDn.StartsWith("user/", StringComparison.OrdinalIgnoreCase) && !startDn.EqualsIgnoringCase("user/")) ||
            (startDn.StartsWith(UsersPath, StringComparison.OrdinalIgnoreCase) && !startDn.EqualsIgnoringCase(UsersPath)))
        {
            return FindSpecificActiveUser(activeUsers, users, groups, startDn);
        }

        // Must come before the prefix test below: "groups/" also starts with "groups/", and
        // splitting it would give an empty group name.
        if (startDn.EqualsIgnoringCase("group/") || startDn.EqualsIgnoringCase(GroupsPath))
        {
            return FindAllActiveGroups(activeUsers, groups);
        }

        if (startDn.StartsWith("group/", StringComparison.OrdinalIgnoreCase) ||
            startDn.StartsWith(GroupsPath, StringComparison.OrdinalIgnoreCase))
        {
            return FindSpecificActiveGroup(activeUsers, groups, startDn);
        }

        return FindAllActiveUsers(activeUsers, groups, fillGroups);
    }

    /// <summary>
    /// Takes the last path segment as the group name, so "groups/admins" gives "admins". Throws if
    /// no group matches ignoring case. Otherwise yields the filtered users that are members, each
    /// carrying only that one group.
    /// </summary>
    private IEnumerable<LdapElement> FindSpecificActiveGroup(List<NisUser> activeUsers, List<NisGroup> nisGroups,
        string startDn)
    {
        var groupName = startDn.Split('/').LastOrDefault();

        var group = nisGroups?
            .FirstOrDefault(x => x.Name.EqualsIgnoringCase(groupName));

        if (group == null)
        {
            return LogAndThrow("Failed to find the group!");
        }

        return activeUsers
            .Where(x => Helper.ContainedIn(x.Username, group?.Members))
            .Select(x => x.ToLdapElement(BuildPath(x), [group.ToLdapElement(BuildPath(group))]));
    }

    /// <summary>
    /// Returns users, not groups. Each active user is paired with the groups that list them, and
    /// that per-user member test uses string.Equals.
    /// </summary>
    private IEnumerable<LdapElement> FindAllActiveGroups(List<NisUser> activeUsers, List<NisGroup> nisGroups)
    {
        var activeUserNames = activeUsers.Select(x => x.Username);

        // Narrows the groups to those with at least one active member before the per-user scan
        // below.
        IEnumerable<NisGroup> activeUsersGroups = nisGroups?
            .Where(x => x.Members?.Any(y => Helper.ContainedIn(y, activeUserNames)) == true)
            ?? new List<NisGroup>();

        return activeUsers?
            .Select(x => x.ToLdapElement(
                BuildPath(x),
                activeUsersGroups
                    .Where(y => y.Members?.Any(z => z.Equals(x.Username)) == true)
                    .Select(group => group.ToLdapElement(BuildPath(group)))
                    .ToList()))
            ?? new List<LdapElement>();
    }

    /// <summary>
    /// Validates the name against all NIS users ignoring case and throws if it is unknown. A user
    /// who exists but was not among the requested usernames gives an empty result. Otherwise yields
    /// one element carrying every group whose members contain that user.
    /// </summary>
    private IEnumerable<LdapElement> FindSpecificActiveUser(List<NisUser> activeUsers, List<NisUser> nisUsers, List<NisGroup> nisGroups, string startDn)
    {
        var userName = startDn.Split('/').LastOrDefault();

        var userExists = nisUsers?.FirstOrDefault(m => string.Compare(m.Username, userName, StringComparison.OrdinalIgnoreCase) == 0);

        if (userExists == null)
        {
            // LogAndThrow always throws, so a missing user never reaches the lookups below.
            LogAndThrow($"Invalid Start Node: Failed to find the user: {userName}.");
        }

        var activeUser = activeUsers.FirstOrDefault(x => x.Username.EqualsIgnoringCase(userName));
        NisGroup[] activeUsersNisGroups = nisGroups?
            .Where(x => Helper.ContainedIn(activeUser?.Username, x.Members)).ToArray();

        if (activeUser != null)
        {
            var results = new List<LdapElement>
            {
                activeUser.ToLdapElement(BuildPath(activeUser), activeUsersNisGroups?.Select(x => x.ToLdapElement(BuildPath(x))).ToList())
            };

            return results.AsEnumerable();
        }

        return Enumerable.Empty<LdapElement>();
    }

    /// <summary>
    /// Gives an empty result when there are no active users. With fillGroups false, each element
    /// gets null instead of a group list.
    /// </summary>
    private IEnumerable<LdapElement> FindAllActiveUsers(List<NisUser> activeUsers, List<NisGroup> nisGroups, bool fillGroups)
    {
        if (activeUsers == null || !activeUsers.Any())
        {
            return Enumerable.Empty<LdapElement>();
        }

        if (!fillGroups)
        {
            return activeUsers.Select(user => user.ToLdapElement(BuildPath(user), null));
        }

        var activeUserNames = activeUsers.Select(x => x.Username);

        IEnumerable<NisGroup> activeUsersGroups = nisGroups?
            .Where(x => x.Members?.Any(y => Helper.ContainedIn(y, activeUserNames)) == true)
            ?? Enumerable.Empty<NisGroup>();

        return activeUsers
            .Select(x => x.ToLdapElement(
                BuildPath(x),
                activeUsersGroups
                    .Where(y => y.Members?.Any(z => z.Equals(x.Username)) == true)
                    .Select(group => group.ToLdapElement(BuildPath(group)))
                    .ToList()));
    }

    /// <summary>
    /// Yields an empty sequence for any input.
    /// </summary>
    public IEnumerable<LdapElement> FindComputers(string[] computerNames, string computerNameAttribute,
        string startDn = null, bool fillGroups = true)
    {
        return Enumerable.Empty<LdapElement>();
    }

    /// <summary>
    /// The client returns an object whose runtime type depends on startMode. Each helper
    /// pattern-matches the shape it expects and throws on a mismatch. The forCheck argument is
    /// ignored.
    /// </summary>
    public TreeNode GetTree(string path = null, bool forCheck = false)
    {
        var (tree, startMode) = _nisClient.GetHierarchy(path).GetAwaiter().GetResult();

        return startMode switch
        {
            PathType.AllGroups => AllGroups(tree),
            PathType.AllUsers => AllUsers(tree),
            PathType.FullTree => FullTree(tree),
            PathType.OneGroup => OneGroup(tree),
            PathType.OneUser => OneUser(tree),
            _ => LogAndThrow("Failed to get the Tree for path-> " + (path ?? "NoPath"))
        };
    }

    /// <summary>
    /// The root has no attributes; its children are mapped lazily when the lambda runs.
    /// </summary>
    private static TreeNode AllUsers(object tree)
    {
        if (tree is List<NisUser> users)
        {
            return new TreeNode(
                NisStartNode,
                new Dictionary<string, ILdapAttribute>(),
                () => users?.Select(MapUser),
                true);
        }

        return LogAndThrow("Failed to get all users.");
    }

    private static TreeNode AllGroups(object groups)
    {
        // Keys are groups and values are their member users. Each key becomes a group node with
        // those users as children.
        if (groups is Dictionary<NisGroup, List<NisUser>> groupsMap)
        {
            return new TreeNode(
                NisStartNode,
                new Dictionary<string, ILdapAttribute>(),
                () => groupsMap.Keys?.Select(grKey => MapGroup(grKey, groupsMap[grKey])),
                true);
        }

        return LogAndThrow("Failed to get all groups!");
    }

    private static TreeNode FullTree(object tree)
    {
        // Children list all users first, then all groups. A missing part is replaced by an empty
        // list, so one absent side still yields the other.
        if (tree is NisUsersAndGroups t)
        {
            return new TreeNode(
                NisStartNode,
                new Dictionary<string, ILdapAttribute>(),
                () => (t.Users?.Select(MapUser) ?? new List<TreeNode>(0)).Concat(t.Groups?.Keys?.Select(
                    groupKey =>
                        MapGroup(groupKey, t.Groups?[groupKey] ?? new List<NisUser>())) ?? new List<TreeNode>(0)),
                true);
        }

        return LogAndThrow("Failed to get the full tree!");
    }

    private static TreeNode OneUser(object user)
    {
        if (user is NisUser nisUser)
        {
            return MapUser(nisUser);
        }

        return LogAndThrow("Failed to find the user!");
    }

    private static TreeNode OneGroup(object group)
    {
        // Expects a single-entry dictionary and uses its first key and first value.
        if (group is Dictionary<NisGroup, List<NisUser>> groupUsers)
        {
            return MapGroup(groupUsers.Keys.FirstOrDefault(), groupUsers.Values.FirstOrDefault());
        }

        return LogAndThrow("Failed to find the group!");
    }

    /// <summary>
    /// Runs the blocking client call on the thread pool and maps the result with the same group
    /// path format.
    /// </summary>
    private async Task<LdapElement> GetNisGroupAsLdapElement(string groupName)
    {
        return await Task.Run(() =>
        {
            var group = _nisClient.GetGroupByName(groupName).GetAwaiter().GetResult();
            return group.ToLdapElement(BuildPath(group));
        });
    }

    private async Task<LdapElement> GetNisUserAsLdapElement(string username)
    {
        return await Task.Run(() =>
        {
            var user = _nisClient.GetUserByName(username).GetAwaiter().GetResult();
            return user.ToLdapElement(BuildPath(user), null);
        });
    }

    /// <summary>
    /// Splits on '/' and needs at least two parts; any segments after the second are ignored. The
    /// type segment is matched case-sensitively, so "user/alice/x" gives (User, "alice") but
    /// "Users/alice" throws.
    /// </summary>
    private static (NisEntityType Type, string Name) ParseStartNodePath(string path)
    {
        var parts = path.Split('/');
        if (parts.Length < 2) throw new Exception("Bad format start node path");

        var (type, name) = (parts[0], parts[1]);
        return type switch
        {
            "groups" or "group" => (NisEntityType.Group, name),
            "users" or "user" => (NisEntityType.User, name),
            _ => LogAndThrow("Bad format start node path, invalid entity type, use: 'users/' or 'groups/'")
        };
    }

    private static TreeNode MapGroup(NisGroup group, List<NisUser> users)
    {
        // Children are the member user nodes, built only when the lambda is invoked; an empty
        // member list gives no children.
        return new TreeNode(BuildPath(group), group.GetAttributes(),
            () => users.Any()
                ? users.Select(MapUser)
                : new List<TreeNode>(0),
            true);
    }

    /// <summary>
    /// A user is a leaf: its children lambda returns an empty collection.
    /// </summary>
    private static TreeNode MapUser(NisUser user)
    {
        return new TreeNode(
            BuildPath(user),
            user.GetAttributes(),
            () => [],
            true);
    }

    private static string BuildPath(NisGroup group)
    {
        // For example, group "admins" gives "groups/admins", which FindObject and FindUsers accept
        // back.
        return GroupsPath + group.Name;
    }

    private static string BuildPath(NisUser user)
    {
        return UsersPath + user.Username;
    }

    /// <summary>
    /// The dynamic return type lets this stand in switch arms and return statements of any type,
    /// although it never returns.
    /// </summary>
    private static dynamic LogAndThrow(string message)
    {
        Logger.Error(message);
        throw new Exception(message);
    }
}
