/*
 * Rewrites stored buffer messages that are not flagged as compressed through PrepareForStorage,
 * then writes a _meta marker document keyed by CompressionMigrationId; CheckIfMigrationNeeded
 * stays true until that marker exists with Completed set.
 */
using LiteDB;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Persistence
{
    /// <summary>
    /// The one-time migration of buffers written before compression: plain messages are stored
    /// compressed, and a marker in the _meta collection records that it ran.
    /// </summary>
    public partial class OfflineMessagesDatabase
    {
        private const string CompressionMigrationId = "CompressionMigration";

        private bool CheckIfMigrationCompleted()
        {
            // A missing marker gives null, which is not equal to true, so the migration counts as
            // not done.
            return _liteDatabase.GetCollection("_meta").FindById(CompressionMigrationId)?["Completed"].AsBoolean == true;
        }

        private bool CheckIfMigrationNeeded()
        {
            return !CheckIfMigrationCompleted();
        }

        private void MigrateToCompressionSupport()
        {
            int migrated = 0;
            // ToList reads all matches first, so no update is made while the query is still being
            // enumerated.
            foreach (BufferMessage message in _bufferMessageCollection.Find(x => !x.IsCompressed).ToList())
            {
                // Null or empty messages are left untouched and keep IsCompressed false, but the
                // marker is still written.
                if (!string.IsNullOrEmpty(message.Message))
                {
                    _bufferMessageCollection.Update(message.Id, PrepareForStorage(message));
                    migrated++;
                }
            }

            _liteDatabase.GetCollection("_meta").Upsert(new BsonDocument
            {
                ["_id"] = CompressionMigrationId,
                ["Completed"] = true,
                ["CompletedOn"] = DateTime.UtcNow
            });
            _liteDatabase.Checkpoint();
            Logger.Information("Compression migration completed, {Count} buffer messages compressed", migrated);
        }
    }
}
