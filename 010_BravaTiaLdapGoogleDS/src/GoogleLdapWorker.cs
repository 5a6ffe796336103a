using Google.Apis.Admin.Directory.directory_v1;
using Google.Apis.Admin.Directory.directory_v1.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.Models.Interface;
using Google.Apis.Requests;
using BravaTia.Ldap.Models;
using LdapModels = BravaTia.Ldap.Models.LdapModels;
using Google.Apis.Services;
using Google.Apis.Upload;
using NLog;
using NLog.Time;

namespace BravaTia.Ldap.GoogleDS
{
    /// <summary>
    /// Extension methods over the directory service; every call blocks on the async request, and
    /// the page-loading methods are iterators that issue no request until enumerated.
    /// </summary>
    public static class GoogleLdapWorker
    {
        private static readonly NLog.ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Loads all google users.
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <param name="pageSize">pageSize for data loading</param>
        /// <param name="path">path for user org unit</param>
        /// <returns>All users for domain</returns>
        public static IEnumerable<User> LoadAllUsers(this DirectoryService service, string domain, string path, int pageSize)
        {
            var request = service.Users.List();
            request.Domain = domain;
            request.MaxResults = pageSize;
            request.Projection = UsersResource.ListRequest.ProjectionEnum.Full;

            // A null path leaves Query unset, so the listing covers every user in the domain.
            if (path != null)
            {
                // A path containing whitespace is wrapped in single quotes so the query treats it
                // as one value; e.g. "/Sales Team" becomes orgUnitPath='/Sales Team'.
                if (path.Any(char.IsWhiteSpace))
                {
                    request.Query = "orgUnitPath='" + path + "'";
                }
                else
                {
                    request.Query = "orgUnitPath=" + path;
                }
            }

            // The first page is requested only when enumeration begins, since this method is an
            // iterator.
            var result = request.ExecuteAsync().GetAwaiter().GetResult();

            do
            {
                // An empty result comes back with a null UsersValue, which ends the sequence
                // instead of throwing.
                if (result.UsersValue == null)
                    yield break;
                foreach (User item in result.UsersValue)
                    yield return item;

                if (result.NextPageToken == null)
                    break;

                // Reusing the same request with only the page token changed keeps domain, page
                // size and query identical across pages.
                request.PageToken = result.NextPageToken;
                result = request.ExecuteAsync().GetAwaiter().GetResult();
            }
            while (result.UsersValue != null && result.UsersValue.Count > 0);
        }

        /// <summary>
        /// Loads all google users.
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <param name="filters">filter for search users</param>
        /// <returns>All users for domain</returns>
        public static IEnumerable<User> LoadUsersByFilter(this DirectoryService service, string domain, IEnumerable<string> filters)
        {
            // The callbacks append here as responses arrive, so the order follows the batch
            // responses rather than the filters.
            List<User> users = [];
            var newBatch = new BatchRequest(service);
            foreach (var filter in filters)
            {
                UsersResource.ListRequest request = service.Users.List();
                request.Domain = domain;
                request.Query = filter;
                request.Projection = UsersResource.ListRequest.ProjectionEnum.Full;
                // Each filter becomes one queued list request; all of them go out together in a
                // single batch call.
                newBatch.Queue<Google.Apis.Admin.Directory.directory_v1.Data.Users>(request, (response, error, i, message) =>
                {
                    if (response?.UsersValue != null)
                    {
                        // Only the first match per filter is kept; further users matching the same
                        // filter are dropped.
                        users.Add(response.UsersValue.First());
                    }
                });
            }

            // The callbacks fill the list during this call, so the list must not be returned
            // before it completes.
            newBatch.ExecuteAsync().GetAwaiter().GetResult();
            return users;
        }

        /// <summary>
        /// Loads the groups in a domain that have members among the users of the organizational unit.
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="usersIds">Id of users for loading group</param>
        /// <param name="orgUnitPath">Organization path</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <returns>Groups in a domain that contain users of the organizational unit</returns>
        public static IEnumerable<Group> LoadAllGroupsByUsers(this DirectoryService service, IEnumerable<string> usersIds, string domain, string orgUnitPath)
        {
            var usersRequest = service.Users.List();
            usersRequest.Domain = domain;
            if (orgUnitPath != null)
            {
                if (orgUnitPath.Any(char.IsWhiteSpace))
                {
                    usersRequest.Query = "orgUnitPath='" + orgUnitPath + "'";
                }
                else
                {
                    usersRequest.Query = "orgUnitPath=" + orgUnitPath;
                }
            }

            // This reads only the first page of users, with the service's default page size.
            var users = usersRequest.ExecuteAsync().GetAwaiter().GetResult().UsersValue ?? new List<User>();
            var groupRequest = service.Groups.List();
            groupRequest.Domain = domain;
            // Groups are read across all pages.
            var response = new List<Group>();
            string groupsPageToken = null;
            do
            {
                groupRequest.PageToken = groupsPageToken;
                var groupsPage = groupRequest.ExecuteAsync().GetAwaiter().GetResult();
                if (groupsPage.GroupsValue != null)
                    response.AddRange(groupsPage.GroupsValue);
                groupsPageToken = groupsPage.NextPageToken;
            }
            while (!string.IsNullOrEmpty(groupsPageToken));
            // This projection is lazy; the member requests run, one per group, when the result is
            // enumerated below.
            var membersRequest = response.Select(item => new { item, members = service.Members.List(item.Id).ExecuteAsync().GetAwaiter().GetResult().MembersValue });
            // A group is kept when at least one of its members has the same Id as a user in the
            // unit; a group with no members has a null list and is skipped.
            var filteredMembersRequest = membersRequest.Where(g => g.members != null && g.members.Select(m => m.Id).Intersect(users.Select(m => m.Id)).Any());
            IEnumerable<Group> source1 = filteredMembersRequest.Select(g => g.item);
            // ToList forces the member requests to run here rather than at each later enumeration.
            return source1.ToList();
        }

        /// <summary>
        /// Loads the organizational units in a domain for all google users.
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="usersEmails">UserEmails of users for loading OU</param>
        /// <param name="pageSize">Number of results returned in a page. Defaults to 100, which is also the maximum number allowed.</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <returns>All organizational units in a domain for all google users</returns>
        public static IEnumerable<OrgUnit> LoadAllOrgUnitsByUsers(this DirectoryService service, IEnumerable<string> usersEmails, string domain, int pageSize)
        {
            var filters = LdapModels.GoogleCdsFilters.MakeEqualItems(usersEmails, "email");
            // The leading slash is stripped from each path; users in the root unit ("/", length 1)
            // are skipped. For example, "/Sales/EU" becomes "Sales/EU".
            var users = service.LoadUsersByFilter(domain, filters).Where(m => m.OrgUnitPath.Length > 1).Select(m => m.OrgUnitPath.Substring(1)).ToList();
            var orgUnits = new List<OrgUnit>();

            foreach (var userOrgUnit in users)
            {
                try
                {
                    // Each path is looked up under the caller's own customer, and every user adds
                    // its unit, so one unit may appear several times.
                    var orgUnitWithNestedList = service.LoadOrgUnits("my_customer", userOrgUnit);
                    orgUnits.AddRange(orgUnitWithNestedList);
                }
                catch (Exception e)
                {
                    // A unit that cannot be loaded is logged and skipped, so one bad path does not
                    // abort the rest.
                    Logger.Warn(e.Message, $"Could not find the OrgUnit: {userOrgUnit}.");
                }
            }

            return orgUnits;
        }


        /// <summary>
        /// Loads all groups for user
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="directoryObject">User or Group to Load for</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <param name="pageSize">Number of results returned in a page. Defaults to 100, which is also the maximum number allowed.</param>
        /// <returns>all groups for user</returns>
        public static IEnumerable<object> LoadAllGroupsForObject(this DirectoryService service, object directoryObject, string domain, int pageSize)
        {
            // A directory object that is neither a User nor a Group yields null, not an empty
            // sequence.
            switch (directoryObject)
            {
                case User user:
                    return service.LoadAllUserGroups(user, domain, pageSize);
                case Group group:
                    return service.LoadAllGroupGroups(group, domain, pageSize);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Loads all groups for user
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="user">User to Load groups for</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <param name="pageSize">Number of results returned in a page. Defaults to 100, which is also the maximum number allowed.</param>
        /// <returns>all groups for user</returns>
        public static IEnumerable<Group> LoadAllUserGroups(this DirectoryService service, User user, string domain, int pageSize)
        {
            var groupRequest = service.Groups.List();
            // UserKey selects the groups the given key belongs to, rather than the groups the key
            // owns.
            groupRequest.UserKey = user.Id;
            groupRequest.MaxResults = pageSize;
            groupRequest.Domain = domain;

            var pageResponse = groupRequest.ExecuteAsync().GetAwaiter().GetResult();
            // This check duplicates the one inside the loop; either way, no groups yields an empty
            // sequence.
            if (pageResponse.GroupsValue == null)
                yield break;

            do
            {
                if (pageResponse.GroupsValue == null)
                    yield break;
                foreach (Group item in pageResponse.GroupsValue)
                    yield return item;

                if (pageResponse.NextPageToken == null)
                    break;

                groupRequest.PageToken = pageResponse.NextPageToken;
                pageResponse = groupRequest.ExecuteAsync().GetAwaiter().GetResult();
            }
            while (pageResponse.GroupsValue != null && pageResponse.GroupsValue.Count > 0);
        }

        /// <summary>
        /// Loads all groups for group
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="group">Group to Load groups for</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <param name="pageSize">Number of results returned in a page. Defaults to 100, which is also the maximum number allowed.</param>
        /// <returns>all groups for group</returns>
        public static IEnumerable<Group> LoadAllGroupGroups(this DirectoryService service, Group group, string domain, int pageSize)
        {
            var groupRequest = service.Groups.List();
            // A group's Id is passed as UserKey, so this returns the groups that contain the given
            // group.
            groupRequest.UserKey = group.Id;
            groupRequest.MaxResults = pageSize;
            groupRequest.Domain = domain;

            var result = groupRequest.ExecuteAsync().GetAwaiter().GetResult();
            do
            {
                if (result.GroupsValue == null)
                    yield break;
                foreach (Group item in result.GroupsValue)
                    yield return item;

                if (result.NextPageToken == null)
                    break;

                groupRequest.PageToken = result.NextPageToken;
                result = groupRequest.ExecuteAsync().GetAwaiter().GetResult();
            }
            while (result.GroupsValue != null && result.GroupsValue.Count > 0);
        }

        /// <summary>
        /// Streams a group's members page by page, leaving out members of type CUSTOMER.
        /// </summary>
        public static IEnumerable<Member> LoadAllGroupMembers(this DirectoryService service, string groupId, int pageSize)
        {
            var groupsListRequest = service.Members.List(groupId);
            groupsListRequest.MaxResults = pageSize;

            var memberType = "CUSTOMER";
            var pageResponse = groupsListRequest.ExecuteAsync().GetAwaiter().GetResult();

            if (pageResponse.MembersValue == null)
            {
                yield break;
            }

            // The CUSTOMER entries are collected first and removed afterwards, because removing
            // while enumerating the same list would throw.
            var toRemove = pageResponse.MembersValue.Where(m => m.Type == memberType).ToList();
            foreach (var remove in toRemove)
            {
                pageResponse.MembersValue.Remove(remove);
            }

            // The list is iterated through a copy, so the consumer sees a snapshot of the page.
            foreach (var item in pageResponse.MembersValue.ToList())
            {
                yield return item;
            }

            // Paging stops when the token is null or empty, or when a page has nothing left after
            // filtering.
            while (!string.IsNullOrEmpty(pageResponse.NextPageToken))
            {
                if (pageResponse.MembersValue == null)
                    yield break;

                groupsListRequest.PageToken = pageResponse.NextPageToken;
                pageResponse = groupsListRequest.ExecuteAsync().GetAwaiter().GetResult();
                if (pageResponse.MembersValue == null)
                    yield break;
                toRemove = pageResponse.MembersValue.Where(m => m.Type == memberType).ToList();
                foreach (var remove in toRemove)
                {
                    pageResponse.MembersValue.Remove(remove);
                }

                foreach (var item in pageResponse.MembersValue.ToList())
                {
                    yield return item;
                }

                // A page left empty after the CUSTOMER entries are removed also ends paging, even
                // when a next token was returned.
                if (pageResponse.MembersValue.Count == 0)
                    yield break;
            }
        }

        public static IEnumerable<User> LoadUsersByMembers(this DirectoryService service, List<Member> members)
        {
            // Only members of type USER are looked up; group and other member types are ignored.
            string USER = "USER";

            List<User> users = [];
            var newBatch = new BatchRequest(service);

            foreach (var member in members)
            {
                if (member.Type == USER)
                {
                    // Users are fetched by the member's e-mail, not by the member Id.
                    var request = service.Users.Get(member.Email);
                    request.Projection = UsersResource.GetRequest.ProjectionEnum.Full;
                    newBatch.Queue<User>(request, (response, error, index, message) =>
                   {
                       if (error != null)
                       {
                           // A failed lookup is logged and left out of the result, so the count
                           // can be lower than the number of USER members.
                           Logger.Error("Error in request " + index + ": " + error.Message);
                       }
                       else
                       {
                           if (response != null)
                               users.Add(response);
                       }
                   });
                }
            }

            newBatch.ExecuteAsync().GetAwaiter().GetResult();
            return users;
        }

        /// <summary>
        /// Loads all users common in organizational unit and group
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="group">Id of group for users</param>
        /// <param name="orgUnitPath">OrgunitPath for return users</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <param name="pageSize">Number of results returned in a page. Defaults to 100, which is also the maximum number allowed.</param>
        /// <returns>AD users</returns>
        public static IEnumerable<User> LoadAllUsersCommonInOuAndGroup(this DirectoryService service, Group group, string orgUnitPath, string domain, int pageSize)
        {
            // The member query is lazy, and Contains below re-enumerates it, so the member pages
            // are fetched again for every user tested.
            var members = LoadAllGroupMembers(service, group.Id, pageSize).Select(m => m.Id);
            // Only users that are both in the unit and direct members of the group are returned.
            return LoadAllUsers(service, domain, orgUnitPath, pageSize).Where(m => members.Contains(m.Id));
        }

        /// <summary>
        /// Loads the organizational units tree/hierarchy for each organizational unit. If the orgUnitId is specified, it is only loaded for that organizational unit.
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="customer">Customerid of user. </param>
        /// <param name="orgUnitId">Organizational unit ids to Load. </param>
        /// <returns>Organizational units</returns>
        public static IEnumerable<OrgUnit> LoadOrgUnits(this DirectoryService service, string customer, string orgUnitId)
        {
            IList<OrgUnit> collection = [];

            if (orgUnitId != null)
            {
                // With an Id given, the result holds just that one unit.
                collection.Add(service.Orgunits.Get(customer, orgUnitId).ExecuteAsync().GetAwaiter().GetResult());
            }
            else
            {
                // With no Id, the result is the customer's unit list; the returned collection can
                // be null if the service sends none.
                collection = service.Orgunits.List(customer).ExecuteAsync().GetAwaiter().GetResult().OrganizationUnits;
            }

            return collection;
        }

        /// <summary>
        /// Loads the organizational units below the given organizational unit path.
        /// </summary>
        /// <param name="service">service from Load directory service</param>
        /// <param name="customer">Customerid of user. </param>
        /// <param name="orgUnitPath">Organizational unit ids to Load. </param>
        /// <returns>Organizational units</returns>
        public static IEnumerable<OrgUnit> LoadOrgUnitOrgUnits(this DirectoryService service, string customer, string orgUnitPath)
        {
            OrgunitsResource.ListRequest request = service.Orgunits.List(customer);
            // A null path lists from the top of the customer's unit tree.
            request.OrgUnitPath = orgUnitPath;
            return request.ExecuteAsync().GetAwaiter().GetResult().OrganizationUnits;
        }

        /// <summary>
        /// Loads AD users for multiple organizational units
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="orgUnits">Organizational units to Load. </param>
        /// <param name="pageSize">Number of results returned in a page. Defaults to 100, which is also the maximum number allowed.</param>
        /// <param name="domain">Domain for which to fetch user details. </param>
        /// <returns>AD users</returns>
        public static IEnumerable<User> LoadAllUsersForMultipleOrgUnits(this DirectoryService service, IEnumerable<OrgUnit> orgUnits, string domain, int pageSize)
        {
            List<User> list = [];
            foreach (var orgUnit in orgUnits)
            {
                // A user who appears under more than one of the given units is added once per
                // unit.
                list.AddRange(LoadAllUsers(service, domain, orgUnit.OrgUnitPath, pageSize));
            }
            return list;
        }

        /// <summary>
        /// Loads a hierarchy based on a path to the desired Organizational unit.
        /// </summary>
        /// <param name="service">Service from Load directory service</param>
        /// <param name="customer">Customer Id of user. </param>
        /// <param name="orgUnit">Organization unit path. </param>
        /// <returns>Complex organizational unit</returns>
        public static OrgUnit LoadComplexOrgUnitByPath(this DirectoryService service, string customer, string orgUnit)
        {
            string orgUnitId = null;
            OrgUnit searchedOrgUnit = null;
            // The path is walked one segment at a time; each segment is looked up by name among
            // the children of the unit found for the previous segment. For example, "Sales/EU"
            // looks up Sales at the top level, then EU beneath Sales.
            var splitted = orgUnit.Split('/');
            for (int i = 0; i < splitted.Length; i++)
            {
                string unit = splitted[i];
                // The first unit whose name matches is taken, so among sibling units with the same
                // name only the first is used.
                searchedOrgUnit = service.LoadOrgUnitOrgUnits(customer, orgUnitId).FirstOrDefault(x => x.Name == unit);
                // Null is returned as soon as any segment is missing, never a partial match.
                if (searchedOrgUnit == null)
                    break;
                // The next lookup is passed the found unit's Id where a path is expected.
                orgUnitId = searchedOrgUnit?.OrgUnitId;
            }
            return searchedOrgUnit;
        }


    }
}
