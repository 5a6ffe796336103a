// Stand-in for the cloud portal API that the LDAP Service calls in SaaS mode (its Settings:SaasApiUrl
// plus GetCloudCustomersPath, GetCloudMasterIdsPath, GetCloudActiveProductsPath, PatchCloudAccountPath
// and GetServerUrlFromCloudPath): it answers from the cloud accounts it holds (set with POST
// stand-in/ldap/cloudAccounts, as {accountId, dssUsed, hasDssDb}), records the accounts the Service patches, and names this server as
// the customers' BravaTia server.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

namespace BravaTiaServer.Ldap;

[ApiController]
public class CloudPortalController : ControllerBase
{
    private static readonly ConcurrentDictionary<string, JsonElement> Accounts = new();

    [HttpGet("api/cloud/customers")]
    public IActionResult Customers() => Ok(new { Customers = Accounts.Values });

    [HttpGet("api/cloud/masterIds/{productId:int}")]
    public IActionResult MasterIds() => Ok(Accounts.Keys);

    [HttpGet("api/cloud/activeProducts")]
    public IActionResult ActiveProducts() => Ok(Array.Empty<object>());

    [HttpPatch("api/cloud/account")]
    public IActionResult PatchAccount(JsonElement account)
    {
        Accounts[account.GetProperty("accountId").GetString()] = account.Clone();
        return Ok();
    }

    [HttpGet("api/cloud/serverUrl")]
    public IActionResult ServerUrl() => Ok($"{Request.Scheme}://{Request.Host}");

    [HttpGet("stand-in/ldap/cloudAccounts")]
    public IActionResult GetAccounts() => Ok(Accounts.Values);

    [HttpPost("stand-in/ldap/cloudAccounts")]
    public IActionResult SetAccounts(List<JsonElement> accounts)
    {
        foreach (var account in accounts)
            Accounts[account.GetProperty("accountId").GetString()] = account.Clone();
        return Ok();
    }
}
