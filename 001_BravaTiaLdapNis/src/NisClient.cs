/*
 * Reads users and groups from a remote host over SSH by running getent and awk commands and
 * parsing the colon-separated lines they print into NisUser and NisGroup objects. Each public
 * method connects the shared SshClient if it is not connected, runs its commands and disconnects
 * afterwards, so callers need not manage the session. GetHierarchy, GetGroups and GetGroupsByUser
 * all draw on GetUsersAndGroups. ResolvePath then shapes its output into a full tree, all users,
 * one user, all groups or one group, tagged with a PathType.
 */
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using NLog;
using Renci.SshNet;

namespace BravaTia.Ldap.Nis;

/// <summary>
/// Users holds only users that belong to no group, while Groups maps each group to its member
/// users.
/// </summary>
public record NisUsersAndGroups(List<NisUser> Users, Dictionary<NisGroup, List<NisUser>> Groups);

public class NisClient(string host, string user, string password, int port = 22) : INisClient
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// One SSH session object is shared by every method, with a four-minute connection timeout.
    /// </summary>
    private readonly SshClient _client = new(host, port, user, password) { ConnectionInfo = { Timeout = new TimeSpan(0, 4, 0) } };

    /// <summary>
    /// Keeps only entries whose third field, the numeric ID, is at least 1000 and below 65534, so
    /// entries outside that range never reach the parsers.
    /// </summary>
    private const string CommandUsers = "getent passwd | awk -F: '$3 >= 1000 && $3 < 65534'";
    private const string CommandGroups = "getent group | awk -F: '$3 >= 1000 && $3 < 65534'";

    private static string CommandUser(string user) => $"getent passwd {Quote(user)}";
    private static string CommandGroup(string group) => $"getent group {Quote(group)}";
    private static string UserGroupsCommand(string userName) => $"groups {Quote(userName)}";

    /// <summary>
    /// Wraps the value in single quotes and turns each embedded quote into '\'' so the shell reads
    /// it literally. For example, O'Neil becomes 'O'\''Neil', and null becomes ''.
    /// </summary>
    private static string Quote(string? value)
        => "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";

    /// <summary>
    /// Returns the fourth colon-separated field, which for a group line is its comma-separated
    /// member list. For example, "staff:x:1005:ann,bob" gives "ann,bob".
    /// </summary>
    private static string ResolveResult(string result)
    {
        return string.IsNullOrEmpty(result) 
            ? string.Empty 
            : result.Trim().Split(':')?[3] ?? string.Empty;
    }

    /// <summary>
    /// Counts as reachable only if the user listing prints something. Any exception is logged and
    /// gives false after disconnecting.
    /// </summary>
    public async Task<bool> CheckConnection()
    {
        try
        {
            if (!_client.IsConnected)
                await _client.ConnectAsync(CancellationToken.None);
            
            var command = _client.RunCommand(CommandUsers);
            
            _client.Disconnect();

            return !string.IsNullOrEmpty(command.Result);
        }
        catch (Exception e)
        {
            Logger.Error("Failed to connect and run a command...\n"+e.Message);
            _client.Disconnect();
            return false;
        }
    }

    public async Task<(object result, PathType pathType)> GetHierarchy(string? startPath = null)
    {
        if (!_client.IsConnected)
            await _client.ConnectAsync(CancellationToken.None);

        var (users, groups) = await GetUsersAndGroups();
        
        return ResolvePath(startPath, groups, users);
    }

    /// <summary>
    /// Paths have the form type/name. For example, "group/wheel" gives OneGroup, while "users/" has
    /// an empty name and gives AllUsers. An empty path gives the full tree, and an unknown type
    /// throws.
    /// </summary>
    private (object result, PathType pathType) ResolvePath(string? path, List<NisGroup> groups, List<NisUser> users)
    {
        if (string.IsNullOrEmpty(path))
            return (FullTree(groups, users), PathType.FullTree);

        var parts = path.Split('/');
        var type = parts[0];
        var name = parts[1];
        switch (type)
        {
            case "user" or "users":
                return string.IsNullOrEmpty(name) 
                    ? (users, PathType.AllUsers) 
                    : (SpecificUser(users, name), PathType.OneUser);
            case "group" or "groups":
                return string.IsNullOrEmpty(name) 
                    ? (AllGroups(groups, users), PathType.AllGroups) 
                    : (SpecificGroup(groups, users, name), PathType.OneGroup);
            default:
                throw new Exception($"Couldn't find such a Entity Type like: {type}");
        }
    }

    /// <summary>
    /// Members listed in a group but absent from users are dropped. With users ann, bob and carl
    /// and group staff listing ann and dave, staff maps to [ann], and bob and carl become the
    /// ungrouped users.
    /// </summary>
    private static NisUsersAndGroups FullTree(List<NisGroup>? groups, List<NisUser>? users)
    {
        var usersInGroups = groups?.SelectMany(x => x.Members ?? Array.Empty<string>());
        var usersOutGroups = users?.Where(x => !x.Username.ContainedIn(usersInGroups)).ToList();
        var groupsDict = new Dictionary<NisGroup, List<NisUser>>();
        foreach (var group in groups ?? new List<NisGroup>())
        {
            groupsDict[group] = users?
                .Where(x => x.Username?.ContainedIn(group.Members) ?? false)
                .ToList() ?? new List<NisUser>();
        }

        return new NisUsersAndGroups(usersOutGroups, groupsDict);
    }

    private static NisUser? SpecificUser(List<NisUser> users, string userName)
    {
        return users.FirstOrDefault(x => x.Username.Equals(userName));
    }

    /// <summary>
    /// Returns null when no group has that name, rather than an empty dictionary.
    /// </summary>
    private static Dictionary<NisGroup, List<NisUser>>? SpecificGroup(List<NisGroup> groups, List<NisUser> users, string groupName)
    {
        NisGroup? searchedGroup = groups.FirstOrDefault(x => x.Name.Equals(groupName));
        if (searchedGroup is null)
            return null;
        Dictionary<NisGroup, List<NisUser>> dict = new();
        NisGroup? group = searchedGroup;
        dict[group] = users.Where(x => x.Username.ContainedIn(searchedGroup.Members)).ToList() ?? new List<NisUser>();
        return dict;
    }

    private static Dictionary<NisGroup, List<NisUser>> AllGroups(List<NisGroup> groups, List<NisUser> users)
    {
        var dict = new Dictionary<NisGroup, List<NisUser>>();
        foreach (var group in groups)
        {
            dict[group] = users.Where(user => user.Username.ContainedIn(group.Members)).ToList() ?? new List<NisUser>();
        }
        return dict;
    }

    public async Task<List<NisUser>> GetUsersByGroup(string groupName)
    {
        if (!_client.IsConnected)
            await _client.ConnectAsync(CancellationToken.None);
        
        var result = _client.RunCommand(CommandGroup(groupName)).Result;
        // Empty names from an empty member field are dropped, so a group without members gives an
        // empty list here.
        var usersOnGroup = ResolveResult(result).Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
        if (usersOnGroup?.Any() != true) 
        {
            _client.Disconnect();
            return new List<NisUser>();
        }
        
        // Each member name is looked up with its own getent passwd command, reconnecting first if
        // the session is not connected.
        var usersInGroup = (await usersOnGroup.SelectAsync(async (userName) =>
        {
            if (!_client.IsConnected)
                await _client.ConnectAsync(CancellationToken.None);
            
            var command = _client.RunCommand(CommandUser(userName));

            return NisUser.MapInfoToUser(command.Result);
        })).ToList();
        
        _client.Disconnect();

        return usersInGroup;
    }
    public async Task<List<NisGroup>> GetGroupsByUser(string userName)
    {
        if (!_client.IsConnected)
            await _client.ConnectAsync(CancellationToken.None);

        // The group list comes from GetUsersAndGroups, so groups named after a user are already
        // excluded before filtering by membership.
        var groups = await GetGroups();
        
        _client.Disconnect();
        
        return groups
            .Where(group => !group.Name.Equals(userName) && userName.ContainedIn(group.Members)) // not a real user's group
            .ToList();
    }

    public async Task<List<NisGroup>> GetGroups()
        => (await GetUsersAndGroups()).groups;

    public async Task<List<NisUser>> GetUsers()
    {
        if (!_client.IsConnected)
            await _client.ConnectAsync(CancellationToken.None);

        var command = _client.RunCommand(CommandUsers);
        // Trimming removes the trailing newline before splitting into one line per entry. A null
        // Result gives an empty list.
        var usersInfo = command.Result?.Trim().Split('\n')?.ToList() ?? new List<string>();
        _client.Disconnect();
        return usersInfo.Select(NisUser.MapInfoToUser).ToList();
    }
    
    public async Task<(List<NisUser> users, List<NisGroup> groups)> GetUsersAndGroups()
    {
        if (!_client.IsConnected)
            await _client.ConnectAsync(CancellationToken.None);
        
        var usersCommand = _client.RunCommand(CommandUsers);
        // Both listings are captured before disconnecting, because parsing needs no session.
        var usersInfo = usersCommand.Result?.Trim().Split('\n')?.ToList() ?? new List<string>();
        
        var groupsCommand = _client.RunCommand(CommandGroups);
        var groupInfo = groupsCommand.Result?.Trim().Split('\n')?.ToList() ?? new List<string>();

        _client.Disconnect();

        var nisUsers = usersInfo.Select(NisUser.MapInfoToUser).ToList() ?? new List<NisUser>();
        var nisGroups = (groupInfo.Select(NisGroup.MapInfoToGroup) ?? new List<NisGroup>()).ToList();
        // Groups whose name matches any user's name are removed. For example, with users ann and
        // bob and groups ann and staff, only staff is returned.
        return (nisUsers, nisGroups.Except(nisGroups.Where(group => group.Name.ContainedIn(nisUsers.Select(x => x.Username)))).ToList());
    }
    public async Task<NisUser> GetUserByName(string name)
    {
        if (!_client.IsConnected)
            await _client.ConnectAsync(CancellationToken.None);

        var command = _client.RunCommand(CommandUser(name));
        _client.Disconnect();

        // The session is closed before parsing because the output is already captured in the
        // command.
        return NisUser.MapInfoToUser(command.Result);
    }
    public async Task<NisGroup> GetGroupByName(string name)
    {
        if (!_client.IsConnected)
            await _client.ConnectAsync(CancellationToken.None);

        var command = _client.RunCommand(CommandGroup(name));
        _client.Disconnect();

        // Parses the single getent group line, including its member list, into a NisGroup.
        return NisGroup.MapInfoToGroup(command.Result);
    }
}
