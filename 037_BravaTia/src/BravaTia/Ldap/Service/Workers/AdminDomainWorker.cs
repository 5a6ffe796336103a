/*
 * Handles administration of LDAP domain records on top of the domain and sync-definition data
 * layers. Create and update map DTOs onto LdapDomain with AutoMapper and pass the password and
 * client secret through Encryptor.SafeEncrypt. They then save the domain and emit an audit event,
 * and the deletes audit the removed ids the same way. Every public method except
 * GetRunningJobsByFilteredDomainIds catches exceptions and returns them inside its response
 * object, and each audit event is sent only after its data call succeeds.
 */
using AutoMapper;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using Microsoft.Extensions.Logging;

namespace BravaTia.Ldap.Service.Workers
{
    public class AdminDomainWorker : BaseWorker, IAdminDomainWorker
    {
        private readonly IDalDomains _dalDomains;
        private readonly IDalSyncDef _dalSyncDef;
        private readonly IMapper _mapper;
        private readonly IAuditWorker _auditWorker;

        public AdminDomainWorker(ILogger<AdminDomainWorker> logger, ILdapServiceAppConfig appConfig, IDalDomains dalDomains, IDalSyncDef dalSyncDef, IMapper mapper, IAuditWorker auditWorker) : base(logger, appConfig)
        {
            _dalDomains = dalDomains;
            _dalSyncDef = dalSyncDef;
            _mapper = mapper;
            _auditWorker = auditWorker;
        }

        public async Task<BaseResponse> CreateDomainAsync(CreateLdapDomainDto domainDto)
        {
            Logger.LogDebug($"SaveDomainAsync: domain={domainDto}");

            var response = new BaseResponse();
            try
            {
                var newDomain = _mapper.Map<LdapDomain>(domainDto);
                // Both secret fields are replaced before the entity reaches the data layer, so the
                // object passed to AddNewDomainAsync holds SafeEncrypt output in both.
                newDomain.Password = Encryptor.SafeEncrypt(newDomain.Password);
                newDomain.ClientSecret = Encryptor.SafeEncrypt(newDomain.ClientSecret);
                response.NewObjectId = await _dalDomains.AddNewDomainAsync(newDomain);

                // If the audit call throws, the domain has already been added and NewObjectId is
                // already set, yet the response also carries the error.
                await _auditWorker.HandleAuditEventAsync(AuditEvents.LdapDomainCreate, $"Domain Created: {newDomain}");
            }
            catch (Exception ex)
            {
                WriteErrorResponse(response, ex, $"AdminDomainWorker::SaveDomainAsync error." +
                    $"Domain data:{domainDto}", "");
            }

            return response;
        }

        public async Task<BaseResponse> UpdateDomainAsync(UpdateLdapDomainDto domainDto)
        {
            var response = new BaseResponse();
            try
            {
                var domain = await _dalDomains.GetDomainAsync(domainDto.DomainId);

                // The DTO values are encrypted before Map copies the DTO onto the loaded entity,
                // and the results are assigned afterwards so they replace whatever the mapping
                // wrote to those two fields.
                var pwd = Encryptor.SafeEncrypt(domainDto.Password);
                var secret = Encryptor.SafeEncrypt(domainDto.ClientSecret);
                _mapper.Map(domainDto, domain);
                domain.Password = pwd;
                domain.ClientSecret = secret;

                await _dalDomains.SaveDomainAsync(domain);
                await _auditWorker.HandleAuditEventAsync(AuditEvents.LdapDomainUpdate, $"Domain Updated: {domain}");
            }
            catch (Exception ex)
            {
                WriteErrorResponse(response, ex, $"AdminDomainWorker::UpdateDomain error." +
                    $"Domain data:{domainDto}", "");
            }

            return response;
        }

        public async Task<LdapDomainResponse> GetPaginatedDomainsAsync(PaginatedRequestParameters parameters, Int32 agentId)
        {
            Logger.LogDebug("Start GetPaginatedDomainsAsync request");

            var domainsResponse = new LdapDomainResponse();
            try
            {
                // agentId is passed straight to the data layer together with the paging
                // parameters; no filtering happens in this method.
                domainsResponse.PaginatedDomainList = await _dalDomains.GetPaginatedLdapDomainExtendedDtos(parameters, agentId);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(domainsResponse, ex, "GetPaginatedDomainsAsync error.", "Error getting Ldap domains");
            }

            return domainsResponse;
        }

        public async Task<LdapDomainResponse> GetDomainsAsync()
        {
            Logger.LogDebug("Start GetDomainsAsync request");

            var domainsResponse = new LdapDomainResponse();
            try
            {
                var domains = await _dalDomains.GetLdapDomainsExtended();
                domainsResponse.DomainList = _mapper.Map<IList<GetLdapDomainExtendedDto>>(domains);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(domainsResponse, ex, "GetDomainsAsync error.", "Error getting Ldap domains");
            }

            return domainsResponse;
        }

        public async Task<LdapDomainResponse> GetDomainByIdAsync(Int32 domainId)
        {
            // The list is created up front with capacity 1, so on failure callers get an empty
            // list rather than a null one.
            var domainResponse = new LdapDomainResponse {DomainList = new List<GetLdapDomainExtendedDto>(1)};
            try
            {
                var result = await _dalDomains.GetLdapDomainExtendedByIdAsync(domainId);
                domainResponse.DomainList.Add(_mapper.Map<GetLdapDomainExtendedDto>(result));
            }
            catch (Exception ex)
            {
                CreateErrorResponse(domainResponse, ex, "GetDomainsAsync error.", "Error getting Ldap domains");
            }

            return domainResponse;
        }

        public async Task<DeleteSyncsResponse> DeleteLdapDomain(Int32 domainId)
        {
            Logger.LogDebug($"Start DeleteLdapDomain, domain ID = {domainId}");

            var response = new DeleteSyncsResponse();

            try
            {
                // Deletion and its audit run in order, so a failing delete skips the audit event.
                await _dalDomains.DeleteDomainByIdAsync(domainId);

                await _auditWorker.HandleAuditEventAsync(AuditEvents.LdapDomainDelete, $"Domain Id deleted: {domainId}");
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"DeleteLdapDomain error. domain ID = {domainId}", "Error delete LDAP domain");
            }

            return response;
        }

        public async Task<DeleteSyncsResponse> DeleteLdapDomainsAsync(List<Int32> domainIds)
        {
            var response = new DeleteSyncsResponse();
            try
            {
                await _dalDomains.DeleteDomainsAsync(domainIds);

                // Ids are joined with commas, e.g. [3, 7] gives "Domains Ids deleted: 3,7"; an
                // empty list still reaches the data layer and audits an empty id string.
                await _auditWorker.HandleAuditEventAsync(AuditEvents.LdapDomainDelete, $"Domains Ids deleted: {string.Join(",", domainIds)}");
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"Unable to delete the provided Ids", "Unable to delete the provided Ids");
            }
            return response;
        }

        public async Task<IEnumerable<DomainSyncWithRunningJobDto>> GetRunningJobsByFilteredDomainIds(IEnumerable<int> domainIdsWithRunningJobs)
        {
            // Select is lazy, so the GetSyncDefList call for each id starts only when Task.WhenAll
            // enumerates the sequence; the filter carries nothing but a stub LdapDomain with that
            // DomainId.
            var syncDefinitionsTasks = domainIdsWithRunningJobs.Select(d =>
              _dalSyncDef.GetSyncDefList(new SyncDefFilter() { Domain = new LdapDomain() { DomainId = d } }));

            // The lookups run concurrently and nothing catches here, so the first failure reaches
            // the caller as an exception instead of as an error response.
            var syncDefinitions = await Task.WhenAll(syncDefinitionsTasks);

            // The per-id lists are flattened into one sequence before mapping, so an empty id set
            // yields an empty result.
            return _mapper.Map<IEnumerable<DomainSyncWithRunningJobDto>>(syncDefinitions.SelectMany(xx => xx));
        }
    }
}
