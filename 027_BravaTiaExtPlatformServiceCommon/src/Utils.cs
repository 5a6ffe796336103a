/*
 * Static helpers shared by the service: they map error responses to ResponseError codes, find the
 * local and public IP address, wait a random time and install a process-wide HTTP proxy from
 * settings. They hold no state of their own, but ApplyProxySettings changes HttpClient's default
 * proxy and the key and IV of the crypto service passed in.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Enum;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Response;
using Serilog;
using ILogger = Serilog.ILogger;

namespace BravaTia.ExtPlatformService.Common
{
    public static class Utils
    {
        public static ResponseError GetResponseErrorCode(ExtPlatformErrorResponse response)
        {
            var error = ResponseError.SUCCESS;
            // Only 409 and 404 map to specific codes; every other status, whatever it is, yields
            // SUCCESS.
            if (response.ErrorStatusCode == HttpStatusCode.Conflict)
                error = ResponseError.DUPLICATED_REQUEST;

            else if (response.ErrorStatusCode == HttpStatusCode.NotFound)
                error = ResponseError.CANNOT_FIND_RECORDS;

            return error;
        }

        public static string GetLocalIpAddress()
        {
            try
            {
                UnicastIPAddressInformation mostSuitableIp = null;

                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                // Interfaces that are down or have no gateway are skipped, so loopback-only and
                // isolated adapters are never chosen.
                foreach (var network in networkInterfaces)
                {
                    if (network.OperationalStatus != OperationalStatus.Up)
                        continue;

                    var properties = network.GetIPProperties();

                    if (properties.GatewayAddresses.Count == 0)
                        continue;

                    foreach (var address in properties.UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            if (IPAddress.IsLoopback(address.Address))
                                continue;

                            // Linux reports neither the prefix origin nor DNS eligibility.
                            if (OperatingSystem.IsWindows() && address.PrefixOrigin == PrefixOrigin.Dhcp)
                            {
                                return address.Address.ToString();
                            }
                            // && binds tighter than ||. The first candidate is kept, and on
                            // Windows later ones replace it while it is not DNS-eligible; on other
                            // systems the first IPv4 address found wins.
                            if (mostSuitableIp == null || OperatingSystem.IsWindows() && !mostSuitableIp.IsDnsEligible)
                                mostSuitableIp = address;
                        }
                    }
                }

                // Returns an empty string when nothing qualifies; when enumeration throws, the
                // error is only logged and an empty string is returned too.
                return mostSuitableIp != null ? mostSuitableIp.Address.ToString() : "";
            }
            catch (Exception e)
            {
                Log.Error(e, "GetLocalIpAddress error");
            }
            return "";
        }


        public static string GetPublicIp()
        {
            // Returns the response body of a GET to a fixed external endpoint as text, untrimmed.
            // Network errors propagate to the caller.
            var request = WebRequest.Create("https://api.ipify.org/");
            using (var response = request.GetResponse())
            using (var stream = new System.IO.StreamReader(response.GetResponseStream() ?? throw new InvalidOperationException()))
            {
                return stream.ReadToEnd();
            }
        }

        public static async System.Threading.Tasks.Task RandomDelay(int from, int to)
        {
            Random rnd = new Random();
            // Bounds are in seconds and Random.Next excludes the upper bound, so from 2 and to 5
            // give a delay of 2000 to 4999 ms. A from greater than to throws
            // ArgumentOutOfRangeException.
            int delay = rnd.Next(from * 1000, to * 1000);
            await System.Threading.Tasks.Task.Delay(delay);
        }

        public static void ApplyProxySettings(ProxySettings proxySettings, ICryptoService cryptoService)
        {

            if(proxySettings == null)
                return;

            if(!proxySettings.UseProxy)
                return;

            try
            {

                // A malformed proxy URL is logged and leaves any previously set default proxy
                // untouched.
                if (!Uri.IsWellFormedUriString(proxySettings.ProxyUrl, UriKind.Absolute))
                {
                    Log.Error("Proxy address is not well formed: " + proxySettings.ProxyUrl);
                    return; 
                }

                var webProxy = new WebProxy()
                {
                    Address = new Uri(proxySettings.ProxyUrl),
                    BypassProxyOnLocal = proxySettings.BypassProxyOnLocal,
                    UseDefaultCredentials = false
                };

                if (proxySettings.UseCredentials)
                {
                    // Sets the shared key and IV on the supplied crypto service, which changes it
                    // for the caller too.
                    cryptoService.Key = EncryptKeys.Key;
                    cryptoService.Iv = EncryptKeys.Iv;

                    var password = proxySettings.Password;
                    var userName = proxySettings.UserName;

                    // Both values are decrypted where possible and otherwise used as stored, so
                    // plain-text and encrypted settings both work.
                    try
                    {
                        password = cryptoService.Decrypt(password);
                    }
                    catch (Exception) {}

                    try
                    {
                        userName = cryptoService.Decrypt(userName);
                    }
                    catch
                    {
                    }

                    webProxy.Credentials =
                        new NetworkCredential(userName, password);
                }

                // This is process-wide and applies to every HttpClient handler that relies on the
                // default proxy.
                System.Net.Http.HttpClient.DefaultProxy = webProxy;

            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so the caller carries on.
                Log.Error(e,$"Error defining proxy. Url: {proxySettings.ProxyUrl} UseCredentials: {proxySettings.UseCredentials} User name: {proxySettings.UserName}");
            }
        }
    }
}
