/*
 * Result of a receiver connection check, made of a status and a message.
 */
using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace BravaTia.CloudBrokerAgent.Domain.Responses;

public record BrokerhubreceiverConnectionResponse(BrokerhubreceiverConnectionStatus Status, string Message);
