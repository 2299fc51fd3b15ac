using System;

namespace Sydevia.ParkMaster.Common.Compat
{
    /// <summary>
    /// Класс поля даты/времени
    /// </summary>
    public class clDateTimeBCD
    {
        /// <summary>
        /// Text copy of the value in "yyyy-MM-dd HH:mm:ss" form, kept in step with value; null
        /// while the field is empty.
        /// </summary>
        public string Datetime;

        /// <summary>
        /// Starts empty. The value stays default(DateTime) until set, and GetBCD encodes that as
        /// eight zero bytes.
        /// </summary>
        private bool isnull = true;
        private DateTime value;

        /// <summary>
        /// Создание экземпляра объекта типа «Дата/время»
        /// </summary>
        public clDateTimeBCD()
        {
        }

        /// <summary>
        /// Очистка значения даты/времени
        /// </summary>
        public void SetNull()
        {
            isnull = true;
            value = Converter.CardDateMin;
            Datetime = null;
        }

        /// <summary>
        /// Установка значения даты/времени на основании массива байтов
        /// </summary>
        /// <param name="block">Массив байтов</param>
        /// <param name="startindex">Позиция в массиве байтов</param>
        public bool SetBCD(byte[] block, int startindex, int size)
        {
            value = Converter.BytesToDate(startindex, block);

            if (value == Converter.CardDateMin)
            {
                isnull = true;
                Datetime = null;
                return false;
            }

            isnull = false;
            Datetime = value.ToString("yyyy-MM-dd HH:mm:ss");

            return true;
        }

        /// <summary>
        /// Получить текущее значение даты/времени в виде набора байтов
        /// </summary>
        /// <returns></returns>
        public byte[] GetBCD()
        {
            // Always eight bytes. An empty field holds a value at or before CardDateMin, so it
            // encodes as all zeros.
            byte[] retVal = new byte[8];
            Converter.DateToBytes(value, 0, retVal);
            return retVal;
        }

        /// <summary>
        /// Проверка значения на NULL
        /// </summary>
        /// <returns></returns>
        public bool IsNull()
        {
            return isnull;
        }

        /// <summary>
        /// Получение значения класса в виде DateTime
        /// </summary>
        /// <returns></returns>
        public DateTime GetDateTime()
        {
            // An empty field yields the current time, so callers cannot tell it from a real value
            // without IsNull.
            if (!isnull)
                return value;
            return DateTime.Now;
        }

        /// <summary>
        /// Переопределение метода вывода значения
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (!isnull)
                return value.ToString("yyyy-MM-dd HH:mm:ss");
            // Fixed placeholder text for an empty field. It is not the same as the Datetime field,
            // which is null in that case.
            return "1910-10-10 10:10:10";
        }

        /// <summary>
        /// Метод преобразования значения в строку
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public string ToString(string format)
        {
            if (!isnull)
                return value.ToString(format);
            return "-";
        }

        /// <summary>
        /// Установка значения
        /// </summary>
        /// <param name="val"></param>
        public void SetDateTime(DateTime val)
        {
            value = val;
            Datetime = val.ToString("yyyy-MM-dd HH:mm:ss");
            isnull = false;
        }
    }
}
