/*
 * Checks the ParkMaster audit and data-access code against the SQL Server stub, then reads the
 * stored rows back through DatabaseFixture helpers. The audit tests write messages, errors and
 * task starts, find each extension row by its exact text, and compare its extension type id and
 * audit id. Other tests cover an unknown task, an unknown module and a fallback to a day file when
 * no database can be reached. The data-access tests cover rollback without Commit, saving a
 * DataTable, a pool of one connection, and SQLHelper calls through DBSession and LiteDBSession.
 * The Database collection keeps these tests from running in parallel with each other, since they
 * share one database and a static connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Security;
using Briririx.ParkMaster.Common.Audit;
using Briririx.ParkMaster.Common.Auxiliary;
using Briririx.ParkMaster.Common.DataAccess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Аудит (C1, C2) и доступ к данным (C3) против заглушки SQL Server
    /// </summary>
    [Collection("Database")]
    public class AuditTests
    {
        // Id типов расширений из начальных данных схемы
        const int Message = 1, Error = 3, TaskStart = 5;

        /// <summary>
        /// Assert.Single fails unless exactly one row matches, so a text written twice fails the
        /// test as surely as a missing one.
        /// </summary>
        private static DataRow Single(string data)
        {
            return Assert.Single(DatabaseFixture.Extensions(data));
        }

        [Fact]
        public void C1_TaskWritesAuditRecordAndExtensions()
        {
            Auditor auditor = Context.CreateInThread("ParkMaster", "Проверка аудита", 0);
            auditor.LogObj(AuditExtType.Message, "Оплата {0} принята", 150);
            auditor.LogErrorObj("Принтер не отвечает");
            // The lookup uses the formatted text, with 150 put in place of {0}, so any change in
            // how LogObj formats its arguments breaks it.
            DataRow message = Single("Оплата 150 принята");
            DataRow error = Single("Принтер не отвечает");
            Assert.Equal(Message, message["AuditExtensionTypeId"]);
            Assert.Equal(Error, error["AuditExtensionTypeId"]);
            // Both entries come from the one auditor made by CreateInThread, so they must share
            // one AuditId.
            Assert.Equal(message["AuditId"], error["AuditId"]);

            // записи аудита модуля ParkMaster и пользователя Супервизор: среди них запись этой задачи
            object dalc = Activator.CreateInstance(typeof(Auditor).Assembly.GetType("Briririx.ParkMaster.Common.Entity.SA_Dalc"), true);
            bool found = false;
            foreach (object audit in (Array)dalc.GetType().GetMethod("AuditGetArray").Invoke(dalc, new object[] { 1, 1 }))
                found |= Equals(audit.GetType().GetField("Id").GetValue(audit), message["AuditId"]);
            Assert.True(found);

            Auditor.StartTask("ParkMaster", "Проверка аудита", "Старт {0}", "смены");
            DataRow start = Single("Старт смены");
            Assert.Equal(TaskStart, start["AuditExtensionTypeId"]);
            // StartTask must write under a different audit record from the one made by
            // CreateInThread above.
            Assert.NotEqual(message["AuditId"], start["AuditId"]);
        }

        [Fact]
        public void C1_TaskParametersAndSingleRecord()
        {
            Auditor.StartTaskWithParams("ParkMaster", "Оплата", "карта", 1234, "сумма", null, 50);
            // The expected text shows the pairs joined as name=value with "; " between them, and
            // the null argument does not appear in it.
            Assert.Equal(TaskStart, Single("карта=1234; сумма=50")["AuditExtensionTypeId"]);
            Auditor.WriteSingleRecord("Одиночное сообщение");
            Assert.Equal(Message, Single("Одиночное сообщение")["AuditExtensionTypeId"]);
        }

        [Fact]
        public void C1_LogExceptionWrapsAndWritesError()
        {
            Context.CreateInThread("ParkMaster", "Исключения", 0);
            Exception inner = new InvalidOperationException("таймаут кассы");
            Exception wrapped = Auditor.LogException(inner, "Сбой оплаты {0}", 7);
            Assert.IsType<BaseException>(wrapped);
            Assert.Equal("Сбой оплаты 7", wrapped.Message);
            Assert.Same(inner, wrapped.InnerException);
            // The lookup text ends in a space, as the stored Data of the logged exception does;
            // the inner message must also appear in that Data.
            Assert.Contains("таймаут кассы", (string)Single("Сбой оплаты 7 ")["Data"]);

            // A SecurityException comes back as it is, not wrapped in BaseException as the
            // InvalidOperationException above was.
            Assert.IsType<SecurityException>(Auditor.LogException(new SecurityException("нет прав"), "Доступ"));
        }

        [Fact]
        public void C1_UnknownTaskAddsAuditTypeOnce()
        {
            Auditor.StartTask("ParkMaster", "Новая задача");
            Auditor.StartTask("ParkMaster", "Новая задача");
            // Two starts of the same new task must leave one audit type row with that code, not
            // two.
            Assert.Single(DatabaseFixture.Select("SA_AuditType_GetArray").Select("Code = 'Новая задача'"));
        }

        [Fact]
        public void C1_UnknownModuleGoesToAuditError()
        {
            Context.CreateInThread(1);
            Auditor.StartTask("Касса", "Задача");
            // The failure to create an auditor for an unknown module is written as an Error
            // extension instead of stopping StartTask.
            DataRow error = Single("Ошибка создания Аудитора. Код модуля: Касса");
            Assert.Equal(Error, error["AuditExtensionTypeId"]);
            Assert.Contains("Модуль с кодом Касса не найден.", (string)error["Data"]);
        }

        [Fact]
        public void C2_WithoutDatabaseAuditGoesToDayFile()
        {
            string connectionString = DalcCache.ConnectionStringStatic;
            string directory = Environment.CurrentDirectory;
            // The day file is expected under Log in the current directory, so the current
            // directory is moved to the temp folder and put back in finally.
            Environment.CurrentDirectory = Path.GetTempPath();
            string logFile = Path.Combine(Path.GetTempPath(), "Log", DateTime.Today.ToString("yyyy_MM_dd") + ".log");
            try
            {
                // Nothing listens on port 1 of the loopback address, and the 2 s timeout keeps the
                // failed connect short.
                DalcCache.ConnectionStringStatic = "Data Source=127.0.0.1,1;User ID=parkmaster;Password=parkmaster;Encrypt=false;Connect Timeout=2";
                DatabaseUnavailableException e = Assert.Throws<DatabaseUnavailableException>(() => DalcCache.CreateOpenConnection());
                Assert.Equal(1002, e.ErrorCode);

                Context.CreateInThread("ParkMaster", "Без базы", 5);
                Context.Auditor.LogObj(AuditExtType.Message, "Сообщение без базы");
                string log = File.ReadAllText(logFile, CommonConst.EncodingRUS);
                // The user id 5 passed to CreateInThread shows up in the log line as
                // Undefined_user #5.
                Assert.Contains("Пользователь Undefined_user #5, Error: Write to database failed", log);
                Assert.Contains("Сообщение без базы", log);
            }
            finally
            {
                // Both statics are restored, so later tests in the collection reach the stub
                // again.
                DalcCache.ConnectionStringStatic = connectionString;
                Environment.CurrentDirectory = directory;
            }
        }

        private static List<SqlParameter> AuditTypeParameters(string code)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // Id is an output parameter that receives the id of the new row, which the first test
            // below checks is positive; Code and Desc get the same text.
            DALHelper.AddIdAsParameter(parameters, "Id", null, ParameterDirection.Output);
            DALHelper.AddStringAsParameter(parameters, "Code", 128, code);
            DALHelper.AddStringAsParameter(parameters, "Desc", 256, code);
            return parameters;
        }

        [Fact]
        public void C3_AutoDBSessionRollsBackUnlessCommitted()
        {
            using (AutoDBSession session = new AutoDBSession())
            {
                List<SqlParameter> parameters = AuditTypeParameters("Откат");
                SQLHelper.ExecuteNonQuery("SA_AuditType_Insert", CommandType.StoredProcedure, session.DBSession, parameters);
                // The insert is seen inside the session, but the session is disposed without
                // Commit, so the row Откат must be gone at the end.
                Assert.True((int)parameters[0].Value > 0);
            }
            using (AutoDBSession session = new AutoDBSession())
            {
                SQLHelper.ExecuteNonQuery("SA_AuditType_Insert", CommandType.StoredProcedure, session.DBSession, AuditTypeParameters("Фиксация"));
                session.Commit();
            }
            DataTable types = DatabaseFixture.Select("SA_AuditType_GetArray");
            Assert.Empty(types.Select("Code = 'Откат'"));
            Assert.Single(types.Select("Code = 'Фиксация'"));
        }

        [Fact]
        public void C3_SaveDataTableWritesAddedAndChangedRows()
        {
            using (DBSession session = new DBSession())
            {
                DataTable types = SQLHelper.ExecuteDataTable("SA_AuditType_GetArray", CommandType.StoredProcedure, session, null);
                types.Rows.Add(0, "Сохранение", "Добавлен");
                SQLHelper.SaveDataTable("SA_AuditType_GetArray", null, types, session);
                // The second save follows a fresh read, so the changed Description goes out as an
                // update of the row saved before.
                types = SQLHelper.ExecuteDataTable("SA_AuditType_GetArray", CommandType.StoredProcedure, session, null);
                types.Select("Code = 'Сохранение'")[0]["Description"] = "Изменён";
                SQLHelper.SaveDataTable("SA_AuditType_GetArray", null, types, session);
                session.Commit();
            }
            Assert.Equal("Изменён", DatabaseFixture.Select("SA_AuditType_GetArray").Select("Code = 'Сохранение'")[0]["Description"]);
        }

        [Fact]
        public void C3_DalcReleasesItsConnection()
        {
            string connectionString = DalcCache.ConnectionStringStatic;
            try
            {
                // в пуле одно соединение: следующий вызов ждёт его не дольше 2 с
                DalcCache.ConnectionStringStatic = connectionString + ";Max Pool Size=1;Connect Timeout=2";
                Assert.Equal(1, Context.GetDefaultUserId());
                Assert.Equal(1, Context.GetDefaultUserId());
            }
            finally
            {
                DalcCache.ConnectionStringStatic = connectionString;
            }
        }

        [Fact]
        public void C3_SQLHelperThroughSessionAndConnection()
        {
            using (DBSession session = new DBSession())
            {
                List<SqlParameter> user = new List<SqlParameter>();
                DALHelper.AddStringAsParameter(user, "UserName", 100, "Супервизор");
                // ExecuteScalar returns the first column of the first row, here the id of the
                // Супервизор user.
                Assert.Equal(1, SQLHelper.ExecuteScalar("SA_UserSelectIdByName", CommandType.StoredProcedure, session, user));
                DataTable types = SQLHelper.ExecuteDataTable("SA_AuditExtensionType_GetArray", CommandType.StoredProcedure, session, null);
                // The seed data holds seven extension types, and the last one read has the code
                // TaskDone.
                Assert.Equal(7, types.Rows.Count);
                Assert.Equal("TaskDone", types.Rows[6]["Code"]);
                SqlDataAdapter adapter = new SqlDataAdapter(new SqlCommand("SA_AuditType_GetArray"));
                adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                Assert.NotEmpty(SQLHelper.FillDataSet(new DataSet(), adapter, session).Tables[0].Rows);
                session.Commit();
            }
            // LiteDBSession is built from the connection string, and its Connection is passed to
            // ExecuteReader instead of a session.
            using (LiteDBSession session = new LiteDBSession(DalcCache.ConnectionStringStatic))
            {
                List<SqlParameter> code = new List<SqlParameter>();
                DALHelper.AddStringAsParameter(code, "Code", 32, "ParkMaster");
                using (IDataReader reader = SQLHelper.ExecuteReader("SA_Module_SelectByCode", CommandType.StoredProcedure, session.Connection, code))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Система ParkMaster", reader.GetString(3));
                    // Column 4 holds a version packed into a long, which Int2Version must turn
                    // back into 1.0.0.0.
                    Assert.Equal(new Version(1, 0, 0, 0), Util.Int2Version(reader.GetInt64(4)));
                    Assert.True(reader.GetBoolean(5));
                }
            }
        }
    }
}
