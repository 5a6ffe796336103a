/*
 * Processes a raw byte payload tagged with its topic name and reports the outcome as a
 * BaseResponse.
 */
using Confluent.Kafka;
using BravaTia.Microservices.Responses;
using System.Threading.Tasks;

namespace BravaTia.Microservices.Interfaces
{
    public interface IRequestProcessorWorker
    {
        Task<BaseResponse> ProcessRequestAsync(string topic, byte[] objBytes);
    }
}
