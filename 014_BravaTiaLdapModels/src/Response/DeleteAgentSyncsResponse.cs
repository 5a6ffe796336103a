using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    /// <summary>
    /// Names the syncs kept because jobs were running; the others were removed.
    /// </summary>
    public class DeleteAgentSyncsResponse : ErrorResponse
    {
        /// <summary>
        /// List of Syncs that not deleted because it has in progress jobs
        /// </summary>
        public List<string> NonDeleteSyncs { get; set; }
    }

    /// <summary>
    /// Same shape as the agent variant, used when syncs are deleted directly.
    /// </summary>
    public class DeleteSyncsResponse : ErrorResponse
    {
        /// <summary>
        /// List of Syncs that not deleted because it has in progress jobs
        /// </summary>
        public List<string> NonDeleteSyncs { get; set; }
    }
}
