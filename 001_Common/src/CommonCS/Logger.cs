/*
 * Keeps one process-wide trace level and four flags derived from it. ReadSettings gets the level
 * through Util.WriteLogLevelAndPort, then SetLogLevel clamps it and recomputes the flags.
 * ErrorTrace, WarningTrace, InfoTrace and VerboseTrace write to Trace only when their flag is set,
 * while TraceAlways ignores the level. Until SetLogLevel first runs, every flag is false, so only
 * TraceAlways produces output.
 */
using System;
using System.Diagnostics;
using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.Auxiliary {
    /// <summary>Журнал сообщений</summary>
    public sealed class Logger {

        /// <summary>Имя параметра конфигурации для хранения уровня протоколирования</summary>
        public const string LogLevelName = "LogLevel";

        ///<summary>Уровень протоколирования</summary>
        private static TraceLevel _LogLevel;
        private static bool _IsError;
        private static bool _IsWarning;
        private static bool _IsInfo;
        private static bool _Enabled;
        private static int NumericLevel {
            get { return (int)_LogLevel; }
        }
        public static TraceLevel Level {
            get { return _LogLevel; }
        }
        public static Boolean IsError {
            get { return _IsError; }
        }
        public static Boolean IsWarning {
            get { return _IsWarning; }
        }
        public static Boolean IsInfo {
            get { return _IsInfo; }
        }
        public static Boolean Enabled {
            get { return _Enabled; }
        }

        private Logger() {
        }

        /// <summary>Чтение параметров конфигурации с защитой от ошибок</summary>
        public static void ReadSettingsSafe() {
            // ReadSettings rethrows its failures, so this wrapper writes them with
            // Trace.TraceError and lets the caller continue.
            try { ReadSettings(); }
            catch (Exception oExc) {
                string sMsg = "Ошибка чтения уровня протоколирования";
                Trace.TraceError(sMsg + " " + oExc.ToString());
            }
        }
        /// <summary>Чтение параметров конфигурации</summary>
        public static void ReadSettings() {
            Trace.WriteLine("Logger.ReadSettings.Begin");
            // The current level seeds the by-ref argument, so whatever value it holds after the
            // call is what gets applied.
            int nLogLevel = (int)_LogLevel;
            try {
                Util.WriteLogLevelAndPort(false, ref nLogLevel);
            } catch (Exception e) {
                Trace.WriteLine(e.ToString());
                throw;
            } finally {
                // Runs even when the read throws, so the flags always match the value left in
                // nLogLevel.
                SetLogLevel(nLogLevel);
                Trace.WriteLine("Logger.ReadSettings._LogLevel = " + _LogLevel);
            }
        }

        static object _Lock = new object();
        public static void SetLogLevel(int logLevel) {
            lock (_Lock) {
                // Out-of-range input is clamped to Off (0) through Verbose (4), so 7 becomes 4 and
                // -2 becomes 0.
                logLevel = GetValidLogLevel(logLevel);

                // The flags are cumulative; for example, level 2 (Warning) sets IsError and
                // IsWarning but leaves IsInfo and Enabled false.
                _IsError = (logLevel >= (int)TraceLevel.Error);
                _IsWarning = (logLevel >= (int)TraceLevel.Warning);
                _IsInfo = (logLevel >= (int)TraceLevel.Info);
                _Enabled = (logLevel >= (int)TraceLevel.Verbose);
                // Parsing the decimal string yields the TraceLevel with that number, which
                // clamping has made a defined member.
                _LogLevel = (TraceLevel)Enum.Parse(typeof(TraceLevel), logLevel.ToString());
            }
        }
        public static int GetValidLogLevel(int logLevel) {
            if (logLevel < (int)TraceLevel.Off)
                logLevel = (int)TraceLevel.Off;
            else if (logLevel > (int)TraceLevel.Verbose)
                logLevel = (int)TraceLevel.Verbose;
            return logLevel;
        }
        public static void ErrorTrace(string message) {
            if (_IsError)
                Trace.WriteLine(message);
        }
        public static void WarningTrace(string message) {
            if (_IsWarning)
                Trace.WriteLine(message);
        }
        public static void InfoTrace(string message) {
            if (_IsInfo)
                Trace.WriteLine(message);
        }
        public static void VerboseTrace(string message) {
            if (_Enabled)
                Trace.WriteLine(message);
        }
        
        public static void TraceAlways(string message) {
            Trace.WriteLine(message);
        }
    }
}
