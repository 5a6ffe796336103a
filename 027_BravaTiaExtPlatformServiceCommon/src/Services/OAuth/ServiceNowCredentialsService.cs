/*
 * Keeps ServiceNow credentials in an IMemoryCache keyed by the lowercased scheme, host and port of
 * the instance URL. AddUrl builds a ServiceNowCredentials from a configuration request, decrypts
 * its password and, for OAuth2, its client secret, and stores it; Get resolves any URL on that
 * instance to the same entry. Every entry has a sliding expiration and is tied to one shared
 * cancellation token, so Clear evicts all of them at once. The expiration, the token source and
 * the semaphore are static and so shared by every instance of the service.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Enum;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace BravaTia.ExtPlatformService.Common.Services.OAuth
{
    public class ServiceNowCredentialsService
    {
        private static TimeSpan _slidingExpirationDuration = TimeSpan.FromDays(1);
        private static CancellationTokenSource _resetCacheToken = new CancellationTokenSource();
        private readonly IMemoryCache _cache;
        private readonly ICryptoService _cryptoService;
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        public ServiceNowCredentialsService(IMemoryCache cache, IWritableOptions<ServiceNowConfig> writableConfig)
        {
            _cache = cache;
            _cryptoService = new TripleDes() { Key = EncryptKeys.Key, Iv = EncryptKeys.Iv };
            // The static duration is overwritten from configuration, in days, each time an
            // instance is constructed, so the last constructed instance sets it for all.
            _slidingExpirationDuration = TimeSpan.FromDays(writableConfig.Value.CacheExpirationDuration);
          
        }

        public async Task AddUrl(GetServiceNowConfigurationRequest request)
        {
            try
            {
                // The static semaphore with a count of one lets only one AddUrl run at a time
                // across all instances.
                await _semaphore.WaitAsync();

                if (!Uri.IsWellFormedUriString(request.ServiceNowUrl, UriKind.Absolute))
                {
                    Log.ForContext<ServiceNowCredentialsService>().Error("Url: [" + request?.ServiceNowUrl + "] is not formed as url. Ignoring");
                    return; 
                }

                var serviceNowUri = new Uri(request.ServiceNowUrl);
                var baseUrl = serviceNowUri.GetLeftPart(UriPartial.Authority).ToLower();

                Log.ForContext<ServiceNowCredentialsService>().Information("Adding Url: [" + baseUrl + "] to ServiceNowCredentialsService");

                var newCredentials = new ServiceNowCredentials();
                newCredentials.Init(request);
                // The password always goes through Decrypt, which hands back the stored text
                // unchanged when decryption throws.
                newCredentials.Password = Decrypt(newCredentials.Password);

                if (newCredentials.AuthenticationMethod == ServiceNowAuthenticationMethods.OAuth2 && 
                    !string.IsNullOrWhiteSpace(newCredentials.ClientSecret))
                {
                    newCredentials.ClientSecret = Decrypt(newCredentials.ClientSecret);
                }

                // A later AddUrl for the same authority replaces this entry and, with it, any
                // token obtained so far.
                _cache.Set(baseUrl, newCredentials, new MemoryCacheEntryOptions { SlidingExpiration = _slidingExpirationDuration }.AddExpirationToken(new CancellationChangeToken(_resetCacheToken.Token)));

            }
            catch (Exception e)
            {
                Log.ForContext<ServiceNowCredentialsService>().Error(e,"Error adding ServiceNow Url: [" + request?.ServiceNowUrl + "] to ServiceNowCredentialsService");
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
            
        }

        private string Decrypt(string value)
        {
            var decoded = value;
            try
            {
                decoded = _cryptoService.Decrypt(value);

            }
            catch { }
            return decoded;
        }
    
        public ServiceNowCredentials Get(string url)
        {
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                return null;

            var uri = new Uri(url);
            var baseUrl = uri.GetLeftPart(UriPartial.Authority).ToLower();

            return _cache.Get<ServiceNowCredentials>(baseUrl);
        }


        public void UpdateSlidingExpirationTimeSpan(TimeSpan ts) 
        {
            // Only entries added after this call get the new duration; existing entries keep the
            // one they were stored with.
            _slidingExpirationDuration = ts;
        }

        public TimeSpan GetSlidingExpirationTimeSpan()
        {
            return _slidingExpirationDuration;
        }

        public void Clear()
        {

            // Cancelling the current source fires the change token of every entry added since the
            // last Clear, which evicts them. The new source then serves entries added from now on.
            if (_resetCacheToken != null && !_resetCacheToken.IsCancellationRequested &&
                _resetCacheToken.Token.CanBeCanceled)
            {
                _resetCacheToken.Cancel();
                _resetCacheToken.Dispose();
            }

            _resetCacheToken = new CancellationTokenSource();
        }

    }
}
