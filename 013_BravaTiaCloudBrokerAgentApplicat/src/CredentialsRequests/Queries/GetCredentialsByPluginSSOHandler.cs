/*
 * Answers which single sign-on methods a plugin offers when the plugin is given by name instead of
 * by a stored credential. Handle parses the name into the PluginType enum, checks that SSO is
 * available for it, and returns a dropdown DTO in a completed task. The branching matches the
 * helper in the id-based credential handler: only AutodeskCloud yields real options.
 */
using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries
{
    public class GetCredentialsByPluginSSOHandler : IRequestHandler<GetCredentialsByPluginSSOQuery, SSODorpDownDto>
    {
        private readonly IServiceRequestSettings _serviceRequest;
        private readonly IPersistorService _persistorService;
        private readonly IMapper _mapper;

        #region ctor

        public GetCredentialsByPluginSSOHandler(IServiceRequestSettings serviceRequest,
            IPersistorService persistorService,
            IMapper mapper)
        {
            _serviceRequest = serviceRequest;
            _persistorService = persistorService;
            _mapper = mapper;
        }

        #endregion ctor

        public Task<SSODorpDownDto> Handle(GetCredentialsByPluginSSOQuery request, CancellationToken cancellationToken)
        {

            // Unknown plugin names and plugins without SSO get an empty option list rather than
            // null, so callers can bind the list without a null check.
            if (!request.Plugin.TryGetEnumBy(out PluginType pluginType) || !pluginType.IsSSOAvailable())
            {
                return Task.FromResult(new SSODorpDownDto()
                {
                    Options = []
                });
            }

            // Only AutodeskCloud gets options, fetched from its auth factory each time. Any other
            // SSO-capable type falls to the default and gets an empty list.
            switch (pluginType)
            {
                case PluginType.AutodeskCloud:
                    {
                        return Task.FromResult(new SSODorpDownDto()
                        {
                            Options = AutodeskAuthFactory.GetAvailableAuthMethods()
                        });
                    }
                default:
                    {
                        return Task.FromResult(new SSODorpDownDto()
                        {
                            Options = []
                        });
                    }
            }
        }
    }
}
