/*
 * Reads and writes plugin-specific metadata in a credential's AdditionalData as camelCase,
 * unindented JSON. SetMetadata overwrites the whole field, and GetMetadata returns null when the
 * field is empty. Both use the same options, so property names round-trip.
 */
using System.Text.Json;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Interfaces;

namespace BravaTia.CloudBrokerAgent.Domain.Services;

public static class CredentialMetadataService
{
    private static readonly JsonSerializerOptions _serializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = false
    };

    public static T? GetMetadata<T>(Credential credential) where T : class, IPluginMetadata
    {
        if (!string.IsNullOrEmpty(credential.AdditionalData))
            return JsonSerializer.Deserialize<T>(credential.AdditionalData, _serializerOptions);

        return null; // Return null if no Metadata is found
    }

    public static void SetMetadata<T>(Credential credential, T metadata) where T : class, IPluginMetadata
    {
        credential.AdditionalData = JsonSerializer.Serialize(metadata, _serializerOptions);
    }
}
