/*
 * Returns filtered entities of any type projected to another type, with the injected mapper doing
 * the projection.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Interface.Dal;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalDropdownValues : DalBase, IDalDropdownValues
    {
        private readonly IMapper _mapper;
        
        public DalDropdownValues(ILogger<DalDropdownValues> logger, SessionFactoryBuilder applicationSession, IMapper mapper) : base(logger, applicationSession)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// T is the queried entity and T1 the result type; the filter list, which may be null,
        /// passes straight through.
        /// </summary>
        public async Task<IList<T1>> GetAllDropdownValuesAsync<T, T1>(List<System.Linq.Expressions.Expression<Func<T, bool>>> filters = null)
            => await GetProjectedObjectListAsync<T, T1>(_mapper, filters);
    }
}
