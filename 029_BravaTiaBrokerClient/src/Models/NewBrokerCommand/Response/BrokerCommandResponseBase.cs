/*
 * Shared response fields for broker commands: an id, a vendor, the responding servers and a
 * message. Status is preset to OK, so a response reports success unless the status is set to
 * something else.
 */
using System.Collections.Generic;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Response
{
    public class BrokerCommandResponseBase
    {
        public string Id { get; set; } = null;

        public List<ServerResponse> Servers { get; set; } = new List<ServerResponse>();

        public string Vendor { get; set; } = null;

        public BrokerCommandResultStatus Status { get; set; } = BrokerCommandResultStatus.OK;

        public string Message { get; set; }
    }
}
