/*
 * Reads an LDAP or Active Directory server through System.DirectoryServices: it tests connections,
 * builds a tree of nodes whose children are loaded on demand, and finds users, computers or single
 * objects along with their resolved group memberships. Every bind goes through
 * BuildDirectoryEntry, which retries using configured settings and logs, rather than throws, when
 * all attempts fail. User and computer lookups run in batches, each turned into one LDAP filter.
 * Their groups are resolved against a cache that is shared across all batches of one call, filled
 * by concurrent DN and primary-group lookups, then walked recursively with a stack that stops
 * cycles.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Security.Principal;
using TreeNode = BravaTia.Ldap.Models.LdapModels.TreeNode;

namespace BravaTia.Ldap.DirectoryServices;

public class MsDirectoryWorker : BaseLdapServiceImplementation
{
    /// <summary>
    /// Created fresh for each worker; nothing in this class reads or changes it.
    /// </summary>
    public DirectorySyncSettings SyncSettings { get; } = new MsDirectorySyncSettings();
    /// <summary>
    /// May be null; the members below then fall back to defaults.
    /// </summary>
    private readonly SyncDef _ldapSyncDefinition;
    private readonly LdapMapper _mapper = new();
    private readonly ILogger _log;
    private readonly LdapDomain _domain;
    /// <summary>
    /// Falls back to the enum's default value when no sync definition is given; this decides
    /// whether searches start at _syncStartNode and whether groups are skipped in member scans.
    /// </summary>
    private readonly LdapSyncObjectMembership _ldapSyncObjectMembership;
    private readonly string? _syncStartNode;
    private readonly LdapServerType _serverType;
    private AgentConfigApp _configApp;
    /// <summary>
    /// Handed to every TreeNode so a node can load its own children later; the arguments are a
    /// force flag, a path and the visited set to share.
    /// </summary>
    private Func<bool, string, HashSet<string>, IEnumerable<TreeNode>> _getChildren;

    /// <summary>
    /// Defaults to true when there is no sync definition, so group resolution runs unless a
    /// definition turns it off for the current SyncType.
    /// </summary>
    private bool _shouldConsiderGroups => _ldapSyncDefinition?.ShouldConsiderGroups(SyncType) ?? true;

    public MsDirectoryWorker(
        ILogger log,
        LdapDomain domain,
        AgentConfigApp configApp,
        SyncDef? ldapSyncDefinition = null)
    {
        _ldapSyncDefinition = ldapSyncDefinition;
        _log = log;
        _domain = domain;
        _ldapSyncObjectMembership = ldapSyncDefinition?.ObjectMembershipFilter ?? default;
        _syncStartNode = ldapSyncDefinition?.StartPath;
        _serverType = domain.Type ?? default(LdapServerType);
        _configApp = configApp;
        // When forced, the children get a new case-insensitive visited set, so earlier visits do
        // not cut the walk short; otherwise the caller's set is shared.
        _getChildren = (force, p, v) =>
            GetTreeNodes(p, force ? new HashSet<string>(StringComparer.OrdinalIgnoreCase) : v);
    }

    /// <summary>
    /// A null path becomes empty. Any exception while building or binding the entry is logged with
    /// the path and user name and reported as false; the entry is disposed either way.
    /// </summary>
    public bool CheckConnection(string? path = null)
    {
        path = path ?? string.Empty;
        try
        {
            using var entry = GetDirectoryEntry(path, forCheck: false);
            _ = entry.NativeObject; // trigger an actual connection attempt
            return true;
        }
        catch (Exception ex)
        {
            _log.Error(ex, $"Failed to connect to path:\r\n [{path}] ,\r\n with user:\r\n[{_domain.UserName}]");
        }

        return false;
    }

    /// <summary>
    /// The root gets a new case-sensitive visited set, which GetTreeNodes later passes to every
    /// node it maps from this root.
    /// </summary>
    public TreeNode GetTree(string path, bool forCheck = false)
    {
        var visitedNodes = new HashSet<string>();
        var directoryEntry = GetDirectoryEntry(path, forCheck);

        return MapTreeNode(directoryEntry, visitedNodes);
    }

    public IEnumerable<LdapElement?> FindComputers(
        string[] computerNames,
        string computerNameAttribute,
        string? startDn = null,
        bool fillGroups = true)
        => LoadLdapObjects(
            elementValues: computerNames,
            objectClasses: ["computer"],
            searchField: computerNameAttribute,
            fillGroups: fillGroups
        );

    /// <summary>
    /// Returns null when loading by path fails; otherwise it fills the element's groups using a new
    /// cache that is used only for this lookup.
    /// </summary>
    public async Task<LdapElement?> FindObject(string dbEntityPath)
    {
        var result = SafeGetDirectoryEntry(dbEntityPath);
        if (result == null)
        {
            return null;
        }

        await FillGroups([result], new ConcurrentDictionary<string, LdapElement>(StringComparer.OrdinalIgnoreCase))
            .ConfigureAwait(false);
        return result;
    }

    public IEnumerable<LdapElement?> FindUsers(
        string[] usernames,
        string usernameAttribute,
        string? startDn = null,
        bool fillGroups = true)
        => LoadLdapObjects(
            elementValues: usernames,
            objectClasses: UserObjectClasses,
            searchField: usernameAttribute,
            fillGroups: fillGroups
        );

    private DirectoryEntry GetDirectoryEntry(string path, bool forCheck = false)
    {
        // A check path is used exactly as given; any other path is first passed through
        // SyncDef.BuildPath together with the domain.
        if (!forCheck)
        {
            path = SyncDef.BuildPath(_domain, path);
        }

        var directoryEntry = BuildDirectoryEntry(path, forCheck);
        // BuildDirectoryEntry logs rather than throws when it cannot connect. Touching
        // NativeObject again here makes that failure reach the caller as an exception, which
        // CheckConnection depends on.
        _ = directoryEntry.NativeObject; // trigger an actual connection attempt
        return directoryEntry;
    }

    private LdapElement? SafeGetDirectoryEntry(string path)
    {
        try
        {
            // The wrapped call reassigns the captured path, so the error message in the catch
            // shows the built path whenever BuildPath has already run.
            return _log.LogOperation(
                () =>
                {
                    path = SyncDef.BuildPath(_domain, path);
                    using var entry = BuildDirectoryEntry(path);
                    _ = entry.NativeObject; // Ensure connection
                    // The entry is disposed once its Path, LDAP path, Name and a dictionary copy
                    // of its properties have been read into the element.
                    return new LdapElement
                    {
                        Url = entry.Path,
                        Path = entry.GetLdapPath(),
                        Name = entry.Name,
                        Properties = _mapper.ConvertToDictionary(entry.Properties),
                    };
                },
                operationName: $"load ldap object by path {path}",
                getResult: r => r != null ? "ok" : "null");
        }
        catch (Exception e)
        {
            _log.Error(e, $"failed to load from ldap by path: {path}");
            return null;
        }
    }

    /// <summary>
    /// Makes up to LdapDirectoryScanRetryTimes attempts and sleeps
    /// LdapDirectoryScanRetryIntervalSec seconds after each failure, including the last one. For
    /// example, 3 retries with an interval of 5 give at most 3 attempts and 15 seconds of sleep. If
    /// the retry count is zero or less, no attempt is made.
    /// </summary>
    private DirectoryEntry BuildDirectoryEntry(string path, bool forCheck = false)
    {
        var checkedSussesfully = false;
        // Placeholder for the error log; it is replaced by the last caught exception whenever an
        // attempt fails.
        var exception = new Exception();
        var directoryEntry = new DirectoryEntry();
        var maxRetries = Convert.ToInt32(_configApp.LdapDirectoryScanRetryTimes);
        var retryInterval = Convert.ToInt32(_configApp.LdapDirectoryScanRetryIntervalSec);
        for (var i = 0; i < maxRetries; i++)
        {
            try
            {
                // With SSL, the bind uses Secure together with SecureSocketsLayer; without it,
                // None is passed, but only on the non-OpenLDAP path below.
                var authType = _domain.Ssl ? AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer :
                    AuthenticationTypes.None;

                if (_domain.Type != LdapServerType.Openldap)
                {
                    directoryEntry = new DirectoryEntry(path, _domain.UserName, _domain.Password, authType);
                    _ = directoryEntry.NativeObject; // Ensure DirectoryEntry is accessed to validate connection
                    checkedSussesfully = true;
                    break;
                }

                // For OpenLDAP without SSL, the constructor without an authentication argument is
                // used, so DirectoryEntry picks its own default type.
                directoryEntry = _domain.Ssl
                    ? new DirectoryEntry(path, _domain.UserName, _domain.Password, authType)
                    : new DirectoryEntry(path, _domain.UserName, _domain.Password);
                _ = directoryEntry.NativeObject; // Ensure DirectoryEntry is accessed to validate connection
                checkedSussesfully = true;
                break;
            }
            catch (Exception e)
            {
                checkedSussesfully = false;
                exception = e;
                Thread.Sleep(retryInterval * 1000);
            }
        }

        if (!checkedSussesfully)
        {
            var msg =
                $"Error connecting {_domain.Type} domain: {_domain.DomainName} for user: {_domain.UserName} with settings: port:{_domain.Port}, Ssl:{_domain.Ssl} ; After all attempts.";
            _log.Error(exception, msg);
        }

        // After a total failure this is the unbound entry from the last attempt, or a blank entry
        // if no attempt ran; callers find out only when they touch it.
        return directoryEntry;
    }

    /// <summary>
    /// Runs lazily as an iterator: nothing is searched until enumeration starts, and empty value or
    /// class lists yield nothing.
    /// </summary>
    private IEnumerable<LdapElement?> LoadLdapObjects(
        IReadOnlyCollection<string> elementValues,
        IReadOnlyCollection<string> objectClasses,
        string searchField,
        bool fillGroups)
    {
        if (elementValues.Count == 0 || objectClasses.Count == 0)
        {
            yield break;
        }

        // Shared by all batches, so a group loaded for one batch is not fetched again for the
        // next.
        var ldapGroups = new ConcurrentDictionary<string, LdapElement>(StringComparer.OrdinalIgnoreCase);
        // Each batch of up to 100 values becomes one filter and one directory search.
        foreach (var batch in elementValues.Batch(100))
        {
            _log.Debug("Started making ldap filter");
            var filter = LdapFilters.MakeFilter(batch, objectClasses, searchField);
            // The search is limited to the sync start node only under OnlyInTreeNode; otherwise a
            // null path goes to GetDirectoryEntry.
            var startNode = _ldapSyncObjectMembership == LdapSyncObjectMembership.OnlyInTreeNode
                ? _syncStartNode
                : null;

            var result = _log.LogOperation(
                () => LoadLdapElementsByFilter(searchField, filter, startNode),
                operationName: "Load objects by filter",
                getResult: r => $"count: {r.Count}");

            if (fillGroups)
            {
                _log.Debug($"Started filling groups active users. Number of groups: {ldapGroups.Count}");

                // Blocks on the async fill so that every element already carries its groups before
                // the batch is yielded.
                _log.LogAsyncOperation(
                    () => FillGroups(result, ldapGroups),
                    operationName: "fill groups for active users").GetAwaiter().GetResult();
            }

            foreach (var element in result)
            {
                yield return element;
            }
        }
    }

    private List<LdapElement?> LoadLdapElementsByFilter(
        string nameField,
        string filter,
        string? startNode = null)
    {
        _log.Debug("Start getting directoryEntry for startNode " + startNode);
        // Goes through GetDirectoryEntry, so the start node is built with the domain and a failed
        // bind throws here.
        var directoryEntry = GetDirectoryEntry(path: startNode);
        _log.Debug("Got directoryEntry for startNode " + startNode);
        // Results are fetched in pages of 1000 entries, so large result sets are not cut off at a
        // single server page.
        using var directorySearcher = new DirectorySearcher(directoryEntry, filter)
        {
            PageSize = 1000,
            Asynchronous = true
        };

        using var searchResults = directorySearcher.FindAll();
        return searchResults
            .Cast<SearchResult>()
            .Select(
                e =>
                {
                    var parsedProperties = _mapper.ConvertToDictionary(e.Properties);
                    // The name is the first value of nameField. When that attribute is missing,
                    // null or empty, the name is taken from the entry's path instead.
                    return new LdapElement
                    {
                        Url = e.Path,
                        Properties = parsedProperties,
                        Path = DistinguishedName.ExtractPathFromUri(e.Path)!,
                        Name =
                            parsedProperties.TryGetValue(nameField, out var values)
                                ? values?.FirstOrDefault() ?? DistinguishedName.ExtractName(e.Path)
                                : DistinguishedName.ExtractName(e.Path),
                    };
                })
            .ToList();
    }

    /// <summary>
    /// True when every requested name equals the Name of at least one result, using case-sensitive
    /// equality. An empty request list gives true.
    /// </summary>
    private bool DefineIfElementsFound(List<LdapElement?> result, IReadOnlyCollection<string> elementsToFind)
    {
        return !elementsToFind.Any(elementName => result.Count(e => e.Name == elementName) == 0);
    }

    /// <summary>
    /// Scans the start node's direct children and returns as soon as every requested value has been
    /// found.
    /// </summary>
    private List<LdapElement?> LoadLdapElementsByFilterMember(
        string nameField,
        string filter,
        string startNode = null,
        IReadOnlyCollection<string> elementValues = null)
    {
        var result = new List<LdapElement?>();
        var directoryEntry = GetDirectoryEntry(path: startNode);
        var isSyncInGroup = _ldapSyncObjectMembership == LdapSyncObjectMembership.OnlyInTreeNode;
        foreach (DirectoryEntry innerDirectoryEntry in directoryEntry.Children)
        {
            // Under OnlyInTreeNode, group children are skipped, so only objects that really sit in
            // the tree are returned.
            if (isSyncInGroup && innerDirectoryEntry.SchemaClassName == "group")
            {
                continue;
            }

            if (innerDirectoryEntry.SchemaClassName == "group")
            {
                // Group members are listed through the ADSI members method, and each one is bound
                // with the domain credentials before it is searched with the filter.
                foreach (var member in innerDirectoryEntry.Invoke("members", new object?[] { }) as IEnumerable)
                {
                    var entry = new DirectoryEntry(member);
                    entry.Username = _domain.UserName;
                    entry.Password = _domain.Password;
                    PopulateListLdapElements(result, nameField, entry, filter);
                    if (DefineIfElementsFound(result, elementValues))
                    {
                        return result;
                    }
                }
            }
            else
            {
                // A child that is not a group runs the whole filter search again from the start
                // node, not from the child. The results are merged with those already found, and
                // duplicates are removed.
                var innerResult = LoadLdapElementsByFilter(nameField, filter, startNode);
                result = result.Concat(innerResult).ToList();
                result = result.Distinct().ToList();
                if (DefineIfElementsFound(result, elementValues))
                {
                    return result;
                }
            }
        }

        return result;
    }

    private void PopulateListLdapElements(
        List<LdapElement?> result,
        string nameField,
        DirectoryEntry member,
        string filter)
    {
        // The searcher is rooted at the member entry with the default subtree scope; each hit is
        // added to the caller's list.
        using var directorySearcher = new DirectorySearcher(member, filter)
        {
            PageSize = 1000,
            Asynchronous = true
        };

        var searchResults = directorySearcher.FindAll().Cast<SearchResult>();

        foreach (var searchResult in searchResults)
        {
            var parsedProperties = _mapper.ConvertToDictionary(searchResult.Properties);
            result.Add(new LdapElement
            {
                Url = searchResult.Path,
                Properties = parsedProperties,
                Path = DistinguishedName.ExtractPathFromUri(searchResult.Path)!,
                Name = parsedProperties.TryGetValue(nameField, out var values)
                    ? values?.FirstOrDefault() ?? DistinguishedName.ExtractName(searchResult.Path)
                    : DistinguishedName.ExtractName(searchResult.Path),
            });
        }
    }

    /// <summary>
    /// When groups are turned off for this sync type, nothing happens and the elements keep their
    /// current Groups.
    /// </summary>
    private async Task FillGroups(List<LdapElement?> elements, ConcurrentDictionary<string, LdapElement> ldapGroups)
    {
        if (!_shouldConsiderGroups)
        {
            _log.Debug("groups are not required in this sync type");
            return;
        }

        // Collects every DN that may be needed up front: each element's parent DNs, plus each of
        // its groups expanded by DistinguishedName.GetCurrentAndParentsDn. All of them are then
        // loaded in one pass rather than one at a time.
        var groupPaths = elements
            .SelectMany(e =>
            {
                var userGroups = e.GetGroups()
                    .SelectMany(DistinguishedName.GetCurrentAndParentsDn);
                return e.Path.GetParentsDn().Concat(userGroups);
            }).ToHashSet();
        var primaryGroupSids = elements
            .Select(e => e.TryGetPrimaryGroup())
            .Where(g => g != null)
            .Distinct()
            .ToArray();
        _log.Debug($"Found {primaryGroupSids.Length} primary groups when filling groups");
        await EnsureGroupsLoaded(groupPaths, primaryGroupSids, ldapGroups)
            .ConfigureAwait(false);
        // Each element starts with an empty ancestor stack; the cache filled above is shared, so
        // the recursion mostly finds groups already loaded.
        foreach (var dn in elements)
        {
            dn.Groups = await GetGroups(ldapGroups, dn, new Stack<string>()).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs the DN search and the primary-group search at the same time. Both write to the same
    /// ConcurrentDictionary, which is why the cache is a concurrent type.
    /// </summary>
    private Task EnsureGroupsLoaded(IEnumerable<string> groupPaths,
        SecurityIdentifier[] primaryGroupSids,
        ConcurrentDictionary<string, LdapElement> ldapGroups)
    {
        return Task.WhenAll(
            LoadGroupsByDn(ldapGroups, groupPaths.ToArray()),
            LoadPrimaryGroups(ldapGroups, primaryGroupSids)
        );
    }

    private Task LoadGroupsByDn(
        ConcurrentDictionary<string, LdapElement> ldapGroups,
        string[] groupPathToLoad)
    {
        return Task.Run(() =>
        {
            // Only DNs that are not yet in the cache are searched; if none remain, no query is
            // sent.
            groupPathToLoad = groupPathToLoad
                .Where(p => !ldapGroups.ContainsKey(p))
                .Distinct()
                .ToArray();
            if (groupPathToLoad.Length == 0)
            {
                return;
            }

            // Escaped "\/" and "\\" are unescaped for the filter values, but the cache keys below
            // keep the original strings.
            var distinguishedGroupNames = groupPathToLoad
                .Select(p => p.Replace("\\/", "/").Replace("\\\\", "\\"))
                .ToArray();
            var filter = LdapFilters.MakeStringFilter(distinguishedGroupNames, "distinguishedName");
            var ldapGroupsElements = _log.LogOperation(
                () => LoadLdapElementsByFilter("name", filter),
                operationName: "load groups by filter",
                getResult: r => $"count: {r.Count}");
            var groupByDn = ldapGroupsElements?.ToDictionary(e => e.GetDn(), e => e, StringComparer.OrdinalIgnoreCase)
                            ?? new Dictionary<string, LdapElement>(StringComparer.OrdinalIgnoreCase);
            // Every requested DN gets an entry, null when the search did not return it, so a
            // missing DN is not searched for again while this cache is in use.
            foreach (var dn in groupPathToLoad)
            {
                ldapGroups.TryAdd(dn, groupByDn.GetValueOrDefault(dn));
            }
        });
    }

    private Task LoadPrimaryGroups(
        ConcurrentDictionary<string, LdapElement> ldapGroups,
        SecurityIdentifier[] primaryGroupIds)
    {
        return Task.Run(() =>
        {
            // Primary groups are cached under the relative ID string from GetObjectRid, so SIDs
            // already stored under that key are skipped.
            primaryGroupIds = primaryGroupIds
                .Where(g => !ldapGroups.ContainsKey(g.GetObjectRid()))
                .Distinct()
                .ToArray();
            if (primaryGroupIds.Length == 0)
            {
                return;
            }

            var filter = LdapFilters.MakeBinaryFilter(primaryGroupIds.Select(g => g.GetByteValue()), "objectSid");
            var ldapGroupsElements = _log.LogOperation(
                () => LoadLdapElementsByFilter("name", filter),
                operationName: "load groups by filter",
                getResult: r => $"count: {r.Count}");
            var groupBySid = ldapGroupsElements?.ToDictionary(e => e.GetSidValue("objectSid").GetObjectRid(), e => e,
                                 StringComparer.OrdinalIgnoreCase)
                             ?? new Dictionary<string, LdapElement>(StringComparer.OrdinalIgnoreCase);
            foreach (var grp in primaryGroupIds)
            {
                var sid = grp.GetObjectRid();
                var primaryGroup = groupBySid.GetValueOrDefault(sid);
                if (primaryGroup != null)
                {
                    // If the group's Path is already cached, that same instance is reused, and it
                    // is also stored under the relative ID. Unlike the DN search, a SID that is
                    // not found is not cached, so a later call will search for it again.
                    var cachedGroup = ldapGroups.GetOrAdd(primaryGroup.Path, _ => primaryGroup);
                    ldapGroups.TryAdd(sid, cachedGroup);
                }
            }
        });
    }

    /// <summary>
    /// Resolves an element's groups recursively. The stack holds the paths of the elements above
    /// this one, and any candidate whose Path is on it is left out. Any exception is logged and
    /// gives null instead of a list.
    /// </summary>
    private async Task<List<LdapElement?>?> GetGroups(
        ConcurrentDictionary<string, LdapElement> groups,
        LdapElement element,
        Stack<string> stack)
    {
        try
        {
            var parentDn = DistinguishedName.GetParentDn(element.Path);
            // An element with no parent DN is treated as the top and gets an empty list.
            if (string.IsNullOrEmpty(parentDn))
            {
                return [];
            }

            // Groups that are already resolved are reused. Group objects are shared through the
            // cache, so each one is expanded only once.
            if (element.Groups is { Count: > 0 })
            {
                return element.Groups;
            }

            // The candidates are the parent container's DN, the element's direct group DNs and,
            // when groups are considered, the primary group's relative ID. A candidate counts only
            // if the cache holds a non-null entry for it.
            var groupPaths = new HashSet<string> { parentDn };
            var primaryGroup = _shouldConsiderGroups ? element.TryGetPrimaryGroup() : null;
            groupPaths = groupPaths.Concat(element.GetGroups())
                .Concat(new[] { primaryGroup != null ? primaryGroup.GetObjectRid() : null }
                    .Where(r => !string.IsNullOrEmpty(r)))
                .ToHashSet();
            var primaryGroups = new[] { primaryGroup }.Where(g => g != null).ToArray();
            await EnsureGroupsLoaded(groupPaths, primaryGroups, groups).ConfigureAwait(false);
            var visitedGroups = stack.ToHashSet();
            // For example, with group G1 containing G2 and G2 containing G1: while G2 is resolved
            // the stack holds the user and G1, so G1 is dropped and the recursion ends.
            var childGroups = groupPaths
                .Select(p => groups.TryGetValue(p, out var g) ? g : null)
                .Where(g => g != null && !visitedGroups.Contains(g.Path))
                .ToList();

            foreach (var childGroup in childGroups)
            {
                stack.Push(element.Path);
                childGroup.Groups = await GetGroups(groups, childGroup, stack).ConfigureAwait(false);
                stack.Pop();
            }

            return childGroups;
        }
        catch (Exception e)
        {
            _log.Error(e, $"failed to load groups for element {element?.Path}");
            return null;
        }
    }

    /// <summary>
    /// The property collection is captured by the getProperty delegate, so attribute values are
    /// read from this entry whenever they are asked for later.
    /// </summary>
    private TreeNode MapTreeNode(DirectoryEntry directoryEntry, HashSet<string> visitedNodes)
    {
        var path = directoryEntry.Path;
        var ldapPath = directoryEntry.GetLdapPath();
        var dn = directoryEntry.GetDn();
        var properties = directoryEntry.Properties;
        return new TreeNode(
            path: ldapPath,
            name: directoryEntry.Name,
            url: path,
            schemaClassName: directoryEntry.SchemaClassName,
            getChildren: _getChildren,
            getProperty: p => _mapper.GetAttributeValues(properties, p),
            dn: dn,
            visitedNodes);
    }

    /// <summary>
    /// Search results carry no entry name or schema class, so those are passed as null; the path
    /// and DN are parsed from the result URL.
    /// </summary>
    private TreeNode MapTreeNode(SearchResult entry, HashSet<string> visitedNodes)
    {
        var url = entry.Path;
        var path = DistinguishedName.ExtractPathFromUri(url);
        var dn = DistinguishedName.ExtractDnFromUri(url);
        var properties = entry.Properties;
        return new TreeNode(
            path: path,
            name: null,
            url: url,
            schemaClassName: null,
            getChildren: _getChildren,
            getProperty: p => _mapper.GetAttributeValues(properties, p),
            dn: dn,
            visitedNodes);
    }

    /// <summary>
    /// Runs lazily: the entry is built when enumeration starts and disposed when it ends.
    /// </summary>
    private IEnumerable<TreeNode> GetTreeNodes(string path, HashSet<string> visitedNodes)
    {
        using var directoryEntry = BuildDirectoryEntry(path);
        // The visited set can be shared by several nodes' enumerations, and HashSet is not
        // thread-safe, so reads and writes happen under this lock.
        lock (visitedNodes)
        {
            // A path that has already been visited logs a circle and returns no children, so a
            // group that contains itself directly or indirectly does not loop forever.
            if (visitedNodes.Contains(directoryEntry.Path))
            {
                _log.Warn("found a circle with: " + directoryEntry.Path);
                yield break;
            }

            visitedNodes.Add(directoryEntry.Path);
        }

        // Groups list their members through the ADSI members method; any other node lists its
        // container children.
        if (directoryEntry.SchemaClassName == "group")
        {
            var children = directoryEntry.Invoke("members", []);
            foreach (var child in children as IEnumerable)
            {
                var member = new DirectoryEntry(child);
                yield return MapTreeNode(member, visitedNodes);
            }
        }
        else
        {
            foreach (DirectoryEntry child in directoryEntry.Children)
            {
                // add any node, even if circle
                yield return MapTreeNode(child, visitedNodes);
            }
        }
    }

    /// <summary>
    /// For a group, the search runs over the whole subtree from the domain root using the group
    /// filter. For anything else, it checks only the direct children of path and excludes user,
    /// computer and person classes. FindOne stops at the first hit.
    /// </summary>
    private bool HasChildContainer(bool isGroup, string? path, string dn)
    {
        using var rootDirectoryEntry = isGroup ? GetDirectoryEntry(path: "") : BuildDirectoryEntry(path);
        var filter = isGroup
            ? LdapFilters.OnlyContainersInGroup(dn)
            : "(&(!(objectClass=user))(!(objectClass=computer))(!(objectClass=organizationalPerson))(!(objectClass=person))(!(objectClass=inetOrgPerson)))";
        var searchScope = isGroup ? SearchScope.Subtree : SearchScope.OneLevel;
        using var directorySearcher = new DirectorySearcher(rootDirectoryEntry, filter,
            [], searchScope)
        {
            Asynchronous = true,
            PageSize = 1
        };
        return directorySearcher.FindOne() != null;
    }

    private IList<TreeNode> GetChildContainers(bool isGroup, string? path, string dn)
    {
        // Uses the same root, filter and scope as HasChildContainer but returns every hit, loads
        // only four attributes and gives each node its own empty visited set.
        using var rootDirectoryEntry = isGroup ? GetDirectoryEntry(path: "") : BuildDirectoryEntry(path);
        var properties = new[] { "cn", "ou", "name", "ObjectClass" };
        var filter = isGroup
            ? LdapFilters.OnlyContainersInGroup(dn)
            : "(&(!(objectClass=user))(!(objectClass=computer))(!(objectClass=organizationalPerson))(!(objectClass=person))(!(objectClass=inetOrgPerson)))";
        var searchScope = isGroup ? SearchScope.Subtree : SearchScope.OneLevel;
        using var directorySearcher = new DirectorySearcher(rootDirectoryEntry, filter, properties, searchScope)
        {
            Asynchronous = true,
            PageSize = 1000
        };
        using var results = directorySearcher.FindAll();
        return results.Cast<SearchResult>().Select(child => MapTreeNode(child, [])).ToList();
    }

    /// <summary>
    /// Keeps the part from the first "DC=" onward, so "CN=G,OU=X,DC=a,DC=b" becomes "a.b". A DN
    /// without "DC=" makes Substring throw.
    /// </summary>
    private string GetDomainDnsFromDn(string Dn)
    {
        return Dn.Substring(Dn.IndexOf("DC=", StringComparison.Ordinal)).Replace("DC=", "").Replace(",", ".");
    }


    /// <summary>
    /// Finds the domain from the entry's DN, then runs the same search against the root of every
    /// domain in that forest and joins the results.
    /// </summary>
    private IList<TreeNode> GetChildrenTreeNodesForGroups(
        DirectoryEntry directoryEntry,
        string filter,
        SearchScope searchScope)
    {
        IList<TreeNode> results = new List<TreeNode>();
        var domainDns = GetDomainDnsFromDn((string)directoryEntry.Properties["distinguishedName"].Value);
        var domain =
            Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domainDns, _domain.UserName,
                _domain.Password));
        foreach (Domain object_domain in domain.Forest.Domains)
        {
            var mostOuterDomainDn = "LDAP://" + object_domain.Name;
            var partDirSearcher = new DirectorySearcher(new DirectoryEntry(mostOuterDomainDn, _domain.UserName,
                _domain.Password), filter, null, searchScope)
            {
                Asynchronous = true,
                PageSize = 1000
            };
            try
            {
                using var searchResults = partDirSearcher.FindAll();
                var partDirResults = searchResults.Cast<SearchResult>()
                    .Select(child => MapTreeNode(child, []))
                    .ToList();
                results = results.Concat(partDirResults).ToList();
            }
            catch (Exception e)
            {
                var m = "Error while scanning: [" + mostOuterDomainDn + "]";
                _log.Error(e, m);
            }
        }


        return results;
    }

    private IList<TreeNode> GetChildrenTreeNodes(
        DirectoryEntry directoryEntry,
        string filter,
        SearchScope searchScope)
    {
        // A null filter makes DirectorySearcher match every object, so for containers this returns
        // all children in scope.
        using var directorySearcher = new DirectorySearcher(directoryEntry, filter, null, searchScope)
        {
            Asynchronous = true,
            PageSize = 1000
        };
        using var results = directorySearcher.FindAll();
        // All nodes from this search share one visited set.
        var visitedNodes = new HashSet<string>();
        return results.Cast<SearchResult>().Select(child => MapTreeNode(child, visitedNodes)).ToList();
    }

    /// <summary>
    /// A group's children are searched forest-wide with the ChildrenOfGroup filter. If that throws,
    /// for example because the DN has no DC parts, the search runs once from the domain root
    /// instead.
    /// </summary>
    private IList<TreeNode> GetChildren(bool isGroup, string? path, string dn, string? rid)
    {
        using var rootDirectoryEntry = isGroup ? GetDirectoryEntry(path: "") : BuildDirectoryEntry(path);
        var filter = isGroup ? LdapFilters.ChildrenOfGroup(rid, dn) : null;
        var searchScope = isGroup ? SearchScope.Subtree : SearchScope.OneLevel;

        if (!isGroup)
        {
            return GetChildrenTreeNodes(rootDirectoryEntry, filter, searchScope);
        }

        try
        {
            return GetChildrenTreeNodesForGroups(rootDirectoryEntry, filter, searchScope);
        }
        catch (Exception e)
        {
            const string m = $"Error while executing GetChildrenTreeNodesForGroups:";
            _log.Error(e, m);
            return GetChildrenTreeNodes(rootDirectoryEntry, filter, searchScope);
        }
    }

    /// <summary>
    /// Object classes that LoadLdapObjects accepts when it searches for users.
    /// </summary>
    private static readonly string[] UserObjectClasses =
        ["user", "organizationalPerson", "inetOrgPerson", "person"];
}
