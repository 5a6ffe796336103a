// Stand-in for the BravaTia server's API as the External Platform Service calls it: the XML message
// endpoint (POST BravaTiaServer, <ULM><MESSAGE type=...>) and the ServiceNow licence check. Messages
// other than UserAuthentication need a session (<SESSION sessionId=...>) opened by UserAuthentication.
// The licence check always answers that ServiceNow is not licensed.
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;

namespace BravaTiaServer.ExtPlatform;

[ApiController]
public class ExtPlatformController(ExtPlatformStore store) : ControllerBase
{
    [HttpGet("api/v1/service-now/connect")]
    public IActionResult Connect() => Ok(new { IsServiceNowLicensed = false });

    [HttpPost("BravaTiaServer")]
    public async Task<ContentResult> Message()
    {
        XDocument request;
        try
        {
            request = XDocument.Parse(await new StreamReader(Request.Body).ReadToEndAsync());
        }
        catch (System.Xml.XmlException)
        {
            return Reply(Error("Unknown Request Error"));
        }
        var message = request.Root?.Element("MESSAGE");
        var type = message?.Attribute("type")?.Value;
        if (type == "UserAuthentication")
            return Reply(Authenticate(request));

        var sessionId = request.Root.Element("SESSION")?.Attribute("sessionId")?.Value;
        if (sessionId == null || !store.Sessions.ContainsKey(sessionId))
            return Reply(Error("Session does not exist or expired. Please login"));

        store.Messages.Enqueue((type, message.Value, Request.Headers.Authorization.ToString().StartsWith("Bearer ")));
        switch (type)
        {
            case "ExternalPlatformKeepAlive":
            case "ServiceNowEtlInvoke":
            case "ServiceNowEtlDbConnectionError":
                return Reply(new XElement("MESSAGE", new XAttribute("type", "Success")));
            case "GetServiceNowIntegrationDetails":
                var details = store.IntegrationDetails.Select(d => new XElement(d.Key, d.Value)).ToList();
                details.Add(new XElement("SYNC_ID", store.NextSyncId()));
                return Reply(new XElement("MESSAGE", new XAttribute("type", "ServiceNowIntegrationDetails")), details.ToArray());
            default:
                return Reply(Error("Unknown Request Error"));
        }
    }

    private XElement[] Authenticate(XDocument request)
    {
        if (request.Root.Element("NAME")?.Value != store.ApiUser || request.Root.Element("PWD")?.Value != store.ApiPassword)
            return [Error("Invalid password")];
        var sessionId = Guid.NewGuid().ToString("N");
        store.Sessions[sessionId] = DateTime.UtcNow;
        return [new XElement("MESSAGE", new XAttribute("type", "SessionAuthenticationID")), new XElement("SESSIONID", sessionId)];
    }

    private static XElement Error(string text) => new("MESSAGE", new XAttribute("type", "Error"), text);

    private static ContentResult Reply(params XElement[] elements) => new()
    {
        Content = new XDocument(new XElement("ULM", elements)).ToString(),
        ContentType = "application/xml",
        StatusCode = 200
    };

    private static ContentResult Reply(XElement first, XElement[] rest) => Reply([first, .. rest]);
}
