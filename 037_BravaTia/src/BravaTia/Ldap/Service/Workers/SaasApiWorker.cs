/*
 * Returns account ids from the SaaS service. It logs in with the service user credentials from the
 * app configuration, then uses the resulting token to request short account info with
 * OnlyLdapActive set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;

namespace BravaTia.Ldap.Service.Workers
{
	public class SaasApiWorker : BaseWorker, ISaasApiWorker
	{
		private readonly SaasService.SaasClient _saasClient;

		public SaasApiWorker(ILogger<SaasApiWorker> logger, ILdapServiceAppConfig appConfig, SaasService.SaasClient saasClient)
			: base(logger, appConfig)
		{
			_saasClient = saasClient;
		}

		public async Task<List<string>> GetCustomerNamesAsync()
		{
			try
			{
				var loginRequest = MakeLoginRequest();
				var loginResult = await _saasClient.SaasLogInAsync(loginRequest);
				// A login error is logged with its cause, description, details and recovery
				// strategy and then thrown as ApplicationException. The catch below logs it again
				// and rethrows, so every failure reaches the caller.
				if (loginResult.Error != null)
				{
					Logger.LogError($"Failed to login to user {loginRequest.Username} because {loginResult.Error.Cause}:{loginResult.Error.ShortDescription}:{loginResult.Error.Details}. recovery strategy {loginResult.Error.RecoveryStrategy}");
					throw new ApplicationException("Failed to login in saas as service saas user");
				}

				var getAccountsRequest = MakeGetAccountsRequests(loginResult.SaasToken);
				var response = await _saasClient.AccountGetShortInfoAsync(getAccountsRequest);

				// Only the AccountId of each returned entry is kept, in the order the service
				// returned them.
				return response.Data.Select(a => a.AccountId).ToList();
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "Failed to load saas accounts");
				throw;
			}
		}

		private static SaasService.GetAccountShortInfo MakeGetAccountsRequests(string token)
		{
			// The token from the login result authorizes this request, and OnlyLdapActive is
			// always set to true.
			return new SaasService.GetAccountShortInfo
			{
				SaasToken = token,
				OnlyLdapActive = true
			};
		}

		private SaasService.SaasLoginRequest MakeLoginRequest() 
		{
			return new SaasService.SaasLoginRequest
			{
				Username = AppConfig.SaasServiceUserLogin,
				Password = AppConfig.SaasServiceUserPassword
			};
		}
	}
}
