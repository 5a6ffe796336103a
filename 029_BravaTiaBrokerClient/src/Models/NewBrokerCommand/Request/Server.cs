/*
 * Targets one server by name and port number.
 */
namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Request
{
    public class Server
    {
        public string ServerName { get; set; }=null;

        public int Port { get; set; }
    }
}
