/*
 * Holds one plugin's record count, credential link, scan status, SSO options and feature flags as
 * exchanged in JSON; PluginsRecordsResponse wraps a list of these and ServiceItem keeps one per
 * displayed entry.
 */
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using System.Text.Json.Serialization;

namespace CloudBrokerAgentUI.Core.Models;

public class PluginsRecord
{
    [JsonPropertyName("pluginNameWithRecords")]
    public string PluginNameWithRecords { get; set; }

    [JsonPropertyName("records")]
    public int Records { get; set; }

    [JsonPropertyName("key")]
    public int Key { get; set; }

    [JsonPropertyName("credentialId")]
    public int CredentialId { get; set; }

    /// <summary>
    /// ScanStatus here resolves to the ScanStatus class in this same namespace, which takes
    /// precedence over a same-named type brought in by the using directive.
    /// </summary>
    [JsonPropertyName("status")]
    public ScanStatus Status { get; set; }

    [JsonPropertyName("pluginName")]
    public string PluginName { get; set; }

    [JsonPropertyName("pluginKey")]
    public string PluginKey { get; set; }

    [JsonPropertyName("lacEnabled")]
    public bool LacEnabled { get; set; }

    /// <summary>
    /// These three JSON names start with a capital letter, unlike the rest, and System.Text.Json
    /// matches names case-sensitively by default, so senders must use this exact casing.
    /// </summary>
    [JsonPropertyName("LacAvailable")]
    public bool LacAvailable { get; set; }

    [JsonPropertyName("LocalStorageAvailable")]
    public bool LocalStorageAvailable { get; set; }

    [JsonPropertyName("LocalStorageEnabled")]
    public bool LocalStorageEnabled { get; set; }

    [JsonPropertyName("pluginUrl")]
    public string PluginUrl { get; set; }

    [JsonPropertyName("isRelease")]
    public bool IsRelease { get; set; }

    [JsonPropertyName("isCredentialStore")]
    public bool IsCredentialStore { get; set; }

    /// <summary>
    /// The C# name IsAccountUrlStore is serialized as isAccountUrl.
    /// </summary>
    [JsonPropertyName("isAccountUrl")]
    public bool IsAccountUrlStore { get; set; }

    [JsonPropertyName("sampleRateOptions")]
    public SampleRateOptions SampleRateOptions { get; set; }

    [JsonPropertyName("ssoAvailable")]
    public bool SsoAvailable { get; set; }

    [JsonPropertyName("sso")]
    public string Sso { get; set; }

    [JsonPropertyName("ssoDorpDownDto")]
    public SSODorpDown SSODorpDownDto { get; set; }
}
