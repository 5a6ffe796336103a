/*
 * Adds nothing to the base response fields, so Status starts as OK.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Response
{
    public class DeployLicenseFileResponse : BrokerCommandResponseBase
    {}
}
