/*
 * Handles a message from a topic by deserializing its bytes as a JSON CrmEventProcessResult. Only
 * a successful account-status-changed event with status Deleted is passed, by account id, to
 * IAccountStatusChangedWorker. Every other message, and any processing error, yields an empty
 * BaseResponse. The worker is re-resolved for each message from a new scope.
 */
using BravaTia.Cloud.RestApi.Models.CRM;
using BravaTia.Microservices.Interfaces;
using BravaTia.Microservices.Responses;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using System;
using System.Linq;
using System.Text.Json;

namespace BravaTia.Ldap.Service.Workers
{
    public class AccountStatusChangedRequestProcessor : BaseWorker, IRequestProcessorWorker
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Set anew for each message by InitScopedService, then used by ProcessRequest for that
        /// same message.
        /// </summary>
        private IAccountStatusChangedWorker _accountStatusChangedWorker;

        public AccountStatusChangedRequestProcessor(
            ILogger<AccountStatusChangedRequestProcessor> logger,
            ILdapServiceAppConfig appConfig,
            IServiceScopeFactory serviceScopeFactory) : base(logger, appConfig)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task<BaseResponse> ProcessRequestAsync(string topic, byte[] objBytes)
        {
            var response = new BaseResponse();
            // Kept outside the try: a resolution failure is logged and rethrown to the caller,
            // while every later error is logged and returns the empty response.
            InitScopedService();
            try
            {
                // A JSON null gives a null request, which is skipped so the empty response is
                // returned.
                var request = JsonSerializer.Deserialize<CrmEventProcessResult>(objBytes);
                Logger.LogDebug($"ProcessRequestAsync | The request {request} from topic {topic} has come for processing, CustomerId = {request?.AccountId}");

                if (request != null)
                {
                    response = await ProcessRequest(request);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"AccountStatusChangedRequestProcessor | ProcessRequestAsync failed to process request.");
            }
            return response;
        }
        
        private async Task<BaseResponse> ProcessRequest(CrmEventProcessResult request)
        {
            var response = new BaseResponse();
            try
            {
                // All three conditions must hold; otherwise the empty BaseResponse goes back with
                // no worker call.
                if (request.Result == CrmEvenProcessResult.Success &&
                    request.EventType == CrmEventType.AccountStatusChanged && request.Status == AccountStatus.Deleted)
                {
                    var result = await _accountStatusChangedWorker.HandleAccountStatusChangedAsync(request.AccountId);
                    response.ErrorMessage = result.ErrorMessage;
                    response.StatusCode = result.StatusCode;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, $"RequestsProcessorWorker | Failed to process request, CustomerId = {request?.AccountId}");
            }
            return response;
        }

        private void InitScopedService()
        {
            try
            {
                _accountStatusChangedWorker = GetScopedService<IAccountStatusChangedWorker, AccountStatusChangedWorker>();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "InitScopedServices error.");
                throw;
            }
        }

        /// <summary>
        /// Resolves every registration of T and returns the one whose runtime type is exactly T1,
        /// so subclasses don't match; First throws when none matches, and InitScopedService
        /// rethrows that.
        /// </summary>
        private T GetScopedService<T, T1>()
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var obj = scope.ServiceProvider.GetServices<T>();
            return obj.First(o => o.GetType() == typeof(T1));
        }
    }
}
