/*
 * Wraps one directory entry as a tree node that can come from several sources, each with its own
 * constructor, child delegate and children property. The first constructor takes a value delegate,
 * a child delegate and a shared visited set; the others take an attribute map. Children are never
 * loaded in a constructor; each children property calls its delegate when read. The Azure, Google,
 * Okta and NIS properties keep the result only through a weak reference, so it can be rebuilt
 * after garbage collection. Reading a children property that belongs to another constructor
 * throws, because its delegate is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Novell.Directory.Ldap;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class TreeNode : ILdapObject
    {
        /// <summary>
        /// Invoked with false, the entry URL and the shared visited set on every Children read; the
        /// result is not cached.
        /// </summary>
        private readonly Func<bool, string, HashSet<string>, IEnumerable<TreeNode>> _getChildren;
        private readonly Func<string, string[]> _getAttributes;
        private readonly string _dn;
        /// <summary>
        /// This is the caller's set, stored by reference. Nodes built with the same set share it,
        /// and Reset on any one of them clears it for all.
        /// </summary>
        private readonly HashSet<string> _visitedNodes;
        private readonly string _schemaClass;
        private readonly string _name;
        private readonly string _directoryEntryUrl;

        public TreeNode(string path, string name, string url, string schemaClassName,
            Func<bool, string, HashSet<string>, IEnumerable<TreeNode>> getChildren, Func<string, string[]> getProperty, string dn,
            HashSet<string> visitedNodes)
        {
            _getChildren = getChildren;
            _getAttributes = getProperty;
            _dn = dn;
            _visitedNodes = visitedNodes;
            // Dn starts as the same path value that Path returns, but unlike Path it can be
            // reassigned later.
            Path = path;
            _name = name;
            _directoryEntryUrl = url;
            _schemaClass = schemaClassName;
            Dn = path;
        }

        public string Dn { get; set; }
        public string Path { get; }

        /// <summary>
        /// Falls back to the first "name" value when no name was passed. Only the first constructor
        /// sets _name, so map-based nodes always read the map.
        /// </summary>
        public string Name => _name ?? GetValue("name");

        /// <summary>
        /// Falls back to the first ObjectClass value when no class was passed; an empty string is
        /// returned as is.
        /// </summary>
        public string SchemaClass => _schemaClass ?? GetValue("ObjectClass");

        public IEnumerable<TreeNode> Children => _getChildren.Invoke(false, _directoryEntryUrl, _visitedNodes);

        public bool IsSchema(string schemaName)
        {
            // An empty class counts as missing here. With ObjectClass values {top, person}, the
            // name "PERSON" matches because the comparison ignores case.
            if (string.IsNullOrEmpty(_schemaClass))
            {
                return GetValues("ObjectClass")
                    .Contains(schemaName, StringComparer.OrdinalIgnoreCase);
            }

            // When a class was passed in, only that class is compared; the ObjectClass values are
            // not consulted.
            return _schemaClass.Equals(schemaName, StringComparison.OrdinalIgnoreCase);
        }

        public string[] GetValues(string name)
        {
            // Nodes built from an attribute map (Novell, Azure, Google, Okta, NIS) have no value
            // delegate; their values come from the map.
            if (_getAttributes == null)
            {
                // A missing attribute, or no map at all, gives an empty array rather than null.
                return GetAttribute(name)?.GetStringValues() ?? Array.Empty<string>();
            }
            // Whatever the value delegate returns is passed through unchanged.
            return _getAttributes.Invoke(name);
        }

        public string GetValue(string name)
        {
            // Returns the first value only, or null when the array is empty.
            return GetValues(name).FirstOrDefault();
        }

        /// <summary>
        /// Takes the first objectGUID value that parses as GUID text and skips any that don't. For
        /// example, {"x", "&lt;guid&gt;"} yields the second value, and the result is null if none
        /// parse.
        /// </summary>
        public Guid? Guid => GetValues("objectGUID")
            .Where(v => System.Guid.TryParse(v, out _))
            .Select(v => (Guid?)System.Guid.Parse(v))
            .FirstOrDefault();

        //begin nov
        private readonly LdapEntry _entry;
        private readonly Func<LdapEntry, IEnumerable<TreeNode>> _getChildrenNov;
        /// <summary>
        /// Shared by every map-based constructor; GetAttribute and the fallback in GetValues both
        /// read it.
        /// </summary>
        private readonly IDictionary<string, ILdapAttribute> _attributes;

        public TreeNode(LdapEntry entry, IDictionary<string, ILdapAttribute> attributes,
            Func<LdapEntry, IEnumerable<TreeNode>> getChildren)
        {
            _entry = entry;
            _getChildrenNov = getChildren;
            _attributes = attributes;
            // Dn comes from the entry. Path, _name and _schemaClass stay null, so Name and
            // SchemaClass read from the map.
            Dn = entry.Dn;
        }

        /// <summary>
        /// Passes the stored entry to the delegate on every read; nothing is cached.
        /// </summary>
        public IEnumerable<TreeNode> ChildrenNov => _getChildrenNov.Invoke(_entry);

        public ILdapAttribute GetAttribute(string name)
        {
            if (_attributes == null)
            {
                return null;
            }

            // Returns null both when there is no map and when the name is absent; the lookup uses
            // the dictionary's own key comparer.
            return _attributes.TryGetValue(name, out var value) ? value : null;
        }

        //end Nov

        public TreeNode(string path, IDictionary<string, ILdapAttribute> attributes, Func<IEnumerable<TreeNode>> childrenNodesFactory,
            Func<bool> hasSubGroups, Func<IList<TreeNode>> groups)
        {
            _getChildrenAzure = childrenNodesFactory;
            _attributes = attributes;
            _hasChildContainerFuncAzure = hasSubGroups;
            _getChildrenContainersAzure = groups;
            // Dn takes the path argument, while Path itself stays null for this constructor.
            Dn = path;
        }

        private readonly Func<IEnumerable<TreeNode>> _getChildrenAzure;
        private readonly Func<bool> _hasChildContainerFuncAzure;
        private readonly Func<IList<TreeNode>> _getChildrenContainersAzure;

        /// <summary>
        /// Weak, so the child list can be collected and is rebuilt through the factory on a later
        /// read.
        /// </summary>
        private WeakReference _childrenAzure;
        public IEnumerable<TreeNode> ChildrenAzure
        {
            get
            {
                // Reading Target into a local first holds the list strongly, so a true IsAlive
                // below means target is non-null.
                var target = (IEnumerable<TreeNode>)_childrenAzure?.Target;
                if (_childrenAzure?.IsAlive != true)
                {
                    // Also runs on the first read, and on every read after the factory returned
                    // null, since a weak reference to null is never alive.
                    target = _getChildrenAzure();
                    _childrenAzure = new WeakReference(target);
                }

                return target;
            }
        }

        private readonly Func<IEnumerable<TreeNode>> _getChildrenGoogle;
        private WeakReference _childrenGoogle;
        public TreeNode(string dn, IDictionary<string, ILdapAttribute> attributes,
            Func<IEnumerable<TreeNode>> getChildren)
        {
            Dn = dn;
            _attributes = attributes;
            // Only Dn, the map and the Google factory are set; every other delegate stays null.
            _getChildrenGoogle = getChildren;
        }

        /// <summary>
        /// Uses the same weak caching as ChildrenAzure, written with an early return.
        /// </summary>
        public IEnumerable<TreeNode> ChildrenGoogle
        {
            get
            {
                var target = (IEnumerable<TreeNode>)_childrenGoogle?.Target;
                if (_childrenGoogle?.IsAlive == true)
                {
                    return target;
                }
                target = _getChildrenGoogle();
                _childrenGoogle = new WeakReference(target);
                return target;
            }
        }

        public void Reset()
        {
            // Clears the set shared with other nodes built from it; for map-based nodes the set is
            // null and nothing happens.
            _visitedNodes?.Clear();
        }

        private readonly Func<IEnumerable<TreeNode>> _getChildrenOkta;
        private WeakReference _childrenOkta;
        
        /// <summary>
        /// Only TreeNodeType.Okta and Domain fill the node. Any other value leaves Dn, the attributes and the
        /// child delegate null.
        /// </summary>
        public TreeNode(string dn, IDictionary<string, ILdapAttribute> attributes,Func<IEnumerable<TreeNode>> getChildren, TreeNodeType treeNodeType)
        {
            switch(treeNodeType)
            {
                case TreeNodeType.Okta:
                case TreeNodeType.Domain:
                    Dn = dn;
                    _attributes = attributes;
                    _getChildrenOkta = getChildren; 
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Weak-cached like the others. For a node built with another TreeNodeType the factory is
        /// null, so the first read throws.
        /// </summary>
        public IEnumerable<TreeNode> ChildrenOkta
        {
            get
            {
                var target = (IEnumerable<TreeNode>)_childrenOkta?.Target;
                if (_childrenOkta?.IsAlive == true)
                {
                    return target;
                }
                target = _getChildrenOkta();
                _childrenOkta = new WeakReference(target);
                return target;
            }
        }


        private readonly Func<IEnumerable<TreeNode>> _getChildrenNis;
        private WeakReference _childrenNis;
        public TreeNode(string dn, IDictionary<string, ILdapAttribute> attributes,
            Func<IEnumerable<TreeNode>> getChildren, bool isNis)
        {
            // With isNis false the constructor returns at once, leaving Dn, the map and the NIS
            // factory null.
            if (!isNis)
                return;
            Dn = dn;
            _attributes = attributes;
            _getChildrenNis = getChildren;
        }

        public IEnumerable<TreeNode> ChildrenNis
        {
            get
            {
                // Uses the same weak caching as the other children properties; a factory that
                // returned null is invoked again on every read.
                var target = _childrenNis?.Target as IEnumerable<TreeNode>;
                if (_childrenNis?.IsAlive == true)
                {
                    return target;
                }
                target = _getChildrenNis();
                _childrenNis = new WeakReference(target);
                return target;
            }
        }
    }
}
