/*
 * Handles a user's request to have a license released: it turns the request into a
 * push-notification payload, sends it as a UI notification for the current customer id, and
 * records the requestor's username in a cache of release requests. All three steps sit in one try
 * block, so a failure at any step skips the later ones and returns a 500 carrying the exception
 * message.
 */
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using System.Net;

namespace BravaTia.EUS.Services;

public class DashboardService : IDashboardService
{
    private readonly ILogger _logger;
    private readonly IAuthenticationProvider _authenticationProvider;
    private readonly IPushNotificationService _pushNotificationService;
    private readonly IPushNotificationPayloadService _pushNotificationPayloadService;
    private readonly IReleaseLicenseRequestsDataService _releaseLicenseRequestsDataService;

    public DashboardService(ILogger logger, IAuthenticationProvider authenticationProvider, 
        IPushNotificationService pushNotificationService, IPushNotificationPayloadService pushNotificationPayloadService,
        IReleaseLicenseRequestsDataService releaseLicenseRequestsDataService)
    {
        _logger = logger;
        _authenticationProvider = authenticationProvider;
        _pushNotificationService = pushNotificationService;
        _pushNotificationPayloadService = pushNotificationPayloadService;
        _releaseLicenseRequestsDataService = releaseLicenseRequestsDataService;
    }

    public async Task<ServiceResult<string>> RequestLicenseRelease(ReleaseLicenseRequest releaseLicenseRequest)
    {
        try
        {
            var payload = _pushNotificationPayloadService.GetLicenseReleaseNotificationPayload(releaseLicenseRequest);
            await _pushNotificationService.ProcessUINotification(payload, _authenticationProvider.CustomerId);
            // Recorded only after the notification was sent, so a failed send leaves no cache
            // entry for the requestor.
            await _releaseLicenseRequestsDataService.AddToCache(releaseLicenseRequest.RequestorUsername);

            // Success carries an empty string with 204, as there is no body to return.
            return ServiceResult<string>.Create().SuccessResult(string.Empty, HttpStatusCode.NoContent);
        }
        catch (Exception ex)
        {
            // The whole exception, not only its message, goes to the log together with the
            // customer id.
            var errorMessage = $"Failed to create push notification payload for request license release notification. " +
                               $"CustomerId: {_authenticationProvider.CustomerId}, Error: {ex}";
            _logger.Error(FunctionalPart.LicenseApprovals, errorMessage);
            return ServiceResult<string>.Create().FailResult(ex.Message, HttpStatusCode.InternalServerError);
        }
    }
}
