using System.Collections.Generic;
using Confluent.Kafka;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Models;

/// <summary>
/// Kafka consumer settings holder
/// </summary>
public class ConsumerSettings
{
    /// <summary>
    /// Constructor that initializes the required license feature names
    /// </summary>
    /// <param name="requiredLicenseManagerFeatureNames">names of features that are required by consumer</param>
    public ConsumerSettings(IEnumerable<string> requiredLicenseManagerFeatureNames)
    {
        // The given sequence is stored as passed, not copied, so later changes to the caller's
        // collection show through and a null argument leaves the property null.
        RequiredLicenseManagerFeatureNames = requiredLicenseManagerFeatureNames;
    }

    /// <summary>
    /// Initializes new instance
    /// </summary>
    public ConsumerSettings()
    {
        // Defaults to an empty list, so a consumer built this way requires no licence features.
        RequiredLicenseManagerFeatureNames = new List<string>();
    }

    /// <summary>
    /// Unique identifier for the consumer
    /// </summary>
    public string Identifier { get; set; } = string.Empty;
    
    /// <summary>
    /// Determines if the consumer instance is enabled
    /// </summary>
    public bool IsEnabled { get; set; } = true;
    
    /// <summary>
    /// List of the topic names
    /// </summary>
    public IList<string> TopicNames { get; set; } = new List<string>();

    /// <summary>
    /// Kafka consumer configuration <see cref="ConsumerConfig"/>
    /// </summary>
    public ConsumerConfig ConsumerConfig { get; set; } = new();
    
    /// <summary>
    /// List of required LM feature names
    /// </summary>
    public IEnumerable<string> RequiredLicenseManagerFeatureNames { get; }
}
