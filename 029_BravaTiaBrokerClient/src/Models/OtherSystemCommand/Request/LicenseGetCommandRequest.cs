/*
 * Marks its command with the constant key fetch_file and reuses the base id, vendor, host and
 * port.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.OtherSystemCommand.Request;

public class LicenseGetCommandRequest : BrokerOtherSystemCommandRequestBase
{
    public const string COMMAND_KEY = "fetch_file";
}
