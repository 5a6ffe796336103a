/*
 * Handles product activation requests that arrive as JSON bytes from a topic and answers with a
 * status message on another topic. ProcessRequestAsync first resolves a fresh
 * IProductActivationWorker into a field. It then deserializes the request and lets
 * ProcessProductActivationRequest decide on and run the activation. Any resulting status is
 * published through SendProductActivationStatus, while a null status publishes nothing. Errors
 * from deserializing or publishing become a BadRequest response carrying the exception message.
 * Errors from the activation itself become a Failed status that is still published.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using BravaTia.Cloud.RestApi.Models;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Microservices;
using BravaTia.Microservices.Interfaces;
using BravaTia.Microservices.Responses;
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class ProductActivationRequestProcessorWorker : BaseWorker, IRequestProcessorWorker
    {
        private readonly ILogger<ProductActivationRequestProcessorWorker> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private IProductActivationWorker _productActivationWorker;
        private readonly IHttpApiWorker _httpApiWorker;

        public ProductActivationRequestProcessorWorker(
            ILogger<ProductActivationRequestProcessorWorker> logger,
            ILdapServiceAppConfig appConfig,
            IServiceScopeFactory serviceScopeFactory,
            IHttpApiWorker httpApiWorker
        ) 
            : base(logger, appConfig)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
            _httpApiWorker = httpApiWorker;
        }

        public async Task<BaseResponse> ProcessRequestAsync(string topic, byte[] objBytes)
        {
            var response = new BaseResponse();
            // This call sits outside the try block, so a failure to resolve the worker reaches the
            // caller instead of becoming BadRequest. ProcessProductActivationRequest depends on
            // the field it sets.
            InitScopedService();

            try
            {
                // System.Text.Json reads the UTF-8 bytes directly into the request type.
                var productActivationRequest = JsonSerializer.Deserialize<ProductActivationRequest>(objBytes);
                Logger.LogDebug($"ProcessRequestAsync | The request to activate {productActivationRequest.ProductType} product from topic {topic} has come for processing, AccountId = {productActivationRequest.AccountId}");

                if (productActivationRequest != null)
                {
                    var productActivationStatus = await ProcessProductActivationRequest(productActivationRequest);

                    // A null status comes from an unsupported product or a product that is already
                    // active. It publishes nothing and leaves StatusCode as BaseResponse sets it.
                    if (productActivationStatus != null)
                    {
                        await SendProductActivationStatus(productActivationStatus);
                        response.StatusCode = HttpStatusCode.OK;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "ProductActivationRequestProcessorWorker | ProcessRequestAsync failed to process request.");
                response.StatusCode = HttpStatusCode.BadRequest;
                response.ErrorMessage = e.Message;
            }

            return response;
        }

        private async Task SendProductActivationStatus(ProductActivationStatusDto data)
        {
            // A new KafkaClient is built from the producer configuration for each status sent.
            var kafkaProducer = new KafkaClient(AppConfig.ProducerConfig, _logger);
            var kafkaResponse = await kafkaProducer.SendDataAsync(AppConfig.ProductActivationStatusTopic, data, data.AccountId);
            // A producer error is thrown as an exception, which ProcessRequestAsync turns into
            // BadRequest, and the success log below is skipped.
            if (kafkaResponse.HasError)
            {
                throw new Exception(kafkaResponse.ErrorMessage);
            }

            _logger.LogInformation($"ProductActivationRequestProcessorWorker | SendProductActivationStatus produces a message for account id '{data.AccountId}' and product type '{data.ProductType}', Status {data.Status.Status}, StatusDescription: {data.Status.StatusDescription}");
        }

        private async Task<ProductActivationStatusDto> ProcessProductActivationRequest(ProductActivationRequest request)
        {
            // Pending is only the starting value, because every path that returns this object
            // first sets it to Done or Failed.
            var response = new ProductActivationStatusDto
            {
                AccountId = request.AccountId,
                ProductType = request.ProductType,
                Status = new ProductActivationResultDto
                {
                    Status = CloudPortalActivationStatus.Pending
                }
            };

            try
            {
                // Only Ldap, Wan and Chat are activated here. Any other product type reaches the
                // final return null, so no status is sent.
                if (request.ProductType == CloudPortalProduct.Ldap
                    || request.ProductType == CloudPortalProduct.Wan
                    || request.ProductType == CloudPortalProduct.Chat)
                {
                    var activeProductsResponse = await _httpApiWorker.GetCloudActivatedProductsByMasterIdAsync(request.AccountId);
                    // If the active products cannot be read, the error is logged and activation
                    // proceeds as though the product were not yet active.
                    if (activeProductsResponse.IsError)
                    {
                        Logger.LogError($"Failed to retrieve Activated products by master id {request.AccountId} while trying to check if product already activated");
                    }
                    else
                    {
                        // A product counts as active only when one entry matches both the product
                        // type and Done. A Pending or Failed entry does not block a new
                        // activation.
                        var productAlreadyActiveted = activeProductsResponse.ActiveProducts.Any(x => x.ProductType == (int)request.ProductType && x.ActivationStatus == (int)CloudPortalActivationStatus.Done);
                        if (productAlreadyActiveted)
                        {
                            Logger.LogWarning($"Product activation for account {request.AccountId} and type {request.ProductType} will not be done, because this product already activated for this account");
                            return null;
                        }
                    }
                    Logger.LogInformation($"Product activation for account {request.AccountId} and type {request.ProductType} started");

                    // Entity relations are cleared for Ldap and Chat activations but not for Wan.
                    var clearEntitiesRelations = request.ProductType == CloudPortalProduct.Ldap
                        || request.ProductType == CloudPortalProduct.Chat;

                    var productActivationResponse = await _productActivationWorker.HandleProductActivationRequestAsync(request.AccountId, clearEntitiesRelations);

                    // Only InternalServerError counts as failure, and any other status code from
                    // the activation worker is reported as Done.
                    if (productActivationResponse.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        response.Status.Status = CloudPortalActivationStatus.Failed;
                        response.Status.StatusDescription = productActivationResponse.ErrorMessage;
                        Logger.LogError($"Product activation for account {request.AccountId} and type {request.ProductType} finished with error: {productActivationResponse.ErrorMessage}");
                    }
                    else
                    {
                        response.Status.Status = CloudPortalActivationStatus.Done;
                        Logger.LogInformation($"Product activation for account {request.AccountId} and type {request.ProductType} finished successfully");
                    }

                    return response;
                }

                return null;
            }
            catch (Exception e)
            {
                // Exceptions here become a Failed status with the message as its description, and
                // this object is still returned and sent. That includes the "Product Activation
                // timeout" thrown by ProductActivationWorker.
                response.Status.Status = CloudPortalActivationStatus.Failed;
                response.Status.StatusDescription = e.Message;
                Logger.LogError($"Product activation for account {request.AccountId} and type {request.ProductType} finished with error: {e.Message}");
                return response;
            }
        }

        private void InitScopedService()
        {
            try
            {
                _productActivationWorker = GetScopedService<IProductActivationWorker, ProductActivationWorker>();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "InitScopedServices error.");
                throw;
            }
        }

        private T GetScopedService<T, T1>()
        {
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                // Resolves every registration of T in a new scope and returns the one whose
                // runtime type is exactly T1. First throws InvalidOperationException when none
                // matches, and InitScopedService logs that and rethrows it.
                var workers = scope.ServiceProvider.GetServices<T>();

                return workers.First(o => o.GetType() == typeof(T1));
            }
        }
    }
}
