/*
 * Holds the result of one scan and keeps its failure state in ServerStatus: each error writer logs
 * first, then overwrites the status with an "error:" or "exception:" prefix. Mapping gives
 * AutoMapper the conversion to BrokerServerInfo.
 */
using AutoMapper;
using BravaTia.BrokerClient.Models;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

/// <summary>
/// What one plug-in scan found: the vendor "server" (host, port, licence manager type), its status
/// and its features. RequestTimeUtc is in DateTime ticks. ToString gives the JSON the hub receives
/// as licence data.
/// </summary>
public class Server : IMap
{
    public string Name { get; set; } = string.Empty;
    public int Port { get; set; }
    public string PluginName { get; set; } = string.Empty;
    public LmType LmType { get; set; }
    public BrokerOutPutFormat OutputFormat { get; set; } = BrokerOutPutFormat.BravaTiaGeneric;
    public string ServerStatus { get; set; } = "ok";
    /// <summary>
    /// Stamped when the instance is created, not when the scan finishes.
    /// </summary>
    public long RequestTimeUtc { get; set; } = DateTime.UtcNow.Ticks;
    public bool IsOfflineServer { get; set; }
    public List<Feature> Features { get; set; } = [];

    public void WriteErrorServerStatus(ILogger logger, string message)
    {
        logger.LogError("Server {Name}: {Message}", Name, message);
        // Replaces any earlier status, so the last reported error is the one kept.
        ServerStatus = $"error: {message}";
    }

    public void WriteErrorServerStatus(Exception exception, ILogger logger)
    {
        logger.LogError(exception, "Server {Name} failed.", Name);
        ServerStatus = $"exception: {exception.Message}";
    }

    public void Mapping(Profile profile)
    {
        // Name is copied to ServerHost and LmType is copied as its name; HostSynonyms is not
        // filled by this map.
        profile.CreateMap<Server, BrokerServerInfo>()
            .ForMember(x => x.ServerHost, cfg => cfg.MapFrom(x => x.Name))
            .ForMember(x => x.LmType, cfg => cfg.MapFrom(x => x.LmType.ToString()))
            .ForMember(x => x.HostSynonyms, cfg => cfg.Ignore());
    }

    /// <summary>
    /// Leaves out ServerStatus, RequestTimeUtc, OutputFormat and IsOfflineServer, and writes LmType
    /// as its name rather than its number.
    /// </summary>
    public override string ToString() => JsonConvert.SerializeObject(new { Name, Port, PluginName, LmType = LmType.ToString(), Features });
}
