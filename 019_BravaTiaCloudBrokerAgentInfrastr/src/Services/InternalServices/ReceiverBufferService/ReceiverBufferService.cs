/*
 * Keeps a per-receiver message buffer in the persistence layer and evicts a receiver's oldest
 * messages when its stored total is over the receiver's limit. AddMessage reads receiver settings
 * through the persistor service and calls CheckBufferAvailabilityByReceiverId, which re-reads
 * stored messages on every call. This is how deletions in the eviction loop become visible. The
 * clear methods pass straight through to the buffer persistor.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.ReceiverBufferService
{
    public class ReceiverBufferService : IReceiverBufferService
    {
        readonly IPersistorService persistorService;
        readonly IPersistorBufferService persistorBufferService;

        public ReceiverBufferService(IPersistorService persistorService,
            IPersistorBufferService persistorBufferService)
        {
            this.persistorService = persistorService;
            this.persistorBufferService = persistorBufferService;
        }

        public List<BufferMessage> GetAllSortedByTime()
        {
            var result = new List<BufferMessage>();
            // Ascending order by UpdatedOn puts the oldest message first, which the eviction loop
            // in AddMessage depends on.
            result.AddRange(persistorBufferService.GetBufferMessages().OrderBy(x => x.UpdatedOn));
            return result;
        }

        public void AddMessage(BufferMessage message)
        {
            var receiver = persistorService.GetBrokerHubReceiverById(message.ReceiverId);
            // A receiver that is not found does not return here. Because availability is always
            // false for it, the loop below deletes all its buffered messages before the new one is
            // stored.
            if (receiver != null)
            {
                if (!receiver.AllowBuffering)
                {
                    return;
                }
            }
            if (CheckBufferAvailabilityByReceiverId(message.ReceiverId))
            {
                persistorBufferService.AddBufferMessage(message);
            }
            else
            {
                var bufferedMessages = GetAllSortedByTime()
                    .Where(x => x.ReceiverId == message.ReceiverId).ToList();
                // The loop stops once the stored total fits or nothing is left to delete. For
                // example, with a limit of 10 and sizes 4 then 7, the total is 11, so deleting 4
                // leaves 7 and the loop ends.
                while ((!CheckBufferAvailabilityByReceiverId(message.ReceiverId)) && bufferedMessages.Any())
                {
                    var msg = bufferedMessages.First();
                    persistorBufferService.DeleteBufferMessage(msg);
                    bufferedMessages.RemoveAt(0);

                }
                persistorBufferService.AddBufferMessage(message);
            }
        }

        public bool ClearByReceiverId(int receiverId)
        {
            return persistorBufferService.DeleteBufferMessagesByReceiverId(receiverId);
        }

        public void ClearById(int id)
        {
            persistorBufferService.DeleteBufferMessageById(id);
        }

        public void ClearAll()
        {
            persistorBufferService.DeleteAllBufferMessages();
        }

        public bool CheckBufferAvailabilityByReceiverId(int receiverId)
        {
            var existingBuffer = persistorBufferService.GetBufferMessages().FindAll(x => x.ReceiverId == receiverId).ToList();

            BrokerHubReceiver receiver = persistorService.GetBrokerHubReceiverById(receiverId);
            if (receiver == null)
                return false;
            else if (!receiver.AllowBuffering)
                return false;

            int maxSizeOfBuffer = receiver.BufferSizeInMb;
            // Only messages already stored are summed, so a new message is added without its own
            // size being checked. An empty buffer always counts as available.
            return !(existingBuffer.Any() &&
                   existingBuffer.Sum(m => m.MessageSize) > maxSizeOfBuffer
               );
        }
    }
}
