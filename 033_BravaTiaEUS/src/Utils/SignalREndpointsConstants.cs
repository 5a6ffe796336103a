/*
 * Holds the relative paths of four SignalR hubs as compile-time constants; each path begins with a
 * slash, and their casing differs.
 */
namespace BravaTia.EUS.Utils
{
    public static class SignalREndpointsConstants
    {
        public const string PUSH_NOTIFICATIONS_HUB_ENDPOINT = "/pushNotificationsHub";
        public const string AGENTS_HUB_ENDPOINT = "/AgentsHub";
        public const string LOG_WINDOW_HUB_ENDPOINT = "/LogWindowHub";
        public const string PERSONAL_DASHBOARD_AGENT_ACTIONS_HUB_ENDPOINT = "/PersonalDashboardAgentActionsHub";
    }
}
