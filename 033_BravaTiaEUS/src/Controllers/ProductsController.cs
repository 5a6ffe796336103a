/*
 * Offers one authorized, versioned GET endpoint that returns the products lookup from
 * IProductsService as a LookupResponse. It logs the request first and converts the ServiceResult
 * into the HTTP response with GetActionResult.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;
using Asp.Versioning;
using BravaTia.Shared.DIDependencies.Logging;

namespace BravaTia.EUS.Controllers;

[ApiVersion("1.0")]
[Authorize]
[Route("api/v{v:apiVersion}/products")]
public class ProductsController : BaseController
{
    private readonly IProductsService _productsService;
    private readonly ILogger _logger;

    public ProductsController(IProductsService productsService, ILogger logger)
    {
        _productsService = productsService;
        _logger = logger;
    }

    /// <summary>
    /// Takes no input, and the whole lookup set comes from the products service.
    /// </summary>
    [HttpGet("lookup")]
    [ProducesResponseType(typeof(LookupResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetProductsLookup()
    {
        _logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get products lookup");
        var serviceResult = await _productsService.GetProductsLookup();

        return GetActionResult(serviceResult);
    }
}
