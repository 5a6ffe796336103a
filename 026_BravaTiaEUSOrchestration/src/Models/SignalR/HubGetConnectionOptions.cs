/*
 * Bundles the inputs for a hub connection lookup: payload, message type, username, customer id, a
 * no-connection exception message, a host name and a throw flag. All three constructors set the
 * same five required values. Each constructor adds at most one of host name or throw flag, so the
 * other keeps its default.
 */
using BravaTia.Shared.DIDependencies;

namespace BravaTia.EUS.Orchestration.Models.SignalR;

public class HubGetConnectionOptions<T>
{
	public string NoConnectionExceptionMessage { get; }

	public T Data { get; }

	public HubMessageType HubMessageType { get; }

	/// <summary>
	/// Stays empty unless the second constructor sets it, and it can still be set after
	/// construction.
	/// </summary>
	public string HostName { get; set; } = string.Empty;

	public string Username { get; }

	public string CustomerId { get; }

	/// <summary>
	/// Defaults to true, and only the third constructor can set it to false.
	/// </summary>
	public bool ShouldThrowException { get; } = true;

	public HubGetConnectionOptions(string noConnectionExceptionMessage, T data, HubMessageType hubMessageType, string username, string customerId)
	{
		NoConnectionExceptionMessage = noConnectionExceptionMessage;
		Data = data;
		HubMessageType = hubMessageType;
		Username = username;
		CustomerId = customerId;
	}

	public HubGetConnectionOptions(string noConnectionExceptionMessage, T data, HubMessageType hubMessageType, string username, string customerId, string hostName)
	{
		NoConnectionExceptionMessage = noConnectionExceptionMessage;
		Data = data;
		HubMessageType = hubMessageType;
		Username = username;
		CustomerId = customerId;
		HostName = hostName;
	}

	public HubGetConnectionOptions(string noConnectionExceptionMessage, T data, HubMessageType hubMessageType, string username, string customerId, bool shouldThrowException)
	{
		NoConnectionExceptionMessage = noConnectionExceptionMessage;
		Data = data;
		HubMessageType = hubMessageType;
		Username = username;
		CustomerId = customerId;
		ShouldThrowException = shouldThrowException;
	}
}
