/*
 * Holds one SQL connection and one transaction, both opened lazily on first use, at the isolation
 * level given at construction (ReadCommitted by default). A session built over an outer session
 * owns nothing: it returns the outer connection and transaction, and its Commit and Rollback do
 * nothing, so only the outermost session ends the work. Commands from CreateCommand are enlisted
 * in the transaction, so the first command begins it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Briririx.ParkMaster.Common.Auxiliary;
using Briririx.ParkMaster.Common.DataAccess;

namespace Briririx.ParkMaster.Common.DataAccess
{
    /// <summary>Объект текущей сессии работы с БД</summary>
    [System.Data.SqlClient.SqlClientPermission(
        System.Security.Permissions.SecurityAction.Demand)]
    public sealed class DBSession : IDBSession, IDisposable {
        #region Member Vars
        SqlTransaction _Transaction;
        IsolationLevel _IsolationLevel;
        SqlConnection _Connection;
        DBSession _OuterSession;
        #endregion

        #region Constructors
        /// <summary>Конструктор сессии</summary>
        /// <param name="isolationLevel">Уровень изоляции транзакции</param>
        public DBSession(IsolationLevel isolationLevel) {
            _IsolationLevel = isolationLevel;
        }
        /// <summary>Конструктор сессии</summary>
        public DBSession()
            : this(IsolationLevel.ReadCommitted) {
        }
        /// <summary>Конструктор сессии</summary>
        public DBSession(DBSession outerSession)
            : this() {
            // A null outer session leaves this as an independent session with its own connection
            // and transaction.
            if (outerSession != null)
                _OuterSession = outerSession;
        }
        /// <summary>Конструктор сессии</summary>
        public DBSession(string connectionString)
            : this() {
            // Opens the connection at once, whereas the other constructors wait for the first
            // Connection read.
            _Connection = DalcCache.CreateOpenConnection(connectionString);
        }
        #endregion

        #region Properties
        /// <summary>Открытое соединение с БД</summary>
        public SqlConnection Connection {
            get {
                if (_OuterSession != null)
                    return _OuterSession.Connection;
                if (_Connection == null) {
                    _Connection = DalcCache.CreateOpenConnection();
                }
                return _Connection;
            }
        }
        /// <summary>Транзакция БД</summary>
        public SqlTransaction Transaction {
            get {
                if (_OuterSession != null)
                    return _OuterSession.Transaction;
                if (_Transaction == null) {
                    _Transaction = Connection.BeginTransaction(_IsolationLevel);
                }
                return _Transaction;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>Создание объекта-команды</summary>
        public SqlCommand CreateCommand() {
            SqlCommand oCmd = Connection.CreateCommand();
            // Raises the timeout to at least the common default; a larger timeout already on the
            // command is kept.
            if (oCmd.CommandTimeout < CommonConst.DefaultCommandTimeout) oCmd.CommandTimeout = CommonConst.DefaultCommandTimeout;
            oCmd.Transaction = Transaction;
            return oCmd;
        }
        public SqlCommand CreateStoredProcedureCommand()
        {
            SqlCommand oCmd = CreateCommand();
            oCmd.CommandType = CommandType.StoredProcedure;
            return oCmd;
        }
        /// <summary>Фиксация транзакции и закрытие соединения</summary>
        public void Commit() {
            // Nested sessions return here; the connection is closed in finally even when Commit
            // throws.
            if (_OuterSession != null)
                return;
            try {
                Transaction.Commit();
            }
            finally {
                Connection.Close();
            }
        }
        /// <summary>Откат транзакции и закрытие соединения</summary>
        public void Rollback() {
            if (_OuterSession != null)
                return;
            try {
                // Checks the field, not the property, so a rollback before any command does not
                // begin a transaction only to roll it back.
                if (_Transaction != null) {
                    Transaction.Rollback();
                }
            }
            finally {
                Connection.Close();
            }
        }
        /// <summary>Создание адаптера</summary>
        /// <param name="sqlSelect">Sql-команда</param>
        public SqlDataAdapter GetAdapter(string sqlSelect) {
            SqlCommand oCmd = CreateCommand();
            oCmd.CommandText = sqlSelect;
            return new SqlDataAdapter(oCmd);
        }
        /// <summary>Освобождение ресурсов</summary>
        public void Dispose() {
            // Disposes only objects this session created; for a nested session both fields stay
            // null, so the outer connection is left open.
            if (null != _Connection) {
                _Connection.Dispose();
                _Connection = null;
            }
            if (null != _Transaction) {
                _Transaction.Dispose();
                _Transaction = null;
            }
        }
        #endregion
    }
}
