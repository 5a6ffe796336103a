/*
 * Manages LDAP domain records through the shared data-access base helpers: lookups by id, name or
 * user name, inserts, upserts, existence checks and deletes. Deletes by id first remove the sync
 * definitions and LDAP checks tied to each domain id through the injected data-access objects, and
 * only then remove the domain rows. Extended views combine a domain with its sync definition
 * count, its count of distinct agents and the attribute list that the config data access picks for
 * the domain's server type. Paginated requests are projected to DTOs through the injected mapper.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using NHibernate.Criterion;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.DbProjections.Domains;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Pagination.Handlers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Extensions = BravaTia.Ldap.Common.Extensions;


namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalDomains : DalBase, IDalDomains
    {
        private readonly IDalSyncDef _dalSyncDef;
        private readonly IDalLdapCheck _dalLdapCheck;
        private readonly IDalConfig _dalConfig;
        private readonly IMapper _mapper;

        public DalDomains(ILogger<DalDomains> logger, SessionFactoryBuilder applicationSession, IDalSyncDef dalSyncDef, IDalLdapCheck dalLdapCheck,
            IDalConfig dalConfig, IMapper mapper) : base(logger, applicationSession)
        {
            _dalSyncDef = dalSyncDef;
            _dalLdapCheck = dalLdapCheck;
            _mapper = mapper;
            _dalConfig = dalConfig;
        }

        public async Task SaveDomainAsync(LdapDomain domain) => await UpsertObjectAsync(domain);

        public async Task<int> AddNewDomainAsync(LdapDomain domain) => await InsertObjectAsync(domain);

        public async Task<IList<LdapDomain>> GetDomainsAsync(int domainId = 0)
        {
            var queryList = new List<Expression<Func<LdapDomain, bool>>>();

            // A domainId of 0, the default, adds no condition, so the filter list passed on is
            // empty.
            if (domainId != 0)
            {
                queryList.Add(d => d.DomainId == domainId);
            }

            return await GetObjectsListAsync(queryList);
        }

        public async Task<IList<LdapDomain>> GetDomainsByUsername(string userName)
        {
            var queryList = new List<Expression<Func<LdapDomain, bool>>>
            {
                e => e.UserName == userName
            };

            return await GetObjectsListAsync(queryList);
        }

        /// <summary>
        /// Each domain whose user name matches has its user name replaced and its password blanked,
        /// then is saved one by one; no match means no writes.
        /// </summary>
        public async Task AnonymizeUserPasswordDomainAsync(string userName, string anonymizedValue)
        {
            var domains = await GetDomainsByUsername(userName);

            foreach (var domain in domains)
            {
                domain.UserName = anonymizedValue;
                domain.Password = string.Empty;

                await SaveDomainAsync(domain);
            }
        }

        public async Task<LdapDomain> GetDomainByName(string domainName)
        {
            Expression<Func<LdapDomain, bool>> query = d => d.DomainName == domainName;

            return await GetObjectAsync(query);
        }

        public async Task<PaginatedList<GetLdapDomainExtendedDto>> GetPaginatedLdapDomainExtendedDtos(PaginatedRequestParameters parameters, int agentId)
        {
            var requestHandler = new DomainPaginatedRequestHandler(parameters, agentId);
            // The handler built from the request and agent id shapes the query; rows are projected
            // through the mapper into the extended DTO.
            return await GetPaginatedProjectedObjectListAsync<LdapDomain, GetLdapDomainExtendedDto, SyncDef, DomainProjectionForPaginatedRequestDto>(parameters, _mapper, requestHandler);
        }

        public async Task<ICollection<LdapDomainExtended>> GetLdapDomainsExtended()
        {
            var domains = await GetObjectsListAsync<LdapDomain>();
            // A null or empty domain list gives a new empty list rather than null; otherwise each
            // domain is expanded by the same helper used for single lookups.
            return !domains.IsNullOrEmpty() ? await Extensions.SelectAsync(domains, GetLdapDomainExtendedAsync) : new List<LdapDomainExtended>();
        }

        public async Task<LdapDomainExtended> GetLdapDomainExtendedByIdAsync(int domainId)
        {
            var domain = await GetObjectAsync<LdapDomain>(d => d.DomainId == domainId);

            return await GetLdapDomainExtendedAsync(domain);
        }

        public async Task<LdapDomain> GetDomainAsync(int domainId)
        {
            return await GetObjectAsync<LdapDomain>(d => d.DomainId == domainId);
        }

        public async Task DeleteDomainsAsync(List<int> domainIds)
        {
            // The entities are loaded before any dependent rows are removed, so the final delete
            // works on the objects fetched here.
            var domains = await Extensions.SelectAsync(domainIds, async i =>
            {
                return await GetObjectAsync<LdapDomain>(d => d.DomainId == i);
            });

            // Sync definitions and LDAP checks for each id are removed before the domains
            // themselves are deleted.
            foreach (var domainId in domainIds)
            {
                await _dalSyncDef.DeleteSyncDefByDomainId(domainId);
                await _dalLdapCheck.DeleteLdapCheckByDomainId(domainId);
            }

            await DeleteObjectsAsync(domains.ToList());
        }

        /// <summary>
        /// Unlike the delete by id, this does not clear the sync definitions of each domain first;
        /// the checks that point at a domain go before it, as there.
        /// </summary>
        public async Task DeleteAllDomainsAsync()
        {
            var domains = await GetDomainsAsync();
            foreach (var domain in domains)
                await _dalLdapCheck.DeleteLdapCheckByDomainId(domain.DomainId);
            await DeleteObjectsAsync(domains);
        }

        public async Task DeleteDomainByIdAsync(int domainId)
        {
            // The domain is fetched first so it can be passed to the delete and named in the log
            // after removal.
            var domain = await GetDomainAsync(domainId);

            await _dalSyncDef.DeleteSyncDefByDomainId(domainId);
            await _dalLdapCheck.DeleteLdapCheckByDomainId(domainId);
            await DeleteObjectAsync(domain);

            Logger.LogInformation($"DeleteDomainByIdAsync: domain={domain} was deleted");
        }
     
        public bool Any(System.Linq.Expressions.Expression<System.Func<LdapDomain, bool>> expression) 
            => ObjectExists(expression);

        public async Task<bool> DomainHasRelatedSyncsWithRunningJobs(int domainId)
        {
            // The filter carries a stub domain holding only the id, so sync definitions are
            // matched on that domain id.
            var syncs = await _dalSyncDef.GetSyncDefList(new SyncDefFilter()
            {
                Domain = new LdapDomain()
                {
                    DomainId = domainId
                }
            });

            // Any stops at the first sync definition that reports non-delete jobs and returns
            // true; no sync definitions gives false.
            return syncs.Any(s => _dalSyncDef.SyncHasNonDeleteJobs(s.SyncDefId).Result);
        }

        private async Task<LdapDomainExtended> GetLdapDomainExtendedAsync(LdapDomain domain)
        {
            // A missing domain, such as an unknown id from the by-id lookup, yields null instead
            // of an extended view.
            if (domain == null)
                return null;

            var extDomain = new LdapDomainExtended { Domain = domain };
            // The extended view holds the same domain instance, so this blanks the password on the
            // loaded object itself.
            extDomain.Domain.Password = string.Empty;

            var syncDefs = await _dalSyncDef.GetSyncDefList(new SyncDefFilter()
            {
                Domain = domain
            });

            // The counts are only assigned when at least one sync definition exists; otherwise
            // they keep their default values.
            if (!syncDefs.IsNullOrEmpty())
            {
                extDomain.SyncCount = syncDefs.Count;
                extDomain.AgentsCount = GetAgentsCountForSyncList(syncDefs);
            }

            extDomain.AllPossibleAttributes = await _dalConfig.GetAttributesByDomain(domain.Type);

            return extDomain;
        }

        /// <summary>
        /// Counts distinct agent ids, skipping sync definitions without an agent; for example,
        /// agents 3, 3, 7 and none give 2.
        /// </summary>
        private static int GetAgentsCountForSyncList(IEnumerable<SyncDef> syncList)
        {
            var uniqueAgents = new List<int>();

            foreach (var item in syncList)
            {
                if (item.Agent != null && !uniqueAgents.Contains(((BaseLdapAgentConfig)item.Agent).AgentId))
                {
                    uniqueAgents.Add(((BaseLdapAgentConfig)item.Agent).AgentId);
                }
            }

            return uniqueAgents.Count;
        }
    }
}
