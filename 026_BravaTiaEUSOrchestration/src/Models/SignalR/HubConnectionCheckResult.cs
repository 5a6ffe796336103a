/*
 * Holds a set of connection ids and a Redis-presence flag, and derives from the ids whether any
 * exist and which comes first.
 */
using BravaTia.Shared;

namespace BravaTia.EUS.Orchestration.Models.SignalR;

public class HubConnectionCheckResult(ICollection<string> connectionIds, bool connectionExistsInRedis = false)
{
	public bool HasConnectionOnThisEusInstance => !ConnectionIds.IsNullOrEmpty();
	public string? FirstConnection => ConnectionIds?.FirstOrDefault();
	public ICollection<string> ConnectionIds { get; } = connectionIds;
	public bool ConnectionExistsInRedis { get; } = connectionExistsInRedis;
}
