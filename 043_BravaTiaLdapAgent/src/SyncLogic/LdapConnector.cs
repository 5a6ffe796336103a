/*
 * Scans a directory for one sync definition and turns what it finds into a SyncScanResult through
 * a SimpleSync built by a factory the caller passes in. Connect stores the domain, definition and
 * config that every later LdapService is built from, and throws when the start path cannot be
 * reached, so it runs first. GetLdapEntities walks a cached tree depth first: it hands each node
 * to the sync logic and descends into container-like entries within the object depth limit.
 * GetActiveObjects instead looks up named users or computers, prunes their group chains by
 * membership filter and start node, computes depths and drops objects that are too deep.
 * GetLdapEntity fetches a single object by path. The walk's counter, depth and ancestor stack are
 * shared through fields and method arguments across the recursive calls.
 */
using System.Diagnostics;
using NLog;
using Novell.Directory.Ldap;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    internal class LdapConnector
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The sync logic built for the current GetLdapEntities call; ScanLdapDirectory reads it,
        /// so it must be set before the walk begins.
        /// </summary>
        private SimpleSync _syncLogic;
        /// <summary>
        /// Set by Connect and replaced by GetLdapEntities; GetActiveObjects and GetLdapEntity use
        /// whichever definition was stored last.
        /// </summary>
        private SyncDef _syncDef;
        /// <summary>
        /// Counts every entry visited, including loop entries and failed ones, since it is raised
        /// before any check; reset to zero per GetLdapEntities call and reported in its debug log.
        /// </summary>
        private long _scannedObjectNumber;
        /// <summary>
        /// DNs of containers whose children were walked; cleared at the start of each
        /// GetLdapEntities call.
        /// </summary>
        private readonly HashSet<string> _uniqueContainersScanned = new();
        /// <summary>
        /// This and _configApp are set only by Connect, and every LdapService this class creates
        /// takes them, so Connect must run before any other call.
        /// </summary>
        private LdapDomain _ldapDomain;
        private AgentConfigApp _configApp;
        /// <summary>
        /// Depth of the entry being handled, 1 for the start node; ScanLdapDirectory raises it
        /// before descending and lowers it afterwards, and its catch block restores it, so it is
        /// back to 1 between scans.
        /// </summary>
        private int _currentScanDepth = 1;

        /// <summary>
        /// Built by the first GetLdapEntities call and reused by later calls; Reset is called on it
        /// after each scan.
        /// </summary>
        private TreeNode _tree;

        internal bool Connect(SyncDef sync, LdapDomain domain, AgentConfigApp configApp)
        {
            this._ldapDomain = domain;
            this._syncDef = sync;
            this._configApp = configApp;

            var ldapService = new LdapService(Logger, this._ldapDomain, this._configApp, sync);
            // CheckConnection tests the start path with the stored domain settings; a false result
            // becomes an exception, so the method only ever returns true.
            var connected = ldapService.CheckConnection(sync.StartPath);

            if (!connected)
            {
                var err = $"Failed to connect to LDAP at path:{sync.StartPath}, user:{domain.UserName} ";
                Logger.Error(err);
                throw new Exception(err);
            }

            return connected;
        }

        internal SyncScanResult GetLdapEntities(SyncDef ldapSyncDef, Func<SyncDef, IList<LdapSyncEntityDto>, LdapService, bool, SimpleSync> logic)
        {
            // Holds the DNs of containers on the current descent path and is used to detect loops;
            // each call gets a fresh stack.
            var scannedGroupsStack =new Stack<string>();
            this._syncDef = ldapSyncDef;

            // Per-scan state is reset here; depth is not, because ScanLdapDirectory always returns
            // it to its starting value.
            this._uniqueContainersScanned?.Clear();
            this._scannedObjectNumber = 0;
            var stopWatch = Stopwatch.StartNew();

            var ldapService = new LdapService(Logger, this._ldapDomain, this._configApp, ldapSyncDef);

            IList<LdapSyncEntityDto> dbSyncList = new List<LdapSyncEntityDto>();

            // The factory gets an empty database list and preview off. A null result means the
            // definition has no scan logic, and an empty result is returned without touching the
            // tree.
            this._syncLogic = logic(this._syncDef, dbSyncList, ldapService, false);

            if (this._syncLogic == null)
            {
                Logger.Info("No sync logic available for the sync definition");

                return new SyncScanResult(new List<LdapEntity>(), new Dictionary<string, Dictionary<string, string>>());
            }

            // NIS roots the tree at StartNodePath and all other server types at StartPath. The
            // tree is fetched only while the field is null, so later calls reuse it.
            if (this._tree == null)
            {
                this._tree =
                    this._ldapDomain.Type == LdapServerType.Nis ?
                        ldapService.GetTree(ldapSyncDef.StartNodePath, false) :
                        ldapService.GetTree(ldapSyncDef.StartPath, false);
            }

            // The root gets a null parent; the walk fills the sync logic through HandleEntry and
            // PopContainer.
            ScanLdapDirectory(null, this._tree, scannedGroupsStack);

            stopWatch.Stop();
            var entities = this._syncLogic.GetEntities();
            Logger.Debug(
                $"[{this._syncDef.SyncDefId},{this._syncDef.Name}] {this._scannedObjectNumber} LDAP objects scanned and make {entities.Count} LDAP entities. elapsed: {stopWatch.Elapsed}");
            // The result is taken before the tree is reset for the next call.
            var result = new SyncScanResult(entities, this._syncLogic.RequiredDirectoryEntryProperties);
            this._tree.Reset();
            return result;
        }

        /// <summary>
        /// Depth-first walk: each entry goes to HandleEntry with the current depth, and only
        /// container-like types within ObjectSyncDepth have their children walked, with
        /// PopContainer closing them afterwards. Example with ObjectSyncDepth 2: the start
        /// container (depth 1) and its child containers (depth 2) are opened; their children at
        /// depth 3 are handled, but a container at depth 3 is handled and then closed without
        /// walking its children. A limit of 0 means unlimited.
        /// </summary>
        private void ScanLdapDirectory(ILdapObject parent, TreeNode entry, Stack<string> scannedGroupsStack)
        {
            // Saved so the catch block can undo any push or depth change made before a failure.
            var depthBefore = this._currentScanDepth;
            var stackCountBefore = scannedGroupsStack.Count;
            try
            {
                this._scannedObjectNumber++;

                // Every 1000th entry sleeps for 1 ms; every other entry calls Sleep(0), which
                // gives up the rest of the time slice to any ready thread.
                Thread.Sleep((int)(this._scannedObjectNumber % 1000 == 0 ? 1 : 0));
                
                // The stack holds only the ancestors of this entry, so a DN found there means the
                // tree loops back to an ancestor; a DN already seen on a different branch is
                // walked again.
                if (scannedGroupsStack.Contains(entry.Dn))
                {
                    Logger.Warn($"Entry {entry.Dn} previously scanned and found part of loop. should not scan again ");
                    return;
                }
                
                // HandleEntry classifies and records the entry, and the type it returns decides
                // whether the subtree is walked.
                var entityType = this._syncLogic.HandleEntry(parent, entry, this._currentScanDepth);

                if (entityType is LdapEntityType.Group or LdapEntityType.Distribution or LdapEntityType.Container or LdapEntityType.Ou or LdapEntityType.Domain)
                {
                    if (this._syncDef.ObjectSyncDepth == 0 || this._currentScanDepth <= this._syncDef.ObjectSyncDepth)
                    {
                        this._uniqueContainersScanned.Add(entry.Dn);
                        scannedGroupsStack.Push(entry.Dn);
                        // Depth is raised once for all children, so siblings are handled at the
                        // same depth.
                        this._currentScanDepth = this._currentScanDepth + 1;
                        // Each server type exposes its children through its own property; any type
                        // not listed here uses ChildrenNov.
                        switch (this._ldapDomain.Type)
                        {
                            case LdapServerType.ActiveDirectory:
                                foreach (var child in entry.Children)
                                {
                                    ScanLdapDirectory(entry, child, scannedGroupsStack);
                                }

                                break;
                            case LdapServerType.Azure:
                                foreach (var child in entry.ChildrenAzure)
                                {
                                    ScanLdapDirectory(entry, child, scannedGroupsStack);
                                }
                                break;
                            case LdapServerType.Google:
                                foreach (var child in entry.ChildrenGoogle)
                                {
                                    ScanLdapDirectory(entry, child, scannedGroupsStack);
                                }
                                break;
                            case LdapServerType.Okta:
                                foreach (var child in entry.ChildrenOkta)
                                {
                                    ScanLdapDirectory(entry, child, scannedGroupsStack);
                                }
                                break;
                            case LdapServerType.Nis:
                                foreach (var child in entry.ChildrenNis)
                                {
                                    ScanLdapDirectory(entry, child, scannedGroupsStack);
                                }
                                break;
                            default:
                                foreach (var child in entry.ChildrenNov)
                                {
                                    ScanLdapDirectory(entry, child, scannedGroupsStack);
                                }
                                break;
                        }
                        
                        // PopContainer runs after all children, so the sync logic sees a container
                        // close only once its subtree is done; the pop and the depth decrease
                        // mirror the push and increase above.
                        this._syncLogic.PopContainer(entry);
                        if (scannedGroupsStack.Count > 0)
                        {
                            scannedGroupsStack.Pop();
                        }

                        this._currentScanDepth = this._currentScanDepth - 1;
                    }
                    else
                    {
                        // The placeholders are numbered, so the DN fills {1} and the depth fills
                        // {0}. The container was already handed to HandleEntry and is closed right
                        // away.
                        Logger.Debug("Stop scanning subtree of directory [{1}] since depth limit {0} reached", this._currentScanDepth, entry.Dn);
                        this._syncLogic.PopContainer(entry);
                        return;
                    }
                }
                else if (entityType == null)
                {
                    // A null type leaves the subtree unwalked; any other type that is not
                    // container-like needs no further work here.
                    Logger.Debug("Will not scan the subtree of entry {0} since its type is null", entry.Dn);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Both placeholders show the DN of the failing entry.
                var errMsg = $"Error scanning root directory:[{entry?.Dn}]. occurred at entry [{entry?.Dn}]";
                Logger.Error(ex, errMsg);
                // Only the connect error code stops the whole scan. Any other error skips just
                // this entry and its subtree. Depth and stack are restored to their state on entry.
                this._currentScanDepth = depthBefore;
                while (scannedGroupsStack.Count > stackCountBefore)
                {
                    scannedGroupsStack.Pop();
                }
                if ((ex as LdapException)?.ResultCode == Utils.LdapConnectErrorCode)
                {
                    // Each enclosing call catches the same exception, restores its own saved depth
                    // and stack and rethrows it, so the whole walk unwinds to GetLdapEntities.
                    throw;
                }

                return;
            }
        }

        /// <summary>
        /// Looks up the objects named in activeObjects by ObjectNameAttribute instead of walking
        /// the tree, then skips or trims each one before passing it to AddSyncEntity. Relies on
        /// _syncDef, _ldapDomain and _configApp already being set.
        /// </summary>
        public async Task<SyncScanResult> GetActiveObjects(
            IList<LdapSyncEntityDto> dbSyncEntities, 
            string[] activeObjects, 
            Func<SyncDef,
            IList<LdapSyncEntityDto>, 
            LdapService, 
            bool, 
            SimpleSync> syncLogicCreator, 
            bool isPreview)
        {
            // Used only in log messages.
            var syncObjectType = this._syncDef.ObjectsTypeToSync == ActiveObjectType.User ? "user" : "computer";

            var ldapService = new LdapService(Logger, this._ldapDomain, this._configApp, this._syncDef);

            var simpleSync = syncLogicCreator(this._syncDef, dbSyncEntities, ldapService, isPreview);

            if (simpleSync == null)
            {
                Logger.Info("No sync logic available for the sync definition");
                return new SyncScanResult(new List<LdapEntity>(), new Dictionary<string, Dictionary<string, string>>());
            }

            // A missing definition falls back to Users. Only the BaseDn filter limits the lookup
            // to StartPath; every other filter searches with a null base.
            var basePathLimit = this._syncDef?.ObjectMembershipFilter ?? LdapSyncObjectMembership.Users;

            var basePathToLook = basePathLimit == LdapSyncObjectMembership.BaseDn ? this._syncDef?.StartPath : null;

            // NIS user lookups use StartNodePath as their base instead; computer lookups always
            // use the base above. The same ShouldConsiderGroups flag that gates the group checks
            // below is passed to the lookup.
            var ldapEntities =
                this._syncDef.ObjectsTypeToSync == ActiveObjectType.User ?
                    ldapService.FindUsers(
                        activeObjects,
                        this._syncDef.ObjectNameAttribute,
                        this._syncDef.Domain.Type == LdapServerType.Nis ? this._syncDef.StartNodePath : basePathToLook,
                        this._syncDef.ShouldConsiderGroups(simpleSync.SyncType)
                        ) :
                    ldapService.FindComputers(
                        activeObjects,
                        this._syncDef.ObjectNameAttribute,
                        basePathToLook,
                        this._syncDef.ShouldConsiderGroups(simpleSync.SyncType)
                        );

            var ldapSyncObjectsByDomain = ldapEntities;

            foreach (var entity in ldapSyncObjectsByDomain)
            {
                Logger.Debug($"Started to analyze if {entity.Dn} is valid");
                var ldapElementName = DistinguishedName.ExtractName(entity.Dn);
                // All group pruning below is skipped when the sync type does not consider groups,
                // leaving Groups as the lookup returned them.
                if (this._syncDef.ShouldConsiderGroups(simpleSync.SyncType))
                {
                    // A non-zero membership filter keeps only the groups that
                    // FilterGroupsByUserMembershipFilter accepts; an object left with none is
                    // skipped.
                    if (this._syncDef.ObjectMembershipFilter != 0)
                    {
                        entity.Groups = simpleSync.FilterGroupsByUserMembershipFilter(entity, syncDefSyncType: simpleSync.SyncType).ToList();

                        if (entity.Groups.Count == 0)
                        {
                            Logger.Debug($"[{this._syncDef.SyncDefId},{this._syncDef.Name}] {ldapElementName} is not handled because of {syncObjectType} membership filter");
                            continue;
                        }
                    }

                    // For a NIS start node beginning with "user", the group links are dropped but
                    // the object itself is kept.
                    if (this._syncDef.Domain.Type == LdapServerType.Nis && !string.IsNullOrEmpty(this._syncDef.StartNodePath) &&
                        this._syncDef.StartNodePath.StartsWith("user"))
                    {
                        entity.Groups?.ForEach(group =>
                        {
                            Logger.Debug($"[{this._syncDef.SyncDefId},{this._syncDef.Name}] {ldapElementName} group {group.Dn} is not handled because of start Node Path {this._syncDef.StartNodePath}");
                        });
                        entity.Groups.Clear();
                    }
                    
                    // An Okta start node of the form users/<id> keeps only the object whose Dn
                    // equals that path, ignoring case, and drops its groups. IsUserStartNodeType
                    // throws for a non-empty path that has no slash.
                    if ((this._syncDef.Domain.Type == LdapServerType.Okta) && IsUserStartNodeType(this._syncDef.StartNodePath))
                    {
                        if (!IsUserInOktaStartNode(entity, this._syncDef.StartNodePath))
                        {
                            Logger.Debug($"[{this._syncDef.SyncDefId},{this._syncDef.Name}] {ldapElementName} {entity.Dn} is not handled because of start Node Path {this._syncDef.StartNodePath}");
                            continue;
                        }

                        entity.Groups.ForEach(group =>
                        {
                            Logger.Debug($"[{this._syncDef.SyncDefId},{this._syncDef.Name}] {ldapElementName} group {group.Dn} is not handled because of start Node Path {this._syncDef.StartNodePath}");
                        });
                        entity.Groups.Clear();
                    }
                    else if (!IsRootPath(this._syncDef.StartNodePath,
                                 this._syncDef.Domain.Type == LdapServerType.Azure ||
                                 this._syncDef.Domain.Type == LdapServerType.Google ||
                                 this._syncDef.Domain.Type == LdapServerType.Okta)
                             )
                    {
                        // For a non-root start node, groups are cut down to the chains that reach
                        // it; for Azure, Google and Okta any non-empty path counts as non-root. An
                        // object with no chain to the start node is skipped.
                        FilterGroupsByStartNodePath(entity, DistinguishedName.ExtractDnFromUri(this._syncDef.StartNodePath));
                        if (entity.Groups.Count == 0)
                        {
                            Logger.Debug($"[{this._syncDef.SyncDefId},{this._syncDef.Name}] {ldapElementName} {entity.Dn} is not handled because of start Node Path {this._syncDef.StartNodePath}");
                            continue;
                        }
                    }
                }

                // With a container depth set, depths are computed and stored on the groups as
                // well; otherwise they are computed only when an object depth limit applies. With
                // neither, Depth keeps the value it arrived with, and the check below is skipped
                // anyway.
                if (simpleSync.ContainerSyncDepth != 0)
                {
                    CalculateAndSaveDepth(entity);
                }
                else if (this._syncDef.ObjectSyncDepth != 0)
                {
                    entity.Depth = CalculateDepth(entity);
                }

                // An object one level below the limit still passes, as in the tree walk. Example
                // with ObjectSyncDepth 2: a user in G1, G1 in G2, and G2 in no group give G2 depth
                // 1, G1 depth 2 and the user depth 3; 2 + 1 < 3 is false, so the user is kept. One
                // more group level gives depth 4, and the user is skipped.
                if (this._syncDef.ObjectSyncDepth != 0 &&
                    this._syncDef.ObjectSyncDepth + 1 < entity.Depth)
                {
                    Logger.Debug($"[{this._syncDef.SyncDefId},{this._syncDef.Name}] {ldapElementName} is not handled because of object depth {entity.Depth} more then ObjectSyncDepth {this._syncDef.ObjectSyncDepth}");
                    continue;
                }

                Logger.Debug($"{entity.Dn} is an valid entity, It will be added to result. It has {entity.Groups.Count}");
                simpleSync.AddSyncEntity(entity);
            }

            return new SyncScanResult(
                simpleSync.GetEntities(),
                simpleSync.RequiredDirectoryEntryProperties);
        }

        /// <summary>
        /// Adds at most one object, found by its unique id with leading and trailing slashes
        /// removed, to a fresh sync logic with an empty database list and preview off. The
        /// membership, start node and depth rules of GetActiveObjects are not applied.
        /// </summary>
        public SyncScanResult GetLdapEntity(LdapSyncEntityDto dbEntity, string entityLdapUniqueId, Func<SyncDef, IList<LdapSyncEntityDto>, LdapService, bool, SimpleSync> syncLogicCreator)
        {
            var ldapService = new LdapService(Logger, this._ldapDomain, this._configApp, this._syncDef);
            var simpleSync = syncLogicCreator(this._syncDef, new List<LdapSyncEntityDto>(), ldapService, false);

            if (simpleSync == null)
            {
                Logger.Info("No sync logic available for the sync definition");
                return new SyncScanResult(new List<LdapEntity>(), new Dictionary<string, Dictionary<string, string>>());
            }
            
            var dnPart = entityLdapUniqueId?.Trim('/');
            
            // The asynchronous lookup is waited on synchronously. A null result only logs a
            // warning, so the returned result holds whatever GetEntities gives when nothing was
            // added.
            var ldapElement = ldapService.FindObject(dnPart).GetAwaiter().GetResult();
            if (ldapElement != null)
            {
                simpleSync.AddSyncEntity(ldapElement);
            }
            else
            {
                Logger.Warn($"Cannot find entity by path {dnPart} in ldap server while scanning one entity.");
            }

            return new SyncScanResult(
                simpleSync.GetEntities(),
                simpleSync.RequiredDirectoryEntryProperties);
        }

        /// <summary>
        /// Depth is 1 for an element with no groups, otherwise one more than the shallowest group.
        /// A depth that is already set and non-zero is only ever lowered, so a group reached by
        /// several paths keeps its minimum. The element itself, which FilterGroupsByStartNodePath
        /// adds to its groups for a Google OU start node, is not followed.
        /// </summary>
        private static void CalculateAndSaveDepth(LdapElement element)
        {
            if (element.Groups.Count == 0)
            {
                element.Depth = 1;
                return;
            }

            foreach (var group in element.Groups.Where(g => g != element))
            {
                CalculateAndSaveDepth(group);
            }

            // Example: groups at depths 2 and 3 give 3; if the element already had depth 2, it
            // stays 2.
            var depth = element.Groups.Min(g => g.Depth) + 1;
            element.Depth = element.Depth == 0 ? depth : Math.Min(element.Depth, depth);
        }

        /// <summary>
        /// One more than the shallowest group's depth, stopping early when a group has depth 1. Like
        /// CalculateAndSaveDepth, it does not follow the element itself.
        /// </summary>
        private static int CalculateDepth(LdapElement element)
        {
            var currentDepth = 1;

            if (element.Groups.Count == 0)
            {
                return currentDepth;
            }

            foreach (var temp in element.Groups.Where(g => g != element).Select(CalculateDepth))
            {
                // A currentDepth of 1 means no group has been counted yet, since any group yields
                // at least 2. Example: groups of depth 3 and then 1 give 4, then min(4, 2) = 2,
                // and the loop stops because 2 is the lowest possible result. Nothing is stored on
                // the groups, so a group reached twice is computed twice.
                currentDepth = currentDepth == 1 ? temp + 1 : Math.Min(currentDepth, temp + 1);
                if (temp == 1)
                {
                    break;
                }
            }

            return currentDepth;
        }

        /// <summary>
        /// Rewrites element.Groups, and recursively the Groups of each group, so only chains ending
        /// at the start node remain and the start node's own groups are emptied. Example: user → G1
        /// → S → R with S the start node becomes user → G1 → S, and CalculateAndSaveDepth then
        /// gives S 1, G1 2 and user 3. The lists on the group objects themselves are replaced, not
        /// on copies.
        /// </summary>
        private void FilterGroupsByStartNodePath(LdapElement element, string startNodePath)
        {
            var res = new List<LdapElement>();
            // For a Google start node whose text before the first '=' is OU, the element is kept
            // when the first string value of an attribute names that OU: the segment after the
            // first '/' is compared with the text after the last '=', so /Sales/x matches
            // OU=Sales. The element is added once for each matching attribute.
            if (this._syncDef.Domain.Type == LdapServerType.Google && startNodePath.Split('=').First().EqualsIgnoringCase("OU"))
            {
                foreach (var ldapAttribute in element.Attributes)
                {
                    var path = ldapAttribute.Value.GetStringValues().GetValue(0)?.ToString();
                    if (path != null)
                    {
                        var urlParts = path.Split('/');
                        if (urlParts.Length > 1)
                        {
                            if (urlParts[1].EqualsIgnoringCase(startNodePath.Split('=').Last()))
                            {
                                res.Add(element);
                            }
                        }
                        else
                        {
                            // A value with no slash is compared with a slash followed by the OU
                            // name.
                            if (ldapAttribute.Value.GetStringValues().GetValue(0)?.ToString()?.EqualsIgnoringCase(
                                    $"/{startNodePath.Split('=').Last()}") == true)
                            {
                                res.Add(element);
                            }
                        }
                    }
                }
            }

            // A null Groups list is treated as empty, and null groups are passed over.
            foreach (var elementGroup in element.Groups ?? new List<LdapElement>(0))
            {
                if (elementGroup != null)
                {
                    if (!string.IsNullOrEmpty(elementGroup.Dn) && elementGroup.Dn.Trim('/')
                            .Equals(startNodePath, StringComparison.OrdinalIgnoreCase))
                    {
                        // Emptying the start node's groups ends the chain there, so depths are
                        // counted from the start node.
                        elementGroup.Groups = new List<LdapElement>(0);
                        res.Add(elementGroup);
                    }
                    else
                    {
                        // The group is pruned first and kept only if part of its own chain
                        // survives.
                        FilterGroupsByStartNodePath(elementGroup, startNodePath);
                        if (elementGroup.Groups.Count != 0)
                        {
                            res.Add(elementGroup);
                        }

                        //For Google we also want to check name
                        if (this._syncDef.Domain.Type == LdapServerType.Google &&
                            elementGroup.Name.Trim('/').Equals(startNodePath.Split('=').Last(),
                                StringComparison.OrdinalIgnoreCase))
                        {
                            // A Google group whose name, with slashes trimmed, equals the text
                            // after the last '=' is kept as well, even when no chain below it
                            // survived.
                            res.Add(elementGroup);
                        }
                    }
                }
            }

            element.Groups = res;
        }

        private static bool IsRootPath(string path, bool forAzureOrGoogle)
        {
            if (forAzureOrGoogle)
            {
                return string.IsNullOrEmpty(path);
            }
            else
            {
                return !Uri.TryCreate(path, UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.AbsolutePath.Trim('/'));
            }
        }

        /// <summary>
        /// True only for a path whose first '/'-separated segment is exactly users, such as
        /// users/123. Null or empty gives false, and a non-empty path without a slash throws.
        /// </summary>
        private static bool IsUserStartNodeType(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                var urlParts = path.Split('/');
                if (urlParts.Length < 2)
                {
                    throw new Exception("Bad format start node path");
                }

                if (urlParts[0] == "users")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws when the path has no slash; otherwise true only when the path's first segment is
        /// users and the whole path equals the element's Dn, ignoring case.
        /// </summary>
        private static bool IsUserInOktaStartNode(LdapElement element, string path)
        {
            var urlParts = path.Split('/');
            if (urlParts.Length < 2)
            {
                throw new Exception("Bad format start node path");
            }

            var type = urlParts[0];
            if (type == "users" && element.Dn.Equals(path, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}
