/*
 * Forwards buffered-message reads and writes to an OfflineMessagesDatabase that Initialize opens
 * on a given file, and stamps UTC times on inserts and updates. Initialize has to run before any
 * other member, because the database property starts as null and every method dereferences it.
 */
using AutoMapper;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using Serilog;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Persistence
{
    /// <summary>
    /// Class that provides offline messages for displays.
    /// </summary>
    public class PersistorBufferService : IPersistorBufferService
    {
        private readonly IMapper _mapper;
        public PersistorBufferService(Serilog.ILogger logger, AutoMapper.IMapper mapper)
        {
            _mapper = mapper;
            Logger = logger;
        }

        #region Class Properties
        /// <summary>
        /// Set by Initialize; the public setter also lets a caller supply an already opened
        /// database.
        /// </summary>
        public OfflineMessagesDatabase OfflineMessagesDatabase { get; set; } = null!;

        private Serilog.ILogger Logger { get; }
        #endregion

        public void Initialize(string dbFileName)
        {
            Logger.Information("Initializing PersistorBufferService with database: {DbFileName}", dbFileName);
            // Opening may rebuild the file and run the compression migration, and any exception
            // there is logged and rethrown to this caller.
            OfflineMessagesDatabase = new OfflineMessagesDatabase(Logger, dbFileName);
        }
        public BufferMessage GetBufferMessageById(int id)
        {
            return OfflineMessagesDatabase.GetBufferMessageById(id);
        }
        public List<BufferMessage> GetBufferMessages()
        {
            return OfflineMessagesDatabase.GetBufferMessages();
        }

        public List<(BufferMessage BufferMessage, int SizeInBytes)> GetBufferMessagesInBytes()
        {
            return OfflineMessagesDatabase.GetBufferMessagesInBytes();
        }

        public void AddBufferMessage(BufferMessage bufferMessage)
        {
            // UpdatedOn is read first and CreatedOn second from separate UtcNow calls, so
            // CreatedOn can be a tick later.
            bufferMessage.UpdatedOn = DateTime.UtcNow;
            bufferMessage.CreatedOn = DateTime.UtcNow;
            // Storage can compress the text in place, setting Message to null on this same object.
            OfflineMessagesDatabase.InsertBufferMessage(bufferMessage);
        }
        public void UpdateBufferMessageById(int id, BufferMessage bufferMessage)
        {
            // Only UpdatedOn is refreshed; the whole object replaces the stored row, so CreatedOn
            // keeps whatever the caller's instance holds.
            bufferMessage.UpdatedOn = DateTime.UtcNow;
            OfflineMessagesDatabase.ModifyBufferMessage(id, bufferMessage);
        }
        public bool DeleteBufferMessageById(int id)
        {
            return OfflineMessagesDatabase.RemoveBufferMessageById(id);
        }

        public bool DeleteBufferMessagesByReceiverId(int id)
        {
            // Returns false when no stored message has this receiver ID.
            return OfflineMessagesDatabase.RemoveBufferMessagesByReceiverId(id);
        }
        public bool DeleteBufferMessage(BufferMessage bufferMessage)
        {
            return OfflineMessagesDatabase.RemoveBufferMessage(bufferMessage);
        }
        public int DeleteAllBufferMessages()
        {
            return OfflineMessagesDatabase.RemoveAllBufferMessages();
        }

        public int GetNumberOfBufferMessages()
        {
            return OfflineMessagesDatabase.GetNumberOfBufferMessages();
        }
    }
}
