/*
 * Abstraction that posts HTTP content to a URI.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Common.WebClient;
public interface IWebClient
{
	Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content);
}
