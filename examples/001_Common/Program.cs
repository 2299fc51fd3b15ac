// Пример библиотеки Common: открывает контекст и задачу аудита, пишет в неё сообщение и ошибку
// и печатает записанное (SA_AuditExtension_GetArray через SQLHelper). Строка подключения SqlCon - в App.config.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Briririx.ParkMaster.Common.Audit;
using Briririx.ParkMaster.Common.DataAccess;

namespace AuditExample
{
    class Program
    {
        static void Main(string[] args)
        {
            Auditor auditor = Context.CreateInThread("ParkMaster", "Пример аудита", 0);
            auditor.LogObj(AuditExtType.Message, "Смена открыта оператором {0}", Context.Current.UserId);
            auditor.LogErrorObj("Нет связи с кассой");

            // Both filters are null, and DALHelper sends them as DBNull.Value, so the procedure
            // receives SQL NULL for each.
            List<SqlParameter> parameters = new List<SqlParameter>();
            DALHelper.AddLongAsParameter(parameters, "AuditId", null);
            DALHelper.AddIdAsParameter(parameters, "AuditTypeId", null);
            // The nested using blocks dispose the reader before the connection.
            using (SqlConnection connection = DalcCache.CreateOpenConnection())
            using (IDataReader reader = SQLHelper.ExecuteReader("SA_AuditExtension_GetArray", CommandType.StoredProcedure, connection, parameters))
            {
                // Columns are read by position: 2 as a 64-bit integer, 3 as a 32-bit integer and 4
                // as a string. A change in the procedure's column order breaks this loop.
                while (reader.Read())
                    Console.WriteLine("Аудит {0}, тип {1}: {2}", reader.GetInt64(2), reader.GetInt32(3), reader.GetString(4));
            }
        }
    }
}
