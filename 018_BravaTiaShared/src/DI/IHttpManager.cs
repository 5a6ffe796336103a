/*
 * HTTP calls for raw strings and JSON, each result wrapped in a ServiceResult.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Domain;

namespace BravaTia.Shared.DI;

public interface IHttpManager
{
    Task<ServiceResult<string>> PostAsync(string message);
    /// <summary>
    /// T1 is the response type and T2 the request body type; the two flags select the legacy API
    /// URL and an API key.
    /// </summary>
    Task<ServiceResult<T1>> PostJsonAsync<T1, T2>(string actionMethod, T2 classObject, bool useLegacyApiUrl = false, bool useApiKey = false)
        where T1 : class;
    Task<ServiceResult<T>> GetJsonAsync<T>(string actionMethod, bool useLegacyApiUrl = false) where T : class;
    Task<ServiceResult<string>> PutJsonAsync(string actionMethod, string message, bool useLegacyApiUrl = false);
}
