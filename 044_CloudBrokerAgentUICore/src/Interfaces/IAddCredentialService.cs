/*
 * Contract for adding a credential from a plugin type, description, credential text, three flags
 * and sample-rate options, returning a nullable string.
 */
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IAddCredentialService
{
    Task<string?> AddCredentialAsync(
        string pluginType,
        string description,
        string credentials,
        bool isEnabled,
        bool lacEnabled,
        bool localStorageEnabled,
        SampleRateOptions sampleRateOptions);
}
