/*
 * Declares a disposable SQLite access point. Start takes a user name, and IsStarted and IsDisposed
 * expose its state. It runs non-query, scalar, reader and generic Query calls from either raw SQL
 * or a prepared SQLiteCommand.
 */
using System.Data.SQLite;
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Components.Core
{
    public interface IDatabaseQueueManager: IDisposable
    {
        public bool Start(string userName);

        public int ExecuteNonQuery(string sql);
        public T ExecuteScalar<T>(string sql);
        /// <summary>
        /// Returns a live SQLiteDataReader, which is IDisposable, so the caller must dispose it to
        /// release it.
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql);

        public int ExecuteNonQuery(SQLiteCommand command);
        public T ExecuteScalar<T>(SQLiteCommand command);
        public SQLiteDataReader ExecuteReader(SQLiteCommand command);
        /// <summary>
        /// param defaults to null for SQL that needs no parameters.
        /// </summary>
        public IEnumerable<T> Query<T>(string sql, object param = null);
        public SQLiteCommand CreateCommand(string sql);
        public event Action ConnectionOpen;

        public bool IsStarted { get; }
        public string SqliteDbFilePath { get; }

        public string[] UniversalActivityRecordsColumns { get; }

        public bool IsDisposed { get; }
    }
}
