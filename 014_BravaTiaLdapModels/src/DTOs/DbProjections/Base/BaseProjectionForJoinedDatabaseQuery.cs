/*
 * Abstract pair for query results: one queried entity plus a deferred IQueryable of related
 * entities.
 */
using System.Linq;

namespace BravaTia.Ldap.Models.DTOs.DbProjections.Base
{
    public abstract class BaseProjectionForJoinedDatabaseQuery<T1,T2>
    {
        public abstract T1 QueriedEntity { get; set; }
        public abstract IQueryable<T2> RelatedQueriedEntities { get; set; }
    }
}
