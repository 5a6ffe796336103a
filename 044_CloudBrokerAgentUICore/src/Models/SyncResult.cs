/*
 * Reports a sync outcome through two factories: CreateSuccess sets Success with an optional
 * credential id, and CreateError clears Success and stores the message, leaving CredentialId null.
 */
namespace CloudBrokerAgentUI.Core.Models
{
    public class SyncResult
    {
        public bool Success { get; set; }
        public string? ErrorMessage { get; set; }
        public string? CredentialId { get; set; }

        public static SyncResult CreateSuccess(string? credentialId = null)
        {
            return new SyncResult { Success = true, CredentialId = credentialId };
        }

        public static SyncResult CreateError(string errorMessage)
        {
            return new SyncResult { Success = false, ErrorMessage = errorMessage };
        }
    }
}
