// Часть заглушки SQL Server: таблицы в памяти с начальными данными скрипта 001_Common/sql/ParkMaster.sql
// и хранимые процедуры этого скрипта, написанные на C#.
using System;
using System.Collections.Generic;

namespace SqlServerStub
{
    class Database
    {
        /// <summary>
        /// Результат процедуры: набор строк (если есть) и число затронутых строк
        /// </summary>
        public class Result
        {
            public string[] Columns;
            public Type[] Types;
            public List<object[]> Rows = new List<object[]>();
            public int RowCount;
        }

        class Table
        {
            public List<object[]> Rows = new List<object[]>();
            long _lastId;
            public long NextId() { return ++_lastId; }
        }

        static readonly string[] TypeColumns = { "Id", "Code", "Description" };
        static readonly Type[] TypeTypes = { typeof(int), typeof(string), typeof(string) };

        readonly object _lock = new object();
        readonly Table _modules = new Table(), _users = new Table(), _auditTypes = new Table(), _extensionTypes = new Table(),
            _audits = new Table(), _extensions = new Table();

        public Database()
        {
            Insert(_modules, null, (int)_modules.NextId(), new DateTime(2024, 1, 1), "ParkMaster", "Система ParkMaster", 17179869184L, true);
            Insert(_users, null, (int)_users.NextId(), "Супервизор");
            Insert(_auditTypes, null, (int)_auditTypes.NextId(), "AuditError", "Ошибка вне задачи");
            string[,] extensionTypes = { { "Message", "Сообщение" }, { "Log", "Запись в журнал" }, { "Error", "Ошибка" },
                { "ErrorStack", "Стек ошибки" }, { "TaskStart", "Начало задачи" }, { "TaskParameters", "Параметры задачи" },
                { "TaskDone", "Окончание задачи" } };
            for (int i = 0; i < extensionTypes.GetLength(0); i++)
                Insert(_extensionTypes, null, (int)_extensionTypes.NextId(), extensionTypes[i, 0], extensionTypes[i, 1]);
        }

        static object[] Insert(Table table, List<Action> transaction, params object[] row)
        {
            table.Rows.Add(row);
            if (transaction != null) transaction.Add(delegate { table.Rows.Remove(row); });
            return row;
        }

        static object[] Find(Table table, int column, object value)
        {
            foreach (object[] row in table.Rows)
                if (Equals(row[column], value)) return row;
            return null;
        }

        static long Number(Dictionary<string, object> p, string name)
        {
            object value;
            return p.TryGetValue(name, out value) && value != null ? Convert.ToInt64(value) : 0;
        }

        static Result Select(string[] columns, Type[] types, IEnumerable<object[]> rows)
        {
            Result result = new Result();
            result.Columns = columns;
            result.Types = types;
            result.Rows.AddRange(rows);
            return result;
        }

        /// <summary>
        /// Отмена изменений транзакции
        /// </summary>
        public void Undo(List<Action> transaction)
        {
            lock (_lock)
                for (int i = transaction.Count - 1; i >= 0; i--) transaction[i]();
        }

        public Result Execute(string name, Dictionary<string, object> p, List<Action> transaction)
        {
            lock (_lock)
            {
                Result result = new Result();
                DateTime now = DateTime.Now;
                switch (name)
                {
                    case "SA_Module_SelectByCode":
                        object[] module = Find(_modules, 2, p["Code"]);
                        return Select(new[] { "Id", "ChangedAt", "Code", "Description", "VersionInfo", "Active" },
                            new[] { typeof(int), typeof(DateTime), typeof(string), typeof(string), typeof(long), typeof(bool) },
                            module == null ? new object[0][] : new[] { module });
                    case "SA_UserSelectIdByName":
                        object[] user = Find(_users, 1, p["UserName"]);
                        return Select(new[] { "Id" }, new[] { typeof(int) },
                            user == null ? new object[0][] : new[] { new object[] { user[0] } });
                    case "SA_AuditType_GetArray":
                        return Select(TypeColumns, TypeTypes, _auditTypes.Rows);
                    case "SA_AuditExtensionType_GetArray":
                        return Select(TypeColumns, TypeTypes, _extensionTypes.Rows);
                    case "SA_AuditType_Insert":
                        p["Id"] = Insert(_auditTypes, transaction, (int)_auditTypes.NextId(), p["Code"], p["Desc"])[0];
                        break;
                    case "SA_Audit_Insert":
                        p["CreatedAt"] = now;
                        p["Id"] = Insert(_audits, transaction, _audits.NextId(), now,
                            (int)Number(p, "ModuleId"), (int)Number(p, "UserId"), (int)Number(p, "AuditTypeId"))[0];
                        break;
                    case "SA_AuditExtension_Insert":
                        p["CreatedAt"] = now;
                        p["Id"] = Insert(_extensions, transaction, _extensions.NextId(), now,
                            Number(p, "AuditId"), (int)Number(p, "AuditExtensionTypeId"), p["Data"])[0];
                        break;
                    case "SA_Audit_GetArray":
                        long moduleId = Number(p, "ModuleId"), userId = Number(p, "UserId");
                        return Select(new[] { "Id", "CreatedAt", "ModuleId", "UserId", "AuditTypeId" },
                            new[] { typeof(long), typeof(DateTime), typeof(int), typeof(int), typeof(int) },
                            _audits.Rows.FindAll(delegate(object[] row) { return (int)row[2] == moduleId && (int)row[3] == userId; }));
                    case "SA_AuditExtension_GetArray":
                        long auditId = Number(p, "AuditId"), typeId = Number(p, "AuditTypeId");
                        return Select(new[] { "Id", "CreatedAt", "AuditId", "AuditExtensionTypeId", "Data" },
                            new[] { typeof(long), typeof(DateTime), typeof(long), typeof(int), typeof(string) },
                            _extensions.Rows.FindAll(delegate(object[] row)
                            {
                                return (auditId == 0 || (long)row[2] == auditId) && (typeId == 0 || (int)row[3] == typeId);
                            }));
                    case "SA_AddAuditError":
                        object[] errorModule = Find(_modules, 2, p["SAMOD_CODE"]);
                        if (errorModule == null) throw new Exception("Модуль " + p["SAMOD_CODE"] + " не найден.");
                        object[] audit = Insert(_audits, transaction, _audits.NextId(), now, errorModule[0],
                            (int)Number(p, "SAUSR_USER_ID"), Find(_auditTypes, 1, "AuditError")[0]);
                        Insert(_extensions, transaction, _extensions.NextId(), now, audit[0],
                            Find(_extensionTypes, 1, "Error")[0], p["SAAUD_DATA"]);
                        break;
                    default:
                        throw new Exception("Не найдена хранимая процедура \"" + name + "\".");
                }
                result.RowCount = 1;
                return result;
            }
        }
    }
}
