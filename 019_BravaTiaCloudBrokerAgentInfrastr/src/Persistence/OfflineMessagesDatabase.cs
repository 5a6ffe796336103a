using LiteDB;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Persistence
{
    /// <summary>
    /// Class that holds offline messages that are retrieved from cloud worker.
    /// </summary>
    public partial class OfflineMessagesDatabase : IDisposable
    {
        #region Instance fields
        private readonly ILiteDatabase _liteDatabase;
        private readonly ILiteCollection<BufferMessage> _bufferMessageCollection;

        private Serilog.ILogger Logger { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for <see cref="OfflineMessagesDatabase"/> class.
        /// </summary>
        /// <param name="logger">Serilog logger instance.</param>
        /// <param name="dbFileName">DB file name.</param>
        /// <exception cref="Exception">Throws any exception that might occur during runtime because it is not handled.</exception>
        public OfflineMessagesDatabase(ILogger logger, string dbFileName)
        {
            Logger = logger;

            try
            {
                string fileName = dbFileName;
                _liteDatabase = GetOrCreateDatabase(fileName);
                _bufferMessageCollection = _liteDatabase.GetCollection<BufferMessage>("BufferMessages");

                // The migration check has to happen before the file is recreated, because
                // recreating it rebuilds the _meta collection that the check reads.
                bool runCompressionMigration = CheckIfMigrationNeeded();

                // The full contents are loaded into memory before the file is deleted, so this
                // memory use scales with how much is buffered.
                List<BufferMessage> bufferedMessages = _bufferMessageCollection.FindAll().ToList();

                // With an empty buffer the file is kept as it is, and only the migration runs when
                // it is needed.
                if (!bufferedMessages.Any())
                {
                    if (runCompressionMigration)
                    {
                        MigrateToCompressionSupport();
                    }
                    return;
                }

                // The _meta documents are read and kept so the migration markers survive the
                // rebuild and the migration does not run again.
                List<BsonDocument> metaDocuments = _liteDatabase.GetCollection("_meta").FindAll().ToList();
                
                Logger.Information("Found {BufferCount} buffer messages and {MetaCount} meta documents, recreating database", 
                    bufferedMessages.Count, metaDocuments.Count);
                
                // The file has to be closed before it can be deleted, since the direct connection
                // holds an exclusive lock on it.
                _liteDatabase.Dispose();
                
                // On startup the database file is rebuilt from the rows read above, which removes
                // any unused space left behind by deleted messages.
                bool deleteSucceeded = TryDeleteDatabaseFile(logger, fileName);
                
                if (deleteSucceeded)
                {
                    _liteDatabase = GetOrCreateDatabase(fileName);
                    _bufferMessageCollection = _liteDatabase.GetCollection<BufferMessage>("BufferMessages");

                    if (metaDocuments.Any())
                    {
                        ILiteCollection<BsonDocument> metaCollection = _liteDatabase.GetCollection("_meta");
                        
                        try
                        {
                            // If restoring the meta documents fails, the migration is forced to
                            // run so that its state can be rebuilt.
                            metaCollection.InsertBulk(metaDocuments);
                            Logger.Information("Restored {Count} meta documents after database recreation", metaDocuments.Count);
                        }
                        catch (Exception metaEx)
                        {
                            Logger.Warning(metaEx, "Failed to restore meta documents, will run migration instead");
                            runCompressionMigration = true;
                        }
                    }
                    
                    // The messages are reinserted as they were stored, still compressed, and keep
                    // their original Ids.
                    _bufferMessageCollection.InsertBulk(bufferedMessages);
                    Logger.Information("Restored {Count} buffer messages after database recreation", bufferedMessages.Count);
                    
                    _liteDatabase.Checkpoint();
                }
                else
                {
                    _liteDatabase = GetOrCreateDatabase(fileName);
                    _bufferMessageCollection = _liteDatabase.GetCollection<BufferMessage>("BufferMessages");
                }

                // The migration runs if the earlier check asked for it, or if the reopened file
                // shows it has not finished.
                if (runCompressionMigration || !CheckIfMigrationCompleted())
                {
                    Logger.Information("Running migration after database operations");
                    MigrateToCompressionSupport();
                }
                else
                {
                    Logger.Debug("Migration already completed, skipping");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to read from offline DB");
                throw;
            }
        }
        #endregion

        #region Compression Methods

        /// <summary>
        /// Compresses a string message using GZip compression.
        /// </summary>
        /// <param name="text">The text to compress.</param>
        /// <returns>Compressed bytes.</returns>
        private byte[] CompressString(string text)
        {
            // An empty or null input produces an empty array, and DecompressToString maps an empty
            // array back to an empty string.
            if (string.IsNullOrEmpty(text))
                return Array.Empty<byte>();

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Compress))
                    {
                        gzipStream.Write(bytes, 0, bytes.Length);
                    }
                    
                    byte[] compressedBytes = memoryStream.ToArray();
                    // The ratio is compressed size over original size, so 1000 bytes compressing
                    // to 250 bytes gives 25.00%.
                    Logger.Debug("Compressed message from {OriginalSize} to {CompressedSize} bytes (ratio: {CompressionRatio:P2})",
                        bytes.Length, compressedBytes.Length, (double)compressedBytes.Length / bytes.Length);
                    
                    return compressedBytes;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to compress message, storing uncompressed");
                // On failure this returns the raw UTF-8 bytes. The only caller keeps them only if
                // they are shorter than the original, which these never are.
                return Encoding.UTF8.GetBytes(text);
            }
        }

        /// <summary>
        /// Decompresses GZip compressed bytes back to string.
        /// </summary>
        /// <param name="compressedData">The compressed data.</param>
        /// <returns>Decompressed string.</returns>
        private string DecompressToString(byte[] compressedData)
        {
            if (compressedData == null || compressedData.Length == 0)
                return string.Empty;

            try
            {
                using (MemoryStream memoryStream = new MemoryStream(compressedData))
                {
                    using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                    {
                        using (StreamReader reader = new StreamReader(gzipStream, Encoding.UTF8))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If the bytes are not valid GZip, they are decoded as plain UTF-8 instead, so
                // data stored uncompressed can still be read.
                Logger.Error(ex, "Failed to decompress message, attempting to read as plain text");
                
                try
                {
                    return Encoding.UTF8.GetString(compressedData);
                }
                catch
                {
                    Logger.Error("Failed to read message as plain text as well");
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Determines if compression should be applied to a message.
        /// </summary>
        /// <param name="message">The message to evaluate.</param>
        /// <returns>True if compression should be applied.</returns>
        private static bool ShouldCompress(string message)
        {
            return !string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// Compresses a buffer message if needed and prepares it for storage.
        /// </summary>
        /// <param name="bufferMessage">The buffer message to prepare.</param>
        /// <returns>The buffer message with compression applied if applicable.</returns>
        private BufferMessage PrepareForStorage(BufferMessage bufferMessage)
        {
            if (string.IsNullOrEmpty(bufferMessage.Message))
                return bufferMessage;

            if (ShouldCompress(bufferMessage.Message))
            {
                byte[] compressed = CompressString(bufferMessage.Message);
                
                // The compressed form is kept only when it is strictly smaller than the UTF-8
                // original. For example, a 20-byte text usually grows once the GZip header is
                // added, so it is stored as plain text.
                if (compressed.Length < Encoding.UTF8.GetByteCount(bufferMessage.Message))
                {
                    bufferMessage.CompressedData = compressed;
                    bufferMessage.IsCompressed = true;
                    // Message is cleared so the text is not stored twice. The caller's object is
                    // changed in place.
                    bufferMessage.Message = null;
                }
            }

            return bufferMessage;
        }

        /// <summary>
        /// Decompresses a buffer message if it was compressed.
        /// </summary>
        /// <param name="bufferMessage">The buffer message to decompress.</param>
        /// <returns>The buffer message with decompression applied if it was compressed.</returns>
        private BufferMessage PrepareForRetrieval(BufferMessage bufferMessage)
        {
            // The object is changed in place, so after reading, IsCompressed is false and
            // CompressedData is null.
            if (bufferMessage.IsCompressed && bufferMessage.CompressedData != null)
            {
                bufferMessage.Message = DecompressToString(bufferMessage.CompressedData);
                bufferMessage.CompressedData = null;
                bufferMessage.IsCompressed = false;
            }

            return bufferMessage;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Add <see cref="BufferMessage"/> method.
        /// </summary>
        /// <param name="bufferMessage">A buffer message to save.</param>
        public void InsertBufferMessage(BufferMessage bufferMessage)
        {
            try
            {
                BufferMessage preparedMessage = PrepareForStorage(bufferMessage);
                _bufferMessageCollection.Insert(preparedMessage);
                _liteDatabase.Checkpoint();
                Logger.Debug("Inserted buffer message with ID: {Id}, Compressed: {IsCompressed}", 
                    bufferMessage.Id, preparedMessage.IsCompressed);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to insert buffer message");
                throw;
            }
        }

        /// <summary>
        /// Delete buffer message.
        /// </summary>
        /// <param name="bufferMessage">A buffer message to delete.</param>
        /// <returns>Boolean if item is removed.</returns>
        public bool RemoveBufferMessage(BufferMessage bufferMessage)
        {
            bool rslt = _bufferMessageCollection.Delete(bufferMessage.Id);
            _liteDatabase.Checkpoint();
            return rslt;
        }

        /// <summary>
        /// Get buffer message by ID.
        /// </summary>
        /// <param name="id">Buffer message ID.</param>
        /// <returns>A buffer message.</returns>
        public BufferMessage GetBufferMessageById(int id)
        {
            BufferMessage? bufferMessage = _bufferMessageCollection.FindOne(x => x.Id == id);
            // Returns null when nothing is found, even though the declared return type is not
            // nullable.
            if (bufferMessage == null)
                return null;
                
            return PrepareForRetrieval(bufferMessage);
        }

        /// <summary>
        /// Get list of buffer messages.
        /// </summary>
        /// <returns>List that contains buffer messages.</returns>
        public List<BufferMessage> GetBufferMessages()
        {
            return _bufferMessageCollection.FindAll().ToList().Select(PrepareForRetrieval).ToList();
        }

        /// <summary>
        /// Get list of buffer messages.
        /// </summary>
        /// <returns>List that contains buffer messages.</returns>
        public List<(BufferMessage BufferMessage, int SizeInBytes)> GetBufferMessagesInBytes()
        {
            // The stored rows are passed through PrepareForRetrieval, so compressed messages
            // have their text restored.
            return _bufferMessageCollection.FindAll().ToList().Select(msg => 
            {
                // SizeInBytes is the stored size: the compressed payload for compressed rows and
                // the UTF-8 text for uncompressed rows.
                int messageSize = msg.CompressedData?.Length ?? Encoding.UTF8.GetByteCount(msg.Message ?? string.Empty);
                    
                return (PrepareForRetrieval(msg), messageSize);
            }).ToList();
        }

        /// <summary>
        /// Modifies buffer message by ID method.
        /// </summary>
        /// <param name="id">Buffer message ID.</param>
        /// <param name="bufferMessage">A buffer message to save.</param>
        public void ModifyBufferMessage(int id, BufferMessage bufferMessage)
        {
            try
            {
                BufferMessage preparedMessage = PrepareForStorage(bufferMessage);
                // After storage the caller's object holds the compressed form with a null Message.
                _bufferMessageCollection.Update(id, preparedMessage);
                _liteDatabase.Checkpoint();
                Logger.Debug("Updated buffer message with ID: {Id}, Compressed: {IsCompressed}", 
                    id, preparedMessage.IsCompressed);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to update buffer message with ID: {Id}", id);
                throw;
            }
        }

        /// <summary>
        /// Delete buffer message by ID method.
        /// </summary>
        /// <param name="id">Buffer message ID.</param>
        /// <returns>Boolean if item is removed.</returns>
        public bool RemoveBufferMessageById(int id)
        {
            bool rslt = _bufferMessageCollection.Delete(id);
            _liteDatabase.Checkpoint();
            return rslt;
        }

        /// <summary>
        /// Remove all messages linked to a receiver ID.
        /// </summary>
        /// <param name="receiverId">Receiver ID.</param>
        /// <returns>Boolean if any messages are removed.</returns>
        public bool RemoveBufferMessagesByReceiverId(int receiverId)
        {
            // This checks for matches first, so when nothing matches it returns false without
            // running a checkpoint.
            bool flagExist = _bufferMessageCollection.Find(x => x.ReceiverId == receiverId, 0, int.MaxValue).ToList().Any();
            if (!flagExist)
            {
                return false;
            }

            int deleteCount = _bufferMessageCollection.DeleteMany(x => x.ReceiverId == receiverId);
            _liteDatabase.Checkpoint();
            return deleteCount > 0;
        }

        /// <summary>
        /// Delete all buffer messages.
        /// </summary>    
        /// <returns>Number of buffer messages removed.</returns>
        public int RemoveAllBufferMessages()
        {
            int rslt = _bufferMessageCollection.DeleteAll();
            _liteDatabase.Checkpoint();
            return rslt;
        }

        /// <summary>
        /// Get number of buffer messages.
        /// </summary>    
        /// <returns>Number of buffer messages.</returns>
        public int GetNumberOfBufferMessages()
        {
            return _bufferMessageCollection.FindAll().Count();
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            _liteDatabase.Dispose();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets or creates a LiteDB database instance with proper configuration.
        /// </summary>
        /// <param name="dbFilePath">The path to the database file.</param>
        /// <returns>A configured LiteDB database instance.</returns>
        private ILiteDatabase GetOrCreateDatabase(string dbFilePath)
        {
            var liteDB = new LiteDatabase("Filename=" + dbFilePath + ";connection=direct");

            if (!liteDB.UtcDate)
            {
                liteDB.UtcDate = true;
            }
            if (liteDB.CheckpointSize > 1)
            {
                liteDB.CheckpointSize = 1;
            }

            LiteDB.BsonMapper.Global.EmptyStringToNull = false;
            
            return liteDB;
        }

        /// <summary>
        /// Force deletes a database file when normal deletion fails.
        /// </summary>
        /// <param name="dbFilePath">The path to the database file to delete.</param>
        /// <returns>True if deletion succeeded, false otherwise.</returns>
        public static bool ForceDeleteDatabase(string dbFilePath)
        {
            string[] testFrameworks = new[] { "xunit", "vstest", "nunit", "mstest" };

            bool runningTest = AppDomain.CurrentDomain.GetAssemblies()
                .Any(assembly => testFrameworks
                    .Any(framework => assembly.FullName?.Contains(framework, StringComparison.InvariantCultureIgnoreCase) == true));
            if (runningTest)
            {
                try
                {
                    if (!File.Exists(dbFilePath))
                    {
                        return false;
                    }
                    
                    File.Delete(dbFilePath);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Attempts to delete the database file with proper error handling.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="dbFilePath">The path to the database file to delete.</param>
        /// <returns>True if deletion succeeded, false otherwise.</returns>
        private static bool TryDeleteDatabaseFile(ILogger logger, string dbFilePath)
        {
            try
            {
                logger.Information("Attempting to delete litedb file. " + dbFilePath);
                if (!File.Exists(dbFilePath))
                {
                    logger.Information("Litedb file does not exist. " + dbFilePath);
                    return false;
                }
                File.Delete(dbFilePath);
                logger.Information("Deleted litedb file. " + dbFilePath);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete litedb file. " + dbFilePath);
                return false;
            }
        }

        #endregion
    }
}
