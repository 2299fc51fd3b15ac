/*
 * Shared constants for messages, cultures, formats and limits, plus static helpers that convert
 * between strings and DateTime, compute an 8-bit checksum and pack eight bits into a byte;
 * DateTime.MinValue stands for an empty date throughout the conversions.
 */
using System;
using System.Globalization;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Sydevia.ParkMaster.Common.Compat
{    
    public sealed class CommonConst
    {
        public const string ErrorMessageKey = "ErrorMessage";

        public const string ReportFormError = "Ошибка формирования отчета";
        public const string NullValue = "(Отсутствует)";

        public const int AuditWriteFileError = 129;
        public const int AuditWriteSingleRecordError = 130;

        public const string SystemUserAbsentError = "Системный пользователь не найден/деактивирован в базе данных.";
        public const int SystemUserAbsentEventId = 10245;
        public const int ServiceStartError = 10250;
        public const string NotAuthorizedUser = "Пользователь не авторизован";

        public const int MaxSystemErrorLength = 65536;

        #region "Константы о программе и компании"
        /// Название компании
        public const string Company = "Компания-Образец";

        /// Название продукта
        public const string ProjectName = "ParkMaster";
        #endregion

        #region "Системные константы"
        public const int EventLogMaxLength = 32768;

        /// <summary>
        /// useUserOverride is false, so the machine's regional settings cannot alter the ru-RU
        /// formats read from this instance.
        /// </summary>
        public static readonly CultureInfo CultureRUS = new CultureInfo("ru-RU", false);
        public static readonly CultureInfo CultureSystem = CultureInfo.InvariantCulture;

        public static readonly Encoding EncodingRUS = Encoding.GetEncoding(1251);

        public const int YearMin = 1900;
        public const int YearMaxDefault = 9999;

        #endregion


        #region "Ошибки доступа к серверу/БД"
        public const string AccessDeniedError = "В доступе отказано.";
        public const string DefaultUserName = "Супервизор";
        public const string DatabaseTimeoutError = "Время ожидания ответа сервера БД истекло.";

        /// <summary>
        /// Таймаут на выполнение запросов.
        /// </summary>
        public const int DefaultCommandTimeout = 600;

        public const int UnlimitedCommandTimeout = 0;
        #endregion

        #region "строки формата дат/времени + конвертации"
        public const string GermanDateFormat = "yyyy-MM-dd";
        public const string GermanDateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        public const string RussianDateFormat = "dd.MM.yyyy";
        public const string RussianDateTimeFormat = "dd.MM.yyyy HH:mm:ss";
        #endregion

        #region "Настройки реестра и БД"
        public const string DbConnectionKeyName = "SqlCon";
        public const string LogDirectory = "Log";
        #endregion

        #region "События"
        public const int FieldsForTraceSecondDimension = 3;
        #endregion

        #region "файлы, имена файлов"
        public const char FileIdSeparatorAsChar = ',';
        /// <summary>
        /// Derived from the char constant so the string and char forms of the separator always
        /// agree.
        /// </summary>
        public static readonly string FileIdSeparator = FileIdSeparatorAsChar.ToString();
        #endregion

        /// <summary>
        /// The private constructor keeps the class from being instantiated; it only holds
        /// constants.
        /// </summary>
        private CommonConst() { }
    }

	/// <summary>
	/// Объект: УТИЛИТЫ
	/// </summary>
	public class Util
	{
		/// <summary>
		/// Sentinel for a missing date: the parsers return it for null or empty text, and the
		/// formatters turn it back into an empty string.
		/// </summary>
		public static DateTime NO_DATE
		{
			get { return _NoDate; }
		}

		public static DateTime String2DateTime(string datetime)
		{
			if (string.IsNullOrEmpty(datetime))
				return NO_DATE;
			DateTimeFormatInfo ci = (new CultureInfo("ru-RU")).DateTimeFormat;
			// A new ru-RU culture is built on each call; text that does not parse makes
			// DateTime.Parse throw FormatException.
			return DateTime.Parse(datetime, ci);
        }

        public static DateTime String2DateTime(string datetime, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(datetime))
                return NO_DATE;
            return DateTime.Parse(datetime, culture.DateTimeFormat);
        }

        public static string DateTime2String(DateTime datetime)
        {
            if (datetime == NO_DATE) return "";

            DateTimeFormatInfo ci = (new CultureInfo("ru-RU")).DateTimeFormat;
            return datetime.ToString(ci);
        }

        public static string DateTime2String(DateTime datetime, string DateTimeFormat)
        {
            if (datetime == NO_DATE) return "";
            // A null or empty format falls back to the ru-RU general pattern; otherwise the format
            // string is applied with the current thread culture.
            if (String.IsNullOrEmpty(DateTimeFormat)) return DateTime2String(datetime);

            return datetime.ToString(DateTimeFormat);
        }       

		public static byte CRC8(byte[] buffer)
		{
			// Bitwise CRC-8 with polynomial 0x31, most significant bit first, starting from 222.
			// An empty buffer returns 222; a buffer holding only the byte 222 XORs the register to
			// 0, which stays 0 through all eight shifts, so the result is 0.
			byte num = 222;

			foreach (byte num2 in buffer)
			{
				num = (byte)(num ^ num2);
				for (int i = 0; i < 8; i++)
				{
					num = ((num & 0x80) != 0) ? ((byte)((num << 1) ^ 0x31)) : ((byte)(num << 1));
				}
			}
			return num;
		}

		public static byte BitArrayToByte(System.Collections.BitArray ba)
		{
			byte load = 0;
			byte bit = 0x01;
			for (byte i = 0; i < 8; i++)
			{
				// Bit i of the array becomes bit i of the result, e.g. bits 0 and 2 set give 1 + 4
				// = 5; the array needs at least eight entries or Get throws, and entries past the
				// eighth are ignored.
				load += ba.Get(i) ? bit : (byte)0x00;
				bit = (byte)(bit * 2);
			}
			return load;
		}

		private static readonly DateTime _NoDate = DateTime.MinValue;
	}
}
