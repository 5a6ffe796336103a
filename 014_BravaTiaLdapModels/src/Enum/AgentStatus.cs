namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>    
    /// New - Agent created, has waiting sync (entered propValue on install)
    /// WaitingForApproval - Default. Agent wait for approve on "Agents" screen, no sync will start unless approved
    /// Approved - Admin approved agents, sync will start
    /// Suspended - Sync paused. Could be started from "Jobs" screen for running jobs or "Start job" ldapSyncJob schedule (time or manual)
    /// Disabled - All syncs paused (even from ldapSyncJob schedule) until approved
    /// </summary>
    public enum AgentStatus
    {
        /// <summary>
        /// Numbers are fixed, since the status is stored by value.
        /// </summary>
        New = 0,
        WaitingForApproval = 1,
        Approved = 2,
        Suspended = 3,
        /// <summary>
        /// Disabled also stops scheduled syncs, unlike Suspended.
        /// </summary>
        Disabled = 4
    }
}
