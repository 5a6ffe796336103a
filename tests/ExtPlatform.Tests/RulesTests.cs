/*
 * Calls service classes directly, with no hosts involved. The tests cover the server's XML answers
 * and how they parse, the messages built for the server, the rewriting of kettle.properties from
 * connection details, the sync time format, and the security settings validator. The fake writable
 * Kestrel options give the kettle processor a fixed service URL, which comes back as EXT_PLAT_URL.
 */
using System.Xml.Linq;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.JalderenApi;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Validators;

namespace ExtPlatform.Tests;

/// <summary>
/// The rules the jobs rest on: the server's XML messages, kettle.properties, the sync time, the
/// security settings validator.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// The cases show the rules: an error text is sorted into a session or credentials kind, and
    /// any other text is kept as Custom. An unknown type or input that is not XML becomes
    /// BadResponse with the raw input. A HOST of db01\SQLEXPRESS splits into host and instance. A
    /// non-numeric SYNC_ID turns the whole answer into BadResponse.
    /// </summary>
    [Theory]
    [InlineData("<ULM><MESSAGE type=\"Success\"/></ULM>", "Success")]
    [InlineData("<ULM><MESSAGE type=\"Error\">Session does not exist or expired. Please login</MESSAGE></ULM>", "NoSession:")]
    [InlineData("<ULM><MESSAGE type=\"Error\">Invalid password</MESSAGE></ULM>", "InvalidCredentials:")]
    [InlineData("<ULM><MESSAGE type=\"Error\">Disk full</MESSAGE></ULM>", "Custom:Disk full")]
    [InlineData("<ULM><MESSAGE type=\"Other\"/></ULM>", "BadResponse:<ULM><MESSAGE type=\"Other\"/></ULM>")]
    [InlineData("not xml", "BadResponse:not xml")]
    [InlineData("<ULM><MESSAGE type=\"SessionAuthenticationID\"/><SESSIONID>s1</SESSIONID></ULM>", "Session:s1")]
    [InlineData("<ULM><MESSAGE type=\"ServiceNowIntegrationDetails\"/><DB_TYPE>MsSql</DB_TYPE><HOST>db01\\SQLEXPRESS</HOST><SYNC_ID>5</SYNC_ID></ULM>", "Details:MsSql db01 SQLEXPRESS 5")]
    [InlineData("<ULM><MESSAGE type=\"ServiceNowIntegrationDetails\"/><SYNC_ID>x</SYNC_ID></ULM>", "BadResponse:<ULM><MESSAGE type=\"ServiceNowIntegrationDetails\"/><SYNC_ID>x</SYNC_ID></ULM>")]
    public void ParseResponse_TellsTheServersAnswers(string xml, string expected)
    {
        // Each parsed answer is flattened to one comparable string; an ErrorResponse always yields
        // "kind:message", with an empty message after the colon when the element has none.
        var parsed = BravaTiaMessageHelper.ParseResponse(xml) switch
        {
            ErrorResponse e => $"{e.ErrorType}:{e.ErrorMessage}",
            SessionAuthenticationResponse s => "Session:" + s.SessionId,
            BravaTiaServerConnectionDetails d => $"Details:{d.DbType} {d.Host} {d.InstanceName} {d.SyncId}",
            var other => other.GetType().Name.Replace("Response", "")
        };
        Assert.Equal(expected, parsed);
    }

    [Fact]
    public void Messages_CarryContentAsCData_CustomerAndOneSessionThatIsUpdatedInPlace()
    {
        // The JSON content is expected back unchanged inside a CDATA node that is the first child
        // of MESSAGE.
        var doc = BravaTiaMessageHelper.BuildEtlInvokeMessage("{\"SyncId\":1}", "cust");
        BravaTiaMessageHelper.AddSessionIdToMessage(doc, "a", false);
        // The second call must update the existing SESSION element and not add another, so it ends
        // as sessionId b, refresh true.
        BravaTiaMessageHelper.AddSessionIdToMessage(doc, "b", true);

        var message = doc.Root.Element("MESSAGE");
        Assert.Equal(("ServiceNowEtlInvoke", "{\"SyncId\":1}"), (message.Attribute("type").Value, ((XCData)message.FirstNode).Value));
        Assert.Equal("cust", doc.Root.Element("customerid").Value);
        var session = Assert.Single(doc.Root.Elements("SESSION"));
        Assert.Equal(("b", "true"), (session.Attribute("sessionId").Value, session.Attribute("refresh").Value));
    }

    /// <summary>
    /// MariaDB fills the MySQL keys and empties the MSSQL ones. MsSql with host "sql1,1444" and an
    /// empty port yields MSSQL_HOST=sql1 and MSSQL_PORT=1444. Integrated security sets
    /// MSSQ_INTEGRATED_SECURITY=1 and leaves the password empty.
    /// </summary>
    [Theory]
    [InlineData("MariaDB", "db1", "3306", false, "MySQL_PASS", "MySQL_HOST=db1|MySQL_PORT=3306|MSSQL_HOST=|MSSQL_PASS=|DB_IN_MS_SQL_ENCRYPT=")]
    [InlineData("MsSql", "sql1,1444", "", true, "MSSQL_PASS", "MSSQL_HOST=sql1|MSSQL_PORT=1444|MSSQ_INTEGRATED_SECURITY=1|MySQL_HOST=|DB_IN_MS_SQL_ENCRYPT=False")]
    public void KettleProperties_FillTheServersDatabase_EmptyTheOther_AndAddMissingKeys(
        string dbType, string host, string port, bool integrated, string passKey, string expected)
    {
        // The same instance is kept so the test can decrypt the password the processor wrote.
        var crypto = new TripleDes();
        // The input lacks MySQL_PORT, EXECUTION_ID and EXT_PLAT_URL, so those must be added.
        // SERVICENOW_URL must pass through untouched, and EXECUTION_ID must come from SyncId 7.
        var lines = new KettleProcessor(new Kestrel(), crypto).ProcessKettleFileLines(
            new BravaTiaServerConnectionDetails { DbType = dbType, Host = host, Port = port, IntegratedSecurity = integrated, Password = "pw", SyncId = 7 },
            ["MySQL_HOST=old", "MSSQL_HOST=old", "MSSQL_PASS=old", "DB_IN_MS_SQL_ENCRYPT=True", "SERVICENOW_URL=x"]).ToList();

        // The lines must contain at least the expected set; the password line is checked
        // separately because its encrypted value is not fixed.
        Assert.Superset(expected.Split('|').Concat(["SERVICENOW_URL=x", "EXECUTION_ID=7", "EXT_PLAT_URL=http://127.0.0.1:5500"]).ToHashSet(), lines.ToHashSet());
        // Splitting at the first '=' only keeps the whole value even if the encrypted text
        // contains '='.
        var pass = lines.Single(l => l.StartsWith(passKey + "=")).Split('=', 2)[1];
        Assert.Equal(integrated ? "" : "pw", integrated ? pass : crypto.Decrypt(pass));
    }

    /// <summary>
    /// Any exception type counts; the test only asserts that "noon" is rejected.
    /// </summary>
    [Fact]
    public void SyncTime_OtherThanHourAndMinute_IsRejected() =>
        Assert.ThrowsAny<Exception>(() => QuartzHelper.GetSyncTimeBuilder("noon"));

    /// <summary>
    /// A null model gives only "Model required". Security switched off passes with all other fields
    /// empty. Security on checks four fields in this order, and every error carries code "400".
    /// </summary>
    [Theory]
    [InlineData(false, false, "Model required")]
    [InlineData(true, false, "")]
    [InlineData(true, true, "Authority required|ClientId required|ClientSecret required|ClientScope required")]
    public void SecuritySettingsValidator_ChecksTheFieldsOnlyWhenSecurityIsOn(bool given, bool enableSecurity, string errors)
    {
        var result = new ComponentAuthSettingsValidator().ValidateComponentAuthSettingsRequest(
            given ? new AuthSettings { EnableSecurity = enableSecurity } : null);
        Assert.Equal(errors, string.Join("|", result.Errors.Select(e => e.ErrorMessage)));
        Assert.All(result.Errors, e => Assert.Equal("400", e.ErrorCode));
    }

    private sealed class Kestrel : IWritableOptions<KestrelConfig>
    {
        public KestrelConfig Value { get; } = new() { Endpoints = { Http = { Url = "http://127.0.0.1:5500" } } };
        public void Update(Action<KestrelConfig> applyChanges) { }
    }
}
