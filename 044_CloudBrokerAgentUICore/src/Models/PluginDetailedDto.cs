/*
 * Describes one plugin for JSON, with fixed camelCase names set by attributes, so renaming a C#
 * property leaves the wire format unchanged.
 */
using System.Text.Json.Serialization;

namespace CloudBrokerAgentUI.Core.Models;

public class PluginDetailedDto
{
    /// <summary>
    /// Arguments bind by position, and LocalStorageAvailable comes before LocalStorageEnabled here,
    /// the reverse of the property order, so swapping them silently flips the two flags.
    /// </summary>
    public PluginDetailedDto(string pluginName, string pluginKey, bool? lACEnabled, bool LACAvailable, bool LocalStorageAvailable, bool LocalStorageEnabled, string pluginurl, bool isrelease, bool iscredentialstore)
    {
        PluginName = pluginName;
        PluginKey = pluginKey;
        LACEnabled = lACEnabled;
        // Parameters named like their properties need this., or the parameter would be assigned to
        // itself.
        this.LACAvailable = LACAvailable;
        this.LocalStorageEnabled = LocalStorageEnabled;
        this.LocalStorageAvailable = LocalStorageAvailable;
        PluginUrl = pluginurl;
        IsRelease = isrelease;
        IsCredentialStore = iscredentialstore;
    }
    [JsonPropertyName("pluginName")]
    public string PluginName { get; set; }
    [JsonPropertyName("pluginKey")]
    public string PluginKey { get; set; }
    /// <summary>
    /// Nullable, unlike the other flags, so an unknown LAC setting can be sent as null.
    /// </summary>
    [JsonPropertyName("lacEnabled")]
    public bool? LACEnabled { get; set; }
    [JsonPropertyName("lacAvailable")]
    public bool LACAvailable { get; set; }
    [JsonPropertyName("localStorageEnabled")]
    public bool LocalStorageEnabled { get; set; }
    [JsonPropertyName("localStorageAvailable")]
    public bool LocalStorageAvailable { get; set; }
    [JsonPropertyName("pluginUrl")]
    public string PluginUrl { get; set; }
    [JsonPropertyName("isRelease")]
    public bool IsRelease { get; set; }
    [JsonPropertyName("isCredentialStore")]
    public bool IsCredentialStore { get; set; }
}
