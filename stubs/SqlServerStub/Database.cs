// Часть заглушки SQL Server: таблицы в памяти с начальными данными скрипта 001_Common/sql/ParkMaster.sql,
// хранимые процедуры этого скрипта, написанные на C#, и INSERT, UPDATE, DELETE над одной таблицей,
// какие строит SqlCommandBuilder (SQLHelper.SaveDataTable).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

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
            public string Table; // таблица, из которой выбраны строки (первая колонка Id - ключ и IDENTITY)
        }

        class Table
        {
            public readonly string Name;
            public readonly string[] Columns;
            public readonly Type[] Types;
            public List<object[]> Rows = new List<object[]>();
            long _lastId;
            public Table(string name, string[] columns, Type[] types) { Name = name; Columns = columns; Types = types; }
            public long NextId() { return ++_lastId; }
        }

        static readonly string[] TypeColumns = { "Id", "Code", "Description" };
        static readonly Type[] TypeTypes = { typeof(int), typeof(string), typeof(string) };

        readonly object _lock = new object();
        readonly Table _modules = new Table("SA_Module", new[] { "Id", "ChangedAt", "Code", "Description", "VersionInfo", "Active" },
                new[] { typeof(int), typeof(DateTime), typeof(string), typeof(string), typeof(long), typeof(bool) }),
            _users = new Table("SA_User", new[] { "Id", "UserName" }, new[] { typeof(int), typeof(string) }),
            _auditTypes = new Table("SA_AuditType", TypeColumns, TypeTypes),
            _extensionTypes = new Table("SA_AuditExtensionType", TypeColumns, TypeTypes),
            _audits = new Table("SA_Audit", new[] { "Id", "CreatedAt", "ModuleId", "UserId", "AuditTypeId" },
                new[] { typeof(long), typeof(DateTime), typeof(int), typeof(int), typeof(int) }),
            _extensions = new Table("SA_AuditExtension", new[] { "Id", "CreatedAt", "AuditId", "AuditExtensionTypeId", "Data" },
                new[] { typeof(long), typeof(DateTime), typeof(long), typeof(int), typeof(string) });
        readonly Dictionary<string, Table> _tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);

        public Database()
        {
            foreach (Table table in new[] { _modules, _users, _auditTypes, _extensionTypes, _audits, _extensions })
                _tables.Add(table.Name, table);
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

        static Result Select(Table table, IEnumerable<object[]> rows)
        {
            Result result = Select(table.Columns, table.Types, rows);
            result.Table = table.Name;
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
                        return Select(_modules, module == null ? new object[0][] : new[] { module });
                    case "SA_UserSelectIdByName":
                        object[] user = Find(_users, 1, p["UserName"]);
                        return Select(new[] { "Id" }, new[] { typeof(int) },
                            user == null ? new object[0][] : new[] { new object[] { user[0] } });
                    case "SA_AuditType_GetArray":
                        return Select(_auditTypes, _auditTypes.Rows);
                    case "SA_AuditExtensionType_GetArray":
                        return Select(_extensionTypes, _extensionTypes.Rows);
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
                        return Select(_audits, _audits.Rows.FindAll(delegate(object[] row) { return (int)row[2] == moduleId && (int)row[3] == userId; }));
                    case "SA_AuditExtension_GetArray":
                        long auditId = Number(p, "AuditId"), typeId = Number(p, "AuditTypeId");
                        return Select(_extensions, _extensions.Rows.FindAll(delegate(object[] row)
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

        /// <summary>
        /// INSERT INTO [T] ([a], ...) VALUES (@p1, ...), UPDATE [T] SET [a] = @p1, ... WHERE (([b] = @p2) AND ...),
        /// DELETE FROM [T] WHERE (...): число затронутых строк
        /// </summary>
        public int ExecuteSql(string sql, Dictionary<string, object> p, List<Action> transaction)
        {
            lock (_lock)
            {
                // The stub runs only INSERT INTO, UPDATE or DELETE FROM on one of its own tables,
                // in this exact bracketed form, and throws on any other text, whereas SQL Server
                // runs any valid statement.
                Match m = Regex.Match(sql, @"^(INSERT INTO|UPDATE|DELETE FROM) \[(\w+)\] (.*)$");
                Table table;
                if (!m.Success || !_tables.TryGetValue(m.Groups[2].Value, out table))
                    throw new Exception("Заглушка не выполняет запрос: " + sql);
                string rest = m.Groups[3].Value;
                if (m.Groups[1].Value == "INSERT INTO")
                {
                    object[] row = new object[table.Columns.Length];
                    row[0] = Convert.ChangeType(table.NextId(), table.Types[0]);
                    foreach (KeyValuePair<int, object> value in Values(table, Regex.Match(rest, @"^\((.*)\) VALUES \((.*)\)$"), p))
                        row[value.Key] = value.Value;
                    Insert(table, transaction, row);
                    return 1;
                }
                int where = rest.IndexOf("WHERE ");
                // The WHERE clause is read only as "[column] = @parameter" pairs joined by AND.
                // Any other part of the predicate, such as IS NULL tests or OR, is ignored here,
                // whereas SQL Server evaluates the whole predicate.
                Dictionary<int, object> condition = Values(table, Regex.Matches(rest.Substring(where), @"\[(\w+)\] = (@\w+)"), p);
                Dictionary<int, object> set = Values(table, Regex.Matches(rest.Substring(0, where), @"\[(\w+)\] = (@\w+)"), p);
                int count = 0;
                foreach (object[] row in table.Rows.ToArray())
                {
                    bool match = true;
                    // Equals treats a null parameter as matching a null cell, while in SQL Server
                    // with the default ANSI_NULLS setting "= NULL" never matches.
                    foreach (KeyValuePair<int, object> value in condition) match &= Equals(row[value.Key], value.Value);
                    if (!match) continue;
                    count++;
                    object[] old = (object[])row.Clone();
                    int index = table.Rows.IndexOf(row);
                    if (m.Groups[1].Value == "DELETE FROM") table.Rows.RemoveAt(index);
                    foreach (KeyValuePair<int, object> value in set) row[value.Key] = value.Value;
                    if (transaction != null) transaction.Add(delegate
                    {
                        if (m.Groups[1].Value == "DELETE FROM") table.Rows.Insert(index, row);
                        old.CopyTo(row, 0);
                    });
                }
                return count;
            }
        }

        /// <summary>
        /// Пары "колонка = параметр" (для INSERT - списки колонок и параметров): номер колонки и значение её типа
        /// </summary>
        static Dictionary<int, object> Values(Table table, Match insert, Dictionary<string, object> p)
        {
            string[] columns = insert.Groups[1].Value.Split(new[] { ", " }, StringSplitOptions.None);
            string[] names = insert.Groups[2].Value.Split(new[] { ", " }, StringSplitOptions.None);
            Dictionary<int, object> result = new Dictionary<int, object>();
            for (int i = 0; i < columns.Length; i++)
                Add(result, table, columns[i].Trim('[', ']'), names[i], p);
            return result;
        }

        static Dictionary<int, object> Values(Table table, MatchCollection pairs, Dictionary<string, object> p)
        {
            Dictionary<int, object> result = new Dictionary<int, object>();
            foreach (Match pair in pairs) Add(result, table, pair.Groups[1].Value, pair.Groups[2].Value, p);
            return result;
        }

        static void Add(Dictionary<int, object> result, Table table, string column, string parameter, Dictionary<string, object> p)
        {
            int index = Array.IndexOf(table.Columns, column);
            object value = p[parameter.TrimStart('@')];
            result[index] = value == null ? null : Convert.ChangeType(value, table.Types[index]);
        }
    }
}
