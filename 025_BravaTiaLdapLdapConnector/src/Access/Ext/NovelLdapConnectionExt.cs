/*
 * Search helpers on a Novell LdapConnection: single-entry lookups, a paged subtree or one-level
 * enumerator, and group-membership and container queries built on it. SearchAll is the core. It
 * resolves an empty base to the first naming context of the root DSE, then requests pages of 1000
 * through the private paged-results control and carries each response cookie into the next
 * request. The control's static registration lets the library decode the server's reply into
 * LdapPagedResultsResponse. Group and hierarchy loaders either resolve member DNs one by one with
 * GetByDn or hand a filter to SearchAll.
 */
using Novell.Directory.Ldap;
using Novell.Directory.Ldap.Asn1;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BravaTia.Ldap.LdapConnector.Access.Ext;

public static class NovelLdapConnectionExt
{
    /// <summary>
    /// Used only by GetByDn to log failed lookups.
    /// </summary>
    private static readonly NLog.ILogger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Runs a base-scope search on the DN and returns the first entry or null. Only the
    /// connect-error result code is rethrown; any other LDAP error is logged and also gives null.
    /// </summary>
    public static LdapEntry GetByDn(this LdapConnection connection, string dn)
    {
        try
        {
            var searchResults = connection.Search(dn, LdapConnection.ScopeBase, null, null, false);
            return searchResults.HasMore() ? searchResults.Next() : null;
        }
        catch (LdapException ex)
        {
            Logger.Error(ex, $"Failed get entry by Dn:{dn}");
            if (ex.ResultCode == Utils.LdapConnectErrorCode)
            {
                throw;
            }

            return null;
        }
    }

    /// <summary>
    /// A base-scope search on the empty DN reads the root DSE. Any exception gives null.
    /// </summary>
    public static LdapEntry GetRoot(this LdapConnection connection)
    {
        try
        {
            var searchResults = connection.Search("", LdapConnection.ScopeBase, null, null, false);
            return searchResults.HasMore() ? searchResults.Next() : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Follows referrals and caps the server at 10 results, but returns the first entry read.
    /// Referral exceptions are skipped; any other LDAP error ends the loop and the method returns
    /// null.
    /// </summary>
    public static LdapEntry TakeOne(this LdapConnection connection, string basePath, int scope, string filter, string[] attrs = null)
    {
        var option = new LdapSearchConstraints()
        {
            MaxResults = 10,
            ReferralFollowing = true
        };

        var searchResults = connection.Search(basePath, scope, filter, attrs, false, option);
        while (searchResults.HasMore())
        {
            LdapEntry entry;
            try
            {
                entry = searchResults.Next();
            }
            catch (LdapException ex)
            {
                if (ex is LdapReferralException) continue;
                break;
            }

            return entry;
        }
        return null;
    }

    /// <summary>
    /// Lazy iterator: nothing is sent until enumeration starts, and the connection must stay open
    /// while the caller enumerates. With a null or empty basePath and an unreadable root DSE, the
    /// base becomes "" because GetNamingContext falls back to an empty string.
    /// </summary>
    public static IEnumerable<LdapEntry> SearchAll(this LdapConnection connection, string basePath, int scope, string filter, string[] attrs = null)
    {
        if (string.IsNullOrEmpty(basePath))
        {
            var rootDse = GetRoot(connection);
             rootDse.GetSupportedControls();
            var namingContext = rootDse.GetNamingContext();
            basePath = namingContext.FirstOrDefault();      
        }
        // An empty cookie asks the server for the first page.
        Asn1OctetString cookie = new("");
        do
        {
            LdapSearchConstraints constraint = new()
            {
                MaxResults = 1000000,
                ReferralFollowing = true
            };
            // Each request asks for 1000 entries, while MaxResults only caps the total.
            constraint.SetControls(new LdapPagedResultsControl(1000, cookie));

            var searchResults = connection.Search(basePath, scope, filter, attrs, false, constraint);
            while (searchResults.HasMore())
            {
                LdapEntry entry;
                try
                {
                    entry = searchResults.Next();
                }
                catch (LdapException ex)
                {
                    // Referral entries are skipped. Other LDAP errors end only this page; paging
                    // continues if a cookie came back.
                    if (ex is LdapReferralException) continue;
                    break;
                }
           
                if (entry != null)
                {
                    yield return entry;
                }
            }

            // Response controls are read after the page is drained. The cast is needed to reach
            // ResponseControls.
            var responceControls = ((LdapSearchResults)searchResults).ResponseControls;
            var previewPageResponseControl = responceControls?.OfType<LdapPagedResultsResponse>()
                .FirstOrDefault();
            // If the reply has no paged control, the cookie is left unchanged. An empty returned
            // cookie ends the loop.
            if (previewPageResponseControl != null)
                cookie = previewPageResponseControl.Cookie;
        }
        while (!string.IsNullOrEmpty(cookie.StringValue()));
    }

    public static IEnumerable<LdapEntry> LoadChildrenOfGroup(this LdapConnection connection, LdapEntry ldapEntry, LdapServerType serverType)
    {
        // The OpenLDAP path is eager: each DN from member (groupOfNames) and uniqueMember
        // (groupOfUniqueNames) is fetched separately. A group of both classes contributes both
        // lists, duplicates are kept, and failed lookups add null.
        if (serverType == LdapServerType.OpenLdap)
        {
            List<LdapEntry> result = [];
            if (ldapEntry.IsSchema("groupOfNames"))
            {
                var dnArray = ldapEntry.GetAttribute("member").StringValueArray;
                foreach (var userDn in dnArray)
                {
                    var userEntry = connection.GetByDn(userDn);
                    result.Add(userEntry);
                }
            }

            if (ldapEntry.IsSchema("groupOfUniqueNames"))
            {
                var dnArray = ldapEntry.GetAttribute("uniqueMember").StringValueArray;
                foreach (var userDn in dnArray)
                {
                    var userEntry = connection.GetByDn(userDn);
                    result.Add(userEntry);
                }
            }

            return result;
        }
        else
        {
            // Active Directory filters use the group's RID and DN. Every other non-OpenLDAP type
            // uses the eDirectory filter on the DN alone.
            var filter = serverType == LdapServerType.ActiveDirectory
           ? LdapFilters.ChildrenOfGroup(ldapEntry.GetRid(), ldapEntry.Dn)
           : LdapFilters.EDirectoryChildrenOfGroup(ldapEntry.Dn);

            // An empty base makes SearchAll search the subtree under the first naming context.
            return connection.SearchAll("", LdapConnection.ScopeSub, filter);
        }
    }

    public static IEnumerable<LdapEntry> LoadChildContainersOfGroup(this LdapConnection connection, string dn)
    {
        var filter = LdapFilters.OnlyContainersInGroup( dn);
        // Returns only the preview attribute projection for containers matched by the filter.
        return connection.SearchAll("", LdapConnection.ScopeSub, filter,  LdapAttributes.PreviewProjection);
    }

    /// <summary>
    /// One-level search directly under dn. A null filter or projection is passed through to the
    /// library unchanged.
    /// </summary>
    public static IEnumerable<LdapEntry> LoadHierarchyChildren(this LdapConnection connection, string dn, string filter = null, string[] projection = null)
    {
        return connection.SearchAll(dn, LdapConnection.ScopeOne, filter, projection);
    }

    /// <summary>
    /// Request control whose value is a BER sequence of page size and cookie, marked critical by
    /// the base constructor.
    /// </summary>
    private class LdapPagedResultsControl : LdapControl
    {
        private const string RequestOid = "1.2.840.113556.1.4.319";
        /// <summary>
        /// Request and response share this OID, so registering it maps the server's reply to
        /// LdapPagedResultsResponse.
        /// </summary>
        private const string ResponseOid = "1.2.840.113556.1.4.319";

        private Asn1Sequence _pagedSearchRequest;
        private readonly int _pageSize;
        private readonly Asn1OctetString _cookie;

        public LdapPagedResultsControl(int pageSize, Asn1OctetString cookie)
            : base(RequestOid, true, null)
        {
            _pageSize = pageSize;
            _cookie = cookie;
            BuildPagedSearchRequest();
            // The encoded value is set once here and is not rebuilt afterwards.
            SetValue(_pagedSearchRequest.GetEncoding(new LberEncoder()));
        }

        private void BuildPagedSearchRequest()
        {
            _pagedSearchRequest = new Asn1Sequence(2);
            _pagedSearchRequest.Add(new Asn1Integer(_pageSize));
            _pagedSearchRequest.Add(_cookie);
        }

        /// <summary>
        /// Runs before the first instance is built, so registration happens before any paged reply
        /// arrives. Registration failures are ignored.
        /// </summary>
        static LdapPagedResultsControl()
        {
            try
            {
                LdapControl.Register(ResponseOid, typeof(LdapPagedResultsResponse));
            }
            catch (Exception)
            {
            }
        }
    }

    private class LdapPagedResultsResponse : LdapControl
    {
        public virtual int Size { get; }

        public virtual Asn1OctetString Cookie { get; }

        /// <summary>
        /// Expects a sequence whose element 0 is the integer size and element 1 is the octet-string
        /// cookie. Any other shape throws IOException.
        /// </summary>
        public LdapPagedResultsResponse(string oid, bool critical, byte[] values)
            : base(oid, critical, values)
        {
            var decoder = new LberDecoder();

            if (decoder == null)
            {
                throw new IOException("Decoding error");
            }

            var asn1 = decoder.Decode(values);
            if (!(asn1 is Asn1Sequence))
            {
                throw new IOException("Decoding error");
            }
            var asn1Size = ((Asn1Sequence)asn1).get_Renamed(0) as Asn1Integer;
            if (asn1Size != null)
            {
                Size = asn1Size.IntValue();
            }
            else
            {
                throw new IOException("Decoding error");
            }
            var asn1Cookie = ((Asn1Sequence)asn1).get_Renamed(1) as Asn1OctetString;
            if (asn1Cookie != null)
            {
                Cookie = asn1Cookie;
            }
            else
            {
                throw new IOException("Decoding error");
            }
        }
    }
}
