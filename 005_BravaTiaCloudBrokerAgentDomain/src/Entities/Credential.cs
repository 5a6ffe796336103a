/*
 * Stored settings for one plugin integration. Credentials holds the secret text, ProtectedData
 * optional bytes, and AdditionalData plugin-specific JSON that CredentialMetadataService reads and
 * writes. A new credential starts enabled, marked as release, sampled hourly, with a scan status
 * of Unknown.
 */
using System.Text.Json.Serialization;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;


namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class Credential : BaseEntityExt
{
    public const string CollectionName = "credentials";
    public int PluginType { get; set; }
    public string Credentials { get; set; } = String.Empty;
    public bool IsEnabled { get; set; } = true;
    public string? Description { get; set; }
    public string? Customer { get; set; }
    public DateTime? LastSuccessfulRequestTime { get; set; }
    public string SSO { get; set; } = string.Empty;
    public SampleRateOptions SampleRateOptions { get; set; } = new();
    public ScanStatus ScanStatus { get; set; } = new();
    public bool LACEnabled { get; set; } 
    public bool LocalStorageEnabled { get; set; }
    public bool IsRelease { get; set; } = true;
    public string? AdditionalData { get; set; }
    public byte[]? ProtectedData { get; set; }
}
