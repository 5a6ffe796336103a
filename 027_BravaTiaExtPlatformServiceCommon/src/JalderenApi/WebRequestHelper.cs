/*
 * Posts XML to the BravaTia server over HTTP and returns the reply body as a string. Client uses a
 * named factory client when AuthConfig enables security, otherwise a fresh HttpClient. The
 * XDocument overload logs the request and reply with chosen /ULM child values masked and throws on
 * a non-success status; the string overload does neither. ValidateAddress normalises a server
 * address.
 */
using BravaTia.ExtPlatformService.Models.Configuration;
using Serilog;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using BravaTia.ExtPlatformService.Common.Configuration;

namespace BravaTia.ExtPlatformService.Common.JalderenApi
{
    public class WebRequestHelper
    {
        private readonly IWritableOptions<AuthConfig> _authConfig;
        private readonly IHttpClientFactory _httpClientFactory;

        public WebRequestHelper(IWritableOptions<AuthConfig> authConfig, IHttpClientFactory httpClientFactory)
        {
            _authConfig = authConfig;
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Evaluated on every access, so each request gets its own client instance.
        /// </summary>
        private HttpClient Client => _authConfig?.Value != null && _authConfig.Value.EnableSecurity
            ? _httpClientFactory.CreateClient(_authConfig.Value.AuthClientName)
            : new HttpClient();

        /// <summary>
        /// Builds the envelope by string interpolation, with empty separator attributes and the
        /// parameters placed after MESSAGE. The status code is not checked, so an error body is
        /// returned like a normal reply.
        /// </summary>
        public async Task<string> PostAsync(string address, string messageType, string parameters = null)
        {
            var content = $"<ULM><MESSAGE type=\"{messageType}\" thousands_separator=\"\" timezone=\"\" timeformat=\"dd/mm/yyyy hh:mm:ss\" decimalseparator=\"\" />{parameters}</ULM>";
            var response = await Client.PostAsync(address, new StringContent(content));
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<HttpResponseMessage> GetAsync(string url)
        {
            return await Client.GetAsync(url);
        }
        public async Task<string> PostAsync(string address, XDocument request)
        {
            var content = request.ToString();
            // The request goes through the same masking as replies, so the login message's NAME
            // and PWD values appear as "***".
            Log.ForContext<WebRequestHelper>().Information("Sending message to BravaTia Server on URL: [{0}].{1}{2}", address, Environment.NewLine, GetLogString(request.ToString()));
            var response = await Client.PostAsync(address, new StringContent(content));
            var responseString = await response.Content.ReadAsStringAsync();
            // The body is read before the status check so it can be included in the exception
            // text.
            if (!response.IsSuccessStatusCode)
                throw new Exception($"BravaTia server responded with error. Status={response.StatusCode}, message={responseString}");
            
            Log.ForContext<WebRequestHelper>().Information("Response:{0}{1}", Environment.NewLine, GetLogString(responseString));
            return responseString;
        }

        /// <summary>
        /// If the text is not XML, the parse throws, the catch swallows it, and the original string
        /// is logged unchanged.
        /// </summary>
        private string GetLogString(string responseString)
        {
            //In some responses, like login, there is truth credentials. this method will hide the real values from logs
            var logString = responseString;
            // Names match case-sensitively, and only direct children of the root ULM element are
            // considered.
            var propertiesToHide = new List<string>{"HOST", "PORT", "PWD", "USERNAME", "USERID", "NAME"};

            try
            {
                var response = XDocument.Parse(responseString);

                foreach (var property in propertiesToHide)
                    HideNodeValue(response, property);

                logString = response.ToString();
            }
            catch
            {
                // ignored
            }

            return logString;
        }

        private void HideNodeValue(XDocument doc, string name)
        {
            // Only the first matching child is masked; a second element with the same name keeps
            // its value.
            var node = doc.XPathSelectElement("/ULM/" + name);
            if (node == null)
                return;
            node.Value = "***";
        }

        /// <summary>
        /// An address ending in /BravaTiaServer is returned as given; any other http(s) address
        /// gets a trailing slash; anything else is returned unchanged.
        /// </summary>
        public string ValidateAddress(string address)
        {
            var testAddress = @"(?<Protocol>http[s]?://)(?<HostPort>.*[:\d*]?)(?<BravaTiaSufix>/BravaTiaServer)";
            var regex = new Regex(testAddress, RegexOptions.IgnoreCase);
            if (regex.Match(address).Success)
            {

            }
            else
            {
                testAddress = @"(?<Protocol>http[s]?://)(?<HostPort>.*[:\d*]?)";
                regex = new Regex(testAddress, RegexOptions.IgnoreCase);
                if (regex.Match(address).Success)
                {
                    if (!address.EndsWith(@"/"))
                    {
                        address += @"/";
                    }
                }
                else
                {
                    var exception = new Exception("Bad Url");
                } 
            }
            return address;
        }
    }
}
