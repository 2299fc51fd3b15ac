using System;
using System.Collections.Generic;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Microsoft.SqlServer.MessageBox;

namespace Briririx.ParkMaster.Common.Auxiliary
{
	/// <summary>
	/// Вспомогательный класс: конверты, преобразватели и прочее.
	/// </summary>
	public class Util
	{
		public const int DefaultPort = 2000;
		/// <summary>
		/// Воспринимаемый регуляркой шаблон имени пользователя.
		/// </summary>
		private const string UserLoginPattern = "^[a-zA-Z_]+[a-zA-Z0-9_-]{0,}$";

		/// <summary>
		/// Максимально возможная длина строки содержащей логин пользователя, с учетом его возможного домена.
		/// </summary>
		private const int MaxLoginLength = 256;

		/// <summary>
		/// Регулярные выражения для работы с логином.
		/// </summary>
		private static readonly Regex _UserLoginRegex = new Regex(UserLoginPattern);

		/// <summary>
		/// Строка с описанием данных в log4net.config, в которые надо записать уровень логирования.
		/// </summary>
		public const string LogLevelPath = "//configuration//system.diagnostics//switches";

		/// <summary>
		/// Строковое представление логического значения true.
		/// </summary>
		public const string TRUE = "true";

		/// <summary>
		/// Строковое представление логического значения false.
		/// </summary>
		public const string FALSE = "false";

		/// <summary>
		/// Разделитель в дате.
		/// </summary>
		public const char DATE_DIVIDER = '.';

		/// <summary>
		/// Разделитель во времени.
		/// </summary>
		public const char TIME_DIVIDER = ':';

		/// <summary>
		/// Разделитель csv файла.
		/// </summary>
		static private string csv_divider;

		/// <summary>
		/// Заголовок строки с системной ошибкой.
		/// </summary>
		private const string SystemErrorBeginning = "Method failed with unexpected error code ";

		/// <summary>
		/// Количество символов в <b cref="SystemErrorBeginning">заголовке строки с системной ошибкой.</b>
		/// </summary>
		private static readonly int SystemErrorBeginningLength = SystemErrorBeginning.Length;

		/// <summary>
		/// Максимальное количество строк, показываемых в аудите по умолчанию
		/// </summary>
		public const int AuditExtensionMaxRows = 100000;

		/// <summary>
		/// Максимальное количество записей, выводимых на экспорт/печать
		/// </summary>
		public const int MaxExportRecords = 10000;

		#region Конструктор

		public Util()
		{
		}
		#endregion
		#region большие или маленькие буквы
		[DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
		private static extern void LoadKeyboardLayout(string pwszKLID, int Flags);
		public static void ChangeKeyboardLayout(bool isRus)
		{
			string l = isRus ? "00000419" : "00000409";
			LoadKeyboardLayout(l, 1);
		}
		#endregion
		#region для преобразования
		public static string GetDescription(Enum value)
		{
			Type type = value.GetType();
			MemberInfo[] memberInfo = type.GetMember(value.ToString());

			if (memberInfo != null && memberInfo.Length > 0)
			{
				// Only the first DescriptionAttribute is used. Combined flags or undefined values
				// match no member and fall back to ToString.
				object[] attributes = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
		
				if (attributes != null && attributes.Length > 0)
					// напишем это условие, если хоть один атрибут установлен у enum
					return ((DescriptionAttribute)attributes[0]).Description;
			}
			return value.ToString();/// во всех остальных случаях просто вернем строковое представление
		}

		#endregion
		#region Механизмы работы с данными

		public static TimeSpan NO_TIME
		{
			// TimeSpan.MinValue serves as the "no time" marker, so it must never arise as a real
			// duration.
			get { return TimeSpan.MinValue; }
		}

		public static DateTime DATE_MIN
		{
			get { return new DateTime(CommonConst.YearMin, 1, 1); }
		}

		public const int NO_ID = 0;

		public static string CSV_DIVIDER
		{
			get
			{
				// Read once from appSettings and cached for the life of the process, with ";" when
				// the key is absent. Later changes to the config file are not seen.
				if (null != csv_divider) return csv_divider;
				lock (_Lock)
				{
					// Checked again under the lock so that concurrent first callers agree on one
					// value.
					if (null == csv_divider)
					{
						csv_divider = ConfigurationManager.AppSettings["CSV_DIVIDER"] ?? ";";
					}

				}
				return csv_divider;
			}
		}
			
		/// <summary>
		/// Преобразует логическое значение в строку (<b cref="System.Boolean">True/False</b> в
		/// <b cref="System.String">"true"/"false"</b>).
		/// </summary>
		/// <param name="value">Преобразуемое значение.</param>
		/// <returns>Значение представленное в виде строки.</returns>
		public static string Bool2Str(bool value)
		{
			return value ? TRUE : FALSE;
		}

		/// <summary>
		/// Преобразует строку в логическое значение (<b cref="System.String">"true"/"false"</b> в
		/// <b cref="System.Boolean">True/False</b>.
		/// </summary>
		/// <param name="value">Преобразуемое значение.</param>
		/// <returns>Значение представленное в виде логического значения.</returns>
		public static bool Str2Bool(string value)
		{
			// Only "true" in any letter case gives true; null, empty or any other text gives
			// false.
			if (string.IsNullOrEmpty(value)) return false;
			bool res = string.Equals(value.ToLower(), TRUE);
			return res;
		}

		/// <summary>
		/// Для хранения версий используются только положительные целые числа из формата VersionNumber.
		/// VersionNumber = (Major &lt;&lt; 34) | (Minor &lt;&lt; 26) | (Build &lt;&lt; 16) | (Revision);
		/// В формате Major - 16, Minor - 256, Build - 1024, Revision - 65535. И должны хранится именно такие целые, promo#73.
		/// В строковом представлении версии может и должны быть больше, например, при сравнении агентов версии 1.0.0.500 и 1.0.0.5 должны быть равными.
		/// По этому при записи, чтении строкового представления версии необходимо использовать следующие преобразование
		/// Преобразует <b cref="System.Version">объект версий</b> в <b cref="System.Int64">64-битное целое</b>.
		/// </summary>
		/// <param name="value">Сохраняемый объект.</param>
		/// <returns>Номер версии в виде 64-битного целого.</returns>
		public static long VersionToLong(Version value)
		{
			if (Logger.Enabled) Logger.VerboseTrace("VersionToInt.Begin. value=" + value + ".");
			if (null == value)
				throw new ArgumentNullException("value");
			
			//ограничиваем разряды.
			long major = value.Major;
			long minor = value.Minor;
			long build = value.Build;
			long revision = value.Revision;
			// System.Version reports -1 for parts that were not given, so "1.2" is stored as
			// 1.2.0.0.
			if (-1 == major) major = 0;
			if (-1 == minor) minor = 0;
			if (-1 == build) build = 0;
			if (-1 == revision) revision = 0;
			// The range checks exist only in debug builds. In release, callers must keep each part
			// within its range, because a larger part overlaps the field above it.
			Debug.Assert(major >= 0 && major < 16, "wrong value.Major=" + major);
			Debug.Assert(minor >= 0 && minor < 256, "wrong value.Minor=" + minor);
			Debug.Assert(build >= 0 && build < 1024, "wrong value.Build=" + build);
			Debug.Assert(revision >= 0 && revision < 65535, "wrong value.Revision=" + revision);
			Debug.Assert(major + minor + build + revision > 0, "Version must be greater than zero. " + value);

			// 0000 0000 0000 0000 0000 0000 0000 0000 00 0000
			long result = (major << 34) + (minor << 26) + (build << 16) + (revision << 0);
			Logger.VerboseTrace("VersionToInt=" + result);
			Debug.Assert(result > 0, "Version (result) must be greater than zero. " + result);

			return result;
		}

		/// <summary>
		/// Конвертируют 64-битное целое в <b cref="System.Version">объект версий</b>.
		/// </summary>
		/// <param name="value">Сохраняемый объект.</param>
		/// <returns>Объект версий.</returns>
		public static Version Int2Version(long value)
		{
			if (Logger.Enabled) Logger.VerboseTrace("Int2Version.Begin. value=" + value + ".");
			// Zero and negative numbers are rejected, matching VersionToLong, which expects a
			// positive result.
			if (value <= 0)
				throw new ArgumentOutOfRangeException("value", value, "Номер версии должен быть больше нуля.");

			// 0000 0000 0000 0000 0000 0000 0000 0000 00 0000
			Version result = new Version(System.Convert.ToInt32((value >> 34) & 15), System.Convert.ToInt32((value >> 26) & 255), System.Convert.ToInt32((value >> 16) & 1023), System.Convert.ToInt32((value >> 0) & 65535));
			if (Logger.Enabled) Logger.VerboseTrace("Int2Version.End. result=" + result + ".");
			return result;
		}

		public static void EnsurePathExists(string directoryPath)
		{
			if (Logger.Enabled) Logger.VerboseTrace("EnsurePathExists.Begin. directoryPath=" + directoryPath + ".");

			// CreateDirectory also creates any missing parent directories.
			if (!Directory.Exists(directoryPath))
				Directory.CreateDirectory(directoryPath);
		}

		public static void EnsureNoFile(string filePath)
		{
			if (File.Exists(filePath))
				File.Delete(filePath);
		}

		public static string GetMessageFromExceptions(Exception exception)
		{
			return GetMessageFromExceptions(exception, false);
		}

		/// <summary>
		/// Получить сообщение из цепочки исключений.
		/// </summary>
		/// <param name="exception">Источник исключения.</param>
		/// <param name="withStackIncluded">Следует ли включать в результат сведения из стека вызовов.</param>
		/// <returns>Сообщение, текст она исключения, в котором может содержаться полезная для пользователя информация.</returns>
		public static string GetMessageFromExceptions(Exception exception, bool withStackIncluded)
		{
			if (null == exception) return null;

			// No line break follows the top message, so the first inner message continues on the
			// same line unless a stack trace is included.
			StringBuilder builder = new StringBuilder(exception.Message);
			if (withStackIncluded) builder.AppendLine(exception.StackTrace);

			const int max = 32;
			int i = 0;
			// i++ < max is evaluated first, so at most 32 inner exceptions are walked. This bounds
			// the output for very deep chains.
			for (Exception currentException = exception.InnerException; i++ < max && null != currentException; currentException = currentException.InnerException)
			{
				builder.AppendLine(" Доп.сообщение \"" + currentException.Message + "\"");
				if (withStackIncluded) builder.AppendLine(currentException.StackTrace);
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Сформировать строку представляющую дату в формате DD.MM.YYYY
		/// </summary>
		/// <param name="year">год</param>
		/// <param name="month">месяц</param>
		/// <param name="day">день</param>
		/// <returns>строву даты в формате DD.MM.YYYY</returns>
		public static string ComposeDate(string year, string month, string day)
		{
			// Parts are joined without padding: "5", "3", "2020" gives "5.3.2020".
			return day + DATE_DIVIDER + month + DATE_DIVIDER + year;
		}

		/// <summary>
		/// Заменяет в строке форматирования параметры их значениями.
		/// </summary>
		/// <param name="message">Строка в формате как для string.Format.</param>
		/// <param name="args">Массив параметров для подстановки в message.</param>
		/// <returns>Строка message, в которой вместо параметров установлены их значения.</returns>
		public static string FormatMessage(string message, params object[] args)
		{
			if (string.IsNullOrEmpty(message)) return string.Empty;
			// With no arguments the message is returned as is, so braces in it are not treated as
			// placeholders. With arguments, string.Format throws on stray braces or on indexes
			// beyond args.
			if (null == args || 0 == args.Length) return message;

			Logger.VerboseTrace("FormatMessage. message=" + message + ", args.Length=" + args.Length);
			string result = string.Format(message, args);
			return result;
		}
		#endregion

		/// <summary>
		/// Получить имя текущей учетной записи.
		/// </summary>
		/// <returns>Вернет '&lt;Domain&gt;\&lt;User&gt;' (например, '.\Administartor'), GUID (для anonimous acess).</returns>
		public static string GetCurrentAccountName()
		{
			// For anonymous access the name can be a GUID rather than Domain\User.
			string result = WindowsIdentity.GetCurrent().Name;
			if(Logger.Enabled)
			{
				Logger.VerboseTrace("GetCurrentAccountName=\"" + result + ", thread ID=" + Thread.CurrentThread.ManagedThreadId);
				// With logging on, every call also records a full stack trace, which costs time on
				// frequent calls.
				GetCallStackDescription();
			}
			return result;
		}

		public static string GetCallStackDescription()
		{
			// Skipping one frame leaves this method out of the trace, and true includes file and
			// line where symbols exist.
			StackTrace stackTrace = new StackTrace(1, true);
			string sOut = stackTrace.ToString();
			if (Logger.Enabled && !string.IsNullOrEmpty(sOut))
			{
				Logger.VerboseTrace("GetCallStackDescription=\"" + sOut);
			}
			return sOut;
		}

		public static string GetErrorMessageWebKey
		{
            get
            {
				// Keyed by account so that different users do not share one stored error message.
				string result = "ErrorMessage" + GetCurrentAccountName();
				return result;
            }
		}

		public static void ShowErrorMessage(Exception ex, Form owner, string errorString)
		{
			BaseException aException = (null == ex) ? new BaseException(errorString) : new BaseException(errorString, ex);
			// The owner's caption becomes the exception source shown in the dialog.
			if (null != owner) aException.Source = owner.Text;
			// Data.Add throws on a duplicate key; the keys stay unique because a fresh exception
			// is built on every call. The "AdvancedInformation." prefix makes the message box list
			// these entries in its advanced details.
			aException.Data.Add("AdvancedInformation.Пользователь", GetCurrentAccountName());
			aException.Data.Add("AdvancedInformation.Информация о компьютере", Util.GetEnvironmentInformation);
			ExceptionMessageBox box = new ExceptionMessageBox(aException);
			box.Show(owner);
		}

		/// <summary>
		/// Задачей простой вывести сообщение об ошибке
		/// Вспомогательный метод.
		/// Помечают исключение аттрибутами source и data,
		/// а в случае, если требуется подробное видение ошибки для разработчиков, обернуть в BaseException
		/// </summary>
        public static void ShowErrorMessage(Form owner, string errorString)
        {
            ShowErrorMessage(null, owner, errorString);
        }

		/// <summary>
		/// Обращаться к этому сообщению, если нужна особенно заметная ошибка или по требованию бизнеса
		/// </summary>
		public static void ShowWarningMessage(Form owner, string warningString)
		{
			ExceptionMessageBox box = new ExceptionMessageBox(warningString);
			if (null != owner) box.Caption = owner.Text;
			box.Symbol = ExceptionMessageBoxSymbol.Warning;
			box.Show(owner);
		}

		/// <summary>
		/// Обращаться к этому сообщению, если нам требуется особенно заметное информационное сообщение
		/// только если по требованию бизнеса
		/// </summary>
		public static void ShowInfoMessage(Form owner, string infoString)
		{
			ExceptionMessageBox box = new ExceptionMessageBox(infoString);
			if (null != owner) box.Caption = owner.Text;
			box.Symbol = ExceptionMessageBoxSymbol.Information;
			box.Show(owner);
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(byte? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(char? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(short? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(int? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(long? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(float? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(double? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(DateTime? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(bool? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(decimal? value)
		{
			string result = value.HasValue ? value.Value.ToString() : null;
			return result;
		}

		/// <summary>
		/// Получение строкового значения по значению
		/// </summary>
		/// <param name="value">значение</param>
		/// <returns>строковое значения</returns>
		public static string GetValue(object value)
		{
			if(value == null || Convert.IsDBNull(value)) return null;
			string result = value.ToString();
			return result;
		}

		public static T GetRow<T>(BindingSource source) where T : DataRow
		{
			return GetRow<T>(source, false);
		}
		/// <summary>
		/// Получение выделенной строки источника данных
		/// </summary>
		/// <typeparam name="T">тип возвращаемого элемента</typeparam>
		/// <param name="source">источник данных</param>
		/// <returns>первый выделенный элемент</returns>
		public static T GetRow<T>(BindingSource source, bool checkError) where T : DataRow
		{
			if (checkError)
			{
				Debug.Assert(source != null, "source != null");
				Debug.Assert(source.Current != null, "source.Current");
				Debug.Assert(source.Current is DataRowView, "source.Current is DataRowView");
			}
			T result = null;
			// Without checkError, null is returned when there is no current item, when it is not a
			// row view, or when the row is not of type T.
			if (source != null && null != source.Current && source.Current is DataRowView)
			{
				DataRowView rowView = source.Current as DataRowView;
				if (rowView != null && rowView.Row != null && rowView.Row is T)
				{
					result = (T)rowView.Row;
				}
			}
			// With checkError, an unusable source throws even in release builds, where the asserts
			// above are absent.
			if(checkError && result == null)
			{
				throw new ArgumentException("Ошибка получения строки данных из источника связывания", "source");
			}
			
			return result;
		}
		/// <summary>
		/// Получение первой строки таблицы
		/// </summary>
		/// <typeparam name="T">тип возвращаемого элемента</typeparam>
		/// <param name="source">источник данных</param>
		/// <param name="checkError">true - требуется проверка наличия данных</param>
		/// <returns>первый выделенный элемент</returns>
		public static T GetRow<T>(DataTable source, bool checkError) where T : DataRow
		{
			if (checkError)
			{
				Debug.Assert(source != null, "source != null");
				Debug.Assert(source.Rows != null, "source.Rows");
				// The debug check expects exactly one row, but at run time the first row of any
				// non-empty table is taken.
				Debug.Assert(source.Rows.Count == 1, "source.Rows.Count == 1");
			}
			T result = null;
			if (source != null && source.Rows != null && source.Rows.Count > 0)
			{
				result = source.Rows[0] as T;
			}
			if (checkError && result == null)
			{
				throw new ArgumentException("Ошибка получения строки данных из источника связывания", "source");
			}

			return result;
		}

		#region Время

		/// <summary>
		/// Do not use - use explicit type conversion
		/// </summary>
		/// <param name="dayOfWeek">The day of week.</param>
		[Obsolete("Следует использовать явное приведение типов", true)]
		public static byte DayOfWeek2Byte(DayOfWeek dayOfWeek)
		{
			// The Obsolete attribute with true makes any call a compile error.
			byte result = (byte)dayOfWeek;
			return result;
		}
		#endregion

		/// <summary>
		/// Записывает или читает из конфигурационного файла данные о порте и уровне логирования.
		/// Если запись идет в файл, то необходимо использовать символьную версию WriteLogLevelAndPort.
		/// </summary>
		public static void WriteLogLevelAndPort(bool isWrite, bool readWritePort, string sConfigPath, ref int logLevel, ref int port)
		{
			if (string.IsNullOrEmpty(sConfigPath))
				throw new ArgumentNullException("sConfigPath");

			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities in the config file are not fetched.
			doc.XmlResolver = null;
			// The reader is closed before Save writes back to the same path, so the file is no
			// longer open when it is rewritten.
			using (StreamReader sr = new StreamReader(sConfigPath))
				doc.Load(sr);

			XmlNode nodeSwitches = doc.SelectSingleNode(LogLevelPath);
			bool bHasChild = (nodeSwitches != null) && (nodeSwitches.ChildNodes != null) && (nodeSwitches.ChildNodes.Count > 0);
			// в свитчах Виндовой версии есть дополнительные узлы "remove", которые мешали, отсюда и такая проверка ниже //
			bool bLogLevelWasFound = false;
			if (bHasChild)
			{
				foreach (XmlNode xmlNode in nodeSwitches.ChildNodes)// для свитчей виндовых
				{
					bool bHasValue = (xmlNode != null) && (xmlNode.Attributes != null) && (xmlNode.Attributes.Count > 0)
									 && (xmlNode.Name != null) && string.Equals("ADD", xmlNode.Name.ToUpper()); // находятся только узлы ADD //
					if (!bHasValue) continue;

					foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
					{
						// Only the first "add" that has a non-empty value attribute is used. An
						// "add" without one leaves the flag false, and the search moves on to the
						// next element.
						bLogLevelWasFound = ((xmlAttribute != null) && (xmlAttribute.Name != null) && (xmlAttribute.Value != null)
								&& (xmlAttribute.Value.Length > 0) && string.Equals("VALUE", xmlAttribute.Name.ToUpper())); // ищем атрибут VALUE
						if (!bLogLevelWasFound) continue;

						if (isWrite)
						{
							xmlAttribute.Value = logLevel.ToString();
						}
						else
						{
							Logger.TraceAlways("Found logLevel = " + xmlAttribute.Value);
							// On a parse failure the caller's logLevel is already overwritten with
							// 0 when the exception is thrown.
							bool isOk = int.TryParse(xmlAttribute.Value, out logLevel);
							if (!isOk) throw new Exception("Уровень логирования \"" + xmlAttribute.Value + "\" должен быть числом.");
						}// isWrite
						break;
					}
					if (bLogLevelWasFound) break;
				}// foreach
			}// bHasChild
			// A missing switch is an error in both modes, and the file is saved only after a
			// successful write.
			if (!bLogLevelWasFound)
			{
				if (isWrite) throw new Exception("Уровень логирования не был найден при записи.");
				else throw new Exception("Уровень логирования не был найден при чтении.");
			}
			if (isWrite) doc.Save(sConfigPath);
		}

		/// <summary>
		/// Записывает или читает из конфигурационного файла данные о порте и уровне логирования.
		/// Если запись идет в файл, то необходимо использовать символьную версию WriteLogLevelAndPort.
		/// </summary>
		public static void WriteLogLevelAndPort(bool isWrite, ref int logLevel, ref int port)
		{
			string sConfigPathExe = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			Trace.WriteLine("WriteLogLevelAndPort. ConfigFile=" + sConfigPathExe);
			// The path is the running executable's own .config file.
			WriteLogLevelAndPort(isWrite, true, sConfigPathExe, ref logLevel, ref port);
		}/// <summary>
		/// Записывает или читает из конфигурационного файла данные об уровня логирования и дефолтном порте = DefaultPort, который при записи не используется (обратная совместимость с minTrace).
		/// Если запись идет в файл, то необходимо использовать символьную версию WriteLogLevelAndPort.
		/// </summary>
		public static void WriteLogLevelAndPort(bool isWrite, ref int logLevel)
		{
			string sConfigPathExe = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			Trace.WriteLine("WriteLogLevelAndPort. ConfigFile=" + sConfigPathExe);
			// port is only a placeholder for the ref parameter; its value does not come from the
			// file.
			int port = DefaultPort;
			WriteLogLevelAndPort(isWrite, false, sConfigPathExe, ref logLevel, ref port);
		}

        /// <summary>
        /// Получить системное сообщение об ошибке из сообщения об ошибке.
        /// </summary>
        /// <param name="systemErrorMessage">сообщение об ошибке</param>
        public static string GetSystemError(string systemErrorMessage)
        {
            if (string.IsNullOrEmpty(systemErrorMessage)) return null;
            int iBeginning = systemErrorMessage.IndexOf(SystemErrorBeginning);
            if (iBeginning < 0) return null;
            int iLength = systemErrorMessage.Length;
            // The final character of the message is dropped, so exactly one character must follow
            // the code. For "Method failed with unexpected error code 5." the prefix is 41
            // characters and the length is 43, giving 43 - 0 - 41 - 1 = 1 and the text "5".
            int iValue = iLength - iBeginning - SystemErrorBeginningLength - 1;
            if (iValue <= 0) return null;// код ошибки не найден
            string sValue = systemErrorMessage.Substring(iBeginning + SystemErrorBeginningLength, iValue);
            int iSystemErrorCode;
            bool isOk = int.TryParse(sValue, out iSystemErrorCode);
            // Any other text between the code and that final character makes parsing fail, and
            // null is returned.
            if (!isOk) return null; // если код ошибки не опознан как число, вернем при IndexOf
            
            if(iSystemErrorCode <= 0) return null;// код ошибки не может быть меньше этого значения. Вернем при IndexOf
            string sSystemError = GetSystemError(iSystemErrorCode);
            return sSystemError;
        }

        /// <summary>
        /// Получить описание системной ошибки.
        /// </summary>
        /// <param name="systemErrorCode">код сообщения</param>
        public static string GetSystemError(int systemErrorCode)
        {
            if (systemErrorCode <= 0) return null;
            // Create an instance of Win32Exception with the source error code
            Win32Exception exception = new Win32Exception(systemErrorCode);

            // Display the text of the error
            string sSystemError = exception.Message;
            return sSystemError;
        }

        /// <summary>
        /// Удалить часть строки connection, котирая имеет отношение к паролю доступа к БД
        /// </summary>
        /// <param name="connection">строка соединения</param>
        public static string RemovePwdFromDatabaseConnection(string connection)
        {
        	if (string.IsNullOrEmpty(connection)) return connection;
        	string result = connection;
        	// Everything from the first "pwd" onward is cut off, including any keys after it.
        	// "Server=a;Pwd=x;App=y" becomes "Server=a;". The match is case-insensitive and also
        	// fires inside other names or values.
        	int iPwd = result.IndexOf("pwd", StringComparison.CurrentCultureIgnoreCase);
			if (iPwd >= 0)
				result = result.Substring(0, iPwd);
			if (string.IsNullOrEmpty(result))
				return result;
			// Runs on the already shortened string, so "password" only matters when it appears
			// before any "pwd".
			int iPassword = result.IndexOf("password", StringComparison.CurrentCultureIgnoreCase);
			if (iPassword >= 0)
				result = result.Substring(0, iPassword);

        	return result;
        }
		public const int InitServiceTimeoutMs = 20000;
		public const int TimeoutStopStartService = 100;
		public const int VersionOff = -1;

		/// <summary>
		/// Сбросить таблицу данных, если она нулевая или невалидная
		/// </summary>
		/// <param name="table">таблица данных</param>
		public static void DisposeEmptyTable(ref DataTable table)
		{
			if (null == table) return;
			// Only a table with zero rows is disposed. The ref parameter lets the caller's
			// variable become null as well.
			if (table.Rows != null && 0 == table.Rows.Count)
			{
				table.Dispose();
				table = null;
			}
		}

		/// <summary>
		/// Для локального компьютера
		/// </summary>
		public const string LocalComputerName = ".";

		/// <summary>
		/// Получить информацию о среде выполнения
		/// </summary>
		public static string GetEnvironmentInformation
		{
			get
			{
				try
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("GetEnvironmentInformation.");
					sb.AppendLine("CurrentDirectory=" + Environment.CurrentDirectory);
					sb.AppendLine("MachineName=" + Environment.MachineName);
					sb.AppendLine("OSVersion=" + Environment.OSVersion.ToString());
					sb.AppendLine("ProcessorCount=" + Environment.ProcessorCount);
					sb.AppendLine("SystemDirectory=" + Environment.SystemDirectory);
					sb.AppendLine("UserDomainName=" + Environment.UserDomainName);
					sb.AppendLine("CRL Version=" + Environment.Version);
					sb.AppendLine("WorkingSet=" + Environment.WorkingSet);
					Assembly assembly = Assembly.GetExecutingAssembly();
					if (null != assembly) sb.AppendLine("CommonAssembly=" + assembly.FullName);
					assembly = Assembly.GetCallingAssembly();
					if (null != assembly) sb.AppendLine("CallingAssembly=" + assembly.FullName);
					string freeSpaceInfo = GetFreeSpaceInfo;
					sb.AppendLine("freeSpaceInfo=");
					sb.Append(freeSpaceInfo);
					string result = sb.ToString();
					return result;
				}
				catch (Exception ex)
				{
					string sOut = ex.ToString();
					Logger.VerboseTrace(sOut);
					return sOut;
				}
			}
		}

		/// <summary>
		/// Получить информацию о свободном месте на всех дисках.
		/// </summary>
		public static string GetFreeSpaceInfo
		{
			get
			{
				try
				{
					DriveInfo[] allDrives = DriveInfo.GetDrives();
					if (null == allDrives || 0 == allDrives.Length) return "There are no drives on the computer.";
					StringBuilder sb = new StringBuilder();
					int iLength = allDrives.Length;
					for (int i = 0; i < iLength; ++i)
					{
						// Each drive has its own try, so a drive that throws, such as an unready
						// or removed one, does not stop the report for the others.
						try
						{
							sb.Append("Диск \"" + allDrives[i].Name + "\" типа " + allDrives[i].DriveType + ". ");

							if (allDrives[i].IsReady)
							{
								long total, freeTotal, freeUser;
								total = allDrives[i].TotalSize;
								freeTotal = allDrives[i].TotalFreeSpace;
								freeUser = allDrives[i].AvailableFreeSpace;
								float freePercent = 0;
								if (total > 0)
									freePercent = 100F * freeUser / total;
								string sAdd = null;
								// можно измерить свободное общее место или свободное для пользователя, если установлены квоты
								if (freeTotal == freeUser)
								{
									// Integer division truncates to whole megabytes; 1610612736
									// bytes becomes 1536 MB.
									freeTotal = freeTotal / (1024 * 1024);
									total = total / (1024 * 1024);
								}
								else
								{
									freeTotal = freeTotal / (1024 * 1024);
									freeUser = freeUser / (1024 * 1024);
									total = total / (1024 * 1024);
									sAdd = string.Format(" Свободного места {0} MB для пользователя \"{1}\" - КВОТА установлена на диск!", freeUser, GetCurrentAccountName());
								}
								sb.Append("Свободного места: " + freeTotal + " из " + total + " MB, " + freePercent + " %." + sAdd);
							}
							else
							{
								sb.Append("Устройство не готово.");
							}

							// No line break after the last drive. An entry that failed always ends
							// with one, from AppendLine.
							if (i != iLength - 1) sb.AppendLine(null);
						}
						catch (Exception ex)
						{
							sb.AppendLine("При получении свободного места на диске \"" + allDrives[i] + "\" ошибка: " + ex);
						}
					}

					string result = sb.ToString();
					return result;
				}
				catch (Exception ex)
				{
					string result = ex.ToString();
					return result;
				}
			}
		}


		/// <summary>
		/// Преобразовать строку к формату для отображения в WEB
		/// </summary>
		/// <param name="value">входное строковое значение</param>
		/// <returns>преобразованное строковое значение</returns>
		public static string Format4Web(string value)
		{
			if (string.IsNullOrEmpty(value)) return value;
			// Only Environment.NewLine sequences are replaced; a lone line feed stays as is.
			string result = value.Replace(Environment.NewLine, "</br>");
			return result;
		}

		/// <summary>
		/// Заключить в кавычки, если не заключено.
		/// </summary>
		/// <param name="value">Входное значение.</param>
		/// <returns>Значение, оболоченное в кавычки.</returns>
		public static string QuotedFolderWrap(string value)
		{
			if (Logger.Enabled) Logger.VerboseTrace("QuotedFolderWrap.Begin. value=" + value + ".");
			if (string.IsNullOrEmpty(value)) return value;
			// A quote at either end counts as already quoted, so "\"abc" is returned unchanged.
			bool isQuoted = (value.EndsWith("\"") || value.StartsWith("\""));
			if (isQuoted) return value;
			string result = "\"" + value + "\"";
			if (Logger.Enabled) Logger.VerboseTrace("QuotedFolderWrap.End. result=" + result + ".");
			return result;
		}
		
		/// <summary>
		/// Напечатать элементы коллекции
		/// </summary>
		/// <param name="list">список объектов</param>
		/// <param name="separator">разделитель элементов</param>
		/// <returns>строка с распечатью элементов коллекции</returns>
		public static string PrintList(ICollection<string> list, string separator)
		{
			if (string.IsNullOrEmpty(separator)) throw new BaseException("separator is null.");
			if (null == list || 0 == list.Count) return null;
			bool addSeparator = false;
			StringBuilder sb = new StringBuilder();
			foreach (string value in list)
			{
				// Null and empty entries are skipped without leaving a double separator. If every
				// entry is skipped, null is returned.
				if (string.IsNullOrEmpty(value)) continue;
				if (addSeparator)
				{
					sb.Append(separator);
					sb.Append(value);
				}
				else
				{
					sb.Append(value);
					addSeparator = true;
				}
			}
			string result = sb.ToString();
			return string.IsNullOrEmpty(result) ? null : result;
		}

		/// <summary>
		/// Получить строку с id из коллекции
		/// </summary>
		/// <param name="ids">коллекция</param>
		/// <param name="separator">разделитель элементов</param>
		public static string GetIdsAsString(IList<int> ids, char separator)
		{
			if (null == ids || 0 == ids.Count) return null;
			// длина одного int - MaxValue == 2147483647 - 10 символов + 1 символ на разделитель
			int capacity = ids.Count*11;
			StringBuilder sb = new StringBuilder(capacity);
			bool addSeparator = false;
			foreach (int currentId in ids)
			{
				// Zero ids (NO_ID) are skipped, so a list of zeros gives an empty string, not
				// null.
				if (0 == currentId) continue;
				if (addSeparator)
				{
					sb.Append(separator);
					sb.Append(currentId);
				}
				else
				{
					sb.Append(currentId);
					addSeparator = true;
				}
			}
			string result = sb.ToString();
			return result;
		}

		/// <summary>
		/// Получить строку с id из коллекции
		/// </summary>
		/// <param name="ids">коллекция</param>
		/// <param name="separator">разделитель элементов</param>
		public static string GetIdsAsString(IList<byte> ids, char separator)
		{
			return GetIdsAsString(ids, separator, "d");
		}

		/// <summary>
		/// Получить строку с id из коллекции
		/// </summary>
		/// <param name="ids">коллекция</param>
		/// <param name="separator">разделитель элементов</param>
		/// <param name="format">Формат</param>
		public static string GetIdsAsString(IList<byte> ids, char separator, string format)
		{
			if (null == ids || 0 == ids.Count) return null;
			int capacity = ids.Count * 11;
			StringBuilder sb = new StringBuilder(capacity);
			bool addSeparator = false;
			// Unlike the int version, zero values are kept here.
			foreach (byte currentId in ids)
			{
				if (addSeparator)
				{
					sb.Append(separator);
					sb.Append(currentId.ToString(format));
				}
				else
				{
					sb.Append(currentId.ToString(format));
					addSeparator = true;
				}
			}
			string result = sb.ToString();
			return result;
		}

		public static string GetMachineTempDir()
		{
			// Reads the machine-level variable, not the process environment. TEMP must be defined
			// there, otherwise ToString is called on null and throws.
			IDictionary envVariablesMachine = Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Machine);
			string envValue = envVariablesMachine["TEMP"].ToString();
			return envValue;
		}

		/// <summary>
		/// All static initializers run before any static member is used, so the lock object is set
		/// before CSV_DIVIDER locks on it, despite its place at the end.
		/// </summary>
		private static object _Lock = new object();
	} // class Util
} // namespace
