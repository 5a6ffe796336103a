/*
 * Reads an LDAP directory through the Novell LDAP client: it checks connectivity, browses the tree
 * lazily, searches users and computers in batches and resolves the group membership of each
 * result. Every operation opens its own bound connection through GetConnection, which applies the
 * domain settings and the configured retry policy. Search results are mapped to LdapElement
 * objects. FillGroups then gathers parent containers and group DNs and loads them into a shared
 * case-insensitive cache keyed by DN, and for Active Directory also by primary-group RID. It then
 * walks nested groups recursively, while tree nodes fetch their children on demand over a fresh
 * connection each time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.LdapConnector.Access.Ext;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using NLog;
namespace BravaTia.Ldap.LdapConnector;

public class NovellDirecoryWorker : BaseLdapServiceImplementation, ILdapService
{
    /// <summary>
    /// Hides the base SyncSettings with a NovellDirectorySyncSettings instance created in the
    /// constructor.
    /// </summary>
    public new DirectorySyncSettings SyncSettings { get; }

    /// <summary>
    /// Maximum number of values per search filter; 1200 names give batches of 500, 500 and 200, so
    /// three separate searches.
    /// </summary>
    private const int FindUsersBatchSize = 500;
    private readonly ILogger _logger;
    private readonly LdapDomain _domain;
    private AgentConfigApp _configApp;

    /// <summary>
    /// Stays null when no SyncDef is passed in.
    /// </summary>
    private readonly string[] _propertiesToSync;

    public NovellDirecoryWorker(ILogger logger, LdapDomain domain, AgentConfigApp configApp, SyncDef? syncDef)
    {
        SyncSettings = new NovellDirectorySyncSettings();
        _logger = logger;
        _domain = domain;
        _configApp = configApp;
        _propertiesToSync = syncDef?.PropertiesToSync;
    }

    /// <summary>
    /// With no path, success means only that connect and bind worked; with a path, the DN must also
    /// exist. Any exception, including one thrown after all retries, is logged and turned into
    /// false.
    /// </summary>
    public bool CheckConnection(string path = null)
    {
        try
        {
            using (var connection = GetConnection(""))
            {

                if (string.IsNullOrWhiteSpace(path))
                    return true;

                // A base-scope search returns at most the entry itself, and its DN is compared
                // case-insensitively with the requested path.
                return connection
                    .Search(path,
                        Novell.Directory.Ldap.LdapConnection.ScopeBase,
                        null, null, true)
                    .Any(e => string.Compare(e.Dn, path, StringComparison.OrdinalIgnoreCase) == 0);
            }
        }
        catch (Exception ex)
        {
            var message =
                $"Error checking {_domain.Type} domain: {_domain.DomainName} for user: {_domain.UserName} with settings: port:{_domain.Port}, Ssl:{_domain.Ssl}";
            _logger.Error(ex, message);
            return false;
        }
    }

    private Novell.Directory.Ldap.LdapConnection GetConnection(string domainNameCheck = "", bool forCheck = false)
    {
        var domainName = _domain.DomainName;
        // Created up front so the final throw always has an exception; if the retry count is zero
        // or less the loop never runs and this empty exception is logged and thrown.
        Exception ex = new Exception();
        // For NovellLdap domains the bind user must be given as a DN starting with "cn=" in any
        // casing. A user name shorter than three characters makes Substring throw before this
        // check can pass.
        if (_domain.Type == LdapServerType.NovellLdap &&
            _domain.UserName.ToLower().Substring(0, 3) != "cn=")
        {
            var message =
                $"Error connecting {_domain.Type} domain: {domainName} for user: {_domain.UserName} with settings: port:{_domain.Port}, Ssl:{_domain.Ssl}";
            _logger.Error(ex, message);
            throw ex;
        }

        // In check mode the host comes from the caller's LDAP string instead of the configured
        // domain.
        if (forCheck) domainName = domainNameCheck;
        var connectResult = false;
        var connection = new Novell.Directory.Ldap.LdapConnection()
        {
            SecureSocketLayer = _domain.Ssl
        };

        var retryTimes = Convert.ToInt32(_configApp.LdapDirectoryScanRetryTimes);
        var intervalSec = Convert.ToInt32(_configApp.LdapDirectoryScanRetryIntervalSec);
        // Tries connect and bind up to retryTimes times. A success breaks out at once. A normal
        // failure sleeps intervalSec seconds, including after the last attempt, before retrying,
        // while check mode stops after the first failure.
        for (int i = 0; i < retryTimes; i++)
        {
            try
            {
                // Server certificates are accepted only when the TLS handshake reports no policy
                // errors.
                connection.UserDefinedServerCertValidationDelegate += (s, e, c, p) => p == SslPolicyErrors.None;
                connection.Connect(domainName, _domain.GetPortNumber());
                connection.Bind(_domain.UserName, _domain.Password);
                connectResult = true;
            }
            catch (Exception e)
            {
                connectResult = false;
                ex = e;
                if (!forCheck)
                    Thread.Sleep(intervalSec * 1000);
                else 
                    break;
                continue;
            }
            break;
        }

        if (connectResult)
            return connection;

        {
            var message =
                $"Error connecting {_domain.Type} domain: {domainName} for user: {_domain.UserName} with settings: port:{_domain.Port}, Ssl:{_domain.Ssl} ; After all attempts.";
            _logger.Error(ex, message);
            throw ex;
        }
    }

    public TreeNode GetTree(string path, bool forCheck = false)
    {
        // In check mode the path is a full LDAP string split into a host and a start DN; otherwise
        // it is a DN on the configured domain.
        var startPath = forCheck? Utils.GetStartPathFromLdapString(path) : path;
        var domainCheck = forCheck? Utils.GetDomainNameFromLdapString(path) : "";
        using (var connection = GetConnection(domainCheck, forCheck))
        {
            // An empty start path falls back to the first naming context advertised by the root
            // entry.
            if (string.IsNullOrEmpty(startPath))
                startPath = (connection.GetRoot().GetNamingContext()).FirstOrDefault();

            var ldapEntry = connection.GetByDn(startPath);

            // Only the start node is read here; its children are fetched later through the
            // delegate passed to TreeNode.
            return MapTreeNode(ldapEntry, domainCheck, forCheck);
        }
    }

    private TreeNode MapTreeNode(Novell.Directory.Ldap.LdapEntry entry, string domainNameCheck, bool forCheck)
    {
        var attributes = entry.GetAttributes();

        return new TreeNode(
            entry,
            attributes,
            e => LoadChildren(e, domainNameCheck, forCheck));
    }

    private IEnumerable<TreeNode> LoadChildren(Novell.Directory.Ldap.LdapEntry ldapEntry, string domainNameCheck, bool forCheck)
    {
        var rootDn = ldapEntry.Dn;
        // Because this is an iterator, the connection stays open until enumeration of the children
        // ends or the enumerator is disposed.
        using var connection = GetConnection(domainNameCheck, forCheck);
        
        // Groups list their members as children, while other entries list the entries directly
        // below their DN.
        var items = (ldapEntry.IsGroup())
            ? connection.LoadChildrenOfGroup(ldapEntry, _domain.Type.GetValueOrDefault())
            : connection.LoadHierarchyChildren(rootDn, null, null);

        foreach (var tn in items.Select(e => MapTreeNode(e, domainNameCheck, forCheck)))
        {
            yield return tn;
        }
    }

    public IEnumerable<LdapElement> FindComputers(string[] computerNames, string computerNameAttribute, string startDn = null,
        bool fillGroups = true)
    {
        return LoadLdapObjects(computerNames, ObjectClass.Computer, computerNameAttribute, startDn, fillGroups);
    }

    public async Task<LdapElement> FindObject(string dbEntityPath)
    {
        using var connection = GetConnection();
        
        var entry = connection.GetByDn(dbEntityPath);
        // An unknown DN returns null rather than throwing, and no group lookup is made.
        if (entry == null)
            return null;

        var result = MapToLdapEntity(entry);

        await FillGroups(new List<LdapElement> { result }).ConfigureAwait(false);

        return result;
    }

    public IEnumerable<LdapElement> FindUsers(string[] usernames, string usernameAttribute, string startDn = null,
        bool fillGroups = true)
    {
        return LoadLdapObjects(usernames, ObjectClass.User, usernameAttribute, startDn, fillGroups);
    }

    private IEnumerable<LdapElement> LoadLdapObjects(IReadOnlyCollection<string> elementValues,
        IReadOnlyCollection<string> objectClasses, string searchField, string startDn = null, bool fillGroups = true)
    {
        // Empty input gives an empty list without opening a connection.
        if (elementValues.Count == 0 || objectClasses.Count == 0)
            return new List<LdapElement>(0);

        var elements = new List<LdapElement>(elementValues.Count);
        var totalCount = elementValues.Count;
        var currentCount = 0;
        // Each batch builds one filter and runs one subtree search on a new connection, and
        // results are appended in batch order.
        foreach (var elementsBatch in elementValues.Batch(FindUsersBatchSize))
        {
            var filter = LdapFilters.MakeFilter(elementsBatch, objectClasses, searchField);
            
            // The running count is advanced inside the log message callback, producing text such
            // as "count: 500/1200".
            var batchResult = _logger.LogOperation(
                () => LoadLdapElementsByFilter(startDn, filter), "Load objects by filter",
                r => $"count: {currentCount += r.Count}/{totalCount}"
            );

            elements.AddRange(batchResult);
        }

        // Group loading is async but is waited on synchronously here, so the caller blocks until
        // every element has its Groups set.
        if (fillGroups)
            _logger.LogAsyncOperation(() => FillGroups(elements), "fill groups for active objects")
                .GetAwaiter().GetResult();
        else
            _logger.Debug("Groups loading is skipped because it does not neccecary");

        return elements;
    }

    private List<LdapElement> LoadLdapElementsByFilter(string baseDn, string filter)
    {
        using var connection = GetConnection();
        return connection
            .SearchAll(baseDn, Novell.Directory.Ldap.LdapConnection.ScopeSub, filter, null)
            .Select(MapToLdapEntity)
            .ToList();
    }

    private static LdapElement MapToLdapEntity(Novell.Directory.Ldap.LdapEntry e)
    {
        var attributes = e.GetAttributes();
        return new LdapElement
        {
            Attributes = attributes,
            Dn = e.Dn
        };
    }

    private async Task FillGroups(List<LdapElement> elements)
    {
        // Collects every ancestor DN of each element plus each group and that group's ancestors,
        // so containers and groups are loaded in one pass; the set removes duplicates.
        var groupPaths = elements.SelectMany(e =>
        {
            var groups = e.GetGroupsNov(_domain.Type.GetValueOrDefault()).SelectMany(DistinguishedName.GetCurrentAndParentsDn);
            return DistinguishedName.GetParentsDn(e.Dn).Concat(groups);
        }).ToHashSet();

        // Shared cache for all elements, with case-insensitive keys; for Active Directory it also
        // holds entries keyed by primary-group RID.
        var ldapGroups = new ConcurrentDictionary<string, LdapElement>(StringComparer.OrdinalIgnoreCase);
        // Only Active Directory supplies primary groups as SIDs, which need a separate objectSid
        // lookup.
        if ( _domain.Type == LdapServerType.ActiveDirectory )
        {
            var primaryGroupSids = elements
                .Select(e => e.TryGetPrimaryGroupNov())
                .Where(g => g != null)
                .Distinct()
                .ToArray();

            await EnsureGroupsLoadedAd(groupPaths, primaryGroupSids, ldapGroups).ConfigureAwait(false);
        }
        else
        {
            await EnsureGroupsLoadedNotAd(groupPaths, ldapGroups).ConfigureAwait(false);
        }

        // Shared across elements, so a group expanded for an earlier element is not expanded
        // again; the cached instance already carries its Groups.
        var visitedGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var e in elements)
        {
            e.Groups = await GetGroups(ldapGroups, e, visitedGroups).ConfigureAwait(false);
        }
    }

    private Task EnsureGroupsLoadedAd(IEnumerable<string> groupPaths, SecurityIdentifier[] primaryGroupSids,
        ConcurrentDictionary<string, LdapElement> ldapGroups)
    {
        // The DN search and the primary-group search run concurrently and write to the same
        // concurrent dictionary.
        return Task.WhenAll([
            LoadGroupsByDn(ldapGroups, groupPaths.ToArray()),
            LoadPrimaryGroups(ldapGroups, primaryGroupSids)
        ]);
    }

    private Task EnsureGroupsLoadedNotAd(IEnumerable<string> groupPaths, ConcurrentDictionary<string, LdapElement> ldapGroups)
    {
        return LoadGroupsByOne(groupPaths, ldapGroups);
    }

    private async Task LoadGroupsByOne(IEnumerable<string> groupPaths, ConcurrentDictionary<string, LdapElement> ldapGroups)
    {
        // Starts one task and one connection per uncached path, all in parallel. Paths that return
        // no entry are not stored, so the cache does not mark them as missing.
        var groups = await Task.WhenAll(groupPaths.Where(p => !ldapGroups.ContainsKey(p)).ToArray().Select(p => Task.Run(() =>
            {
                using var connection = GetConnection();
                return connection.GetByDn(p);
            })))
            .ConfigureAwait(false);

        foreach (var group in groups)
        {
            if (group != null)
            {
                ldapGroups.TryAdd(group.Dn, MapToLdapEntity(group));
            }
        }
    }

    private Task LoadGroupsByDn(ConcurrentDictionary<string, LdapElement> ldapGroups, string[] groupPathToLoad)
    {
        return Task.Run(() =>
        {
            // Skips paths already cached and duplicates; if nothing is left, no search is made.
            groupPathToLoad = groupPathToLoad.Where(p => !ldapGroups.ContainsKey(p)).Distinct().ToArray();
            if (groupPathToLoad.Length == 0)
                return;

            var filter = LdapFilters.MakeStringFilter(groupPathToLoad, "distinguishedName");

            var groups = _logger.LogOperation(
                () => LoadLdapElementsByFilter(string.Empty, filter), "load groups by filter " + filter,
                r => $"count: {r.Count}")?.ToDictionary(e => e.GetDnNov(), e => e, StringComparer.OrdinalIgnoreCase);
            // Guards against the logging wrapper returning null, so every path below is still
            // recorded.
            groups ??= new Dictionary<string, LdapElement>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in groupPathToLoad)
            {
                // Paths not found are stored with a null value, which marks them as looked up;
                // GetGroups filters these nulls out.
                ldapGroups.TryAdd(item, groups.GetValueOrDefault(item));
            }
        });
    }

    private Task LoadPrimaryGroups(ConcurrentDictionary<string, LdapElement> ldapGroups,
        SecurityIdentifier[] primaryGroupIds)
    {
        return Task.Run(() =>
        {
            // A primary group counts as cached when its RID string is already a key.
            primaryGroupIds = primaryGroupIds.Where(g => !ldapGroups.ContainsKey(g.GetObjectRid())).Distinct()
                .ToArray();
            if (primaryGroupIds.Length == 0)
                return;

            var filter = LdapFilters.MakeBinaryFilter(primaryGroupIds.Select(g => g.GetByteValue()), "objectSid");

            // Results are keyed by the RID taken from each group's objectSid, matching the keys
            // used for the requested SIDs.
            var groups = _logger.LogOperation(
                () => LoadLdapElementsByFilter(string.Empty, filter), "load groups by filter " + filter,
                r => $"count: {r.Count}")?.ToDictionary(e => e.GetSidValueNov("objectSid").GetObjectRid(), e => e, StringComparer.OrdinalIgnoreCase);
            groups ??= new Dictionary<string, LdapElement>(StringComparer.OrdinalIgnoreCase);
            foreach (var gid in primaryGroupIds)
            {
                var rid = gid.GetObjectRid();
                var primaryGroup = groups.GetValueOrDefault(rid);
                if (primaryGroup != null)
                {
                    // GetOrAdd by DN reuses an instance already loaded through the DN search, and
                    // the RID key then points at that same instance.
                    var cachedGroup = ldapGroups.GetOrAdd(primaryGroup.Dn, _ => primaryGroup);
                    ldapGroups.TryAdd(rid, cachedGroup);
                }
            }
        });
    }

    private async Task<List<LdapElement>> GetGroups(ConcurrentDictionary<string, LdapElement> groups, ILdapObject element,
        ISet<string> visitedGroups)
    {
        try
        {
            var parentDn = DistinguishedName.GetParentDn(element.Dn);
            // An element with no parent DN gets an empty group list and its groups are not
            // examined.
            if (string.IsNullOrEmpty(parentDn))
                return new List<LdapElement>(0);
            
            HashSet<string> groupPaths;
            if (_domain.Type == LdapServerType.ActiveDirectory)
            {
                var primaryGroupSid = element.TryGetPrimaryGroupNov();
                // The candidate keys are the parent container DN, the direct group DNs and, for
                // Active Directory, the primary-group RID when one exists; any of them not yet
                // cached is loaded first.
                groupPaths = new[] { parentDn }
                    .Concat(element.GetGroupsNov(_domain.Type.GetValueOrDefault()))
                    .Concat(new[] { primaryGroupSid?.GetObjectRid() }.Where(r => !string.IsNullOrEmpty(r)))
                    .ToHashSet();
                var primaryGroupSidReal = new[] { primaryGroupSid }.Where(g => g != null).ToArray();
                await EnsureGroupsLoadedAd(groupPaths, primaryGroupSidReal, groups).ConfigureAwait(false);
            }
            else
            {
                groupPaths = new[] { parentDn }
                    .Concat(element.GetGroupsNov(_domain.Type.GetValueOrDefault()))
                    .ToHashSet();
                await EnsureGroupsLoadedNotAd(groupPaths, groups).ConfigureAwait(false);
            }

            // Keeps only keys that resolved to a loaded entry, dropping null markers and lookups
            // that found nothing.
            var result = groupPaths
                .Where(p => groups.TryGetValue(p, out var l) && l != null)
                .Select(g => groups[g])
                .ToArray();

            // Each group is marked visited before recursing, which stops cycles such as two groups
            // containing each other.
            foreach (var group in result.Where(el => !visitedGroups.Contains(el.Dn)))
            {
                visitedGroups.Add(group.Dn);
                group.Groups = await GetGroups(groups, group, visitedGroups).ConfigureAwait(false);
            }

            // Returns Clone() of each group instead of the cached dictionary instances themselves.
            return result.Select(r => r.Clone()).ToList();
        }
        catch (Exception ex)
        {
            // Any failure is logged and null is returned, so an element's Groups can end up null
            // instead of empty.
            _logger.Error(ex, "failed to load groups for element " + element?.Dn);
            return null;
        }
    }
}
