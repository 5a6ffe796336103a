// Stands in for the Microsoft.Graph 4.x models the Azure AD connector reads: Entity,
// DirectoryObject, User, Group, AdministrativeUnit and Organization with the properties that
// attribute mappings name. ODataType carries the model's Graph type name, which the sync's entity
// typing compares against ("microsoft.graph.user", ...).
using System;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    /// <summary>
    /// Unlike the Graph SDK's Entity, this one has no AdditionalData, so any response property that
    /// is not declared on these models is dropped when a response is read.
    /// </summary>
    public class Entity
    {
        public string Id { get; set; }

        [JsonIgnore]
        public string ODataType { get; set; }
    }

    public class DirectoryObject : Entity
    {
        public DirectoryObject()
        {
            ODataType = "microsoft.graph.directoryObject";
        }

        public DateTimeOffset? DeletedDateTime { get; set; }
    }

    public class User : DirectoryObject
    {
        public User()
        {
            ODataType = "microsoft.graph.user";
        }

        public bool? AccountEnabled { get; set; }
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string Country { get; set; }
        public string Department { get; set; }
        public string DisplayName { get; set; }
        public string EmployeeId { get; set; }
        public string EmployeeType { get; set; }
        public string GivenName { get; set; }
        public string JobTitle { get; set; }
        public string Mail { get; set; }
        public string MailNickname { get; set; }
        public string MobilePhone { get; set; }
        public string OfficeLocation { get; set; }
        public string OnPremisesDistinguishedName { get; set; }
        public string OnPremisesDomainName { get; set; }
        public string OnPremisesImmutableId { get; set; }
        public string OnPremisesSamAccountName { get; set; }
        public string OnPremisesSecurityIdentifier { get; set; }
        public string OnPremisesUserPrincipalName { get; set; }
        public string PostalCode { get; set; }
        public string PreferredLanguage { get; set; }
        public string State { get; set; }
        public string StreetAddress { get; set; }
        public string Surname { get; set; }
        public string UsageLocation { get; set; }
        public string UserPrincipalName { get; set; }
        public string UserType { get; set; }
    }

    public class Group : DirectoryObject
    {
        public Group()
        {
            ODataType = "microsoft.graph.group";
        }

        public string Classification { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string Mail { get; set; }
        public bool? MailEnabled { get; set; }
        public string MailNickname { get; set; }
        public string OnPremisesDomainName { get; set; }
        public string OnPremisesNetBiosName { get; set; }
        public string OnPremisesSamAccountName { get; set; }
        public string OnPremisesSecurityIdentifier { get; set; }
        public bool? SecurityEnabled { get; set; }
        public string SecurityIdentifier { get; set; }
        public string Visibility { get; set; }
    }

    public class AdministrativeUnit : DirectoryObject
    {
        public AdministrativeUnit()
        {
            ODataType = "microsoft.graph.administrativeUnit";
        }

        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string Visibility { get; set; }
    }

    public class Organization : DirectoryObject
    {
        public Organization()
        {
            ODataType = "microsoft.graph.organization";
        }

        public string City { get; set; }
        public string Country { get; set; }
        public string CountryLetterCode { get; set; }
        public string DisplayName { get; set; }
        public string PostalCode { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public string TenantType { get; set; }
    }
}
