/*
 * Holds one SqlConnection taken from DalcCache when the session is constructed, hands out commands
 * created on it with the common default timeout, and disposes that connection when the session is
 * disposed.
 */
using System;
using System.Security.Permissions;
using System.Data;
using System.Data.SqlClient;
using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.DataAccess
{
	/// <summary>
	/// Класс реализующий сессию
	/// может по необходимости создавать соединения
	/// </summary>
	[SqlClientPermissionAttribute(System.Security.Permissions.SecurityAction.Demand)]
	public sealed class LiteDBSession : IDBSession, System.IDisposable
	{
		private SqlConnection _Connection = null;

		public LiteDBSession()
		{
			_Connection = DalcCache.CreateOpenConnection();
		}

		public LiteDBSession(string connectionString)
		{
			_Connection = DalcCache.CreateOpenConnection(connectionString);
		}

		public LiteDBSession(SqlConnection connection)
		{
			_Connection = DalcCache.CreateOpenConnection(connection);
		}

		public SqlConnection Connection
		{
			get { return _Connection; }
		}

		public SqlCommand CreateCommand()
		{
			SqlCommand result = _Connection.CreateCommand();
			result.CommandTimeout = CommonConst.DefaultCommandTimeout;
			return result;
		}

		public SqlCommand CreateStoredProcedureCommand()
		{
			// Built through CreateCommand so stored-procedure commands share the same connection
			// and timeout.
			SqlCommand result = CreateCommand();
			result.CommandType = CommandType.StoredProcedure;
			return result;
		}

		public void Dispose()
		{
			if (null != _Connection) _Connection.Dispose();
			// Clearing the field makes a second Dispose do nothing; afterwards Connection returns
			// null and CreateCommand cannot be used.
			_Connection = null;
		}
	}
}
