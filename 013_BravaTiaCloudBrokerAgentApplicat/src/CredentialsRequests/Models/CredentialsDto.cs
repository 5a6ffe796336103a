namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

using System.Text.Json.Serialization;
using Domain.Entities;
using Domain.ValueObjects;
using Helpers.Extensions.MappingExtension;
using Plugins.BaseModels.Enums;

/// <summary>
/// Maps to the Credential entity. PluginType is written and read as its name rather than its number
/// in JSON.
/// </summary>
public record CredentialsDto : IMapTo<Credential>
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public PluginType PluginType { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Typed as dynamic so each plugin type can carry its own credential shape.
    /// </summary>
    public dynamic Credentials { get; set; }
    public bool IsRelease { get; set; }
    public bool IsEnabled { get; set; }
    public bool LACEnabled { get; set; }
    public bool LocalStorageEnabled { get; set; }
    public string SSO { get; set; }
    public SampleRateOptions SampleRateOptions { get; set; }

    /// <summary>
    /// SSO defaults to empty and SampleRateOptions to a fresh instance, so a request body that
    /// omits them does not leave them null.
    /// </summary>
    public CredentialsDto()
    {
        SSO = string.Empty;
        SampleRateOptions = new SampleRateOptions();
    }

    /// <summary>
    /// The stored credential JSON as an ExpandoObject, empty when no JSON object is stored (the
    /// placeholder of a credential whose login comes later).
    /// </summary>
    internal static System.Dynamic.ExpandoObject ReadStoredCredentials(string stored) =>
        Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(stored.StartsWith('{') ? stored : "{}");
}
