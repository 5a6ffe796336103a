namespace BravaTia.CloudBrokerAgent.Domain.Interfaces;

/// <summary>
/// Marks a plug-in's metadata type kept in Credential.AdditionalData.
/// </summary>
public interface IPluginMetadata
{
}
