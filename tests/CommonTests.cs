/*
 * Tests the Common library helpers that need no database: logger levels, config-file log level,
 * Util conversions, message dialogs, the bounded command queue and the exception types. Message
 * boxes are found and closed from a Windows Forms timer while the dialog blocks, and their title
 * and text are read through reflection. Logger state is static, so C4 leaves the level that
 * ReadSettings loads from the test configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Briririx.ParkMaster.Common.Auxiliary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Библиотека Common без БД (C4-C7, C9)
    /// </summary>
    public class CommonTests
    {
        /// <summary>
        /// Only Open has a Description, so Closed checks the fallback to the member name.
        /// </summary>
        private enum Barrier
        {
            [Description("Шлагбаум открыт")]
            Open,
            Closed
        }

        [Fact]
        public void C4_LogLevelClampedAndReadFromConfig()
        {
            // Levels are clamped to the TraceLevel range: -5 becomes Off and 10 becomes Verbose; 2
            // (Warning) enables warnings but not info.
            Logger.SetLogLevel(-5);
            Assert.Equal(TraceLevel.Off, Logger.Level);
            Assert.False(Logger.IsError);
            Logger.SetLogLevel(2);
            Assert.True(Logger.IsWarning);
            Assert.False(Logger.IsInfo);
            Logger.SetLogLevel(10);
            Assert.Equal(TraceLevel.Verbose, Logger.Level);
            Assert.True(Logger.Enabled);

            // ReadSettings replaces the level set above with the one from the test configuration.
            Logger.ReadSettings();
            Assert.Equal(TraceLevel.Error, Logger.Level);
        }

        [Fact]
        public void C4_LogLevelWrittenToConfigSwitch()
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><system.diagnostics><switches><remove name=\"x\" />"
                + "<add name=\"LogLevel\" value=\"1\" /></switches></system.diagnostics></configuration>");
            int level = 4, port = 0;
            // A first argument of true writes level 4 into the LogLevel switch; false reads it
            // back into level, which is why level is zeroed in between.
            Util.WriteLogLevelAndPort(true, true, config, ref level, ref port);
            level = 0;
            Util.WriteLogLevelAndPort(false, true, config, ref level, ref port);
            Assert.Equal(4, level);

            File.WriteAllText(config, "<configuration />");
            // A config file without the switch makes the read throw a plain Exception with this
            // message.
            Exception e = Assert.Throws<Exception>(() => Util.WriteLogLevelAndPort(false, true, config, ref level, ref port));
            Assert.Equal("Уровень логирования не был найден при чтении.", e.Message);
            File.Delete(config);
        }

        [Fact]
        public void C5_UtilHelpers()
        {
            Assert.Equal("Шлагбаум открыт", Util.GetDescription(Barrier.Open));
            Assert.Equal("Closed", Util.GetDescription(Barrier.Closed));

            Version version = new Version(2, 5, 100, 7);
            // The fields are packed as major << 34, minor << 26, build << 16, then revision: 2, 5,
            // 100 and 7 give (2 << 34) + (5 << 26) + (100 << 16) + 7, and Int2Version unpacks
            // this.
            Assert.Equal((2L << 34) + (5L << 26) + (100L << 16) + 7, Util.VersionToLong(version));
            Assert.Equal(version, Util.Int2Version(Util.VersionToLong(version)));
            Assert.Throws<ArgumentOutOfRangeException>(() => Util.Int2Version(0));

            Assert.Equal("Модуль X", Util.FormatMessage("Модуль {0}", "X"));
            // Without arguments, the format string is returned unchanged, placeholder included.
            Assert.Equal("Модуль {0}", Util.FormatMessage("Модуль {0}"));
            Assert.Equal("внешнее Доп.сообщение \"внутреннее\"" + Environment.NewLine,
                Util.GetMessageFromExceptions(new Exception("внешнее", new Exception("внутреннее"))));
            // Zero ids are skipped (1, 0, 3 gives "1;3"), the optional format applies to each id,
            // and PrintList skips nulls.
            Assert.Equal("1;3", Util.GetIdsAsString(new List<int> { 1, 0, 3 }, ';'));
            Assert.Equal("0A,FF", Util.GetIdsAsString(new List<byte> { 10, 255 }, ',', "X2"));
            Assert.Equal("a, b", Util.PrintList(new List<string> { "a", null, "b" }, ", "));
            // Only the Password part is removed; the separator before it stays.
            Assert.Equal("Data Source=db;User ID=sa;", Util.RemovePwdFromDatabaseConnection("Data Source=db;User ID=sa;Password=секрет"));
            Assert.True(Util.Str2Bool(Util.Bool2Str(true)));

            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Rows.Add(7);
            BindingSource source = new BindingSource(table, null);
            // From a BindingSource the current row is taken, from a DataTable the first row. An
            // empty BindingSource with true throws ArgumentException.
            Assert.Equal(7, Util.GetRow<DataRow>(source)["Id"]);
            Assert.Same(table.Rows[0], Util.GetRow<DataRow>(table, false));
            Assert.Throws<ArgumentException>(() => Util.GetRow<DataRow>(new BindingSource(), true));
        }

        [Fact]
        public void C6_MessageDialogs()
        {
            using (Form owner = new Form())
            {
                owner.Text = "Касса";
                Assert.Equal(new[] { "Касса", "Нет связи" }, ShowDialog(delegate { Util.ShowWarningMessage(owner, "Нет связи"); }));
                string[] error = ShowDialog(delegate { Util.ShowErrorMessage(new Exception("таймаут"), owner, "Ошибка оплаты"); });
                Assert.Equal("Касса", error[0]);
                Assert.Contains("Ошибка оплаты", error[1]);
                Assert.Contains("таймаут", error[1]);
            }
        }

        /// <summary>
        /// Показывает окно сообщения и закрывает его: заголовок и текст
        /// </summary>
        private static string[] ShowDialog(MethodInvoker show)
        {
            // Stays null if no message box was seen before show() returned.
            string[] seen = null;
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Forms without a private msgbox_text field are skipped, so the owner form
                        // is never taken for the message box.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        if (text == null) continue;
                        timer.Stop();
                        // Title and text are captured before Close, which lets the blocked show()
                        // call return.
                        seen = new[] { form.Text, (string)text.GetValue(form) };
                        form.Close();
                        return;
                    }
                };
                timer.Start();
                show();
            }
            return seen;
        }

        [Fact]
        public void C7_QueueDropsOldestPastItsSize()
        {
            QueueTread<int> queue = new QueueTread<int>();
            // An empty queue reports no command, and reading Command then gives 0.
            Assert.False(queue.IsCommandAvailable);
            Assert.Equal(0, queue.Command);
            // 10001 items go in, but the count stays at 10000, so the oldest item (0) was dropped.
            // NextCommand peeks at 1 without removing it, Command removes 1 and then 2, leaving
            // 9998.
            for (int i = 0; i <= 10000; i++) queue.Command = i;
            Assert.Equal(10000, queue.CommandsCount());
            Assert.Equal(1, queue.NextCommand);
            Assert.Equal(1, queue.Command);
            Assert.Equal(2, queue.Command);
            Assert.Equal(9998, queue.CommandsCount());
        }

        [Fact]
        public void C9_Exceptions()
        {
            Assert.Equal(5, new BaseException("Сбой", 5).ErrorCode);
            // With arguments, the message is treated as a format string.
            Assert.Equal("Модуль X не найден.", new BaseException("Модуль {0} не найден.", "X").Message);

            Exception inner = new Exception("сеть");
            // The error code selects both the message and ErrorCode. GetErrorMessage falls back to
            // a generic text for unknown codes such as 7.
            DatabaseUnavailableException e = new DatabaseUnavailableException(ErrorCodes.DatabaseNotAvailable, inner);
            Assert.Equal("База данных недоступна.", e.Message);
            Assert.Equal(1002, e.ErrorCode);
            Assert.Same(inner, e.InnerException);
            Assert.Equal("База данных временно недоступна.", DatabaseUnavailableException.GetErrorMessage(1001));
            Assert.Equal("Прочая ошибка с базой данных.", DatabaseUnavailableException.GetErrorMessage(7));
        }
    }
}
