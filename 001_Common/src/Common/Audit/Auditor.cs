using System;
using System.Text;
using Briririx.ParkMaster.Common.Auxiliary;
using System.Security;
using System.Diagnostics;
using Briririx.ParkMaster.Common.Entity;
using System.IO;
using System.Security.Principal;
using System.Security.Permissions;

namespace Briririx.ParkMaster.Common.Audit
{
	/// <summary>
	/// Implements laying track
	/// </summary>
	[DebuggerDisplay("_AuditId = {_AuditId}, WriteToDb = {WriteToDb}")]
	public class Auditor : IDisposable
	{
		const string Separator = " ";

		/// <summary>
		/// These caches are shared by all auditors. Before Init, LogToFile falls back to enum names
		/// for the type text.
		/// </summary>
		private static AuditTypeCache _TypeCache = new AuditTypeCache();
		private static AuditExtTypeCache _ExtTypeCache = new AuditExtTypeCache();
		/// <summary>
		/// This lock serializes appends to the daily log file across all instances in this process.
		/// </summary>
		private static object _Lock = new object();

		/// <summary>
		/// Zero means no audit record exists. Messages then go to the shared error record or only
		/// to the file.
		/// </summary>
		private long _AuditId = 0;

		private bool WriteToDb { [DebuggerStepThrough] get { return _AuditId != 0; } }

		private Auditor()
		{
		}

		/// <summary>
		/// Инициализирует кэши типов аудита
		/// </summary>
		public static void Init()
		{
			_TypeCache.Init();
			_ExtTypeCache.Init();
		}

		/// <summary>
		/// Отключает запись в запись аудита
		/// </summary>
		public void Dispose()
		{
			// This only clears the record id; later LogObj calls on this instance take the
			// no-record path.
			_AuditId = 0;
		}

		/// <summary>
    /// Записывает одиночное сообщение в текущую запись аудита
    /// </summary>
    /// <param name="humanMessage"></param>
    public static void WriteSingleRecord(string humanMessage)
		{
      Logger.VerboseTrace("LogSingleRecord. humanMessage=" + humanMessage);
      if (string.IsNullOrEmpty(humanMessage)) return;
      try
      {
        // If no auditor is set in the context, or the write throws, the catch sends the message to
        // the event log and the daily file instead.
        Context.Auditor.LogObj(AuditExtType.Message, humanMessage);
      }
      catch (Exception ex)
      {
        Logger.VerboseTrace(ex.ToString());
        //в текущую таблицу записала не получилось, пишем в Лог файл и в системной журнал
        try
        {
          string msg = humanMessage + " " + ex.ToString();
          LogToSysEvent(msg, false, CommonConst.AuditWriteSingleRecordError);
          // A bare Auditor with _AuditId 0 is enough here, since LogToFile needs no audit record.
          Auditor ad = new Auditor();
          ad.LogToFile(AuditExtType.Error, msg);
        }
        catch (Exception exLogControl)
        {
          Logger.ErrorTrace(exLogControl.ToString());
        }
      }
    }
    /// <summary>
    /// Логирует запись в системном журнале (event log) с кодом события eventId
    /// </summary>
    /// <param name="message"></param>
    /// <param name="isInformational"></param>
    /// <param name="eventId"></param>
    public static void LogToSysEvent(string message, bool isInformational, int eventId)
    {
      try
      {
        Logger.VerboseTrace(message + ", eventId=" + eventId);
        if (String.IsNullOrEmpty(message)) return;
        //обрезаем строку до максимальной длины, если нужно
        if (message.Length > 31839) message = message.Substring(0, 31839);
        // WriteEntry failures, such as an unregistered source, are caught below and traced only.
        EventLog.WriteEntry(
          "ParkMaster",
          message,
          isInformational ? EventLogEntryType.Information : EventLogEntryType.Error,
          eventId);
      }
      catch (Exception exLog)
      {
        Logger.ErrorTrace("Event log failed: " + exLog.ToString());
      }
    }
		/// <summary>
		/// Adds information to audit record
		/// </summary>
		/// <param name="extTypeEnum"></param>
		/// <param name="message"></param>
		/// <param name="args"></param>
		public void LogObj(AuditExtType extTypeEnum, string message, params object[] args)
		{
      if (Logger.Enabled) Logger.VerboseTrace(
        "LogObj.Begin. extTypeEnum=" + extTypeEnum + ", message=" + message + ".");
      string fullMessage = Util.FormatMessage(message, args);
			Logger.VerboseTrace("LogObj.Begin. message=" + fullMessage);
			// An empty formatted message is dropped before reaching any sink.
			if (string.IsNullOrEmpty(fullMessage)) return;
			Exception exWriteDb = null;
			if (this.WriteToDb)
			{
				try
				{
          AuditExtension ae = new AuditExtension();
					ae.AuditId = _AuditId;
					ae.AuditTypeId = _ExtTypeCache.ToId(extTypeEnum);
					ae.Data = fullMessage;

					using (SA_Dalc dalc = new SA_Dalc())
						dalc.AuditExtensionInsert(ae);
					// A successful write to the audit record skips the file. Every other path,
					// including a successful shared error write, still writes the file.
					return;

				}
				catch (Exception ex)
				{
					exWriteDb = ex;
				}
			}
			else
			{
        // когда вызван LogObj до того как открыта запись Audit,
				// пишем ошибку в общую запись об ошибках
				bool isError = (AuditExtType.Message == extTypeEnum || AuditExtType.Error == extTypeEnum);
				// Without an audit record, only Message and Error types go to the shared error
				// record; other types reach only the file.
				if (isError)
				{
					try
					{
            SA_Dalc.SA_AddAuditError("ParkMaster", Context.GetDefaultUserId(), fullMessage);
					}
					catch (Exception ex)
					{
						exWriteDb = ex;
					}
				}
			}

			//сохраняем сообщение в Лог-файл
			try
			{
				// The database failure is written first so it precedes the message it concerns in
				// the file.
				if (exWriteDb != null) LogToFile(AuditExtType.Error, "Write to database failed: " + exWriteDb.ToString());
				LogToFile(extTypeEnum, message, args);
			}
			catch (Exception exWriteFile)
			{
        // если это сообщение появилось, то в компонентсах разработчика
        // завелась ошибка и надо её исправлять
				string errMessage = message + Environment.NewLine + "Ошибка записи в файл: " + exWriteFile.ToString();
        LogToSysEvent(errMessage, false, CommonConst.AuditWriteFileError);
			}
		}

		/// <summary>
		/// Пишет сообщение в Лог-файл
		/// </summary>
		/// <param name="auditExtType"></param>
		/// <param name="message"></param>
		/// <param name="args"></param>
		protected void LogToFile(AuditExtType auditExtType, string message, params object[] args)
		{
			try
			{
			Logger.VerboseTrace("LogToFile.Begin. auditExtType = " + auditExtType +
				", message = " + message + ".");
			{
				//определяем путь до директории Лог файла
				string sLogDir = string.Empty;
					// The path follows Environment.CurrentDirectory, so the log location depends
					// on the process working directory.
					sLogDir = Path.Combine(
						Environment.CurrentDirectory, "Log");
				//гарантируем наличие директории
				Util.EnsurePathExists(sLogDir);
        Logger.VerboseTrace("sLogDir=" + sLogDir);
				//формируем имя файла
				string sFileName = DateTime.Today.ToString("yyyy_MM_dd") +
					".log";
				//полное имя для Лог файла
				string sFullPath = Path.Combine(sLogDir, sFileName);
        Logger.VerboseTrace("sFullPath = " + sFullPath);
        //идентификация пользователя
				Context curContext = Context.CurrentNoCheck;
				// The prefix stays even when a context exists: UserId 42 gives "Undefined_user
				// #42".
				string sUserInfo = "Undefined_user";
				if (null != curContext)
					sUserInfo += " #" + curContext.UserId;
				// определяем type в текстовом виде по числовому
				string sAction;
				// Before the cache is initialized, the enum name is used instead of the cached
				// text.
				if (_ExtTypeCache != null && _ExtTypeCache.IsInitialized)
					sAction = _ExtTypeCache.ToString(auditExtType);
				else
					// пользуемся Enum
					sAction = Enum.GetName(typeof(AuditExtType), auditExtType);
				string resultMessage = string.Format(
					"{0} Пользователь {1}, {2}: {3}",
					DateTime.Now.ToString("HH:mm:ss.fff"),
					sUserInfo,
					sAction,
					Util.FormatMessage(message, args));
        Logger.VerboseTrace(resultMessage);
				//запись в файл
				lock (_Lock)
				using (StreamWriter writer = new StreamWriter(
					sFullPath, true, CommonConst.EncodingRUS))
        {
          // Each entry is preceded by one blank line.
          for (int i = 0; i < 1; i++)
            writer.WriteLine();
					writer.WriteLine(resultMessage);
					writer.Flush();
				}
			}
			}
			catch (Exception e)
			{
        Logger.ErrorTrace("Ошибка записи в Лог файл: " + e.ToString() + ", message=" + message);
			}
		}

		/// <summary>
		/// Creates instance of Auditor with default parameters (including type)
		/// </summary>
		/// <returns></returns>
		internal static Auditor CreateEmergency()
		{
			Logger.WarningTrace(
				"Auditor.CreateEmergency.Begin. login=" + Util.GetCurrentAccountName());
			Auditor result = new Auditor(
				"ParkMaster",
				"EmergencyAuditorConstructor",
				null, null);
			return result;
		}

		/// <summary>
		/// Creates instance of Auditor on behalf of module
		/// </summary>
		/// <param name="moduleCode"></param>
		/// <param name="taskName"></param>
		/// <returns></returns>
		public static Auditor StartTask(string moduleCode, string taskName)
		{
			Auditor result = CreateInContext(moduleCode, taskName, null);
			return result;
		}

		/// <summary>
		/// Creates instance of Auditor on behalf of module
		/// </summary>
		/// <param name="moduleCode"></param>
		/// <param name="taskName"></param>
		/// <returns></returns>
		public static Auditor StartTask(string moduleCode, string taskName,
			string message, params object[] args)
		{
      if (Logger.Enabled) Logger.VerboseTrace(
        "Auditor.StartTask.Begin. moduleCode=" + moduleCode + ", taskName="
        + taskName + ", message=" + message + ".");
      string msg = Util.FormatMessage(message, args);
			Auditor result = CreateInContext(moduleCode, taskName, msg);
			return result;
		}


		public static Auditor StartTaskWithParams(string moduleCode, string taskName,
			params object[] paramNameValues)
		{
      if (Logger.Enabled) Logger.VerboseTrace(
        "Auditor.StartTaskWithParams.Begin. moduleCode=" + moduleCode + ", taskName="
        + taskName + ".");
			string msg = GetParametersDescription(paramNameValues);
			Auditor result = CreateInContext(moduleCode, taskName, msg);
			return result;
		}

		/// <summary>
		/// Заносит в аудит информацию об исключительной ситуации ex с текстом
		/// humanMessage, предназначенным для отображения пользователю.
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="humanMessage"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static Exception LogException(Exception ex, string humanMessage, params object[] args)
		{
      if (Logger.Enabled) Logger.VerboseTrace(
        "LogException.Begin. ex=" + ex + ", humanMessage=" + humanMessage + ".");
      Auditor auditor = Context.Auditor;
			// With no auditor in the context this throws instead of logging.
			if (null == auditor) throw new NotImplementedException("auditor равен нулл.");
      string msg = Util.FormatMessage(humanMessage, args);
			auditor.LogErrorObj(msg + (ex == null ? null : " " + ex.ToString()));
      Exception exResult = null;
      // A SecurityException stays a SecurityException so existing catch blocks still match.
      // Everything else is wrapped in BaseException, and the original is kept as inner.
      if (ex is System.Security.SecurityException)
        exResult = new System.Security.SecurityException(msg, ex);
      else
        exResult = new BaseException(msg, ex);
			return exResult;
		}

		/// <summary>
		/// Adds error message to audit record
		/// </summary>
		/// <param name="message"></param>
		public void LogErrorObj(string message)
		{
			// Passes null as the whole args array, so the message is used as given.
			LogObj(AuditExtType.Error, message, null);
		}


		/// <summary>
		/// this constructor is available only from inside assembly
		/// </summary>
		/// <param name="moduleCode"></param>
		/// <param name="action"></param>
		/// <param name="message"></param>
		internal Auditor(string moduleCode,
			string action, string message, params object[] args)
		{
      if (Logger.Enabled) Logger.VerboseTrace(
        "Auditor.Begin. moduleCode=" + moduleCode + ", action=" + action
        + ", message=" + message + ".");
			try
			{
				// Failures here, including a missing module or context, are caught. The auditor is
				// still built, with _AuditId 0.
				if (string.IsNullOrEmpty(moduleCode)) throw new BaseException("Код модуля не указан.");
				Context curContext = Context.CurrentNoCheck;
				if (curContext == null) throw new BaseException("Нет контекста.");
				ModuleInfo moduleInfo;
				using (SA_Dalc dalc = new SA_Dalc())
					moduleInfo = dalc.ModuleSelectByCode(moduleCode);
				if (null == moduleInfo) throw new BaseException(Util.FormatMessage("Модуль с кодом {0} не найден.", moduleCode));
				int moduleId = moduleInfo.Id;
				int userId = curContext.UserId;
        string fullMessage = Util.FormatMessage(message, args);
				// A zero userId or moduleId creates no record and raises no error.
				if (userId != 0 && moduleId != 0)
					_AuditId = CreateAuditRecord(moduleId, userId, action, fullMessage);
			}
			catch (Exception ex)
			{
			  // With no record yet, this Error entry goes to the shared error record and the file.
			  this.LogObj(AuditExtType.Error,
          "Ошибка создания Аудитора. Код модуля: {0}, действие: {1}, сообщение: {2} ошибка: {3}"
          , moduleCode
          , action
          , Util.FormatMessage(message, args)
          , ex);
			}
		}

		/// <summary>
		/// To create entry of Audit for specific user id and module id
		/// created only in this file
		/// </summary>
		private Auditor(int userId, int moduleId, string action,
			string message, params object[] args)
		{
      if (Logger.Enabled) Logger.VerboseTrace(
        "Auditor.Begin. userId=" + userId + ", moduleId=" + moduleId + ", action=" + action
        + ", message=" + message + ".");
      try
			{
				string fullMessage = Util.FormatMessage(message, args);
				_AuditId = CreateAuditRecord(moduleId, userId, action, fullMessage);
			}
			catch (Exception ex)
			{
      			LogErrorObj(string.Format(
				"Ошибка создания Аудитора. Id модуля: {0}, действие: {1}, сообщение: {2} ошибка: {3}",
				moduleId, action, Util.FormatMessage(message, args), ex));
			}
		}

		protected static Auditor CreateInContext(string moduleCode,
			string taskName, string message)
		{
      if (Logger.Enabled) Logger.VerboseTrace("CreateInContext.Begin. moduleCode="
        + moduleCode + ", taskName=" + taskName + ", message="
        + message + ".");
			// The constructor swallows its own failures, so a usable auditor is always installed
			// in the context before TaskStart is logged. A null message makes the TaskStart entry
			// a no-op.
			Auditor result = new Auditor(moduleCode, taskName, message, null);
			Context.Auditor = result;
			result.LogObj(AuditExtType.TaskStart, message);
			return result;
		}
		/// <summary>
		/// Creates audit record and returns its identifier
		/// </summary>
		/// <param name="moduleId"></param>
		/// <param name="userId"></param>
		/// <param name="action"></param>
		/// <param name="message"></param>
		private long CreateAuditRecord(int moduleId, int userId,
			string action, string message)
		{
      if (Logger.Enabled) Logger.VerboseTrace("CreateAuditRecord.Begin. moduleId="
        + moduleId + ", userId=" + userId + ", action=" + action + ", message=" + message + ".");
			Entity.Audit audit = new Entity.Audit();
			audit.ModuleId = moduleId;
			audit.UserId = userId;
			// The action string selects the audit type through the shared type cache.
			audit.TypeId = _TypeCache.GetTypeId(action);
			long result;
			using (SA_Dalc dalc = new SA_Dalc())
				result = dalc.AuditInsert(audit);
			return result;
		}

		/// <summary>
		/// Builds string description of parameters
		/// </summary>
		/// <param name="paramNameValues"></param>
		/// <returns></returns>
		protected static string GetParametersDescription(object[] paramNameValues)
		{
			// Arguments are alternating names and values: ("a",1,"b",2) gives "a=1; b=2". Nulls
			// are skipped without keeping pairing, so ("a",null,"b",2) gives "a=b; 2". No
			// arguments, or all nulls, return null.
			if (paramNameValues == null || paramNameValues.Length <= 0) return null;
			StringBuilder sb = new StringBuilder();
			bool isKey = true, hasPrevious = false;
			foreach (object o in paramNameValues)
			{
				// пропускаем NULL
				if (null == o) continue;
				// выводим разделитель (начиная со второго значения)
				if (hasPrevious) sb.Append(isKey ? "; " : "=");
				// значение parameter
				string paramValue = o.ToString();
				sb.Append(paramValue);
				// отслеживаем какая сейчас половина пары key-value выводится
				isKey = !isKey;
				hasPrevious = true;
			}
			string result = sb.ToString();
			if (string.IsNullOrEmpty(result)) return null;
      if (Logger.Enabled) Logger.VerboseTrace("GetParametersDescription=" + result + ".");
			return result;
		}
	}
}
