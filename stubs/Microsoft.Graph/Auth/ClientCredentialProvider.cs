// Stands in for Microsoft.Graph.Auth's ClientCredentialProvider: each request gets a bearer token
// from the confidential client application's client-credentials grant (MSAL does the work). Where
// the AZURE_AUTHORITY_HOST environment variable names another authority host, the tokens come from
// an application with the same client id, secret and tenant at that host.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace Microsoft.Graph.Auth
{
    public class ClientCredentialProvider : IAuthenticationProvider
    {
        private readonly string _scope;

        public ClientCredentialProvider(IConfidentialClientApplication confidentialClientApplication, string scope = "https://graph.microsoft.com/.default")
        {
            _scope = scope;
            ClientApplication = confidentialClientApplication;
            var authorityHost = Environment.GetEnvironmentVariable("AZURE_AUTHORITY_HOST");
            if (!string.IsNullOrEmpty(authorityHost))
            {
                // The tenant is the first path segment of the application's authority.
                var tenant = new Uri(confidentialClientApplication.Authority).Segments[1].Trim('/');
                ClientApplication = ConfidentialClientApplicationBuilder.Create(confidentialClientApplication.AppConfig.ClientId)
                    .WithClientSecret(confidentialClientApplication.AppConfig.ClientSecret)
                    .WithAuthority(new Uri(new Uri(authorityHost.TrimEnd('/') + "/"), tenant))
                    .WithInstanceDiscovery(false)
                    .Build();
            }
        }

        public IConfidentialClientApplication ClientApplication { get; }

        public async Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            var result = await ClientApplication.AcquireTokenForClient(new[] { _scope }).ExecuteAsync();
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", result.AccessToken);
        }
    }
}
