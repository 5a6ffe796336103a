/*
 * Tracks two kinds of pending check records, LdapCheck requests and CheckLdapDomain entries,
 * through the DalBase query, insert, save and delete helpers. Requests are stored unchecked, read
 * per agent, then marked Checked with a UTC CheckDate once results arrive. Domains follow the same
 * cycle with a char flag, '0' for pending and '1' for done, and an UpdateDate stamp.
 * DeleteExpiredLdapChecksAsync removes both kinds by comparing those date fields with a cutoff, so
 * the stamps set here decide when records age out.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalLdapCheck : DalBase, IDalLdapCheck
    {
        public DalLdapCheck(ILogger<DalLdapCheck> logger, SessionFactoryBuilder applicationSession) : base(logger, applicationSession)
        {
        }

        /// <summary>
        /// An agentId of 0 adds no agent predicate, so unchecked requests of every agent are
        /// returned.
        /// </summary>
        public async Task<IList<LdapCheck>> GetCheckRequestsAsync(int agentId = 0)
        {
            var condition = new List<Expression<Func<LdapCheck, bool>>>()
            {
                x => !x.Checked,
            };

            if (agentId != 0)
                condition.Add(x => x.AgentId == agentId);

            return await GetObjectsListAsync<LdapCheck>(condition);
        }

        public async Task<int> SaveLdapCheckRequestAsync(LdapCheck checkRequest)
        {
            return await InsertObjectAsync<LdapCheck>(checkRequest);
        }

        /// <summary>
        /// Each item gets its own DateTime.UtcNow stamp before one bulk save; that CheckDate is
        /// what the expiry cleanup compares against.
        /// </summary>
        public async Task SaveLdapPathCheckResult(IList<LdapCheck> checkResultItems)
        {
            foreach (var item in checkResultItems)
            {
                item.Checked = true;
                item.CheckDate = DateTime.UtcNow;
            }

            await SaveObjectsListAsync(checkResultItems, null);
        }

        /// <summary>
        /// The query matches on CheckId only and also requires Checked, so polling for a request
        /// finds no matching record until SaveLdapPathCheckResult has marked it.
        /// </summary>
        public async Task<LdapCheck> GetLdapCheckResultAsync(LdapCheck checkData, int expSeconds = 0)
        {
            CheckSessionFactory();

            Expression<Func<LdapCheck, bool>> condition =
                            e => e.CheckId == checkData.CheckId && e.Checked;

            try
            {
                return await GetObjectAsync(condition);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error GetLdapCheckResultAsync");
                // A bare throw rethrows the original exception with its stack trace after logging.
                throw;
            }
        }

        public async Task DeleteCheckResultAsync(LdapCheck checkData)
        {
            await DeleteObjectAsync(checkData, true);
        }

        public async Task DeleteExpiredLdapChecksAsync(int expSeconds)
        {
            // Example: expSeconds 3600 gives a cutoff one hour before now, and records stamped at
            // or before that moment are deleted.
            var expDate = DateTime.UtcNow.AddSeconds(-expSeconds);

            var condition = new List<Expression<Func<LdapCheck, bool>>>()
            {
                x => x.CheckDate <= expDate
            };

            var expired = await GetObjectsListAsync(condition);
            await DeleteObjectsAsync(expired, null);

            // Domains expire by UpdateDate, which is set both on insert and when marked checked,
            // so pending domains age out as well.
            var condition2 = new List<Expression<Func<CheckLdapDomain, bool>>>()
            {
                x => x.UpdateDate <= expDate
            };

            var expiredDomains = await GetObjectsListAsync(condition2);
            await DeleteObjectsAsync(expiredDomains, null);
        }

        public async Task<int> SaveDomainToCheckAsync(CheckLdapDomain domain)
        {
            // '0' is the pending flag that GetDomainsToCheckAsync filters on; the timestamp starts
            // the expiry clock.
            domain.Checked = '0';
            domain.UpdateDate = DateTime.UtcNow;
            return await InsertObjectAsync<CheckLdapDomain>(domain);
        }

        public async Task<IList<CheckLdapDomain>> GetDomainsToCheckAsync(int agentId)
        {
            var condition = new List<Expression<Func<CheckLdapDomain, bool>>>()
            {
               d => d.CheckAgentId == agentId,
               d => d.Checked == '0'
            };

            return await GetObjectsListAsync<CheckLdapDomain>(condition);
        }

        public async Task SaveCheckedDomainsAsync(IList<CheckLdapDomain> checkedDomains)
        {
            // Returns without calling the save helper when there is nothing to save.
            if (checkedDomains == null || checkedDomains.Count == 0)
                return;

            foreach (var d in checkedDomains)
            {
                // Entries with DomainId 0 are still passed to the save but keep their flag and
                // timestamp unchanged.
                if (d.DomainId != 0)
                {
                    d.Checked = '1';
                    d.UpdateDate = DateTime.UtcNow;
                }
            }

            await SaveObjectsListAsync(checkedDomains, null);
        }

        public async Task<CheckLdapDomain> GetCheckedDomainAsync(int domainId)
        {
            // Only domains already flagged '1' by SaveCheckedDomainsAsync match.
            Expression<Func<CheckLdapDomain, bool>> condition = d => d.DomainId == domainId && d.Checked == '1';
            return await GetObjectAsync(condition);
        }

        public async Task DeleteCheckDomainAsync(CheckLdapDomain domain)
        {
            await DeleteObjectAsync(domain, true);
        }

        public async Task DeleteLdapCheckByDomainId(int domainId)
        {
            var condition = new List<Expression<Func<LdapCheck, bool>>>
            {
                c => c.Domain.DomainId == domainId
            };

            var data = await GetObjectsListAsync(condition);

            // Skips the delete call when no request references the domain.
            if (!data.IsNullOrEmpty())
            {
                await DeleteObjectsAsync(data, null);
            }
        }
    }
}
