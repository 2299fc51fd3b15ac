using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Briririx.ParkMaster.Common.Auxiliary
{
    public sealed class CommonConst
    {
        /// <summary>
        /// Ключ команды ErrorMessage - сообщение об ошибке
        /// </summary>
        public const string ErrorMessageKey = "ErrorMessage";

        /// <summary>
        /// Ошибка формирования отчета
        /// </summary>
        public const string ReportFormError = "Ошибка формирования отчета";

        /// <summary>
        /// Ошибка записи в файл аудита
        /// </summary>
        public const int AuditWriteFileError = 129;

        /// <summary>
        /// Ошибка записи единичного сообщения в аудит
        /// </summary>
        public const int AuditWriteSingleRecordError = 130;

        /// <summary>
        /// Сообщение об отсутствии в базе системного пользователя
        /// </summary>
        public const string SystemUserAbsentError = "Системный пользователь не найден/деактивирован в базе данных.";

        /// <summary>
        /// Ошибка базы данных - нет пользователя.
        /// </summary>
        public const int SystemUserAbsentEventId = 10245;

        /// <summary>
        /// Ошибка запуска службы.
        /// </summary>
        public const int ServiceStartError = 10250;

        /// <summary>
        /// Пользователь не авторизован
        /// </summary>
        public const string NotAuthorizedUser = "Пользователь не авторизован";


        /// <summary>
        /// Максимальная длина поля SystemError в таблице Requests. При превышении происходит ошибка записи в БД.
        /// </summary>
        public const int MaxSystemErrorLength = 65536;


        /// <summary>
        /// Company
        /// </summary>
        public const string Company = "Пример-Софт";

        /// <summary>
        /// Имя проекта
        /// </summary>
        public const string ProjectName = "ParkMaster";

        /// <summary>
        /// Максимальная длина строки для записи в Event-Log
        /// </summary>
        public const int EventLogMaxLength = 32 * 1024;

        /// <summary>
        /// Ограничение по минимально-отображаемому году в дате-времени.
        /// </summary>
        public const int YearMin = 1900;

        /// <summary>
        /// Ограничение по максимально-отображаемому году в дате-времени. Выставлено с запасом.
        /// </summary>
        public const int YearMaxDefault = 9999;


        /// <summary>
        /// Сообщение об ошибке отказа в предоставлении доступа.
        /// </summary>
        public const string AccessDeniedError = "В доступе отказано.";


        /// <summary>
        /// Имя пользователя по умолчанию
        /// </summary>
        public const string DefaultUserName = "Супервизор";


        /// <summary>
        /// Ошибка выполнения запроса в БД по таймауту.
        /// </summary>
        public const string DatabaseTimeoutError = "Время ожидания ответа сервера БД истекло.";

        /// <summary>
        /// Таймаут выполнения команды в БД (сек.).
        /// </summary>
        public const int DefaultCommandTimeout = 10 * 60;

        /// <summary>
        /// Бесконечный таймаут выполнения команды в БД (сек.).
        /// </summary>
        public const int UnlimitedCommandTimeout = 0;


        /// <summary>
        /// Орфографический формат даты (yyyy-MM-dd)
        /// </summary>
        public const string GermanDateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Орфографический формат даты и времени (yyyy-MM-ddTHH:mm:ss)
        /// </summary>
        public const string GermanDateTimeFormat = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// Русский формат даты (dd.MM.yyyy)
        /// </summary>
        public const string RussianDateFormat = "dd.MM.yyyy";

        /// <summary>
        /// Русский формат даты и времени (dd.MM.yyyy HH:mm:ss)
        /// </summary>
        public const string RussianDateTimeFormat = "dd.MM.yyyy HH:mm:ss";

        /// <summary>
        /// Региональные установки - русская культура
        /// </summary>
        public static readonly CultureInfo CultureRUS = new CultureInfo("ru-RU", false);

        /// <summary>
        /// Региональные установки - системная культура
        /// </summary>
        public static readonly CultureInfo CultureSystem = CultureInfo.InvariantCulture;

        /// <summary>
        /// Кодировка - кодировка для русского языка ANSI
        /// </summary>
        public static readonly Encoding EncodingRUS = Encoding.GetEncoding(1251/*ANSI*/);
        /// <summary>
        /// Ключ к строке подключения в конфигурационном файле
        /// </summary>
        public const string DbConnectionKeyName = "SqlCon";
        /// <summary>
        /// Папка для сохранения логов
        /// </summary>
        public const string LogDirectory = "Log";

        /// <summary>
        /// Количество полей для метода Trace вторым вторым измерением
        /// </summary>
        public const int FieldsForTraceSecondDimension = 3;


        /// <summary>
        /// Разделитель для FileId
        /// </summary>
        public const char FileIdSeparatorAsChar = ',';

        public static readonly string FileIdSeparator = FileIdSeparatorAsChar.ToString();

        private CommonConst()
        {
        }
    }
}
