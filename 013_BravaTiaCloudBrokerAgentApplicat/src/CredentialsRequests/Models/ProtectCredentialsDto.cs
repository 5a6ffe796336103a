/*
 * Carries a protected credential's login fields and plugin type. It is mapped both to and from the
 * ProtectedCredentialData entity through the IMapTo and IMapFrom conventions.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using System.Text.Json.Serialization;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
public record ProtectCredentialsDto : IMapTo<ProtectedCredentialData>, IMapFrom<ProtectedCredentialData>
{
    public int Id { get; set; }
    public string? UserName { get; set; }
    public string? Password { get; set; }
    public string? AccountUrl { get; set; }
    /// <summary>
    /// Reads and writes PluginType in JSON as the enum member's name instead of its number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public PluginType PluginType { get; set; }
}
