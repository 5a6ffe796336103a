/*
 * Declares a MediatR request returning a string, sent to fill the configuration's Ip.
 */
using MediatR;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;
public record GetCloudBrokerAgentIpRequest : IRequest<string>;
