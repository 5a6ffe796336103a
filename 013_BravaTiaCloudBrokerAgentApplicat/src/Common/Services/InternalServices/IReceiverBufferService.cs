/*
 * Buffer of BufferMessage items that can be read back in time order and cleared by receiver, by
 * message id or all at once.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

public interface IReceiverBufferService
{
    void AddMessage(BufferMessage message);
    
    List<BufferMessage> GetAllSortedByTime();
    
    bool ClearByReceiverId(int receiverId);
    
    void ClearById(int id);

    void ClearAll();
    
    bool CheckBufferAvailabilityByReceiverId(int receiverId);
}
