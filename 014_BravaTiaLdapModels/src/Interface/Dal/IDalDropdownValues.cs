/*
 * Declares one generic read that filters entity type T by optional expression predicates and
 * returns the results typed as T1.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalDropdownValues
{
    Task<IList<T1>> GetAllDropdownValuesAsync<T, T1>(List<Expression<System.Func<T, bool>>> filters = null);
}
