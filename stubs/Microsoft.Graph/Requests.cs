// Stands in for the Microsoft.Graph 4.x client and request builders the Azure AD connector calls:
// GraphServiceClient with Users / Groups / Directory.AdministrativeUnits / Organization, item
// builders with MemberOf and Members, collection requests with Select / Filter / Top / GetAsync,
// pages with NextPageRequest (from @odata.nextLink), QueryOption / HeaderOption, HttpProvider.
// Query options go into the URL as given, unescaped, as the connector pre-escapes its filters.
// The base URL is https://graph.microsoft.com/v1.0, or the MSGRAPH_BASE_URL environment variable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public abstract class Option
    {
        protected Option(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public class QueryOption : Option
    {
        public QueryOption(string name, string value) : base(name, value)
        {
        }
    }

    public class HeaderOption : Option
    {
        public HeaderOption(string name, string value) : base(name, value)
        {
        }
    }

    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public interface IHttpProvider
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }

    public class HttpProvider : IHttpProvider
    {
        private readonly HttpClient _httpClient = new HttpClient();

        public TimeSpan OverallTimeout
        {
            get => _httpClient.Timeout;
            set => _httpClient.Timeout = value;
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request) => _httpClient.SendAsync(request);
    }

    public class ServiceException : Exception
    {
        public ServiceException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    public class GraphServiceClient
    {
        public GraphServiceClient(IAuthenticationProvider authenticationProvider, IHttpProvider httpProvider = null)
        {
            AuthenticationProvider = authenticationProvider;
            HttpProvider = httpProvider ?? new HttpProvider();
            BaseUrl = (Environment.GetEnvironmentVariable("MSGRAPH_BASE_URL") ?? "https://graph.microsoft.com/v1.0").TrimEnd('/');
        }

        public IAuthenticationProvider AuthenticationProvider { get; }
        public IHttpProvider HttpProvider { get; }
        public string BaseUrl { get; set; }

        public GraphServiceUsersCollectionRequestBuilder Users => new(this, BaseUrl + "/users");

        public CollectionRequestBuilder<Group, GroupRequestBuilder> Groups =>
            new(this, BaseUrl + "/groups", url => new GroupRequestBuilder(this, url));

        public DirectoryRequestBuilder Directory => new(this, BaseUrl + "/directory");

        public CollectionRequestBuilder<Organization, object> Organization => new(this, BaseUrl + "/organization", null);

        internal async Task<JsonElement> GetJsonAsync(string url, IEnumerable<HeaderOption> headers)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            foreach (var header in headers)
            {
                request.Headers.TryAddWithoutValidation(header.Name, header.Value);
            }
            await AuthenticationProvider.AuthenticateRequestAsync(request);
            using var response = await HttpProvider.SendAsync(request);
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                // Unlike the SDK's ServiceException, which holds a parsed Error object, this one
                // carries only the status code and a message that contains the raw response body.
                throw new ServiceException(response.StatusCode, $"Graph answered {(int)response.StatusCode} for {url}: {body}");
            }
            return JsonDocument.Parse(body).RootElement.Clone();
        }

        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

        /// <summary>
        /// Directory objects come back as the model their @odata.type names.
        /// </summary>
        internal static T ToModel<T>(JsonElement element)
        {
            var type = typeof(T);
            string odataType = element.TryGetProperty("@odata.type", out var t) ? t.GetString()?.TrimStart('#') : null;
            // Only these four names pick a derived model. The SDK builds whatever derived model
            // @odata.type names. Here any other type, such as a directory role in memberOf, stays
            // a plain DirectoryObject that keeps the name in ODataType. A named type that does not
            // derive from T is read as T.
            var derived = odataType switch
            {
                "microsoft.graph.user" => typeof(User),
                "microsoft.graph.group" => typeof(Group),
                "microsoft.graph.administrativeUnit" => typeof(AdministrativeUnit),
                "microsoft.graph.organization" => typeof(Organization),
                _ => null,
            };
            if (derived != null && type.IsAssignableFrom(derived))
            {
                type = derived;
            }
            var model = (T)element.Deserialize(type, JsonOptions);
            if (model is Entity entity && type == typeof(DirectoryObject) && odataType != null)
            {
                entity.ODataType = odataType;
            }
            return model;
        }
    }

    public class CollectionRequestBuilder<T, TItemBuilder>
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        private readonly Func<string, TItemBuilder> _itemBuilder;

        internal CollectionRequestBuilder(GraphServiceClient client, string url, Func<string, TItemBuilder> itemBuilder)
        {
            _client = client;
            _url = url;
            _itemBuilder = itemBuilder;
        }

        public CollectionRequest<T> Request(IEnumerable<Option> options = null) => CollectionRequest<T>.Create(_client, _url, options);

        /// <summary>
        /// For builders made with a null item builder (Organization and every Members and
        /// MemberOf), indexing calls the null delegate and throws NullReferenceException. The SDK
        /// returns a request builder for the item.
        /// </summary>
        public TItemBuilder this[string id] => _itemBuilder(_url + "/" + Uri.EscapeDataString(id));
    }

    public class GraphServiceUsersCollectionRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;

        internal GraphServiceUsersCollectionRequestBuilder(GraphServiceClient client, string url)
        {
            _client = client;
            _url = url;
        }

        public GraphServiceUsersCollectionRequest Request(IEnumerable<Option> options = null) =>
            GraphServiceUsersCollectionRequest.Create(_client, _url, options);

        public UserRequestBuilder this[string id] => new(_client, _url + "/" + Uri.EscapeDataString(id));
    }

    public class UserRequestBuilder
    {
        /// <summary>
        /// Unlike the SDK's user builder, this one has only MemberOf and no Request, so a single
        /// user cannot be fetched through it.
        /// </summary>
        internal UserRequestBuilder(GraphServiceClient client, string url)
        {
            MemberOf = new CollectionRequestBuilder<DirectoryObject, object>(client, url + "/memberOf", null);
        }

        public CollectionRequestBuilder<DirectoryObject, object> MemberOf { get; }
    }

    public class GroupRequestBuilder : EntityRequestBuilder<Group>
    {
        internal GroupRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
            Members = new CollectionRequestBuilder<DirectoryObject, object>(client, url + "/members", null);
            MemberOf = new CollectionRequestBuilder<DirectoryObject, object>(client, url + "/memberOf", null);
        }

        public CollectionRequestBuilder<DirectoryObject, object> Members { get; }
        public CollectionRequestBuilder<DirectoryObject, object> MemberOf { get; }
    }

    public class AdministrativeUnitRequestBuilder : EntityRequestBuilder<AdministrativeUnit>
    {
        internal AdministrativeUnitRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
            Members = new CollectionRequestBuilder<DirectoryObject, object>(client, url + "/members", null);
        }

        public CollectionRequestBuilder<DirectoryObject, object> Members { get; }
    }

    public class DirectoryRequestBuilder
    {
        internal DirectoryRequestBuilder(GraphServiceClient client, string url)
        {
            AdministrativeUnits = new CollectionRequestBuilder<AdministrativeUnit, AdministrativeUnitRequestBuilder>(
                client, url + "/administrativeUnits", itemUrl => new AdministrativeUnitRequestBuilder(client, itemUrl));
        }

        public CollectionRequestBuilder<AdministrativeUnit, AdministrativeUnitRequestBuilder> AdministrativeUnits { get; }
    }

    public class EntityRequestBuilder<T>
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;

        internal EntityRequestBuilder(GraphServiceClient client, string url)
        {
            _client = client;
            _url = url;
        }

        public EntityRequest<T> Request() => new(_client, _url);
    }

    public class EntityRequest<T>
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;

        internal EntityRequest(GraphServiceClient client, string url)
        {
            _client = client;
            _url = url;
        }

        public async Task<T> GetAsync() =>
            GraphServiceClient.ToModel<T>(await _client.GetJsonAsync(_url, Enumerable.Empty<HeaderOption>()));
    }

    /// <summary>
    /// A GET of one page of a collection; TSelf is the request type its pages' NextPageRequest has.
    /// </summary>
    public abstract class CollectionRequestBase<T, TSelf> where TSelf : CollectionRequestBase<T, TSelf>, new()
    {
        private GraphServiceClient _client;
        private string _url;
        private readonly List<QueryOption> _queryOptions = new();
        private readonly List<HeaderOption> _headers = new();

        internal static TSelf Create(GraphServiceClient client, string url, IEnumerable<Option> options)
        {
            var request = new TSelf { _client = client, _url = url };
            request._queryOptions.AddRange(options?.OfType<QueryOption>() ?? Enumerable.Empty<QueryOption>());
            request._headers.AddRange(options?.OfType<HeaderOption>() ?? Enumerable.Empty<HeaderOption>());
            return request;
        }

        public TSelf Select(string value) => Set("$select", value);
        public TSelf Filter(string value) => Set("$filter", value);
        public TSelf Top(int value) => Set("$top", value.ToString());

        private TSelf Set(string name, string value)
        {
            _queryOptions.RemoveAll(o => o.Name == name);
            _queryOptions.Add(new QueryOption(name, value));
            return (TSelf)this;
        }

        public async Task<CollectionPage<T, TSelf>> GetAsync()
        {
            var url = _queryOptions.Count == 0 ? _url
                : _url + (_url.Contains('?') ? "&" : "?") + string.Join("&", _queryOptions.Select(o => o.Name + "=" + o.Value));
            var json = await _client.GetJsonAsync(url, _headers);
            var page = new CollectionPage<T, TSelf>
            {
                CurrentPage = json.GetProperty("value").EnumerateArray().Select(GraphServiceClient.ToModel<T>).ToList(),
            };
            if (json.TryGetProperty("@odata.nextLink", out var nextLink) && nextLink.GetString() is { Length: > 0 } next)
            {
                page.NextPageRequest = Create(_client, next, _headers);
            }
            return page;
        }
    }

    public class CollectionRequest<T> : CollectionRequestBase<T, CollectionRequest<T>>
    {
    }

    public interface IGraphServiceUsersCollectionRequest
    {
        Task<CollectionPage<User, GraphServiceUsersCollectionRequest>> GetAsync();
    }

    public class GraphServiceUsersCollectionRequest : CollectionRequestBase<User, GraphServiceUsersCollectionRequest>, IGraphServiceUsersCollectionRequest
    {
    }

    /// <summary>
    /// The SDK's pages are themselves lists of their items. This page is not enumerable, and its
    /// items are reached only through CurrentPage.
    /// </summary>
    public class CollectionPage<T, TRequest>
    {
        public IList<T> CurrentPage { get; internal set; }

        /// <summary>
        /// Null on the last page.
        /// </summary>
        public TRequest NextPageRequest { get; internal set; }

        public int Count => CurrentPage.Count;
    }
}
