/*
 * Sends XML requests to the BravaTia server URL taken from configuration and keeps a login session
 * between calls. SendMessage attaches the cached session id, posts and parses the reply. On a
 * NoSession error it logs in once with decrypted configured credentials and resends the same
 * document. _sessionId is instance state written by Authenticate and read by SendMessage.
 * Transport and parse failures come back as ErrorResponse objects, while a blank URL returns null.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.BravaTia;
using Serilog;
using System.Xml.Linq;
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Models.Response;
using BravaTia.ExtPlatformService.Common.JalderenRestApi;

namespace BravaTia.ExtPlatformService.Common.JalderenApi
{
    public class BravaTiaServerMessenger : IBravaTiaServerMessenger
    {
        /// <summary>
        /// Null until the first successful Authenticate, then reused for every later request and
        /// replaced on each new login.
        /// </summary>
        private string _sessionId;
        private readonly IWritableOptions<ExtPlatformServiceConfig> _writableConfig;
        private readonly WebRequestHelper _helper;
        private readonly ICryptoService _cryptoService;

        public BravaTiaServerMessenger(IWritableOptions<ExtPlatformServiceConfig> writableConfig,
            WebRequestHelper helper, ICryptoService cryptoService)
        {
            _writableConfig = writableConfig;
            _helper = helper;
            _cryptoService = cryptoService;
            // Sets the key and IV on the injected crypto service before any use, because
            // Authenticate decrypts the configured user name and password with it.
            cryptoService.Key = EncryptKeys.Key;
            cryptoService.Iv = EncryptKeys.Iv;
            _cryptoService = cryptoService;
        }


        /// <summary>
        /// Returns null, not an ErrorResponse, when the URL is blank, so callers must handle null.
        /// </summary>
        public async Task<BaseResponse> SendMessage(XDocument request, bool refreshSession = false)
        {
            var jalderenServerUrl = _writableConfig.Value.GetJalderenUrl();
            if (string.IsNullOrWhiteSpace(jalderenServerUrl))
            {
                Log.ForContext<BravaTiaServerMessenger>().Error("BravaTia Server configuration value is empty. Ignoring Send request");
                return null;
            }

            try
            {
                // Before any login the request goes out without a SESSION element, and a NoSession
                // reply then triggers the login below.
                if (_sessionId != null)
                {
                    BravaTiaMessageHelper.AddSessionIdToMessage(request, _sessionId, refreshSession);
                }

                BaseResponse result;
                var response = await _helper.PostAsync(jalderenServerUrl, request);
                result = BravaTiaMessageHelper.ParseResponse(response);

                switch (result)
                {
                    case ErrorResponse err:
                    {
                        // Only NoSession leads to a retry, and only once: the second reply is
                        // parsed and returned whatever it contains. Other error types pass through
                        // unchanged. An exception thrown during login or the resend ends up in the
                        // catch below.
                        if (err.ErrorType == ErrorTypes.NoSession)
                        {
                            // retry
                            if (await Authenticate())
                            {
                                // Overwrites any SESSION element added on the first attempt, so
                                // the resend carries only the new id.
                                BravaTiaMessageHelper.AddSessionIdToMessage(request, _sessionId, refreshSession);
                                response = await _helper.PostAsync(jalderenServerUrl, request);
                                return BravaTiaMessageHelper.ParseResponse(response);
                            }
                            // Any failed login, whatever the cause, is reported to the caller as
                            // InvalidCredentials.
                            return new ErrorResponse { ErrorType = ErrorTypes.InvalidCredentials };
                        }

                        break;
                    }
                }
                return result;
            }

            catch (Exception ex)
            {
                Log.ForContext<BravaTiaServerMessenger>().Error(ex, "Error sending request to URL: {0}", jalderenServerUrl);
                // Transport errors and non-success HTTP statuses from the helper are all reported
                // as NoBravaTiaConnection.
                return new ErrorResponse { ErrorType = ErrorTypes.NoBravaTiaConnection };
            }
        }

        /// <summary>
        /// Wraps the serialized response in a ServiceNowEtlInvoke message and sends it. The
        /// returned result is ignored, and exceptions are logged, not rethrown.
        /// </summary>
        public async Task SendAlertToJalderen(BaseApiResponse response, string customerName = "")
        {
            var json = JsonConvert.SerializeObject(response);
            try
            {
                var jalderenRequest = BravaTiaMessageHelper.BuildEtlInvokeMessage(json, customerName);
                await SendMessage(jalderenRequest);
            }

            catch (Exception e)
            {
                Log.Error(e, "SendAlertToJalderen Error send request to JALDEREN. json=" + json);
            }
        }

        /// <summary>
        /// Decrypts the configured credentials and posts a UserAuthentication message, which
        /// carries no session. It stores the new id only when the reply parses as a session
        /// response; an error reply or any other reply type returns false.
        /// </summary>
        private async Task<bool> Authenticate()
        {
            var jalderenServerUrl = _writableConfig.Value.GetJalderenUrl();
            var userName = _cryptoService.Decrypt(_writableConfig.Value.JalderenApiUser);
            var password = _cryptoService.Decrypt(_writableConfig.Value.JalderenApiPassword);
            var request = BravaTiaMessageHelper.BuildUserAuthenticationMessage(userName, password);

            var response = await _helper.PostAsync(jalderenServerUrl, request);
            var result = BravaTiaMessageHelper.ParseResponse(response);
            switch (result)
            {
                case ErrorResponse err:
                    Log.ForContext<BravaTiaServerMessenger>().Error("Error authenticating user: {0}. Error message: {1}", userName, err.ErrorMessage);
                    return false;
                case SessionAuthenticationResponse session:
                    _sessionId = session.SessionId;
                    return true;
                default:
                    return false;
            }
        }
    }
}
