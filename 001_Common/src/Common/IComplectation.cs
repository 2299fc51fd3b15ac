using System.Collections;

namespace Briririx.ParkMaster.Common.Auxiliary
{
    /// <summary> Список команд </summary>
    internal struct CommandList
    {
        /// <summary> Заголовки команд </summary>
        public ArrayList Captions;

        /// <summary> Команды </summary>
        public ArrayList Commands;
    }

    /// <summary> Тип файла </summary>
    internal struct FileType
    {
        /// <summary> Команды для типа файла </summary>
        public CommandList Commands;

        /// <summary> Расширение </summary>
        public string Extension;

        /// <summary> Собственное имя </summary>
        public string ProperName;

        /// <summary> Полное имя </summary>
        public string FullName;

        /// <summary> Тип содержимого </summary>
        public string ContentType;

        /// <summary> Путь к иконке </summary>
        public string IconPath;

        /// <summary> Индекс иконки </summary>
        public short IconIndex;
    }

    /// <summary> Описание полностью </summary>
    internal interface IDescriptionFull
    {
        /// <summary> Описание файла </summary>
        string DescriptionFull { get; }
    }
}
