using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.Auxiliary {

    /// <summary>Базовый класс исключений</summary>
    [Serializable]
    [ComVisible(true)]
    [DebuggerDisplay("ErrorCode={ErrorCode}, Message={Message}")]
    public class BaseException : ApplicationException {

        /// <summary>Код ошибки</summary>
        int _ErrorCode = 0;
        public int ErrorCode {
            get { return _ErrorCode; }
            set { _ErrorCode = value; }
        }

        /// <summary>Базовый класс исключений</summary>
        /// <param name="message">Текст ошибки</param>
		public BaseException(string message)
			: base(message) {
            Logger.ErrorTrace("BaseException. " + message);
        }
        /// <summary>Базовый класс исключения</summary>
        /// <param name="message">Текст ошибки или строка формата</param>
        /// <param name="args">Аргументы форматирования</param>
        public BaseException(String message, params object[] args)
            : base(Util.FormatMessage(message, args)) {
            Logger.ErrorTrace("BaseException. " + Util.FormatMessage(message, args));
        }
        /// <summary>Базовый класс исключения</summary>
        /// <param name="message">Текст ошибки</param>
        /// <param name="errorCode">Код ошибки</param>
        public BaseException(string message, int errorCode)
			: base(message) {
            Logger.ErrorTrace("BaseException. " + message + ", ErrorCode=" + errorCode);
			_ErrorCode = errorCode;
        }
        /// <summary>Базовый класс исключений</summary>
        /// <param name="message">Текст ошибки</param>
        /// <param name="exInner">Внутреннее исключение</param>
		public BaseException(string message, Exception exInner)
			: base(message, exInner) {
            Logger.ErrorTrace("BaseException. " + message + (exInner == null ? null : " " + exInner.ToString()));
        }
        /// <summary>Базовый класс исключений</summary>
        /// <param name="message">Текст ошибки или строка формата</param>
        /// <param name="exInner">Внутреннее исключение</param>
        [Obsolete("Use BaseException(string, Exception) instead.", true)]
        public BaseException(Exception exInner, string message)
            : base(message, exInner) {
            Logger.ErrorTrace("BaseException. " + message + (exInner == null ? null : " " + exInner.ToString()));
        }
        /// <summary>Базовый класс исключения</summary>
        protected BaseException() 
            : base() {
        }
        /// <summary>Конструктор исключения</summary>
        /// <param name="info">Данные об объекте</param>
        /// <param name="context">Контекст</param>
		protected BaseException(SerializationInfo info, StreamingContext context)
			: base(info, context) {

        }

		public string GetMessage() {
			return GetMessage(CultureInfo.CurrentCulture);
		}

		public string GetMessage(CultureInfo culture) {
            return string.Empty;
		}

	}
}
