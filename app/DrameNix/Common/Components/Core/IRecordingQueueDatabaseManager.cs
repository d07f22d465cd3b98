// Stands in for IRecordingQueueDatabaseManager, which no part holds: the SQLite store of the voice
// recording queue (table RecordingFileQueue), with the members its callers use.
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace DrameNix.Common.Components.Core
{
    public interface IRecordingQueueDatabaseManager : IDisposable
    {
        bool Start(string userName);
        int ExecuteNonQuery(SQLiteCommand command);
        IEnumerable<T> Query<T>(string sql, object param = null);
        SQLiteCommand CreateCommand(string sql);
        bool IsStarted { get; }
        bool IsDisposed { get; }
    }
}
