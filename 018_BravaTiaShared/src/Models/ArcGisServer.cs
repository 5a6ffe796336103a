/*
 * Holds a server name, plus a response type that wraps many of them under Data.
 */
namespace BravaTia.Shared.Models;

public class ArcGisServer
{
    public string ServerName { get; set; }
}

public class ArcGisServerResponse
{
    public IEnumerable<ArcGisServer> Data { get; set; }
}
