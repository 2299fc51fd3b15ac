/*
 * Turns an integer database error code into an exception whose message is picked from that code.
 * The main constructor passes the code through GetErrorMessage to the base class, traces the code
 * and the inner exception, and then stores the code in ErrorCode. The two string-message
 * constructors are marked Obsolete with the error flag set, so any call to them fails to compile.
 * The protected constructors allow empty creation and runtime deserialization.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Briririx.ParkMaster.Common.Auxiliary
{
    /// <summary>
    /// Исключение, возникающее при недоступности базы данных.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class DatabaseUnavailableException : BaseException
    {
        private const string OtherError = "Прочая ошибка с базой данных.";

        public const string DatabaseNotAvailableTemporarily =
            "База данных временно недоступна.";

        public const string DatabaseNotAvailable =
            "База данных недоступна.";

        /// <summary>
        /// GetErrorMessage runs before the base constructor, so the message depends only on
        /// errorCode; ErrorCodes.DatabaseNotAvailable, for example, yields the DatabaseNotAvailable
        /// text.
        /// </summary>
        public DatabaseUnavailableException(int errorCode, Exception exInner)
            : base(GetErrorMessage(errorCode), exInner)
        {
            // When exInner is null the conditional gives null, which concatenation treats as
            // empty, so the trace ends right after the code.
            Logger.VerboseTrace("DatabaseUnavailableException. errorCode=" + errorCode
                + (exInner == null ? null : " " + exInner));
            this.ErrorCode = errorCode;
        }

        [Obsolete("Please use DatabaseUnavailableException(int, Exception) method.", true)]
        public DatabaseUnavailableException(string message)
            : base(message)
        {
          Logger.VerboseTrace("DatabaseUnavailableException. " + message);
        }

        [Obsolete("Please use DatabaseUnavailableException(int, Exception) method.", true)]
        public DatabaseUnavailableException(string message, Exception exInner)
            : base(message, exInner)
        {
          Logger.VerboseTrace("DatabaseUnavailableException. " + message
                + (exInner == null ? null : " " + exInner));
        }

        /// <summary>
        /// Only the two known codes have their own text; any other value, including zero or a
        /// negative code, falls through the switch to OtherError.
        /// </summary>
        public static string GetErrorMessage(int errorCode)
        {
            switch (errorCode)
            {
                case ErrorCodes.DatabaseNotAvailableTemporarily:
                    return DatabaseNotAvailableTemporarily;
                case ErrorCodes.DatabaseNotAvailable:
                    return DatabaseNotAvailable;
            }

            return OtherError;
        }

        protected DatabaseUnavailableException()
        {
        }
        protected DatabaseUnavailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }   		
    }
}
