// Stands in for Hangfire.LiteDB (not served): the one call the Cloud Broker Agent makes,
// UseLiteDbStorage(file), keeps Hangfire's jobs in that file through Hangfire.Storage.SQLite,
// looking for queued jobs every second.
using System;
using Hangfire.Storage.SQLite;

namespace Hangfire.LiteDB
{
    public static class LiteDbStorageExtensions
    {
        public static IGlobalConfiguration<SQLiteStorage> UseLiteDbStorage(this IGlobalConfiguration configuration, string databasePath)
        {
            return configuration.UseSQLiteStorage(databasePath, new SQLiteStorageOptions { QueuePollInterval = TimeSpan.FromSeconds(1) });
        }
    }
}
