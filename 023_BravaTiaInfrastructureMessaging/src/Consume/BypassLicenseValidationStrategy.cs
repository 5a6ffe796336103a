/*
 * Accepts every license check, returning true with an empty message, so a consumer using it never
 * skips messages for licensing.
 */
using BravaTia.Infrastructure.Messaging.Abstractions.Consume;

namespace BravaTia.Infrastructure.Messaging.Consume
{
    public class BypassLicenseValidationStrategy : ILicenseValidationStrategy
    {
        public Task<(bool, string)> IsValidLicenseAsync(IEnumerable<string> requiredFeatures, string tenantId, string topicName)
        {
            return Task.FromResult((true, string.Empty));
        }
    }
}
