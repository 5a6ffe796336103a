/*
 * Builds the machine's fully qualified domain name from the host and domain names the network
 * stack reports. If the reported host is "localhost", it asks DNS for the real host name. Any
 * failure in the lookup falls back to Environment.MachineName.
 */
using Serilog;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace BravaTia.ExtPlatformService.Helpers
{
    public class KestrelHelper
    {
        private ILogger _logger;
        public KestrelHelper(ILogger logger)
        {
            _logger = logger;
        }
        public string GetFullyQualifiedDomainName()
        {
            try
            {
                var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                var hostName = GetHostName(ipGlobalProperties.HostName);
                // Host "app01" with domain "corp.local" gives "app01.corp.local". With a blank
                // domain the result is just "app01".
                return string.IsNullOrWhiteSpace(ipGlobalProperties.DomainName) ?
                    hostName :
                    $"{hostName}.{ipGlobalProperties.DomainName}";
            }
            catch (Exception)
            {
                return Environment.MachineName;
            }
        }
        private string GetHostName(string hostName)
        {
            string newHostName = "";
            // The comparison is case-sensitive and matches only the exact lowercase "localhost".
            if (hostName == "localhost".ToLower())
            {
                //try to get real hostname
                try
                {
                    newHostName = Dns.GetHostName();
                }
                catch (SocketException ex)
                {
                    // On a socket error the method logs a warning and returns an empty string.
                    Log.Warning($"Coud not get host name. Exception: {ex}");
                }
            }
            else
            {
                newHostName = hostName;
            }
            return newHostName;
        }
    }
}
