/*
 * Finds an IPv4 address for this agent. It looks first at active local interfaces, then at the
 * address the socket route would use, and falls back to the loopback address.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public class GetCloudBrokerAgentIpQueryHandler : IRequestHandler<GetCloudBrokerAgentIpRequest, string>
{
    public Task<string> Handle(GetCloudBrokerAgentIpRequest request, CancellationToken cancellationToken)
    {
        var networkInterface = NetworkInterface.GetAllNetworkInterfaces();
        foreach (var item in networkInterface)
        {
            if (item.OperationalStatus != OperationalStatus.Up)
                continue;
                
            if (item.NetworkInterfaceType is NetworkInterfaceType.Loopback or NetworkInterfaceType.Tunnel)
                continue;
                
            var ipProps = item.GetIPProperties();
            foreach (var addressInfo in ipProps.UnicastAddresses)
            {
                if (addressInfo.Address.AddressFamily != AddressFamily.InterNetwork)
                    continue;
                    
                var ip = addressInfo.Address;
                
                if (!ip.GetAddressBytes().AsSpan(0, 2).SequenceEqual<byte>([169, 254]))
                {
                    return Task.FromResult(ip.ToString());
                }
            }
        }

        try
        {
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // A UDP connect sends no packet. It only makes the OS choose the route and the local
            // address it would use toward that public address.
            socket.Connect("8.8.8.8", 53);
                
            if (socket.LocalEndPoint is IPEndPoint endPoint && endPoint.Address.AddressFamily == AddressFamily.InterNetwork)
            {
                return Task.FromResult(endPoint.Address.ToString());
            }
        }
        catch
        {
            // Ignore
        }

        // Reached when no interface qualifies and the socket step either threw or gave no IPv4
        // endpoint. Returns 127.0.0.1.
        return Task.FromResult(IPAddress.Loopback.ToString());
    }
}
