using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

public interface IPersistorBufferService
{
    void Initialize(string dbFileName);

    BufferMessage? GetBufferMessageByIdAsync(int id);

    List<BufferMessage> GetBufferMessages();

    /// <summary>
    /// Each message is paired with its stored id.
    /// </summary>
    List<(BufferMessage BufferMessage, int SizeInBytes)> GetBufferMessagesInBytes();

    void AddBufferMessageAsync(BufferMessage bufferMessage);

    void UpdateBufferMessageByIdAsync(int id, BufferMessage bufferMessage);

    bool DeleteBufferMessageByIdAsync(int id);

    /// <summary>
    /// Here the id is a receiver id, not a message id.
    /// </summary>
    bool DeleteBufferMessagesByReceiverIdAsync(int id);

    bool DeleteBufferMessageAsync(BufferMessage bufferMessage);

    int DeleteAllBufferMessages();

    int GetNumberOfBufferMessages();
}
