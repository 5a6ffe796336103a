/*
 * Saves LDAP sync entities through an upsert and lists them by passing a null filter list to the
 * shared DalBase list query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalSyncEntity : DalBase
    {
        public DalSyncEntity(
            ILogger<DalSyncEntity> logger,
            SessionFactoryBuilder applicationSession) :
            base(logger, applicationSession) { }

        public async Task SaveSyncEntity(LdapSyncEntity entity)
        {
            await UpsertObjectAsync(entity);
        }

        public async Task<IList<LdapSyncEntity>> GetSyncEntities()
        {
            return await GetObjectsListAsync<LdapSyncEntity>(null);
        }
    }
}
