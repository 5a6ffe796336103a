/*
 * A plain data carrier with settable properties for a broker message's sending customer, host and
 * port, offline flag, id, local time and broker id.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models;

public class BaseBrokerMessage
{
    public  string? SendingCustomer { get; set; }
    
    public bool Offline { get; set; }

    public string? SendingHost { get; set; }

    public string? SendingPort { get; set; }

    public long MsgId { get; set; }

    public DateTime LmServerMessageLocalTime { get; set; }

    public string? BrokerId { get; set; }


}
