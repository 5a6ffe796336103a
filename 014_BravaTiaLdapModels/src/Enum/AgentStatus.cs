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
        Disabled = 4,

        // The agent (043) and the service (037, 017) name the same states in their own words;
        // the agent stores the service's status in its config file and schedules its jobs by it.
        /// <summary>The agent has not registered yet.</summary>
        Unregistered = New,
        OnApproval = WaitingForApproval,
        AgentNotActivated = WaitingForApproval,
        /// <summary>
        /// Registered and running: the service sets Active on registration, the agent saves
        /// Registered, and its jobs run on Enabled, Installed and Run.
        /// </summary>
        Active = Approved,
        Synced = Approved,
        Registered = Approved,
        Enabled = Approved,
        Installed = Approved,
        Run = Approved,
        AgentDisabled = Disabled,
        /// <summary>Marked deleted; the record stays in the database.</summary>
        Deleting = 5,
        DeleteRequest = Deleting,
        recordDeleted = Deleting,
        Deleted = Deleting,
        Disconnected = 6,
        Error = 7,
        Maintain = 8,
        NA = 9
    }
}
