/*
 * Static helpers that run SQL text or stored procedures against SQL Server, mostly in two flavors.
 * One flavor is bound to a DBSession and enlists the command in the session's transaction; the
 * other takes a bare SqlConnection with no transaction. Most execute methods go through a
 * PrepareCommand overload, which checks input, sets the text, attaches the transaction or raises
 * the timeout, and copies the caller's SqlParameter objects onto the command. The caller then sets
 * CommandType and runs it, and overloads without a CommandType use CommandType.Text. The Obsolete
 * members mostly forward to these with CommandType.StoredProcedure.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using System.Diagnostics;
using Briririx.ParkMaster.Common.Auxiliary;
#pragma warning disable 0618
namespace Briririx.ParkMaster.Common.DataAccess
{
    public class SQLHelper
    {
        /// <summary>
        /// Private constructor, so the class is used only through its static members.
        /// </summary>
        private SQLHelper()
        {
        }

        /// <summary>
        /// Builds a command on the session's connection and binds it to the session's current
        /// transaction. The caller must set CommandType and dispose the command.
        /// </summary>
        public static IDbCommand PrepareCommand(string query, DBSession session, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.PrepareCommand.Begin. query=" + query);

            if (String.IsNullOrEmpty(query)) throw new ArgumentNullException("query");
            // A null session is reported through Debug.Fail and BaseException rather than
            // ArgumentNullException. The message says the session must already exist so that its
            // connection is later closed.
            if (null == session)
            {
                String str = @"Внимание!
                Сессия уже должна быть создана!
                Иначе потом она может быть не закрыта - получим утечку соединений!";
                Debug.Fail(str);
                throw new BaseException(str);
            }

            SqlCommand command = session.CreateCommand();
            command.CommandText = query;
            SqlTransaction tran = session.Transaction;
            // SqlTransaction.Connection becomes null once the transaction has been committed or
            // rolled back, so a finished transaction is rejected before any SQL runs.
            if (tran.Connection == null)
                throw new BaseException("Transaction is not valid any more");
            command.Transaction = tran;

            AddCommandParams(command, parameters);
            return command;
        }

        /// <summary>
        /// Transaction-free variant: the command gets only the connection, and its timeout is
        /// raised to at least CommonConst.DefaultCommandTimeout.
        /// </summary>
        public static IDbCommand PrepareCommand(string query, SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.PrepareCommand_NoTran.Begin. query=" + query);

            if (String.IsNullOrEmpty(query)) throw new ArgumentNullException("query");
            if (null == connection) throw new ArgumentNullException("connection");

            SqlCommand command = connection.CreateCommand();
            // The timeout is only ever raised, never lowered. A fresh SqlCommand starts at 30
            // seconds, so it ends at the larger of 30 and the constant.
            if (command.CommandTimeout < CommonConst.DefaultCommandTimeout) command.CommandTimeout = CommonConst.DefaultCommandTimeout;
            command.CommandText = query;

            AddCommandParams(command, parameters);
            return command;
        }

        /// <summary>
        /// Copies parameters onto the command in collection order. A null or empty collection adds
        /// nothing, and any element that is not a SqlParameter makes the foreach cast throw
        /// InvalidCastException.
        /// </summary>
        private static void AddCommandParams(SqlCommand command, ICollection parameters)
        {
            if (parameters != null
                && parameters.Count > 0)
                foreach (SqlParameter param in parameters)
                {
                    // Null entries are skipped, so callers may leave gaps in an optional parameter
                    // list.
                    if (null == param) continue;
                    Logger.VerboseTrace("param.Name=\"" + param.ParameterName + "\", Value=" + param.Value);
                    // A SqlParameter can belong to only one parameter collection, so the same
                    // instances cannot be passed to a second call while an earlier command still
                    // holds them.
                    command.Parameters.Add(param);
                }
        }

        /// <summary>
        /// Runs the query inside the session's transaction and returns an open reader. The caller
        /// must close the reader before the session issues another command on the same connection.
        /// </summary>
        public static IDataReader ExecuteReader(string query, CommandType commandType, DBSession session, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteReader.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, session, parameters))
            {
                command.CommandType = commandType;
                return command.ExecuteReader();
            }
        }
        public static IDataReader ExecuteReader(string query, CommandType commandType, SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteReader.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, connection, parameters))
            {
                command.CommandType = commandType;
                return command.ExecuteReader();
            }
        }
        public static IDataReader ExecuteReader(string query, SqlConnection connection, ICollection parameters)
        {
            return (ExecuteReader(query, CommandType.Text, connection, parameters));
        }
        public static IDataReader ExecuteReader(string query, DBSession session, ICollection parameters)
        {
            return (ExecuteReader(query, CommandType.Text, session, parameters));
        }

        /// <summary>
        /// Starts the reader asynchronously but blocks on the wait handle until it finishes, so the
        /// caller gets the result exactly as from a synchronous call.
        /// </summary>
        public static IDataReader ExecuteReaderAsync(string query, CommandType commandType,
            SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteReaderAsync.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, connection, parameters))
            {
                command.CommandType = commandType;
                IAsyncResult cResult = command.BeginExecuteReader();
                cResult.AsyncWaitHandle.WaitOne();
                return command.EndExecuteReader(cResult);
            }
        }
        public static IDataReader ExecuteReaderAsync(string query, CommandType commandType,
            DBSession session, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteReaderAsync.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, session, parameters))
            {
                command.CommandType = commandType;
                IAsyncResult cResult = command.BeginExecuteReader();
                cResult.AsyncWaitHandle.WaitOne();
                return command.EndExecuteReader(cResult);
            }
        }

        /// <summary>
        /// Reads the whole result into a new DataTable through SqlDataAdapter.Fill, inside the
        /// session's transaction.
        /// </summary>
        public static DataTable ExecuteDataTable(string query, CommandType commandType, DBSession session, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteDataTable.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, session, parameters))
            {
                command.CommandType = commandType;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataTable table = new DataTable();
                // Locale is set before Fill and governs string comparison, sorting and filtering
                // on the returned table.
                table.Locale = CommonConst.CultureRUS;
                adapter.Fill(table);
                return table;
            }
        }
        /// <summary>
        /// Without a transaction. If the connection is closed, Fill opens it and closes it again
        /// afterwards; an open connection is left open.
        /// </summary>
        public static DataTable ExecuteDataTable(string query, CommandType commandType, SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteDataTable_NoTran.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, connection, parameters))
            {
                command.CommandType = commandType;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataTable table = new DataTable();
                table.Locale = CommonConst.CultureRUS;
                adapter.Fill(table);

                return table;
            }
        }
        public static DataTable ExecuteDataTable(string query, SqlConnection connection, ICollection parameters)
        {
            return ExecuteDataTable(query, CommandType.Text, connection, parameters);
        }
        public static DataTable ExecuteDataTable(string query, DBSession session, ICollection parameters)
        {
            return ExecuteDataTable(query, CommandType.Text, session, parameters);
        }

        /// <summary>
        /// Executes within the session's transaction. The affected-row count from ExecuteNonQuery
        /// is discarded.
        /// </summary>
        public static void ExecuteNonQuery(string query, CommandType commandType, DBSession session, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteNonQuery.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, session, parameters))
            {
                command.CommandType = commandType;
                command.ExecuteNonQuery();
            }
        }
        public static void ExecuteNonQuery(string query, CommandType commandType, SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteNonQuery.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, connection, parameters))
            {
                command.CommandType = commandType;
                command.ExecuteNonQuery();
            }
        }
        public static void ExecuteNonQuery(string query, DBSession session, ICollection parameters)
        {
            ExecuteNonQuery(query, CommandType.Text, session, parameters);
        }
        public static void ExecuteNonQuery(string query, SqlConnection connection, ICollection parameters)
        {
            ExecuteNonQuery(query, CommandType.Text, connection, parameters);
        }

        /// <summary>
        /// Intended for long statements: the timeout is set to CommonConst.UnlimitedCommandTimeout
        /// after PrepareCommand, which overrides any value PrepareCommand gave.
        /// </summary>
        public static void ExecuteNonQueryAsync(string query, CommandType commandType,
            DBSession session, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteNonQueryAsync.Begin. query = " + query);

            if (String.IsNullOrEmpty(query)) throw new ArgumentNullException("query");
            // This check runs before PrepareCommand, so a null session here raises
            // ArgumentNullException instead of the Debug.Fail and BaseException path.
            if (null == session) throw new ArgumentNullException("session");

            SqlCommand command = (SqlCommand)PrepareCommand(query, session, parameters);
            // try/finally in place of using: the command is disposed even when the wait or
            // EndExecuteNonQuery throws.
            try
            {
                command.CommandTimeout = CommonConst.UnlimitedCommandTimeout;
                command.CommandType = commandType;
                IAsyncResult cResult = command.BeginExecuteNonQuery();
                cResult.AsyncWaitHandle.WaitOne();
                command.EndExecuteNonQuery(cResult);
            }
            finally
            {
                if (null != command)
                    command.Dispose();
            }
        }
        /// <summary>
        /// Same blocking begin, wait and end sequence as the session overload, on a bare
        /// connection. The unlimited timeout again replaces the one set in PrepareCommand.
        /// </summary>
        public static void ExecuteNonQueryAsync(string query, CommandType commandType,
            SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteNonQueryAsync.Begin. query = " + query);

            if (String.IsNullOrEmpty(query)) throw new ArgumentNullException("query");
            if (null == connection) throw new ArgumentNullException("connection");

            SqlCommand command = (SqlCommand)PrepareCommand(query, connection, parameters);
            try
            {
                command.CommandTimeout = CommonConst.UnlimitedCommandTimeout;
                command.CommandType = commandType;
                IAsyncResult cResult = command.BeginExecuteNonQuery();
                cResult.AsyncWaitHandle.WaitOne();
                command.EndExecuteNonQuery(cResult);
            }
            finally
            {
                if (null != command)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, null when the result has no rows, and
        /// DBNull.Value when that cell is SQL NULL.
        /// </summary>
        public static object ExecuteScalar(string query, CommandType commandType, DBSession session, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteReader.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, session, parameters))
            {
                command.CommandType = commandType;
                return command.ExecuteScalar();
            }
        }
        public static object ExecuteScalar(string query, CommandType commandType, SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteReader.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand(query, connection, parameters))
            {
                command.CommandType = commandType;
                return command.ExecuteScalar();
            }
        }
        public static object ExecuteScalar(string query, DBSession session, ICollection parameters)
        {
            return ExecuteScalar(query, CommandType.Text, session, parameters);
        }
        public static object ExecuteScalar(string query, SqlConnection connection, ICollection parameters)
        {
            return ExecuteScalar(query, CommandType.Text, connection, parameters);
        }

        /// <summary>
        /// Saves a DataTable's pending changes: the procedure serves as the adapter's select
        /// command, and SqlCommandBuilder derives insert, update and delete commands from it.
        /// </summary>
        public static void SaveDataTable(string procedureName, Hashtable parameters, DataTable table, DBSession session)
        {
            Logger.VerboseTrace("SQLHelper.SaveDataTable.Begin. query = " + procedureName);

            // The command comes straight from session.CreateCommand without PrepareCommand, so it
            // skips that method's null checks, transaction assignment and parameter tracing.
            SqlCommand command = session.CreateCommand();
            command.CommandText = procedureName;
            command.CommandType = CommandType.StoredProcedure;
            // Parameters are added by name from the Hashtable, so its unordered enumeration does
            // not affect binding to the stored procedure.
            if (parameters != null)
                foreach (DictionaryEntry param in parameters)
                    command.Parameters.AddWithValue(param.Key.ToString(), param.Value);

            SqlDataAdapter adapter = new SqlDataAdapter(command);
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
            // Update sends one statement per row whose RowState is Added, Modified or Deleted.
            adapter.Update(table);
            // Marks every row Unchanged, so a second call with the same table sends nothing.
            table.AcceptChanges();
        }

        /// <summary>
        /// The adapter must already have a SelectCommand. Its connection and transaction are
        /// replaced by the session's before Fill, so the read runs inside the session's
        /// transaction. The same DataSet instance is returned.
        /// </summary>
        public static DataSet FillDataSet(DataSet dataSet, SqlDataAdapter adapter, DBSession session)
        {
            adapter.SelectCommand.Connection = session.Connection;
            adapter.SelectCommand.Transaction = session.Transaction;
            adapter.Fill(dataSet);
            return dataSet;
        }

        /// <summary>
        /// Runs the procedure and then reads the value of one of the passed parameters, usually an
        /// Output or ReturnValue one. Reading it throws if no parameter of that name was supplied.
        /// </summary>
        [Obsolete("Please use ExecuteNonQuery")]
        public static object ExecuteProcedureWithReturnFieldValue(string procedureName, DBSession session,
            ICollection parameters, string returnParameterName)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteProcedureWithReturnFieldValue.Begin. query = " + procedureName);

            using (SqlCommand command = (SqlCommand)PrepareCommand(procedureName, session, parameters))
            {
                command.CommandType = CommandType.StoredProcedure;
                command.ExecuteNonQuery();
                // Output and return values are filled in only after execution completes, so this
                // read has to come after ExecuteNonQuery.
                return command.Parameters[returnParameterName].Value;
            }
        }

        [Obsolete("Please use ExecuteNonQuery")]
        public static void ExecuteProcedureWithReturnValues_NoTran(string procedureName, SqlConnection connection, ICollection parameters)
        {
            ExecuteNonQuery(procedureName, connection, parameters);
        }

        [Obsolete("Please use ExecuteScalar")]
        public static object ExecuteScalarProcedure(string procedureName, DBSession session, ICollection parameters)
        {
            return ExecuteScalar(procedureName, CommandType.StoredProcedure, session, parameters);
        }

        [Obsolete("Please use ExecuteScalar")]
        public static object ExecuteScalarProcedure_NoTran(String storedProcedure, SqlConnection connection, IList parameters)
        {
            return ExecuteScalar(storedProcedure, CommandType.StoredProcedure, connection, parameters);
        }
        
        [Obsolete("Please use ExecuteReader")]
        public static IDataReader ExecuteReaderFromStoredProcedure(String storedProcedure, DBSession session, IList parameters)
        {
            return ExecuteReader(storedProcedure, CommandType.StoredProcedure, session, parameters);
        }
        
        [Obsolete("Please use ExecuteReader")]
        public static IDataReader ExecuteReaderFromStoredProcedure(String storedProcedure, SqlConnection connection, IList parameters)
        {
            return ExecuteReader(storedProcedure, CommandType.StoredProcedure, connection, parameters);
        }

        /// <summary>
        /// Takes the same path as the connection overload above; both forward to ExecuteReader with
        /// CommandType.StoredProcedure.
        /// </summary>
        [Obsolete("Please use ExecuteReader")]
        public static IDataReader ExecuteReaderFromStoredProcedure_NoTran(String storedProcedure, SqlConnection connection, IList parameters)
        {
            return ExecuteReader(storedProcedure, CommandType.StoredProcedure, connection, parameters);
        }

        /// <summary>
        /// The command comes from DalcCache.CreateCommand rather than PrepareCommand, so the query
        /// check, timeout rule and parameter tracing of PrepareCommand do not apply here. Null
        /// parameters are skipped as in AddCommandParams.
        /// </summary>
        [Obsolete("Please use ExecuteReaderAsync")]
        public static IDataReader ExecuteReaderFromStoredProcedureAsync_NoTran(String storedProcedure, SqlConnection connection, IList parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteReaderAsync.Begin. query = " + storedProcedure);

            SqlCommand command = DalcCache.CreateCommand(storedProcedure, connection);
            try
            {
                if (parameters != null
                    && parameters.Count > 0)
                    foreach (SqlParameter param in parameters)
                    {
                        if (null == param) continue;
                        command.Parameters.Add(param);
                    }
                // Blocks on the wait handle just like ExecuteReaderAsync, so the reader is
                // returned only after execution has started and results are available.
                IAsyncResult cResult = command.BeginExecuteReader();
                cResult.AsyncWaitHandle.WaitOne();
                return command.EndExecuteReader(cResult);
            }
            finally
            {
                if (null != command)
                    command.Dispose();
            }
        }

        [Obsolete("Please use PrepareCommand")]
        public static IDbCommand PrepareCommand_NoTran(string query, SqlConnection connection, ICollection parameters)
        {
            return (PrepareCommand(query, connection, parameters));
        }

        [Obsolete("Please use ExecuteDataTable")]
        public static DataTable ExecuteDataTable_NoTran(String query, SqlConnection connection, ICollection parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteDataTable_NoTran.Begin. query = " + query);

            // Goes through obsolete PrepareCommand_NoTran, which warning 0618 is disabled for at
            // the top of the file. CommandType keeps SqlCommand's default, Text.
            using (SqlCommand command = (SqlCommand)PrepareCommand_NoTran(query, connection, parameters))
            {
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataTable table = new DataTable();
                table.Locale = CommonConst.CultureRUS;
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>
        /// Unlike ExecuteDataTable, the table is created before the command, and it is returned
        /// after the command has been disposed.
        /// </summary>
        [Obsolete("Please use ExecuteDataTable")]
        public static DataTable ExecuteStoredProcedure(string procedureName, DBSession session, IList parameters)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteStoredProcedure.Begin. query = " + procedureName);

            DataTable table = new DataTable();
            table.Locale = CommonConst.CultureRUS;

            using (SqlCommand command = (SqlCommand)PrepareCommand(procedureName, session, parameters))
            {
                command.CommandType = CommandType.StoredProcedure;

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Fills a table supplied by the caller, so rows are appended to the existing ones or, when
        /// the table has a primary key, rows with matching keys are refreshed. The caller's Locale
        /// is kept.
        /// </summary>
        [Obsolete("Please use ExecuteDataTable")]
        public static void FillDataTable_NoTran(String query, SqlConnection connection, ICollection parameters, DataTable table)
        {
            Logger.VerboseTrace("SQLHelper.FillDataTable_NoTran.Begin. query = " + query);

            using (SqlCommand command = (SqlCommand)PrepareCommand_NoTran(query, connection, parameters))
            {
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                adapter.Fill(table);
            }
        }

        /// <summary>
        /// Built like SaveDataTable: the command comes directly from session.CreateCommand with
        /// Hashtable parameters added by name, and no transaction is assigned here.
        /// </summary>
        [Obsolete("Please use ExecuteDataTable")]
        public static void FillDataTable(string procedureName, Hashtable parameters, DataTable table, DBSession session)
        {
            Logger.VerboseTrace("SQLHelper.ExecuteNonQuery.Begin. query = " + procedureName);

            SqlCommand command = session.CreateCommand();
            command.CommandText = procedureName;
            command.CommandType = CommandType.StoredProcedure;
            if (parameters != null)
                foreach (DictionaryEntry param in parameters)
                    command.Parameters.AddWithValue(param.Key.ToString(), param.Value);
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            adapter.Fill(table);
        }

        /// <summary>
        /// Forwards with CommandType.StoredProcedure, so it gets the unlimited timeout and the
        /// blocking wait of ExecuteNonQueryAsync.
        /// </summary>
        [Obsolete("Please use ExecuteNonQueryAsync")]
        public static void ExecuteNonQueryProcedureAsync_NoTran(
            string procedureName, IList procedureParameters, SqlConnection connection)
        {
            ExecuteNonQueryAsync(procedureName, CommandType.StoredProcedure,
                connection, procedureParameters);
        }
        [Obsolete("Please use ExecuteNonQueryAsync")]
        public static void ExecuteNonQueryProcedureAsync(string procedureName, IList procedureParameters, DBSession session)
        {
            ExecuteNonQueryAsync(procedureName, CommandType.StoredProcedure,
                session, procedureParameters);
        }

        /// <summary>
        /// Forwards to ExecuteNonQuery as a stored procedure call inside the session's transaction.
        /// </summary>
        [Obsolete("Please use ExecuteNonQuery")]
        public static void ExecuteNonQueryProcedure(string procedureName, DBSession session, IList parameters)
        {
            ExecuteNonQuery(procedureName, CommandType.StoredProcedure, session, parameters);
        }
    }
}
