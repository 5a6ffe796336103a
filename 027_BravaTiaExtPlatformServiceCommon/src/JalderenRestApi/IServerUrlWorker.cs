/*
 * Contract for resolving a customer's server URL, with an optional forced refresh, providing a
 * per-customer HttpClient, and saving a customers map.
 */
using BravaTia.ExtPlatformService.Models.Response;
using System.Net.Http;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Common.JalderenRestApi;

public interface IServerUrlWorker
{
	Task<string> GetServerUrl(string customerName = "", bool forceRefresh = false);
	HttpClient GetCustomerHttpClient(string customerName);
	Task<ExtPlatformErrorResponse> SaveCustomersMap<T>(T request);
}
