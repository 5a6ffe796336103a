/*
 * Contract for sending an object to a named broker topic with a numeric request type, and for
 * creating and deleting topics.
 */
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.Interface
{
    public interface IKafkaWorker
    {
        Task<BaseResponse> SendDataToBroker<T>(string topicName, T obj, int requestType);

        Task CreateTopic(string topicName);

        Task DeleteTopic(string topicName);
    }
}
