/*
 * Adds a list of LACMessage entries, starting empty, to the base cloud agent request fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.CloudBrokerAgent;

namespace BravaTia.BrokerClient.Models.LAC.LACMessage
{
    public class CloudBrokerAgentLACMessage:BaseCloudBrokerAgentRequest
    {
        public List<LACMessage> Messages { get; set; } = new List<LACMessage>();
    }

}
