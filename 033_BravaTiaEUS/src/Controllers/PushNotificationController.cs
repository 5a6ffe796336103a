/*
 * Lets clients manage web push subscriptions: store one, discard by username, check whether a user
 * is registered for a browser type, and ask whether push notifications are in use. The first three
 * actions log under the PushNotifications functional part, then await IPushNotificationService.
 * Storing and discarding answer 204 No Content, and the check answers 200 with a boolean. The last
 * action reads a static flag on PushNotificationService and calls no injected service.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.EUS.Utils;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.PushNotifications.Service.Models;
using BravaTia.PushNotifications.Service.Services;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Notifications;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace BravaTia.EUS.Controllers
{
    /// <summary>
    /// [ApiController] turns on automatic model validation and binding-source inference for these
    /// actions, and [Authorize] requires an authenticated caller.
    /// </summary>
    [ApiController]
    [Route("api/v{v:apiVersion}/PushNotification")]
    [ApiVersion("1.0")]
    [Authorize]
    public class PushNotificationController : ControllerBase
    {
        private readonly IPushNotificationService _pushNotificationService;
        private readonly ILogger _logger;
        private readonly ISocketNotificationsHubMethods _socketNotificationsHubMethods;

        public PushNotificationController(IPushNotificationService pushNotificationService, ILogger logger, ISocketNotificationsHubMethods socketNotificationsHubMethods)
        {
            _pushNotificationService = pushNotificationService;
            _logger = logger;
            _socketNotificationsHubMethods = socketNotificationsHubMethods;
        }

        [HttpPost("subscribe")]
        [ProducesResponseType(Status204NoContent)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        public async Task<IActionResult> StoreSubscription([FromBody, Required] PushSubscriptionApiModel subscription)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotifications,
                $"RECEIVED: StoreSubscription, username: {subscription.Username}, browser type: {Enum.GetName(typeof(BrowserType), subscription.BrowserType)}");
            // The whole subscription model from the body is passed on, while only its username and
            // browser type are logged.
            await _pushNotificationService.StoreSubscriptionAsync(subscription);
            return NoContent();
        }

        [HttpDelete("subscription")]
        [ProducesResponseType(Status204NoContent)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        public async Task<IActionResult> DiscardSubscription([FromBody] SubscriptionDeleteModel model)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotifications, $"RECEIVED: DiscardSubscription, username: {model.Username}");
            // The body is read only for its username, which is the only value passed to the
            // service.
            await _pushNotificationService.DiscardSubscriptionByUsername(model.Username);
            return NoContent();
        }

        [HttpGet("user-subscribed")]
        [ProducesResponseType(typeof(bool), Status200OK)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        public async Task<IActionResult> IsUserSubscribed([FromQuery(Name = "userName"), Required] string userName,
            [FromQuery(Name = "browserType"), Required] BrowserType browserType)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.PushNotifications, $"RECEIVED: IsUserSubscribed, username: {userName}, browser type: {browserType.GetEnumValueName()}");
            var isUserSubscribed = await _pushNotificationService.IsUserStoredForWebPushNotifications(userName, browserType);
            return Ok(isUserSubscribed);
        }

        [HttpGet("use-push-notifications")]
        [ProducesResponseType(typeof(bool), Status200OK)]
        public IActionResult ShouldSubscribeToPushNotifications()
        {
            // The value comes from a static property, so it is shared by all callers rather than
            // tied to this request; nothing is logged.
            return Ok(PushNotificationService.ShouldHandlePushNotifications);
        }
    }
}
