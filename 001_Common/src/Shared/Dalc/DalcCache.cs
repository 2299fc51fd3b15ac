/*
 * Supplies SQL Server connections and stored-procedure commands. The connection string is found
 * once by scanning the configured connection strings for a name containing SqlCon, ignoring case,
 * and is then kept in a static field that the setter can also fill. The parameterless
 * CreateOpenConnection reads that string and delegates to the string overload. Both opening
 * overloads dispose a connection whose Open throws SqlException and rethrow it as
 * DatabaseUnavailableException with the DatabaseNotAvailable code. CreateCommand opens nothing,
 * and the caller owns the returned objects.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.DataAccess
{
	[SqlClientPermissionAttribute(System.Security.Permissions.SecurityAction.Demand)]
	public sealed class DalcCache
	{
    /// <summary>
    /// Cached connection string; while it is null or empty, the next read scans the configuration.
    /// </summary>
    private static string sqlCon;

    /// <summary>
    /// Создаёт соединение с базой данных, открывает и возвращает его.
    /// </summary>
    /// <param name="connectionString"></param>
    /// <returns></returns>
    public static SqlConnection CreateOpenConnection(string connectionString)
    {
      if (Logger.Enabled) Logger.VerboseTrace("CreateOpenConnection.Begin.");
      // An empty string is rejected just like null, before any connection object is built.
      if (string.IsNullOrEmpty(connectionString))
        throw new ArgumentNullException("connectionString");
      // создаём соединение
      SqlConnection connection = new SqlConnection(
        connectionString);
      // открываем соединение
      try
      {
        // Only SqlException is translated here; any other exception from Open propagates
        // unchanged.
        connection.Open();
        if (Logger.Enabled) Logger.VerboseTrace("CreateOpenConnection.End.");
        return connection;
      }
      catch (SqlException e)
      {
        Logger.ErrorTrace(e.ToString());
        if (connection != null)
        {
          connection.Dispose();
          connection = null;
        }
        throw new DatabaseUnavailableException(ErrorCodes.DatabaseNotAvailable, e);
      }
    }
    /// <summary>
    /// Открывает переданное соединение и возвращает его.
    /// </summary>
    /// <returns></returns>
    public static SqlConnection CreateOpenConnection( SqlConnection connection)
    {
      if (Logger.Enabled) Logger.VerboseTrace("CreateOpenConnection.Begin.");
      if (connection == null)
        throw new ArgumentNullException("connection");
      // открываем соединение
      try
      {
        // Open throws InvalidOperationException on a connection that is already open, and that
        // exception is not caught here, so the connection passed in should be closed.
        connection.Open();
        if (Logger.Enabled) Logger.VerboseTrace("CreateOpenConnection.End.");
        return connection;
      }
      catch (SqlException e)
      {
        Logger.ErrorTrace(e.ToString());
        // On failure the caller's own connection object is disposed, so it cannot be reused after
        // this method throws.
        if (connection != null)
        {
          connection.Dispose();
          connection = null;
        }
        throw new DatabaseUnavailableException(ErrorCodes.DatabaseNotAvailable, e);
      }
    }
    /// <summary>
    /// Создаёт соединение с базой данных, открывает и возвращает его.
    /// </summary>
    /// <returns></returns>
    public static SqlConnection CreateOpenConnection()
    {
      string connectionString = ConnectionStringStatic;
      SqlConnection connection = CreateOpenConnection(connectionString);
      return connection;
    }

    /// <summary>
    /// Создаёт объект SqlCommand и конфигурирует его в соответствии с текущей конфигурацией.
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public static SqlCommand CreateCommand(
			string commandText, SqlConnection connection)
		{
      if (Logger.Enabled) Logger.VerboseTrace("CreateCommand.Begin. commandText=" + commandText + ".");
      // Create the new command.
      SqlCommand command = new SqlCommand(commandText, connection);
      // Every command is configured as a stored-procedure call, so commandText must be a procedure
      // name and not SQL text.
      command.CommandType = CommandType.StoredProcedure;
      command.CommandTimeout = CommonConst.DefaultCommandTimeout; // в секундах
      return command;
		}

		public static string ConnectionStringStatic
		{
			get
			{
        string connectionString = null;
        // The scan runs only while nothing is cached; once a string is found or set, later reads
        // skip the configuration.
        if (string.IsNullOrEmpty(sqlCon))
        {
          foreach (System.Configuration.ConnectionStringSettings css
            in System.Configuration.ConfigurationManager.ConnectionStrings)
          {
            // The loop does not stop at the first match, so if several names contain SqlCon, the
            // last one in configuration order wins.
            if (css.Name.ToUpperInvariant().Contains(
                                  "SqlCon".ToUpperInvariant()))
            {
              connectionString = css.ConnectionString;
              sqlCon = connectionString;
            }
          }
          // If no entry matches, or the matches hold empty strings, the cache stays empty and this
          // throws, so the next read scans again.
          if (string.IsNullOrEmpty(connectionString))
            throw new BaseException("Не задана строка подключения в конфигурации приложения");
        }
        connectionString = sqlCon;
        if (Logger.Enabled) Logger.VerboseTrace(Util.RemovePwdFromDatabaseConnection(connectionString));
        return connectionString;
			}
			set
			{
        // Null or empty values are refused, so the setter cannot clear the cache to force a
        // rescan.
        if (string.IsNullOrEmpty(value))
          throw new ArgumentNullException("ConnectionStringStatic");
        sqlCon = value;
			}
		}

    #region OBSOLETE
    /// <summary>
    /// Creates new connection object
    /// </summary>
    /// <returns></returns>
    [Obsolete("Please use CreateOpenConnection method.", true)]
    public static SqlConnection Connection
    {
      get
      {
        // Marked Obsolete with the error flag set, so any use fails to compile; the connection it
        // returns is not opened.
        return new SqlConnection(ConnectionStringStatic);
      }
    }
    /// <summary>
    /// Creates and opens connection object
    /// </summary>
    /// <returns></returns>
    [Obsolete("Please use CreateOpenConnection method.", true)]
    public static SqlConnection OpenedConnection
    {
      get
      {
        // Also rejected at compile time; it would open the connection through the string overload.
        SqlConnection conn = CreateOpenConnection(ConnectionStringStatic);
        return conn;
      }
    }
    /// <summary>
    /// The private constructor leaves only static members usable, so the class cannot be created
    /// from outside.
    /// </summary>
    private DalcCache()
    {
    }
    #endregion OBSOLETE

  }
}
