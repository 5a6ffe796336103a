/*
 * Checks that a stored credential can still connect through its plugin. The handler loads the
 * credential by Id and throws NotFoundException when none exists. It converts the credential with
 * the inherited GetCredentialObject and awaits the plugin's CheckConnectionAsync with the caller's
 * verification code. Any exception from the plugin reaches the MediatR caller unchanged.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.CheckCredentialsCommands.CheckCredentialsPluginByIdCommand;

public record CheckCredentialsPluginByIdCommand : IRequest
{
	/// <summary>
	/// System.Text.Json skips this property when reading a request body, so the Id has to be set in
	/// code after deserialization.
	/// </summary>
	[JsonIgnore]
	public int Id { get; set; }

	public string VerificationCode { get; set; }
}

public class CheckCredentialsPluginByIdHandler : BaseCredentialsExtensions, IRequestHandler<CheckCredentialsPluginByIdCommand>
{
	private readonly IServiceRequestSettings _serviceRequest;
	private readonly IPersistorService _persistorService;
	public CheckCredentialsPluginByIdHandler(
		IServiceProvider serviceProvider,
		IMapper mapper,
		IOptions<PluginsSettings> pluginsSettings,
		IPersistorService persistorService,
		IServiceRequestSettings serviceRequest) : base(serviceProvider, mapper, pluginsSettings)
	{
		_serviceRequest = serviceRequest;
		_persistorService = persistorService;
	}

	public async Task Handle(CheckCredentialsPluginByIdCommand request, CancellationToken cancellationToken)
	{

		var credential = _persistorService.GetCredentialById(request.Id);

		if (credential == null)
			throw new NotFoundException("credential");

		// The plugin instance used for the check comes from this converted object, not from the
		// stored entity.
		CredentialsConvertedDto credentialObject = GetCredentialObject(credential);

		try
		{
			await credentialObject.Plugin.CheckConnectionAsync(request.VerificationCode);
		}
		catch (Exception)
		{
			// A bare throw rethrows the same exception with its original stack trace, so this
			// catch leaves the outcome as it was.
			throw;
		}
	}
}
