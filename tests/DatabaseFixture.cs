/*
 * Starts the SQL Server stub under mono and waits until it prints its ready text, then gives tests
 * helpers that run selection procedures through SQLHelper. Every call opens and disposes its own
 * LiteDBSession, so no connection is shared between calls. Dispose kills the stub. Through
 * DatabaseCollection, the stub is shared by all classes in the "Database" collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Briririx.ParkMaster.Common.DataAccess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Заглушка SQL Server на 127.0.0.1:14333 (строка SqlCon в App.config тестов)
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        private readonly StringBuilder _output = new StringBuilder();
        private readonly Process _server;

        public DatabaseFixture()
        {
            _server = BoardFixture.Start("mono", Path.Combine(BoardFixture.Root,
                "stubs/SqlServerStub/bin/Debug/net48/SqlServerStub.exe") + " 14333", _output);
            // Polls every 100 ms for up to about 10 s. The lock matches the one in
            // BoardFixture.Start's output handler, and break inside the lock leaves the for loop.
            for (int i = 0; i < 100; i++)
            {
                lock (_output) if (_output.ToString().Contains("слушает")) break;
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Выполняет процедуру выборки через SQLHelper на отдельном соединении
        /// </summary>
        public static DataTable Select(string procedure, params SqlParameter[] parameters)
        {
            // The table is filled before the session is disposed, so the returned DataTable does
            // not depend on the connection.
            using (LiteDBSession session = new LiteDBSession())
                return SQLHelper.ExecuteDataTable(procedure, CommandType.StoredProcedure, session.Connection, parameters);
        }

        /// <summary>
        /// Расширения аудита с данным текстом: (AuditId, тип)
        /// </summary>
        public static List<DataRow> Extensions(string data)
        {
            List<DataRow> result = new List<DataRow>();
            // Keeps only the rows whose Data column starts with the given text, in the order the
            // procedure returns them.
            foreach (DataRow row in Select("SA_AuditExtension_GetArray").Rows)
                if (((string)row["Data"]).StartsWith(data)) result.Add(row);
            return result;
        }

        public void Dispose()
        {
            // Kill ends the stub at once, unlike BoardFixture.Stop, which sends SIGTERM.
            _server.Kill();
            _server.WaitForExit(5000);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
