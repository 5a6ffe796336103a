/*
 * Storage contract for buffer messages, with Initialize taking a database file name. Deletes
 * report success as a bool or a removed count as an int. The byte-size query pairs each message
 * with its size.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

public interface IPersistorBufferService
{
    void Initialize(string dbFileName);

    BufferMessage? GetBufferMessageById(int id);

    List<BufferMessage> GetBufferMessages();

    List<(BufferMessage BufferMessage, int SizeInBytes)> GetBufferMessagesInBytes();

    void AddBufferMessage(BufferMessage bufferMessage);

    void UpdateBufferMessageById(int id, BufferMessage bufferMessage);

    bool DeleteBufferMessageById(int id);

    bool DeleteBufferMessagesByReceiverId(int id);

    bool DeleteBufferMessage(BufferMessage bufferMessage);

    int DeleteAllBufferMessages();

    int GetNumberOfBufferMessages();
}
