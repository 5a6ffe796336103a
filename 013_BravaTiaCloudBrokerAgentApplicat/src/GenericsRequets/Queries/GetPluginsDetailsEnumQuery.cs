/*
 * Lists every plugin type defined in the PluginType enum with its capabilities, sorted by plugin
 * name, with no filtering against stored credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers;
using BravaTia.CloudBrokerAgent.Helpers.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.GenericsRequets.Queries
{
	public record GetPluginsDetailsEnumQuery : IRequest<IEnumerable<PluginDetailedDto>>;
	
	/// <summary>
	/// Needs no injected dependencies because every value comes from the enum and its extension
	/// methods.
	/// </summary>
	public class GetPluginsDetailsEnumHandler : IRequestHandler<GetPluginsDetailsEnumQuery, IEnumerable<PluginDetailedDto>>
	{
		public Task<IEnumerable<PluginDetailedDto>> Handle(GetPluginsDetailsEnumQuery request, CancellationToken cancellationToken)
		{
			// Arguments follow the same positional order as the handler that excludes plugins
			// already present: the literal true fills the isrelease parameter, both LAC flags come
			// from IsLACAvailable, and only Platform_LSF with SSO available gets
			// AutodeskAuthFactory options. The returned sequence is lazy, so the extension methods
			// run when the caller enumerates it, and again on each enumeration.
			return Task.FromResult(((Plugins.BaseModels.Enums.PluginType[])Enum.GetValues(typeof(Plugins.BaseModels.Enums.PluginType)))
			.Select(item => new PluginDetailedDto(item.GetPluginName(),

												item.ToString(),


												item.IsLACAvailable(),

												item.IsLACAvailable(),

												item.IsLocalStorageAllowed(),

												item.IsLocalStorageAllowed(),

												item.IsAccountUrlAvailable(),

												item.IsSSOAvailable(),

												string.Empty,

												item.GetPluginURL(),
												true,
												item.IsProtectedCredentialAvailable(),
												
												item.GetJobDetails().SampleRateOptions,
												
												item.IsSSOAvailable() 
													? (item == Plugins.BaseModels.Enums.PluginType.Platform_LSF
														? new SSODorpDownDto { Options = Plugins.Plugins.AutodeskCloud.Auth.AutodeskAuthFactory.GetAvailableAuthMethods() }
														: new SSODorpDownDto { Options = Array.Empty<Tuple<string, string>>() })
													: new SSODorpDownDto { Options = Array.Empty<Tuple<string, string>>() }

											  )).OrderBy(x => x.PluginName).AsEnumerable());
		}
	}
}
