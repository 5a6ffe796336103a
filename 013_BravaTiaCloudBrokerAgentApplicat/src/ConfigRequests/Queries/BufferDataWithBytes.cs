/*
 * Pairs a buffered message with an integer size for the byte-oriented buffer query.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public class BufferDataWithBytes
{
    public BufferMessage BufferMessage { get; set; }
    public int BufferMessageSize { get; set; }
}
