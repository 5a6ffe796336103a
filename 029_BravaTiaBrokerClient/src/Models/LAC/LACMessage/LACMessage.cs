/*
 * Pairs an optional source and a server with an untyped data payload. Server and Data both start
 * non-null.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.LAC.LACMessage
{
    public class LACMessage
    {
        public BrokerSource? Source { get; set; } = null;
        public Server Server { get; set; } = new Server();
        public object Data { get; set; } = new object();
    }
}
