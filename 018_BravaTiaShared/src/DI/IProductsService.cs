/*
 * Returns the product lookup list wrapped in a ServiceResult.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;

namespace BravaTia.Shared.DI;

public interface IProductsService
{
    Task<ServiceResult<LookupResponse>> GetProductsLookup();
}
