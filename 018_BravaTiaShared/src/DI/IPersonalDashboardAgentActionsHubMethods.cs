/*
 * Hub calls that deliver a released process screenshot to a user within a customer, or report by
 * process Guid that it was not found.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Models;

namespace BravaTia.Shared.DI;

public interface IPersonalDashboardAgentActionsHubMethods
{
    Task DisplayReleasedProcessScreenshot(ReleasedProcessScreenshot releasedProcessScreenshot, string username, string customerId);
    Task DisplayInformationThatTheReleasedProcessScreenshotWasNotFound(string processGuid, string username, string customerId);
}
