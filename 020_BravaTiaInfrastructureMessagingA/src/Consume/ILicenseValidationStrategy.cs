using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Infrastructure.Messaging.Abstractions.Consume;

/// <summary>
/// The license validator strategy
/// </summary>
public interface ILicenseValidationStrategy
{
    /// <summary>
    /// Validates the license by a list of required LM feature names
    /// </summary>
    /// <param name="requiredFeatures">List of required LM feature names</param>
    /// <param name="tenantId">Tenant id</param>
    /// <param name="topicName">Topic name</param>
    Task<(bool isValidLicense, string validationMessage)> IsValidLicenseAsync(IEnumerable<string> requiredFeatures, string tenantId, string topicName);
}
