// Stand-in for the BravaTia server's routes that the LDAP Service calls (its Settings:BravaTiaApi*,
// GetSecurityPropertiesUrl and UgsApi* paths): it approves the pairing it is asked for and keeps the
// service's guid, keeps every structure-result chunk it is sent, and answers the active users and UGS
// calls from what it holds. GET/POST stand-in/ldap/... show and set what it holds.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

namespace BravaTiaServer.Ldap;

[ApiController]
public class LdapServiceController : ControllerBase
{
    private static readonly ConcurrentDictionary<int, ConcurrentBag<JsonElement>> StructureResults = new();
    private static string _approvedGuid;
    private static string _serviceUrl;
    private static bool _useSecurity;
    private static List<string> _activeUsers = new();

    [HttpPost("api/ldapservice/approve")]
    public IActionResult Approve(JsonElement request)
    {
        _approvedGuid = request.GetProperty("Guid").GetString();
        _serviceUrl = request.GetProperty("Url").GetString();
        // IntVal: JalderenMigrationStatusType 0, no migration.
        return Ok(new { Response = new { BoolVal = true, IntVal = 0, HasError = false } });
    }

    // The service sends its guid as a JSON string.
    [HttpPost("api/ldapservice/testConnection")]
    public IActionResult TestConnection([FromBody] JsonElement guid) => Ok(new
    {
        SameGuid = _approvedGuid == null || guid.ValueKind != JsonValueKind.String || guid.GetString() == _approvedGuid,
        NeedMigration = false,
        ErrorMessages = Array.Empty<string>()
    });

    [HttpGet("api/ldapservice/approved/{guid?}")]
    public IActionResult Approved() => Ok(new { Guid = _approvedGuid ?? "", Approved = _approvedGuid != null, ErrorMessages = Array.Empty<string>() });

    [HttpGet("api/ldapservice/securityProperties")]
    public IActionResult SecurityProperties() => Ok(new { SecurityUrl = "", UseSecurity = _useSecurity, ErrorMessages = Array.Empty<string>() });

    [HttpPost("api/ldapservice/structureResult")]
    public IActionResult SaveStructureResult(JsonElement chunk)
    {
        var jobId = chunk.GetProperty("JobId").GetInt32();
        // A first chunk starts the job's structure result over (sent again, or by another Service's job of that number).
        if (chunk.GetProperty("ChunkNumber").GetInt32() == 1) StructureResults[jobId] = new();
        StructureResults.GetOrAdd(jobId, _ => new()).Add(chunk.Clone());
        return Ok(new { HasError = false, StatusCode = 200 });
    }

    [HttpGet("api/ldapservice/activeUsers/{type?}")]
    public IActionResult ActiveUsers() => Ok(new { Users = _activeUsers });

    [HttpGet("api/ugs/activeUsers/{customerId?}")]
    public IActionResult UgsActiveUsers() => Ok(_activeUsers);

    [HttpGet("api/ugs/connectivity")]
    public IActionResult UgsConnectivity() => Ok();

    [HttpGet("stand-in/ldap")]
    public IActionResult State() => Ok(new
    {
        ApprovedGuid = _approvedGuid,
        ServiceUrl = _serviceUrl,
        UseSecurity = _useSecurity,
        ActiveUsers = _activeUsers,
        StructureResults = StructureResults.ToDictionary(r => r.Key, r => r.Value.OrderBy(c => c.GetProperty("ChunkNumber").GetInt32()).ToList())
    });

    [HttpPost("stand-in/ldap/activeUsers")]
    public IActionResult SetActiveUsers(List<string> users)
    {
        _activeUsers = users ?? new();
        return Ok();
    }

    [HttpPost("stand-in/ldap/security/{useSecurity:bool}")]
    public IActionResult SetSecurity(bool useSecurity)
    {
        _useSecurity = useSecurity;
        return Ok();
    }
}
