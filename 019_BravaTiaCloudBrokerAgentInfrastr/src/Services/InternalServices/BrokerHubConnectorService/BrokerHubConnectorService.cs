/*
 * Connects this agent to its Broker Hub receivers over HTTP. Most traffic goes through the request
 * service and is addressed by receiver id. Single-receiver calls first confirm the receiver is
 * stored, while broadcast calls send the same payload to every stored receiver in parallel. A
 * compress flag picks between the compressed and uncompressed request-service variants. When a
 * send throws, the payload is serialized into a BufferMessage with its receiver id, runtime type
 * name and HTTP verb, then handed to the receiver buffer service; alerts are the one case that is
 * only logged. The connection check works differently: it obtains a token itself and sends a GET
 * directly on the injected HttpClient.
 */
using AutoMapper;
using IdentityModel.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using BravaTia.BrokerClient.Models.AIProxy.Usage;
using BravaTia.BrokerClient.Models.Alert;
using BravaTia.BrokerClient.Models.BrokerUsageReport;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.BrokerComposite;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;
using BravaTia.BrokerClient.Models.LAC.LACMessage;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService.Models;
using Polly;
using Polly.Retry;
using System.Net.Http.Headers;
using System.Text.Json;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.BrokerHubConnectorService
{
    /// <summary>
    /// All fields are readonly and set once in the constructor, so concurrent calls on one instance
    /// share only the injected services.
    /// </summary>
    public class BrokerHubConnectorService : IBrokerHubConnectorService
    {
        private readonly IHttpRequestService _httpRequestService;
        private readonly ILogger<BrokerHubConnectorService> _logger;
        /// <summary>
        /// Only the connection check sends requests on this client directly; every other call goes
        /// through the request service, which is addressed by receiver id.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly IAuthenticationProviderService _authenticationProviderService;
        private readonly AsyncRetryPolicy _asyncRetryPolicy;
        private readonly IPersistorService _persistorService;
        private readonly ICloudBrokerAgentCache _cloudBrokerAgentCache;
        private readonly IMapper _mapper;
        /// <summary>
        /// Holds messages whose send threw, as BufferMessage records that carry the serialized
        /// body, target receiver, type name and HTTP verb.
        /// </summary>
        private readonly IReceiverBufferService _receiverBufferService;
        /// <summary>
        /// Getter-only and initialized to true, so the value is fixed for the object's lifetime;
        /// the broadcast send methods do not read it at all.
        /// </summary>
        public bool IsEnabled { get; } = true;

        public BrokerHubConnectorService(HttpClient httpClient, IAuthenticationProviderService authenticationProviderService, ILogger<BrokerHubConnectorService> logger, IPersistorService persistorService, ICloudBrokerAgentCache cloudBrokerAgentCache, IMapper mapper, IReceiverBufferService receiverBufferService, IHttpRequestService httpRequestService)
        {
            _httpClient = httpClient;
            _authenticationProviderService = authenticationProviderService;
            _cloudBrokerAgentCache = cloudBrokerAgentCache;
            _mapper = mapper;
            _receiverBufferService = receiverBufferService;
            _httpRequestService = httpRequestService;
            _persistorService = persistorService;

            _logger = logger;
            _asyncRetryPolicy = Policy
                .Handle<Exception>()
                .WaitAndRetryAsync(retryCount: 2, retryAttempt => TimeSpan.FromSeconds(5), (exception, retryCount) =>
                {
                    _logger.LogError(
                        exception,
                        "Retry {RetryCount} due to failed request.", retryCount);
                });
        }

        /// <summary>
        /// Get Connection Check
        /// </summary>
        /// <param name="receiverId">Receiver ID</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>True or False</returns>
        public async Task<bool> GetConnectionCheck(int receiverId, CancellationToken cancellationToken = default)
        {
            if(IsEnabled)
            {
                // Resolves the stored receiver by id, maps it to a DTO, and runs the same check as
                // the DTO overload against the security-test endpoint.
                return await GetCheckConnectionById("api/v1/config/security-test", receiverId, cancellationToken);
            }
            else
            {
                _logger.LogWarning("Broker Hub connection check skipped as the broker hub connector is disabled.");
                // A disabled connector returns false, the same value as a failed check, so callers
                // cannot tell the two apart from the result alone.
                return false;
            }
           

        }
        /// <summary>
        /// Get Connection Check
        /// </summary>
        /// <param name="brokerHubReceiverDto">Broker Hub Receiver</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>True or False</returns>
        public async Task<bool> GetConnectionCheck(BrokerHubReceiverDto brokerHubReceiverDto, CancellationToken cancellationToken = default)
        {
            if(IsEnabled)
            {
                // The DTO goes straight to the check without any persistence lookup, so this
                // overload works for receiver settings that are not stored.
                return await GetCheckConnectionByDto("api/v1/config/security-test", brokerHubReceiverDto, cancellationToken);
            }
            else
            {
                _logger.LogWarning("Broker Hub connection check skipped as the broker hub connector is disabled.");
                return false;
            }
           
        }

        /// <summary>
        /// Get Command
        /// </summary>
        /// <param name="receiverId">Receiver ID</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>Command Response</returns>
        public async Task<(bool, CommandResponseDto)> GetCommand(int receiverId, string hostName, string brokerid, CancellationToken cancellationToken = default)
        {
            if (IsEnabled)
            {
                // The host name and broker id are placed in the query string. The request service
                // returns a tuple whose first item is the success flag and whose second is the
                // deserialized body.
                var commandResponse = await _httpRequestService.GetAsync<CommandResponseDto>(receiverId, $"{"api/v2/cloudbroker/commands"}?host={hostName}&brokerId={brokerid}", cancellationToken);
                // On failure the DTO is dropped and null is returned. For example, a request
                // service result of (false, partialDto) yields (false, null).
                return commandResponse.Item1 ? (true, commandResponse.Item2) : (false, null);
            }
            else
            {
                _logger.LogWarning("Broker Hub connection check skipped as the broker hub connector is disabled.");
                // The disabled branch returns an empty DTO rather than null, unlike the failure
                // branch, so callers must test the bool before using the second item.
                return (false,new CommandResponseDto());
            }

        }
        /// <summary>
        /// Sends a PATCH request to the BrokerHub asynchronously to update command results.
        /// </summary>
        /// <param name="receiverId">The ID of the Broker Hub receiver.</param>
        /// <param name="cloudBrokerAgentCommandResponse">The command response to be sent in the PATCH request.</param>
        /// <param name="compress">Optional flag indicating whether the request data should be compressed. Default is false.</param>
        /// <param name="cancellationToken">Optional cancellation token for the asynchronous operation.</param>
        public async Task SendCommandResultRequestAsync(int receiverId, CloudBrokerAgentCommandResponse cloudBrokerAgentCommandResponse, bool compress = false, CancellationToken cancellationToken = default)
        {
            // The try covers the whole send. Any exception from the request service, including one
            // caused by cancellation, ends in the buffering path below instead of reaching the
            // caller.
            try
            {
                if (IsEnabled)
                {
                    //Validate if Broker Hub Receiver exists
                    if (_persistorService.IsBrokerHubReceiverPresentById(receiverId))
                    {
                        // The flag chooses only the transport variant: PatchAsync or
                        // PatchWithoutCompressAsync, with the same receiver, path and body. If the
                        // receiver is not stored, nothing is sent and nothing is buffered.
                        if (compress)
                        {
                            await _httpRequestService.PatchAsync<CloudBrokerAgentCommandResponse>(receiverId, $"api/v2/cloudbroker/commands", cloudBrokerAgentCommandResponse, cancellationToken);
                        }
                        else
                        {
                            await _httpRequestService.PatchWithoutCompressAsync<CloudBrokerAgentCommandResponse>(receiverId, $"api/v2/cloudbroker/commands", cloudBrokerAgentCommandResponse, cancellationToken);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // The buffered copy serializes the response with System.Text.Json. It records the
                // runtime type's assembly-qualified name, so a derived instance keeps its real
                // type, falling back to the declared type's name only when that is null. It is
                // tagged PATCH to match the original call.
                _logger.LogError(ex, "Failed to send command result to receiver {ReceiverId}. Adding to buffer.", receiverId);

                // Create buffer message
                var message = new BufferMessage
                {
                    Message = JsonSerializer.Serialize(cloudBrokerAgentCommandResponse),
                    ReceiverId = receiverId,
                    MessageTypeName = cloudBrokerAgentCommandResponse.GetType().AssemblyQualifiedName ?? typeof(CloudBrokerAgentCommandResponse).AssemblyQualifiedName,
                    HttpMethodType = HttpMethodType.PATCH
                };

                // Add to buffer
                _receiverBufferService.AddMessage(message);
                // After buffering, the method returns normally, so the caller sees the same
                // outcome as a successful send.
                _logger.LogInformation("Command result for receiver {ReceiverId} added to buffer", receiverId);
            }
        }




        /// <summary>
        /// Downloads the latest MSI installer version from the specified receiver.
        /// </summary>
        /// <param name="receiverId">The ID of the Broker Hub receiver.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>An IFormFile containing the MSI installer.</returns>
        public async Task<IFormFile> UploadNewMsiInstallerVersion(int receiverId, CancellationToken cancellationToken = default)
        {
            // Unlike the send methods, this try only logs and rethrows, so failures reach the
            // caller and nothing is buffered.
            try
            {
                // A disabled connector and an unknown receiver share one early exit, and both
                // yield null rather than an exception.
                if (!IsEnabled || !_persistorService.IsBrokerHubReceiverPresentById(receiverId))
                {
                    _logger.LogWarning("Upload MSI skipped. Connector disabled or receiver {ReceiverId} not found.", receiverId);
                    // Null signals "no installer" to the caller, who must check for it before
                    // reading the file.
                    return null;
                }

                // Fetches the installer from the receiver through the request service, which
                // returns a success flag, the bytes, and the file name and content type to use.
                var (isSuccess, msiBytes, fileName, contentType) = await _httpRequestService.GetFileAsync(
                        receiverId,
                        $"api/v2/cloudbrokerupdater/installer",
                        cancellationToken);

                // An unsuccessful fetch and a zero-length body are treated the same way, so a
                // zero-byte installer is never handed on.
                if (!isSuccess || msiBytes.Length == 0)
                {
                    _logger.LogWarning("Installer file not found or empty for receiver {ReceiverId}.", receiverId);
                    return null;
                }

                // Build IFormFile
                var stream = new MemoryStream(msiBytes);

                // Wraps the bytes as form field "file", spanning from offset 0 to the stream
                // length. A blank file name becomes "installer.msi" and a blank content type
                // becomes "application/octet-stream". For example, bytes received with file name
                // "" and content type null produce installer.msi with application/octet-stream.
                return new FormFile(stream, 0, stream.Length, "file", string.IsNullOrWhiteSpace(fileName) ? "installer.msi" : fileName)
                {
                    Headers = new HeaderDictionary(),
                    ContentType = string.IsNullOrWhiteSpace(contentType) ? "application/octet-stream" : contentType
                };
            }
            catch (Exception ex)
            {
                // The error is logged here and then rethrown unchanged, which preserves the
                // original stack trace for the caller.
                _logger.LogError(ex, "Failed to upload MSI installer to receiver {ReceiverId}.", receiverId);
                // Rethrowing means the caller must handle this failure, whereas failed
                // configuration and command result sends are buffered instead.
                throw;
            }
        }


        /// <summary>
        ///  Send Configuration Request
        /// </summary>
        /// <param name="receiverId">Receiver ID</param>
        /// <param name="brokerConfigurationRequest">Broker Configuration Request</param>
        /// <param name="compress">Indicates whether to compress the data</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns></returns>
        public async Task SendConfigurationRequestAsync(int receiverId, CloudBrokerAgentConfigurationRequest brokerConfigurationRequest, bool compress = false, CancellationToken cancellationToken = default)
        {
            // Same shape as the command result send: exceptions are caught and buffered, and a
            // missing or disabled receiver is skipped silently.
            try
            {
                // The enabled check comes before the persistence lookup, so a disabled connector
                // never queries the receiver store.
                if (IsEnabled)
                {
                    //Validate if Broker Hub Receiver exists
                    if (_persistorService.IsBrokerHubReceiverPresentById(receiverId))
                    {
                        // Both variants post the configuration request to the same configuration
                        // path; only compression differs.
                        if (compress)
                        {
                            await _httpRequestService.PostAsync<CloudBrokerAgentConfigurationRequest>(receiverId, $"api/v2/cloudbroker/configuration", brokerConfigurationRequest, cancellationToken);
                        }
                        else
                        {
                            await _httpRequestService.PostWithoutCompressAsync<CloudBrokerAgentConfigurationRequest>(receiverId, $"api/v2/cloudbroker/configuration", brokerConfigurationRequest, cancellationToken);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // The buffered copy is tagged POST, matching the verb of the failed call, so it
                // differs from the command result buffering, which records PATCH.
                _logger.LogError(ex, "Failed to send configuration request to receiver {ReceiverId}. Adding to buffer.", receiverId);

                // Create buffer message
                var message = new BufferMessage
                {
                    Message = JsonSerializer.Serialize(brokerConfigurationRequest),
                    ReceiverId = receiverId,
                    MessageTypeName = brokerConfigurationRequest.GetType().AssemblyQualifiedName ?? typeof(CloudBrokerAgentConfigurationRequest).AssemblyQualifiedName,
                    HttpMethodType = HttpMethodType.POST
                };

                // Add to buffer
                _receiverBufferService.AddMessage(message);
                // The method completes normally after buffering, so callers cannot tell from the
                // task whether the configuration reached the receiver.
                _logger.LogInformation("Configuration request for receiver {ReceiverId} added to buffer", receiverId);
            }
        }

        /// <summary>
        /// Send Composite Request
        /// </summary>
        /// <param name="brokerCompositeMessage">Broker Composite Message</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns></returns>
        public async Task SendCompositeRequestAsync(CloudBrokerAgentCompositeMessage brokerCompositeMessage, bool compress = false, CancellationToken cancellationToken = default)
        {
            // Starts one send per stored receiver and awaits all of them together. An empty
            // receiver list completes at once with nothing sent. Each lambda catches its own
            // exceptions, so one receiver's failure neither cancels nor faults the others. Only an
            // exception from reading the receiver list escapes. No enabled or presence check is
            // made here.
            await Task.WhenAll(_persistorService.GetBrokerHubReceivers().Select(x => x.Id).Select(async receiverId =>
            {
                try
                {
                    // The same compress flag applies to every receiver in this broadcast.
                    if (compress)
                    {
                        await _httpRequestService.PostAsync<CloudBrokerAgentCompositeMessage>(receiverId, $"api/v2/cloudbroker/composite", brokerCompositeMessage, cancellationToken);
                    }
                    else
                    {
                        await _httpRequestService.PostWithoutCompressAsync<CloudBrokerAgentCompositeMessage>(receiverId, $"api/v2/cloudbroker/composite", brokerCompositeMessage, cancellationToken);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Only the failing receiver gets a buffered copy. Receivers that succeeded are
                    // not re-sent when the message is later buffered.
                    _logger.LogError(ex, "Failed to send composite request to receiver {ReceiverId}. Adding to buffer.", receiverId);

                    // Create buffer message
                    var message = new BufferMessage
                    {
                        Message = JsonSerializer.Serialize(brokerCompositeMessage),
                        ReceiverId = receiverId,
                        MessageTypeName = brokerCompositeMessage.GetType().AssemblyQualifiedName ?? typeof(CloudBrokerAgentCompositeMessage).AssemblyQualifiedName,
                        HttpMethodType = HttpMethodType.POST
                    };

                    // Add to buffer
                    _receiverBufferService.AddMessage(message);
                    // With three receivers where one fails, two deliveries succeed and one message
                    // is buffered for the failing receiver id.
                    _logger.LogInformation("Composite request for receiver {ReceiverId} added to buffer", receiverId);
                }
            }));
        }

        /// <summary>
        /// Sends AI usage batch to all Broker Hub receivers
        /// </summary>
        /// <param name="batchRequest">The batch request containing token, file name, and logs</param>
        /// <param name="compress">Whether to compress the data</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Task</returns>
        public async Task SendAIUsageBatchRequestAsync(AIProxyUsageBatchRequest batchRequest, bool compress = false, CancellationToken cancellationToken = default)
        {
            // Same per-receiver fan-out as the composite send, but it posts to the v3 AI proxy
            // usage path rather than the v2 cloudbroker paths.
            await Task.WhenAll(_persistorService.GetBrokerHubReceivers().Select(x => x.Id).Select(async receiverId =>
            {
                try
                {
                    if (compress)
                    {
                        // Each receiver gets the same batch instance; the request service is
                        // responsible for serializing it per call.
                        await _httpRequestService.PostAsync<AIProxyUsageBatchRequest>(
                            receiverId, $"api/v3/aiproxy/usage", batchRequest, cancellationToken);
                    }
                    else
                    {
                        await _httpRequestService.PostWithoutCompressAsync<AIProxyUsageBatchRequest>(
                            receiverId, $"api/v3/aiproxy/usage", batchRequest, cancellationToken);
                    }
                }
                catch (Exception ex)
                {
                    // The whole batch is buffered for this receiver, so a retry resends every
                    // entry in the batch, not just part of it.
                    _logger.LogError(ex, "Failed to send AI usage batch to receiver {ReceiverId}. Adding to buffer.", receiverId);

                    // Create buffer message
                    var message = new BufferMessage
                    {
                        Message = JsonSerializer.Serialize(batchRequest),
                        ReceiverId = receiverId,
                        MessageTypeName = batchRequest.GetType().AssemblyQualifiedName ?? typeof(AIProxyUsageBatchRequest).AssemblyQualifiedName,
                        HttpMethodType = HttpMethodType.POST
                    };

                    // Add to buffer
                    _receiverBufferService.AddMessage(message);
                    // Several receivers failing produce several independent buffer entries, each
                    // holding its own serialized copy of the batch.
                    _logger.LogInformation("AI usage batch for receiver {ReceiverId} added to buffer", receiverId);
                }
            }));
        }

        /// <summary>
        /// Send LAC Request
        /// </summary>
        /// <param name="cloudBrokerAgentLACMessage">LAC Message</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns></returns>
        public async Task SendLACRequestAsync(CloudBrokerAgentLACMessage cloudBrokerAgentLACMessage,bool compress = false, CancellationToken cancellationToken = default)
        {
            // Broadcasts the LAC message to every stored receiver in parallel, with isolated
            // failures as in the other broadcast methods.
            await Task.WhenAll(_persistorService.GetBrokerHubReceivers().Select(x => x.Id).Select(async receiverId =>
            {
                try
                {
                    if (compress)
                    {
                        // Posts to the LAC path. Apart from compression, both branches pass
                        // identical arguments.
                        await _httpRequestService.PostAsync<CloudBrokerAgentLACMessage>(receiverId, $"api/v2/cloudbroker/lac", cloudBrokerAgentLACMessage, cancellationToken);
                    }
                    else
                    {
                        await _httpRequestService.PostWithoutCompressAsync<CloudBrokerAgentLACMessage>(receiverId, $"api/v2/cloudbroker/lac", cloudBrokerAgentLACMessage, cancellationToken);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Failure handling mirrors the composite send: the error is logged and a POST
                    // buffer message is built for this receiver only.
                    _logger.LogError(ex, "Failed to send LAC request to receiver {ReceiverId}. Adding to buffer.", receiverId);
                    
                    // Create buffer message
                    var message = new BufferMessage
                    {
                        Message = JsonSerializer.Serialize(cloudBrokerAgentLACMessage),
                        ReceiverId = receiverId,
                        MessageTypeName = cloudBrokerAgentLACMessage.GetType().AssemblyQualifiedName ?? typeof(CloudBrokerAgentLACMessage).AssemblyQualifiedName,
                        HttpMethodType = HttpMethodType.POST
                    };
                    
                    // Add to buffer
                    _receiverBufferService.AddMessage(message);
                    // Returning normally after buffering keeps Task.WhenAll from faulting because
                    // of one unreachable receiver.
                    _logger.LogInformation("LAC request for receiver {ReceiverId} added to buffer", receiverId);
                }
            }));
        }

        /// <summary>
        /// Send Alert Request
        /// </summary>
        /// <param name="cloudBrokerAgentAlertMessage">Alert Message</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns></returns>
        public async Task SendAlertRequestAsync(CloudBrokerAgentAlertMessage<SAASAgentAlert> cloudBrokerAgentAlertMessage, bool compress = false, CancellationToken cancellationToken = default)
        {
            // Broadcasts alerts to every stored receiver in parallel; each receiver's failure is
            // caught inside its own lambda.
            await Task.WhenAll(_persistorService.GetBrokerHubReceivers().Select(x => x.Id).Select(async receiverId =>
            {
                try
                {
                    if (compress)
                    {
                        // The generic argument is the closed alert type carrying SAASAgentAlert,
                        // so the request service serializes the full alert payload.
                        await _httpRequestService.PostAsync<CloudBrokerAgentAlertMessage<SAASAgentAlert>>(receiverId, $"api/v2/cloudbroker/alert", cloudBrokerAgentAlertMessage, cancellationToken);
                    }
                    else
                    {
                        await _httpRequestService.PostWithoutCompressAsync<CloudBrokerAgentAlertMessage<SAASAgentAlert>>(receiverId, $"api/v2/cloudbroker/alert", cloudBrokerAgentAlertMessage, cancellationToken);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Alerts that fail are only logged. No BufferMessage is created, so the alert
                    // is not kept for that receiver.
                    _logger.LogError(ex, "Failed to send Alert request to receiver {ReceiverId}. Adding to buffer.", receiverId);
                }
            }));
        }

        /// <summary>
        /// Send UsageReport Request
        /// </summary>
        /// <param name="cloudBrokerAgentUsageReportMessage">UsageReport Message</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns></returns>
        public async Task SendUsageReportRequestAsync(BrokerUsageReportMessage cloudBrokerAgentUsageReportMessage, bool compress = false, CancellationToken cancellationToken = default)
        {
            // Broadcasts the usage report to all stored receivers in parallel, with per-receiver
            // error isolation.
            await Task.WhenAll(_persistorService.GetBrokerHubReceivers().Select(x => x.Id).Select(async receiverId =>
            {
                try
                {
                    if (compress)
                    {
                        // Posts to the usage report path. The compress flag is the only difference
                        // between the two branches.
                        await _httpRequestService.PostAsync<BrokerUsageReportMessage>(receiverId, $"api/v2/cloudbroker/usagereport", cloudBrokerAgentUsageReportMessage, cancellationToken);
                    }
                    else
                    {
                        await _httpRequestService.PostWithoutCompressAsync<BrokerUsageReportMessage>(receiverId, $"api/v2/cloudbroker/usagereport", cloudBrokerAgentUsageReportMessage, cancellationToken);
                    }
                    
                }
                catch (Exception ex)
                {
                    // The buffered copy records the report's runtime type name and the POST verb,
                    // so it can be deserialized and re-posted to this receiver.
                    _logger.LogError(ex, "Failed to send UsageReport request to receiver {ReceiverId}. Adding to buffer.", receiverId);
                    
                    // Create buffer message
                    var message = new BufferMessage
                    {
                        Message = JsonSerializer.Serialize(cloudBrokerAgentUsageReportMessage),
                        ReceiverId = receiverId,
                        MessageTypeName = cloudBrokerAgentUsageReportMessage.GetType().AssemblyQualifiedName ?? typeof(BrokerUsageReportMessage).AssemblyQualifiedName,
                        HttpMethodType = HttpMethodType.POST
                    };
                    
                    // Add to buffer
                    _receiverBufferService.AddMessage(message);
                    // Every failing receiver gets its own buffer entry, so the buffer may hold the
                    // same report several times under different receiver ids.
                    _logger.LogInformation("UsageReport request for receiver {ReceiverId} added to buffer", receiverId);
                }
            }));
        }

        /// <summary>
        /// Turns a stored receiver id into a DTO so the id and DTO overloads share a single check
        /// implementation.
        /// </summary>
        private async Task<bool> GetCheckConnectionById(string methodPath, int receiverId, CancellationToken cancellationToken = default)
        {
            //get broker hub receiver by id
            var brokerHubReceiver = _persistorService.GetBrokerHubReceiverById(receiverId);
            //map brokerhub receiver to brokerhub receiver dto
            var brokerhubReceiver = _mapper.Map<BrokerHubReceiverDto>(brokerHubReceiver);

            // If the mapping produces null, reading Location in the DTO check throws inside its
            // try, and the result is false.
            return await GetCheckConnectionByDto(methodPath, brokerhubReceiver, cancellationToken);
        }

        /// <summary>
        /// Returns true only for a success status; every other outcome returns false, including a
        /// missing Location, a non-success status, or any exception.
        /// </summary>
        private async Task<bool> GetCheckConnectionByDto( string methodPath, BrokerHubReceiverDto brokerhubReceiver, CancellationToken cancellationToken = default)
        {
            try
            {
                
                // A receiver with no Location skips the request entirely and falls through to the
                // final false.
                if (brokerhubReceiver.Location != null)
                {
                    // Null or empty client credentials are replaced with string.Empty, so the
                    // token request never carries null for them.
                    var _tokenRequest = new TokenRequestDto(
                        !String.IsNullOrEmpty(brokerhubReceiver.ClientId) ? brokerhubReceiver.ClientId : string.Empty,
                        !String.IsNullOrEmpty(brokerhubReceiver.ClientSecret) ? brokerhubReceiver.ClientSecret : string.Empty,
                        string.Empty, brokerhubReceiver.Location, brokerhubReceiver.RequestTimeoutSeconds
                    );

                    // The base path is computed from the token request before the token call, so
                    // both rely on the same receiver settings.
                    var serverPath = GetServerPath(_tokenRequest);

                    // The token call happens inside the try, so a failure to authenticate becomes
                    // a false result rather than an exception.
                    var tokenResponse = await _authenticationProviderService.GetAccessTokenAsync(_tokenRequest,cancellationToken);

                    // The normalized base path ends in "/" and methodPath has no leading slash.
                    // For example, base "hub/root" becomes "hub/root/api/v1/config/security-test".
                    var requestPath = $"{serverPath}{methodPath}";
                    using var request = new HttpRequestMessage(HttpMethod.Get, requestPath);
                    // With an empty or missing token, the GET is still sent without an
                    // Authorization header, and the receiver's status code decides the result.
                    if (!String.IsNullOrEmpty(tokenResponse?.AccessToken))
                    {
                        // The bearer header is set on this request only, so parallel checks
                        // against different receivers each keep their own token.
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokenResponse.AccessToken);
                    }
                    // An empty base path leaves a relative URI. HttpClient resolves it against its
                    // base address, and with no base address the send throws, which the catch
                    // turns into false.
                    var response = await _httpClient.SendAsync(request, cancellationToken);

                    // Any 2xx status counts as a successful connection; the response body is not
                    // read.
                    if (response.IsSuccessStatusCode)
                    {
                        _logger.LogInformation("Broker Hub connection check successful for {Location}. ClientId: {ClientId}", brokerhubReceiver.Location, brokerhubReceiver.ClientId);
                        return true;
                    }
                    else
                    {
                        // The status code is logged so that authentication failures and missing
                        // endpoints can be told apart in the logs, even though both return false.
                        _logger.LogError("Broker Hub connection check failed for {Location}. ClientId: {ClientId}. Status Code: {StatusCode}", brokerhubReceiver.Location, brokerhubReceiver.ClientId, response.StatusCode);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The null-conditional reads keep this log call from throwing when the DTO itself
                // was null.
                _logger.LogError(ex, "Error sending request to Server for {Location}. ClientId: {ClientId}", brokerhubReceiver?.Location, brokerhubReceiver?.ClientId);
                return false;
            }
            // Reached only when Location is null, because every path inside the Location branch
            // returns.
            return false;
        }

        /// <summary>
        /// Guarantees a trailing slash so a relative method path can be appended directly. For
        /// example, "root" becomes "root/" and "root/" stays as it is.
        /// </summary>
        private string NormalizeBasePath(string path)
        {
            // This method assumes a non-null path; GetServerPath filters out null and empty values
            // before calling it.
            if (!path.EndsWith('/'))
            {
                return path + "/";
            }
            return path;
        }

        /// <summary>
        /// Derives the request base from the token request's URL rather than from the DTO directly.
        /// </summary>
        private string GetServerPath(TokenRequestDto tokenRequest)
        {
            // A null or empty URL yields an empty base, so the final request path is only the
            // relative method path.
            if (string.IsNullOrEmpty(tokenRequest.URL)) return string.Empty;

            // Any non-empty URL is returned with exactly one trailing slash added when missing;
            // the method does not check the URL's format.
            return NormalizeBasePath(tokenRequest.URL);
        }
    }
}
