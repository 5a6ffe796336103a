/*
 * Extension methods that read users, groups, administrative units and memberships from Microsoft
 * Graph and return them as lazily enumerated sequences. Each loader builds a request, blocks on
 * GetAsync for the first page, yields that page's items, then follows NextPageRequest page by
 * page, so a network call happens only when enumeration reaches the next page. The user loaders
 * fetch only the listed properties, while the member loaders ask for all of them. LoadAllGroups
 * with a directory object dispatches to the user or group memberOf loader by the object's runtime
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph;

namespace BravaTia.Ldap.AzureAd;

public static class GraphClientExt
{
    static readonly string OnPremisesSamAccountNameAttribute = "onPremisesSamAccountName";
    public static IEnumerable<User> LoadAllUsers(this GraphServiceClient client, int pageSize, string[] propertiesToSync)
    {
        // Properties are sent as one comma-separated $select, so ["id","mail"] becomes "id,mail".
        string select = string.Join(",", propertiesToSync);

        return client.Users.Request().Select(select).Top(pageSize).GetAll();
    }

    public static IEnumerable<User> LoadUsers(this GraphServiceClient client, string filter, int pageSize, string[] propertiesToSync, string usernameAttribute)
    {
        string select = string.Join(",", propertiesToSync);

        // Only when usernames come from the on-premises SAM account name is the query sent in
        // Graph's advanced-query form, with $count=true and the ConsistencyLevel: eventual header;
        // any other attribute gets a plain filtered request.
        if (usernameAttribute == OnPremisesSamAccountNameAttribute)
        {
            List<Option> option = new List<Option>
            {
                new QueryOption("$count", "true"),
                new HeaderOption("ConsistencyLevel", "eventual"),
            };

            return client.Users.Request(option).Select(select).Filter(filter).Top(pageSize).GetAll();
        }

        return client.Users.Request().Select(select).Filter(filter).Top(pageSize).GetAll();
    }


    /// <summary>
    /// Shared pager for user requests: because the body is an iterator, the first request runs when
    /// enumeration begins, not when the method is called. Each page is awaited synchronously with
    /// GetAwaiter().GetResult(), blocking the enumerating thread.
    /// </summary>
    public static IEnumerable<User> GetAll(this IGraphServiceUsersCollectionRequest request)
    {
        var pageResponse = request.GetAsync().GetAwaiter().GetResult();

        do
        {
            foreach (var user in pageResponse.CurrentPage)
            {
                yield return user;
            }

            // A missing NextPageRequest marks the last page; ending here avoids calling GetAsync
            // on null.
            if(pageResponse.NextPageRequest is null)
            {
                break;
            }

            // If the fetched page is empty, the while test ends the loop, even when that page
            // carries a further next link.
            pageResponse = pageResponse.NextPageRequest.GetAsync().GetAwaiter().GetResult();
        }
        while (pageResponse.Count > 0);
    }
    /// <summary>
    /// Same paging as GetAll, applied to the directory's administrative units with the given page
    /// size.
    /// </summary>
    public static IEnumerable<AdministrativeUnit> LoadAllAdministrativeUnits(this GraphServiceClient client, int pageSize)
    {
        var pageResponse = client.Directory.AdministrativeUnits.Request().Top(pageSize).GetAsync().GetAwaiter().GetResult();
        do
        {
            foreach (var au in pageResponse.CurrentPage)
            {
                yield return au;
            }
            if(pageResponse.NextPageRequest is null)
            {
                break;
            }
            pageResponse = pageResponse.NextPageRequest.GetAsync().GetAwaiter().GetResult();

        } while (pageResponse.Count > 0);
    }




    public static IEnumerable<Group> LoadAllGroups(this GraphServiceClient client, int pageSize)
    {
        var pageResponse = client.Groups.Request().Top(pageSize).GetAsync().GetAwaiter().GetResult();

        do
        {
            foreach (var group in pageResponse.CurrentPage)
            {
                yield return group;
            }
            if(pageResponse.NextPageRequest is null)
            {
                break;
            }
            pageResponse = pageResponse.NextPageRequest.GetAsync().GetAwaiter().GetResult();

        } while (pageResponse.Count > 0);
    }

    public static Group LoadGroupById(this GraphServiceClient client, string id)
    {
        var group = client.Groups[id].Request()?.GetAsync()?.GetAwaiter().GetResult();

        // The null-forgiving operator performs no check; if Request or GetAsync yields null, null
        // is returned.
        return group!;
    }

    public static AdministrativeUnit LoadAdministrativeUnitById(this GraphServiceClient client, string id)
    {
        var group = client.Directory.AdministrativeUnits[id].Request()?.GetAsync()?.GetAwaiter().GetResult();

        return group!;
    }

    public static IEnumerable<DirectoryObject> LoadAdministrativeUnitMembers(this GraphServiceClient client, string unitId, int pageSize)
    {
        var au = client.Directory.AdministrativeUnits[unitId];

        // "*" asks Graph for every property of each member, so members arrive with full data
        // rather than the default set.
        var pageResponse = au.Members.Request().Select("*").Top(pageSize).GetAsync().GetAwaiter().GetResult();

        // A null first page ends the sequence with no items instead of failing on CurrentPage.
        if (pageResponse == null)
        {
            yield break;
        }

        do
        {
            foreach (var directoryObject in pageResponse.CurrentPage)
            {
                yield return directoryObject;
            }
            if(pageResponse.NextPageRequest is null)
            {
                break;
            }
            pageResponse = pageResponse.NextPageRequest.GetAsync().GetAwaiter().GetResult();

        } while (pageResponse.Count > 0);
    }

    public static IEnumerable<DirectoryObject> LoadAllMembers(this GraphServiceClient client, string groupId, int pageSize)
    {
        var group = client.Groups[groupId];

        var pageResponse = group.Members.Request().Select("*").Top(pageSize).GetAsync().GetAwaiter().GetResult();

        if (pageResponse == null)
        {
            yield break;
        }

        do
        {
            foreach (var directoryObject in pageResponse.CurrentPage)
            {
                yield return directoryObject;
            }
            if(pageResponse.NextPageRequest is null)
            {
                break;
            }
            pageResponse = pageResponse.NextPageRequest.GetAsync().GetAwaiter().GetResult();

        } while (pageResponse.Count > 0);
    }

    /// <summary>
    /// Results are DirectoryObject because memberOf can return more than groups, such as directory
    /// roles.
    /// </summary>
    public static IEnumerable<DirectoryObject> LoadAllUserGroups(this GraphServiceClient client, string userId, int pageSize)
    {
        var user = client.Users[userId];

        var pageResponse = user.MemberOf.Request().Top(pageSize).GetAsync().GetAwaiter().GetResult();

        if (pageResponse == null)
        {
            yield break;
        }

        do
        {
            foreach (var directoryObject in pageResponse.CurrentPage)
            {
                yield return directoryObject;
            }

            if(pageResponse.NextPageRequest is null)
            {
                break;
            }
            pageResponse = pageResponse.NextPageRequest.GetAsync().GetAwaiter().GetResult();

        } while (pageResponse.Count > 0);
    }

    /// <summary>
    /// Chooses the membership query by runtime type: a User goes to LoadAllUserGroups, a Group to
    /// LoadAllGroupGroups, and any other object, or null, gets an empty list without calling Graph.
    /// </summary>
    public static IEnumerable<DirectoryObject> LoadAllGroups(this GraphServiceClient client, DirectoryObject directoryObject, int pageSize)
    {
        return directoryObject switch
        {
            User user => client.LoadAllUserGroups(user.Id, pageSize),
            Group group => client.LoadAllGroupGroups(group.Id, pageSize),
            _ => new List<DirectoryObject>(0)
        };
    }

    private static IEnumerable<DirectoryObject> LoadAllGroupGroups(this GraphServiceClient client, string groupId, int pageSize)
    {
        var group = client.Groups[groupId];

        var pageResponse = group.MemberOf.Request().Top(pageSize).GetAsync().GetAwaiter().GetResult();

        if (pageResponse == null)
        {
            yield break;
        }

        do
        {
            // Entries whose Id equals the queried group are skipped, so a group never appears
            // among its own parents.
            foreach (var directoryObject in pageResponse.CurrentPage.Where(p => p.Id != groupId))
            {
                yield return directoryObject;
            }

            if(pageResponse.NextPageRequest is null)
            {
                break;
            }
            pageResponse = pageResponse.NextPageRequest.GetAsync().GetAwaiter().GetResult();

        } while (pageResponse.Count > 0);
    }
}
