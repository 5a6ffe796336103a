/*
 * Names a license server by integer id and lists its hosts, starting with an empty list.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.LMServerEvents
{
    public class DeleteLicenseServerEventRequest
    {
        public int LicenseServerId { get; set; }

        public List<LicenseManagerHost> Hosts { get; set; } = new List<LicenseManagerHost>();
    }
}
