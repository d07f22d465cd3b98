using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using Dapper;

namespace DrameNix.Common.Components.Core
{
    [ExcludeFromCodeCoverage]
    public abstract class DatabaseQueueManagerBase
    {
        /// <summary>
        /// Set by Start; a null or empty argument becomes the current OS account name.
        /// </summary>
        protected string _userName;
        protected const string C9Tec = "Dalmemex_Technologies";
        protected const string QuabeVia = "QuabeVia";
        protected const string SQLite = "SQLite";
        protected readonly ILogService _logService;
        /// <summary>
        /// Guards use of Connection through the Execute and Query methods. CreateCommand takes no
        /// lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _rwLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Raised synchronously at the end of Start. If a handler throws, Start logs it and returns
        /// false even though the connection is already open.
        /// </summary>
        public event Action ConnectionOpen;
        public bool IsStarted { get; protected set; } = false;
        public bool IsDisposed { get; protected set; } = false;
        protected SQLiteConnection Connection { get; set; }
        /// <summary>
        /// Null unless a subclass overrides it. A null segment makes Path.Combine, and so
        /// SqliteDbFilePath, throw.
        /// </summary>
        protected virtual string QuabeViaSqlite { get; private set; }

        /// <summary>
        /// One file per user under local app data, e.g.
        /// ...\Dalmemex_Technologies\QuabeVia\SQLite\&lt;user&gt;\QuabeVia.sqlite; _userName must
        /// be set first.
        /// </summary>
        public string SqliteDbFilePath
        {
            get
            {
                // Recomputed on every read, so it follows whatever _userName currently holds.
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    C9Tec,
                    QuabeVia,
                    SQLite,
                    _userName,
                    QuabeViaSqlite);
            }
        }

        public DatabaseQueueManagerBase(ILogService logService)
        {
            _logService = logService;
        }

        /// <summary>
        /// Returns true at once only when already started for the same name, compared
        /// case-sensitively. Any other name reruns the whole setup and opens a new Connection. For
        /// example, a second Start(null) compares the stored name with null, gets false, and
        /// reruns.
        /// </summary>
        public virtual bool Start(string userName)
        {
            try
            {
                if (IsStarted && _userName.Equals(userName))
                {
                    return true;
                }
                _userName = string.IsNullOrEmpty(userName) ? Environment.UserName : userName;
                CreateSqliteDb();
                CheckAndMoveDb();
                Connection = new SQLiteConnection("Data Source=" + SqliteDbFilePath);
                Connection.Open();
                IsStarted = true;
                ConnectionOpen?.Invoke();
                return true;
            }
            catch (Exception ex)
            {
                _logService.Fatal(ex, "sqlitepath=" + SqliteDbFilePath + " restusername=" + userName + " windowsusername=" + Environment.UserName);
            }
            return false;
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders. CreateFile writes an empty file
        /// that SQLite fills on first use.
        /// </summary>
        protected void CreateSqliteDb()
        {
            var path = Path.GetDirectoryName(SqliteDbFilePath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (!File.Exists(SqliteDbFilePath))
            {
                _logService.Info("New sqlite database created hostname=" + Environment.MachineName + " path=" + SqliteDbFilePath);
                SQLiteConnection.CreateFile(SqliteDbFilePath); // only runs once
            }
        }

        /// <summary>
        /// Subclasses put schema creation and upgrades here. It runs after the file exists and
        /// before Connection opens.
        /// </summary>
        protected virtual void CheckAndMoveDb()
        {

        }

        /// <summary>
        /// Returns "unknown" instead of throwing, so logging the version can never stop start-up.
        /// </summary>
        protected string GetSqliteVersion(SQLiteConnection connection)
        {
            try
            {
                return connection.Query<string>("SELECT sqlite_version()").First();
            }
            catch (Exception ex)
            {
                _logService.Error($"Could not retrieve version error={ex}");
            }

            return "unknown";
        }

        protected void DropTableIfColumnNotExists(SQLiteConnection connection, string table, string column)
        {
            if (!File.Exists(SqliteDbFilePath)) return;

            try
            {
                if (connection.Query<PragmaTableInfo>("PRAGMA TABLE_INFO('" + table + "')").All(x => x.name != column))
                {
                    connection.ExecuteScalar("DROP TABLE IF EXISTS '" + table + "'");
                }
            }
            catch (Exception ex)
            {
                _logService.Error("Could not drop table=" + table + " without column=" + column + ". Message=" + ex.Message);
            }
        }

        /// <summary>
        /// Errors are logged, not thrown, so callers carry on either way.
        /// </summary>
        protected void DropTableIfExists(SQLiteConnection connection, string table)
        {
            if (!File.Exists(SqliteDbFilePath)) return;

            try
            {
                connection.ExecuteScalar("DROP TABLE IF EXISTS '" + table + "'");
            }
            catch (Exception ex)
            {
                _logService.Error("Could not drop table=" + table + ". Message=" + ex.Message);
            }
        }

        /// <summary>
        /// Uses a bound parameter for the name. On a query error it logs and reports true.
        /// </summary>
        protected bool DoesTableExist(SQLiteConnection connection, string table)
        {
            try
            {
                return connection.Query<string>("SELECT name FROM sqlite_master where type='table' AND name=@table", new { table }).FirstOrDefault() != null;
            }
            catch (Exception ex)
            {
                _logService.Error("Could not find table=" + table + ". Message=" + ex.Message);
            }

            return true;
        }

        protected bool CreateColumnIfNotExists(SQLiteConnection connection, string table, string column, string type)
        {
            var createdColumn = false;
            if (!File.Exists(SqliteDbFilePath)) return false;

            try
            {
                if (connection.Query<PragmaTableInfo>("PRAGMA TABLE_INFO('" + table + "')").All(x => !string.Equals(x.name, column, StringComparison.InvariantCultureIgnoreCase)))
                {
                    connection.ExecuteScalar("ALTER TABLE '" + table + "' ADD " + column + " " + type + " NULL;");
                    createdColumn = true;
                }
            }
            catch (Exception ex)
            {
                _logService.Error("Could not alter table=" + table + " attempt to add column " + column + ". Message=" + ex.Message);
            }

            return createdColumn;
        }

        /// <summary>
        /// Before Start, CreateCommand returns null, but the overload it calls returns 0 on the
        /// IsStarted check before touching the command.
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(CreateCommand(sql));
        }

        public T ExecuteScalar<T>(string sql)
        {
            return ExecuteScalar<T>(CreateCommand(sql));
        }

        public SQLiteDataReader ExecuteReader(string sql)
        {
            return ExecuteReader(CreateCommand(sql));
        }

        #region sync operator
        /// <summary>
        /// Returns the affected row count. A 0 can also mean not started or disposed.
        /// </summary>
        public int ExecuteNonQuery(SQLiteCommand command)
        {
            if (!IsStarted)
            {
                return 0;
            }

            if (IsDisposed)
            {
                _logService.Warn("DatabaseQueueManager Disposed.  Discarding SQL Command");
                return 0;
            }

            _rwLock.EnterWriteLock();
            try
            {
                return command.ExecuteNonQuery();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The result is unboxed directly, so T must match the stored type. A SQLite integer comes
        /// back as long, so asking for int throws InvalidCastException. Uses the write lock even
        /// for reads.
        /// </summary>
        public T ExecuteScalar<T>(SQLiteCommand command)
        {
            if (!IsStarted)
            {
                return default(T);
            }

            if (IsDisposed)
            {
                _logService.Warn("DatabaseQueueManager Disposed.  Discarding SQL Command");
                return default(T);
            }

            _rwLock.EnterWriteLock();
            try
            {
                return (T)command.ExecuteScalar();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The read lock covers only the creation of the reader, not the caller's later reads. The
        /// caller owns and must dispose the returned reader.
        /// </summary>
        public SQLiteDataReader ExecuteReader(SQLiteCommand command)
        {
            if (!IsStarted)
            {
                return null;
            }
            if (IsDisposed)
            {
                _logService.Warn("DatabaseQueueManager Disposed.  Discarding SQL Command");
                return null;
            }
            _rwLock.EnterReadLock();
            try
            {
                return command.ExecuteReader();
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Checks only Connection, not IsStarted or IsDisposed. Dapper buffers rows by default, so
        /// they are read while the lock is held.
        /// </summary>
        public IEnumerable<T> Query<T>(string sql, object param = null)
        {
            if (Connection == null)
                return Enumerable.Empty<T>();

            _rwLock.EnterReadLock();
            try
            {
                return Connection.Query<T>(sql, param);
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns null before Start; the command is bound to the shared Connection.
        /// </summary>
        public SQLiteCommand CreateCommand(string sql)
        {
            if (Connection == null)
                return null;

            return new SQLiteCommand(sql, Connection);
        }
        #endregion

        /// <summary>
        /// Does nothing if never started or already disposed. IsStarted stays true, so later
        /// Execute calls hit the IsDisposed check, log a warning and return defaults.
        /// </summary>
        public void Dispose()
        {
            if (!IsStarted || IsDisposed)
            {
                return;
            }

            Connection?.Dispose();
            IsDisposed = true;
        }
    }
}
