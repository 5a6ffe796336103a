// Stands in for Google.Apis.Admin.Directory.directory_v1.Data: the resources as the Directory API
// answers them (JSON names as the API's), with the fields that attribute mappings name.
using System.Collections.Generic;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.Admin.Directory.directory_v1.Data
{
    /// <summary>
    /// Only the listed fields of each Directory resource are held, while Google's classes carry
    /// many more, such as emails, phones, organizations, externalIds and customSchemas on User.
    /// Newtonsoft.Json's default reading ignores members it does not know, so any other fields in a
    /// response are dropped when it is read.
    /// </summary>
    public class User : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("primaryEmail")] public virtual string PrimaryEmail { get; set; }
        [JsonProperty("name")] public virtual UserName Name { get; set; }
        [JsonProperty("orgUnitPath")] public virtual string OrgUnitPath { get; set; }
        [JsonProperty("customerId")] public virtual string CustomerId { get; set; }
        [JsonProperty("isAdmin")] public virtual bool? IsAdmin { get; set; }
        [JsonProperty("isDelegatedAdmin")] public virtual bool? IsDelegatedAdmin { get; set; }
        [JsonProperty("suspended")] public virtual bool? Suspended { get; set; }
        [JsonProperty("archived")] public virtual bool? Archived { get; set; }
        [JsonProperty("aliases")] public virtual IList<string> Aliases { get; set; }
        [JsonProperty("recoveryEmail")] public virtual string RecoveryEmail { get; set; }
        [JsonProperty("recoveryPhone")] public virtual string RecoveryPhone { get; set; }
        [JsonProperty("thumbnailPhotoUrl")] public virtual string ThumbnailPhotoUrl { get; set; }
        [JsonProperty("creationTime")] public virtual string CreationTime { get; set; }
        [JsonProperty("lastLoginTime")] public virtual string LastLoginTime { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class UserName
    {
        [JsonProperty("givenName")] public virtual string GivenName { get; set; }
        [JsonProperty("familyName")] public virtual string FamilyName { get; set; }
        [JsonProperty("fullName")] public virtual string FullName { get; set; }
        [JsonProperty("displayName")] public virtual string DisplayName { get; set; }
    }

    public class Users : IDirectResponseSchema
    {
        [JsonProperty("users")] public virtual IList<User> UsersValue { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class Group : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("email")] public virtual string Email { get; set; }
        [JsonProperty("name")] public virtual string Name { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("directMembersCount")] public virtual long? DirectMembersCount { get; set; }
        [JsonProperty("adminCreated")] public virtual bool? AdminCreated { get; set; }
        [JsonProperty("aliases")] public virtual IList<string> Aliases { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class Groups : IDirectResponseSchema
    {
        [JsonProperty("groups")] public virtual IList<Group> GroupsValue { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class Member : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("email")] public virtual string Email { get; set; }
        [JsonProperty("role")] public virtual string Role { get; set; }
        [JsonProperty("type")] public virtual string Type { get; set; }
        [JsonProperty("status")] public virtual string Status { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class Members : IDirectResponseSchema
    {
        [JsonProperty("members")] public virtual IList<Member> MembersValue { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class OrgUnit : IDirectResponseSchema
    {
        [JsonProperty("orgUnitId")] public virtual string OrgUnitId { get; set; }
        [JsonProperty("orgUnitPath")] public virtual string OrgUnitPath { get; set; }
        [JsonProperty("name")] public virtual string Name { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("parentOrgUnitId")] public virtual string ParentOrgUnitId { get; set; }
        [JsonProperty("parentOrgUnitPath")] public virtual string ParentOrgUnitPath { get; set; }
        [JsonProperty("blockInheritance")] public virtual bool? BlockInheritance { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    public class OrgUnits : IDirectResponseSchema
    {
        [JsonProperty("organizationUnits")] public virtual IList<OrgUnit> OrganizationUnits { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }

    /// <summary>
    /// Google's Domains also lists domainAliases, which this stub leaves out.
    /// </summary>
    public class Domains : IDirectResponseSchema
    {
        [JsonProperty("domainName")] public virtual string DomainName { get; set; }
        [JsonProperty("isPrimary")] public virtual bool? IsPrimary { get; set; }
        [JsonProperty("verified")] public virtual bool? Verified { get; set; }
        [JsonProperty("creationTime")] public virtual long? CreationTime { get; set; }
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }
}
