/*
 * Loads a stored credential by numeric id, maps it to an external DTO with AutoMapper, and
 * attaches the single sign-on options for that credential's plugin type. The query record carries
 * only the id. Handle runs synchronously and wraps its result in a completed task. The SSO option
 * list is built by the private helper from the mapped plugin type, so the mapping must fill
 * PluginType before the helper runs.
 */
using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries
{
    public record GetCredentialDataByIdQuery(int Id) : IRequest<ExternalCredentialsDto>;

    public class GetCredentialDataByIdHandler : IRequestHandler<GetCredentialDataByIdQuery, ExternalCredentialsDto>
    {
        private IPersistorService _persistorService;
        private IMapper _mapper;

        #region ctor

        public GetCredentialDataByIdHandler(IPersistorService persistorService, IMapper mapper)
        {
            _persistorService = persistorService;
            _mapper = mapper;
        }

        #endregion ctor

        public Task<ExternalCredentialsDto> Handle(GetCredentialDataByIdQuery request, CancellationToken cancellationToken)
        {
            // GetCredentialById is used as a synchronous call here; if it returns null, the
            // mapper result and the line after it decide the outcome.
            Credential credential = _persistorService.GetCredentialById(request.Id);

            ExternalCredentialsDto result = _mapper.Map<ExternalCredentialsDto>(credential);
            // The SSO list is attached only when mapping produced a DTO, so a null result reaches
            // the caller as is, without an options object.
            if (result != null)
            {
                result.SSODorpDownDto = GetSSODorpDown(result.PluginType);
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Non-SSO plugins and SSO plugins without a case below both get an empty list rather than
        /// null, so callers can bind it directly. Only AutodeskCloud asks its auth factory for the
        /// methods, on every call.
        /// </summary>
        private static SSODorpDownDto GetSSODorpDown(PluginType pluginType)
        {

            if (!pluginType.IsSSOAvailable())
            {
                return new SSODorpDownDto()
                {
                    Options = []
                };
            }

            switch (pluginType)
            {
                case PluginType.AutodeskCloud:
                    {
                        return new SSODorpDownDto()
                        {
                            Options = AutodeskAuthFactory.GetAvailableAuthMethods()
                        };
                    }
                default:
                    {
                        return new SSODorpDownDto()
                        {
                            Options = []
                        };
                    }
            }
        }
    }
}
