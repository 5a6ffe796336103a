/*
 * Lists every plugin type that has no stored credential yet. Handle projects each PluginType enum
 * value through the plugin extension methods into an anonymous record, wraps it in
 * PluginDetailedWithKey and sorts by plugin name. It then drops entries whose Key matches the
 * PluginType of any credential returned by the persistor, and copies the rest into
 * PluginDetailedDto with isrelease set to true. The whole chain is lazy until the Any check and
 * the loop run it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
namespace BravaTia.CloudBrokerAgent.Application.GenericsRequets.Queries
{
	public record GetPluginsDetailsEnumExceptAlreadyPresentQuery : IRequest<List<PluginDetailedDto>>;
	
	public class GetPluginsDetailsEnumExceptAlreadyPresentHandler : IRequestHandler<GetPluginsDetailsEnumExceptAlreadyPresentQuery, List<PluginDetailedDto>>
	{
		private readonly IPersistorService _persistorService;

		public GetPluginsDetailsEnumExceptAlreadyPresentHandler(IPersistorService persistorService)
		{
			_persistorService = persistorService;
		}

		public Task<List<PluginDetailedDto>> Handle(GetPluginsDetailsEnumExceptAlreadyPresentQuery request, CancellationToken cancellationToken)
		{
			var result = new List<PluginDetailedDto>();

			// Both LAC flags come from IsLACAvailable and both local storage flags from
			// IsLocalStorageAllowed, so each pair always holds the same value. Only Platform_LSF
			// with SSO available gets auth options from AutodeskAuthFactory; every other type gets
			// an empty option array, and SSOState starts as an empty string.
			var pluginsEnum = ((Plugins.BaseModels.Enums.PluginType[])Enum.GetValues(typeof(Plugins.BaseModels.Enums.PluginType)))
											.Select(item => new
											{
												PluginName = item.GetPluginName(),

												pluginKey = item.ToString(),

												
												LACEnabled = item.IsLACAvailable(),

												LACAvailable = item.IsLACAvailable(),

												LocalStorageAvailable = item.IsLocalStorageAllowed(),

												LocalStorageEnabled = item.IsLocalStorageAllowed(),

												IsListedTentantsType = item.IsListedTenantsType(),

												IsAccountUrlStore = item.IsAccountUrlAvailable(),

												SSOAvailable = item.IsSSOAvailable(),

												SSOState = string.Empty,

												PluginUrl = item.GetPluginURL(),

												IsCredentialStore = item.IsProtectedCredentialAvailable(),

												PluginType = (int)item,

												SampleRateOptions = item.GetJobDetails().SampleRateOptions,

												SSODropDownDTO = item.IsSSOAvailable() 
													? (item == Plugins.BaseModels.Enums.PluginType.Platform_LSF
														? new SSODorpDownDto { Options = Plugins.Plugins.AutodeskCloud.Auth.AutodeskAuthFactory.GetAvailableAuthMethods() }
														: new SSODorpDownDto { Options = Array.Empty<Tuple<string, string>>() })
													: new SSODorpDownDto { Options = Array.Empty<Tuple<string, string>>() }

											});


			// OrderBy sorts by PluginName; IsListedTentantsType and PluginType are carried into
			// the wrapper here but are not copied into the DTO below.
			var pluginsEnumWithKeys = pluginsEnum.Select(x => new PluginDetailedWithKey(x.PluginName, x.pluginKey, x.LACEnabled, x.LACAvailable,
										 x.LocalStorageAvailable, x.LocalStorageEnabled, x.IsListedTentantsType, x.IsAccountUrlStore, x.SSOAvailable, x.SSOState ,x.PluginUrl, x.IsCredentialStore,
										 x.PluginType,
										 x.SampleRateOptions,
										 x.SSODropDownDTO

										  )).OrderBy(x=>x.PluginName);



			// we are getting all the credentials

			var alreadyPresent = _persistorService.GetAllCredentials();


			// checking if the values already present, if yes skiping the record and returning the rest

			var plugins = pluginsEnumWithKeys.Where(x => !alreadyPresent.Exists(y => y.PluginType == x.Key));



			// The credentials are fetched once above, but the filtered sequence is lazy: Any and
			// the loop each re-run the projection, the sort and the Exists check over that list.
			if (plugins.Any())

			{
				foreach (var item in plugins)
				{
					// If every plugin type already has a credential, nothing is added and an empty
					// list is returned.
					result.Add(new PluginDetailedDto(item.PluginName, 
										   item.PluginKey, 
										   item.LACEnabled,
										   item.LACAvailable,
										   item.LocalStorageAvailable,
										   item.LocalStorageEnabled,
										   item.IsAccountUrlStore,
										   item.SSOAvailable,
										   item.SSO,
										   item.PluginUrl, 
										   isrelease:true,
										   item.IsCredentialStore,
										   item.SampleRateOptions,
										   item.SSODorpDownDto
										  ));
				}

				
			}

			return Task.FromResult(result);
		}
	}
}
