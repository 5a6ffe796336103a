// Stands in for Google.Apis.Admin.Directory.directory_v1's DirectoryService and its users, groups,
// members, orgunits and domains resources (the list and get requests the Google connector calls).
// The requests are Google.Apis ClientServiceRequests, so Google.Apis builds, authorizes, sends and
// parses them. The base URI is https://admin.googleapis.com/, or the initializer's BaseUri, or the
// GOOGLE_ADMIN_DIRECTORY_URL environment variable.
using System;
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Admin.Directory.directory_v1
{
    /// <summary>
    /// Offers only the users, groups, members, orgunits and domains resources, and within them only
    /// list and get. Google's service also has write methods and further resources such as
    /// chromeosdevices and roles. Each resource holds this one service, which gives every request
    /// its BaseUri.
    /// </summary>
    public class DirectoryService : BaseClientService
    {
        public DirectoryService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource(this);
            Groups = new GroupsResource(this);
            Members = new MembersResource(this);
            Orgunits = new OrgunitsResource(this);
            Domains = new DomainsResource(this);
        }

        /// <summary>
        /// Only read-only scopes are listed here, while Google's Scope class also holds the
        /// read-write ones.
        /// </summary>
        public class Scope
        {
            public const string AdminDirectoryDomainReadonly = "https://www.googleapis.com/auth/admin.directory.domain.readonly";
            public const string AdminDirectoryOrgunitReadonly = "https://www.googleapis.com/auth/admin.directory.orgunit.readonly";
            public const string AdminDirectoryGroupReadonly = "https://www.googleapis.com/auth/admin.directory.group.readonly";
            public const string AdminDirectoryGroupMemberReadonly = "https://www.googleapis.com/auth/admin.directory.group.member.readonly";
            public const string AdminDirectoryUserReadonly = "https://www.googleapis.com/auth/admin.directory.user.readonly";
        }

        public override string Name => "admin";
        /// <summary>
        /// Google's service reads no environment variable. Here a set BaseUriOverride still comes
        /// first, then the variable, and the fixed host is used only when both are missing.
        /// </summary>
        public override string BaseUri => GetEffectiveUri(BaseUriOverride ?? Environment.GetEnvironmentVariable("GOOGLE_ADMIN_DIRECTORY_URL"), "https://admin.googleapis.com/");
        public override string BasePath => "";
        public override string BatchUri => BaseUri.TrimEnd('/') + "/" + BatchPath;
        public override string BatchPath => "batch/admin/directory_v1";
        public override IList<string> Features => Array.Empty<string>();

        public virtual UsersResource Users { get; }
        public virtual GroupsResource Groups { get; }
        public virtual MembersResource Members { get; }
        public virtual OrgunitsResource Orgunits { get; }
        public virtual DomainsResource Domains { get; }
    }

    /// <summary>
    /// A GET request of the Directory API; its query and path parameters are the properties marked
    /// with RequestParameter.
    /// </summary>
    public abstract class DirectoryBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected DirectoryBaseServiceRequest(IClientService service) : base(service)
        {
        }

        public override string HttpMethod => "GET";

        /// <summary>
        /// Registers only the parameters marked on the request's own properties, found by
        /// reflection, and marks only path parameters as required. Google's requests also register
        /// the standard ones such as fields, key, quotaUser and prettyPrint, which these requests
        /// cannot send.
        /// </summary>
        protected override void InitParameters()
        {
            base.InitParameters();
            foreach (var property in GetType().GetProperties())
            {
                if (Attribute.GetCustomAttribute(property, typeof(RequestParameterAttribute)) is RequestParameterAttribute attribute)
                {
                    RequestParameters.Add(attribute.Name, new Parameter
                    {
                        Name = attribute.Name,
                        IsRequired = attribute.Type == RequestParameterType.Path,
                        ParameterType = attribute.Type == RequestParameterType.Path ? "path" : "query",
                    });
                }
            }
        }
    }

    public class UsersResource
    {
        private readonly IClientService _service;

        public UsersResource(IClientService service)
        {
            _service = service;
        }

        public virtual ListRequest List() => new ListRequest(_service);

        public virtual GetRequest Get(string userKey) => new GetRequest(_service, userKey);

        public class ListRequest : DirectoryBaseServiceRequest<Data.Users>
        {
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            public enum ProjectionEnum
            {
                [StringValue("basic")] Basic,
                [StringValue("custom")] Custom,
                [StringValue("full")] Full,
            }

            /// <summary>
            /// Google's users list also takes orderBy, sortOrder, showDeleted, viewType,
            /// customFieldMask and event, which this stub leaves out.
            /// </summary>
            [RequestParameter("customer", RequestParameterType.Query)] public virtual string Customer { get; set; }
            [RequestParameter("domain", RequestParameterType.Query)] public virtual string Domain { get; set; }
            [RequestParameter("maxResults", RequestParameterType.Query)] public virtual int? MaxResults { get; set; }
            [RequestParameter("pageToken", RequestParameterType.Query)] public virtual string PageToken { get; set; }
            [RequestParameter("projection", RequestParameterType.Query)] public virtual ProjectionEnum? Projection { get; set; }
            [RequestParameter("query", RequestParameterType.Query)] public virtual string Query { get; set; }

            public override string MethodName => "list";
            public override string RestPath => "admin/directory/v1/users";
        }

        public class GetRequest : DirectoryBaseServiceRequest<Data.User>
        {
            public GetRequest(IClientService service, string userKey) : base(service)
            {
                UserKey = userKey;
                InitParameters();
            }

            public enum ProjectionEnum
            {
                [StringValue("basic")] Basic,
                [StringValue("custom")] Custom,
                [StringValue("full")] Full,
            }

            [RequestParameter("userKey", RequestParameterType.Path)] public virtual string UserKey { get; private set; }
            [RequestParameter("projection", RequestParameterType.Query)] public virtual ProjectionEnum? Projection { get; set; }

            public override string MethodName => "get";
            public override string RestPath => "admin/directory/v1/users/{userKey}";
        }
    }

    public class GroupsResource
    {
        private readonly IClientService _service;

        public GroupsResource(IClientService service)
        {
            _service = service;
        }

        public virtual ListRequest List() => new ListRequest(_service);

        public virtual GetRequest Get(string groupKey) => new GetRequest(_service, groupKey);

        public class ListRequest : DirectoryBaseServiceRequest<Data.Groups>
        {
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            [RequestParameter("customer", RequestParameterType.Query)] public virtual string Customer { get; set; }
            [RequestParameter("domain", RequestParameterType.Query)] public virtual string Domain { get; set; }
            [RequestParameter("maxResults", RequestParameterType.Query)] public virtual int? MaxResults { get; set; }
            [RequestParameter("pageToken", RequestParameterType.Query)] public virtual string PageToken { get; set; }
            [RequestParameter("query", RequestParameterType.Query)] public virtual string Query { get; set; }
            [RequestParameter("userKey", RequestParameterType.Query)] public virtual string UserKey { get; set; }

            public override string MethodName => "list";
            public override string RestPath => "admin/directory/v1/groups";
        }

        public class GetRequest : DirectoryBaseServiceRequest<Data.Group>
        {
            public GetRequest(IClientService service, string groupKey) : base(service)
            {
                GroupKey = groupKey;
                InitParameters();
            }

            [RequestParameter("groupKey", RequestParameterType.Path)] public virtual string GroupKey { get; private set; }

            public override string MethodName => "get";
            public override string RestPath => "admin/directory/v1/groups/{groupKey}";
        }
    }

    public class MembersResource
    {
        private readonly IClientService _service;

        public MembersResource(IClientService service)
        {
            _service = service;
        }

        public virtual ListRequest List(string groupKey) => new ListRequest(_service, groupKey);

        public class ListRequest : DirectoryBaseServiceRequest<Data.Members>
        {
            public ListRequest(IClientService service, string groupKey) : base(service)
            {
                GroupKey = groupKey;
                InitParameters();
            }

            [RequestParameter("groupKey", RequestParameterType.Path)] public virtual string GroupKey { get; private set; }
            [RequestParameter("maxResults", RequestParameterType.Query)] public virtual int? MaxResults { get; set; }
            [RequestParameter("pageToken", RequestParameterType.Query)] public virtual string PageToken { get; set; }

            public override string MethodName => "list";
            public override string RestPath => "admin/directory/v1/groups/{groupKey}/members";
        }
    }

    public class OrgunitsResource
    {
        private readonly IClientService _service;

        public OrgunitsResource(IClientService service)
        {
            _service = service;
        }

        public virtual ListRequest List(string customerId) => new ListRequest(_service, customerId);

        public virtual GetRequest Get(string customerId, string orgUnitPath) => new GetRequest(_service, customerId, orgUnitPath);

        public class ListRequest : DirectoryBaseServiceRequest<Data.OrgUnits>
        {
            public ListRequest(IClientService service, string customerId) : base(service)
            {
                CustomerId = customerId;
                InitParameters();
            }

            [RequestParameter("customerId", RequestParameterType.Path)] public virtual string CustomerId { get; private set; }
            /// <summary>
            /// Google's orgunits list also takes a type parameter choosing which units are
            /// returned, which is absent here.
            /// </summary>
            [RequestParameter("orgUnitPath", RequestParameterType.Query)] public virtual string OrgUnitPath { get; set; }

            public override string MethodName => "list";
            public override string RestPath => "admin/directory/v1/customer/{customerId}/orgunits";
        }

        public class GetRequest : DirectoryBaseServiceRequest<Data.OrgUnit>
        {
            public GetRequest(IClientService service, string customerId, string orgUnitPath) : base(service)
            {
                CustomerId = customerId;
                OrgUnitPath = orgUnitPath;
                InitParameters();
            }

            [RequestParameter("customerId", RequestParameterType.Path)] public virtual string CustomerId { get; private set; }
            [RequestParameter("orgUnitPath", RequestParameterType.Path)] public virtual string OrgUnitPath { get; private set; }

            public override string MethodName => "get";
            public override string RestPath => "admin/directory/v1/customer/{customerId}/orgunits/{+orgUnitPath}";
        }
    }

    public class DomainsResource
    {
        private readonly IClientService _service;

        public DomainsResource(IClientService service)
        {
            _service = service;
        }

        public virtual GetRequest Get(string customer, string domainName) => new GetRequest(_service, customer, domainName);

        public class GetRequest : DirectoryBaseServiceRequest<Data.Domains>
        {
            public GetRequest(IClientService service, string customer, string domainName) : base(service)
            {
                Customer = customer;
                DomainName = domainName;
                InitParameters();
            }

            [RequestParameter("customer", RequestParameterType.Path)] public virtual string Customer { get; private set; }
            [RequestParameter("domainName", RequestParameterType.Path)] public virtual string DomainName { get; private set; }

            public override string MethodName => "get";
            public override string RestPath => "admin/directory/v1/customer/{customer}/domains/{domainName}";
        }
    }
}
