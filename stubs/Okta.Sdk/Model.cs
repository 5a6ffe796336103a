// Stands in for Okta.Sdk.Model's User and Group as the Okta API answers them (id, status and the
// profile fields that attribute mappings name).
using System;

namespace Okta.Sdk.Model
{
    /// <summary>
    /// Status here is a plain string, whereas the Okta SDK's User uses its UserStatus type; most
    /// other members of the SDK's User are left out.
    /// </summary>
    public class User
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public DateTimeOffset? Created { get; set; }
        public DateTimeOffset? LastUpdated { get; set; }
        public UserProfile Profile { get; set; }
    }

    public class UserProfile
    {
        public string Login { get; set; }
        public string Email { get; set; }
        public string SecondEmail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string NickName { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string Division { get; set; }
        public string Organization { get; set; }
        public string EmployeeNumber { get; set; }
        public string MobilePhone { get; set; }
        public string PrimaryPhone { get; set; }
        public string City { get; set; }
        public string CountryCode { get; set; }
        public string Manager { get; set; }
        public string ManagerId { get; set; }
    }

    public class Group
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public DateTimeOffset? Created { get; set; }
        public DateTimeOffset? LastUpdated { get; set; }
        public GroupProfile Profile { get; set; }
    }

    public class GroupProfile
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
