/*
 * Stateless static helpers: null-tolerant emptiness checks and enumeration for collections and
 * strings, a list AddRange, a thread-safe memoizer, a '1'-char flag test, a hash-set builder, and
 * two mappings that fold the group and project sync-type enums into one LdapCommonSyncType flag
 * set. The methods don't call one another and share no state. The only state is the dictionary
 * that each ConcurrentMemoize call captures in the delegate it returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models
{
    public static class Extensions
    {
        /// <summary>
        /// Lets callers foreach over a possibly null sequence; a non-null source is returned as it
        /// is, without being enumerated.
        /// </summary>
        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Uses Count, so nothing is enumerated; for a List&lt;T&gt; the compiler picks this
        /// overload over the IEnumerable&lt;T&gt; one because ICollection&lt;T&gt; is more
        /// specific.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> source)
        {
            return source == null || source.Count == 0;
        }

        /// <summary>
        /// ConcurrentBag&lt;T&gt; does not implement ICollection&lt;T&gt;, so it gets its own
        /// overload, which reads IsEmpty.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ConcurrentBag<T> source)
        {
            return source == null || source.IsEmpty;
        }

        /// <summary>
        /// Fallback for other sequences: Any() starts enumerating, so a lazy query runs up to its
        /// first element.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// For a string this overload wins over IEnumerable&lt;char&gt;, so null and "" are true
        /// while "  " is false.
        /// </summary>
        public static bool IsNullOrEmpty(this string val)
        {
            return string.IsNullOrEmpty(val);
        }

        /// <summary>
        /// Unlike IsNullOrEmpty, whitespace-only text such as "  " also counts as empty.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string val) => string.IsNullOrWhiteSpace(val);

        /// <summary>
        /// Adding items to the input collection
        /// </summary>
        /// <typeparam name="TItem">Data type</typeparam>
        /// <param name="collection">List where you want to add items</param>
        /// <param name="items">Items that you need to add to the collection</param>
        public static void AddRange<TItem>(this IList<TItem> collection, IEnumerable<TItem> items)
        {
            // Both null checks run before any Add, so a null argument leaves the collection
            // unchanged; items are then appended one by one in enumeration order.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// DebuggerHidden keeps the debugger from stepping into this method.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public static Func<TKey, TResult> ConcurrentMemoize<TKey, TResult>(this Func<TKey, TResult> factory, IEqualityComparer<TKey> comparer = null, int capacity = 0)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");

            // One dictionary per call, captured by the returned delegate: every call of that
            // delegate shares it, and this code never removes entries. A null comparer falls back
            // to the key type's default equality.
            var cache = comparer != null
                ? new ConcurrentDictionary<TKey, TResult>(comparer)
                : new ConcurrentDictionary<TKey, TResult>();

            // GetOrAdd calls factory only for a key that is not cached yet. Concurrent first calls
            // for the same key may each run factory, but one result is kept and returned to all of
            // them. Example: f(5) computes and stores a value, and a second f(5) returns it
            // without calling factory.
            return x => cache.GetOrAdd(x, factory);
        }
        

        /// <summary>
        /// Reads a char flag: only '1' is true; '0', 'Y' and the default '\0' are false.
        /// </summary>
        public static bool IsOne(this char value) => value == '1';

        /// <summary>
        /// Convert list into hash set
        /// </summary>
        /// <typeparam name="T">Type of element</typeparam>
        /// <param name="items">list of items</param>
        /// <returns>hash set of elements</returns>
        // Not an extension: System.Linq's ToHashSet does the same, and both would be ambiguous.
        public static HashSet<T> ToHashSet<T>(IEnumerable<T> items) => new HashSet<T>(items);

        /// <summary>
        /// Each of the seven tested LdapSyncType flags turns on its common counterpart, and the
        /// results are OR-ed, so combinations carry over. For example, NoGroup|SecurityGroup
        /// becomes NoContainer|SecurityGroup. Input flags outside these seven are dropped.
        /// </summary>
        public static LdapCommonSyncType ToCommonSyncType(this LdapSyncType syncType)
        {
            var res = LdapCommonSyncType.None;
            if (syncType.HasFlag(LdapSyncType.NoGroup))
                res |= LdapCommonSyncType.NoContainer;

            if (syncType.HasFlag(LdapSyncType.AttributeGroup))
                res |= LdapCommonSyncType.Attribute;

            if (syncType.HasFlag(LdapSyncType.FlatFixGroup))
                res |= LdapCommonSyncType.Flat;

            if (syncType.HasFlag(LdapSyncType.OuGroup))
                res |= LdapCommonSyncType.OuGroup;

            if (syncType.HasFlag(LdapSyncType.SecurityGroup))
                res |= LdapCommonSyncType.SecurityGroup;

            if (syncType.HasFlag(LdapSyncType.DistributionGroup))
                res |= LdapCommonSyncType.DistributionGroup;

            if (syncType.HasFlag(LdapSyncType.CustomSchemaGroup))
                res |= LdapCommonSyncType.CustomSchemaGroup;

            res &= (LdapCommonSyncType)~0;

            return res;
        }

        /// <summary>
        /// Same mapping for project sync types, except that NoProject is tested with ==, so
        /// NoContainer is set only when the whole value equals NoProject.
        /// </summary>
        public static LdapCommonSyncType ToCommonSyncType(this LdapProjectSyncType syncType)
        {
            var res = LdapCommonSyncType.None;
            if (syncType == LdapProjectSyncType.NoProject)
                res |= LdapCommonSyncType.NoContainer;

            if (syncType.HasFlag(LdapProjectSyncType.AttributeProject))
                res |= LdapCommonSyncType.Attribute;

            if (syncType.HasFlag(LdapProjectSyncType.FlatFixProject))
                res |= LdapCommonSyncType.Flat;

            if (syncType.HasFlag(LdapProjectSyncType.OuGroup))
                res |= LdapCommonSyncType.OuGroup;

            if (syncType.HasFlag(LdapProjectSyncType.SecurityGroup))
                res |= LdapCommonSyncType.SecurityGroup;

            if (syncType.HasFlag(LdapProjectSyncType.DistributionGroup))
                res |= LdapCommonSyncType.DistributionGroup;

            if (syncType.HasFlag(LdapProjectSyncType.CustomSchemaGroup))
                res |= LdapCommonSyncType.CustomSchemaGroup;

            res &= (LdapCommonSyncType)~0;

            return res;
        }
    }
}
