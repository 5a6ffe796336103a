/*
 * Fetches the products lookup from the server communicator and returns that result as-is on
 * success. On failure it builds a new result that carries the communicator's joined errors.
 */
using System.Net;
using BravaTia.Shared.DI;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Services;

public class ProductsService : IProductsService
{
    private readonly IServerCommunicator _serverCommunicator;
    public ProductsService(IServerCommunicator serverCommunicator)
    {
        _serverCommunicator = serverCommunicator;
    }
    public async Task<ServiceResult<LookupResponse>> GetProductsLookup()
    {
        var getProductsLookupCommunicatorRes = await _serverCommunicator.GetProductsLookup();
        // Whatever status the communicator reported on failure is replaced with 500 here.
        if (!getProductsLookupCommunicatorRes.Success)
        {
            return ServiceResult<LookupResponse>.Create()
                .FailResult("Failed to get products lookup: " + getProductsLookupCommunicatorRes.ErrorsToString(), HttpStatusCode.InternalServerError);
        }
        return getProductsLookupCommunicatorRes;
    }

}
