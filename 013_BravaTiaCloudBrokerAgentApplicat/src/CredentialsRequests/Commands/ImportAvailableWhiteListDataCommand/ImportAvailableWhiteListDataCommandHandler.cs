/*
 * Starts a whitelist import for one credential and returns its tenant-list record right away. The
 * handler looks up the credential and rejects plugin types that do not support tenant lists. It
 * then creates or updates the ListedTenantsData row with IsSynchronizationInProcess set to true.
 * Finally it schedules a one-time extraction job for that credential and the current tenant. The
 * job runs later, so the returned record reflects the state before extraction.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ImportAvailableWhiteListDataCommand;

public class ImportAvailableWhiteListDataCommandHandler : BaseCredentialsExtensions, IRequestHandler<ImportAvailableWhiteListDataCommand, ListedTenantsData>
{
	private readonly IPersistorService _persistorService;
	private readonly IPluginScanDataInquiryJob _pluginScanDataInquiryJob;
	private readonly IServiceRequestSettings _serviceRequest;

	public ImportAvailableWhiteListDataCommandHandler(
		IPersistorService persistorService,
		IServiceProvider serviceProvider,
		IMapper mapper,
		IOptions<PluginsSettings> pluginsSettings,
		IPluginScanDataInquiryJob pluginScanDataInquiryJob,
		IServiceRequestSettings serviceRequestSettings)
		: base(serviceProvider, mapper, pluginsSettings)
	{
		_persistorService = persistorService;
		_pluginScanDataInquiryJob = pluginScanDataInquiryJob;
		_serviceRequest = serviceRequestSettings;
	}

	public async Task<ListedTenantsData> Handle(ImportAvailableWhiteListDataCommand request, CancellationToken cancellationToken)
	{
		var credential = _persistorService.GetCredentialById(request.CredentialId)
		                 ?? throw new NotFoundException($"Credential with ID {request.CredentialId} not found.");
		
		// The stored plugin type is cast to the plugin enum without a range check, so the
		// IsListedTenantsType test below decides whether it is accepted.
		var type = (Plugins.BaseModels.Enums.PluginType)credential.PluginType;
		
		if (!type.IsListedTenantsType()) 
		{
			throw new NotImplementedException($"WhiteList is not available for plugin type {type}.");
		}

		var savedPriorData = _persistorService.GetListedTenantsDataByCredentialId(request.CredentialId);

		ListedTenantsData result;
		// With no earlier row, a new one starts with empty lists. With an earlier row, the lists
		// are kept and only the sync flag changes.
		if (savedPriorData is null)
		{
			result = new ListedTenantsData
			{
				CredentialId = request.CredentialId,
				IsSynchronizationInProcess = true,

				AvailableTenantData = new List<string>(),
				WhiteListedTenantData = new List<string>(),
			};

			_persistorService.AddListedTenantsData(result);
		}
		else
		{
			savedPriorData.IsSynchronizationInProcess = true;
			_persistorService.UpdateListedTenantsDataByCredentialId(request.CredentialId, savedPriorData);
			result = savedPriorData;
		}

		// The delay is PublishDelay read as seconds. For example, a PublishDelay of 5 schedules
		// the job 5 seconds from now.
		await _pluginScanDataInquiryJob.ScheduleOneTimeJobForSpecificConfigurationExtractionAsync(
			request.CredentialId,
			_serviceRequest.TenantId,
			type,
			TimeSpan.FromSeconds(PluginsSettings.PuppeteerOptions.PublishDelay)
		);

		// This is returned before the scheduled job runs, so a first import yields empty lists
		// while the flag is still true.
		return result;
	}
}
