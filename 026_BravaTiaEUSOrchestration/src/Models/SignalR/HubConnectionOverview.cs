/*
 * Immutable pair of a connection count and an added-successfully flag.
 */
namespace BravaTia.EUS.Orchestration.Models.SignalR;

public class HubConnectionOverview(int connectionsCount, bool successfullyAdded)
{
	public int ConnectionsCount { get; } = connectionsCount;
	public bool SuccessfullyAdded { get; } = successfullyAdded;
}
