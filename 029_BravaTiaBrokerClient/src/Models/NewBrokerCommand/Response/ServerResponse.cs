/*
 * Names one server and port in a command response.
 */
namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Response
{
    public class ServerResponse
    {
        public string ServerName { get; set; }=null;

        public int Port { get; set; }
    }
}
