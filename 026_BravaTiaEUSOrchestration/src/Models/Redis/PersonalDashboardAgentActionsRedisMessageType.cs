/*
 * Two screenshot outcomes for the personal dashboard, with explicit integer values.
 */
namespace BravaTia.EUS.Orchestration.Models.Redis;

public enum PersonalDashboardAgentActionsRedisMessageType
{
    DisplayReleasedProcessScreenshot = 0,
    DisplayInformationThatTheReleasedProcessScreenshotWasNotFound = 1
}
