/*
 * Defines the values used to describe a cross board: PC button codes and a state snapshot whose
 * fields are typed by nested enums. The two Flags enums are bit masks in which several bits may be
 * set at once. The other enums hold a single value each. Every member carries a Description
 * attribute with its display text.
 */
using System;
using System.ComponentModel;

namespace Sydevia.Devices.CrossBoardLib
{
    /// <summary>
    /// Кнопки ПК (код команды 30)
    /// </summary>
    public enum PCButton : byte
    {
        [Description("Выключить ПК")]
        OFF = 1,
        [Description("Перезагрузить ПК")]
        REBOOT = 2,
        [Description("Кнопка Pwr")]
        Pwr = 3,
        [Description("Кнопка Rst")]
        Rst = 4
    }

    /// <summary>
    /// Расширенное состояние кросс-платы (ответ на команду 11)
    /// </summary>
    [Serializable]
    public class CrossBoardState
    {
        public enum StateType : byte
        {
            [Description("Готово к работе")]
            READY = 0,
            [Description("Выполняет действие")]
            BUSY = 1,
            [Description("Неисправность")]
            FAULT = 2
        }

        /// <summary>
        /// One bit per sensor in a 16-bit mask. For example, a raw value of 0x0005 means SENSOR1
        /// and SENSOR3.
        /// </summary>
        [Flags]
        public enum IndicatorState : ushort
        {
            [Description("Датчик 1")]
            SENSOR1 = 0x0001,
            [Description("Датчик 2")]
            SENSOR2 = 0x0002,
            [Description("Датчик 3")]
            SENSOR3 = 0x0004,
            [Description("Датчик 4")]
            SENSOR4 = 0x0008,
            [Description("Датчик 5")]
            SENSOR5 = 0x0010,
            [Description("Датчик 6")]
            SENSOR6 = 0x0020,
            [Description("Датчик 7")]
            SENSOR7 = 0x0040,
            [Description("Датчик 8")]
            SENSOR8 = 0x0080,
            [Description("Датчик 9")]
            SENSOR9 = 0x0100,
            [Description("Датчик 10")]
            SENSOR10 = 0x0200
        }

        /// <summary>
        /// Bit 0 is ACK and bits 1 to 6 are inputs 2 to 7. Bit 7 has no named member, so 0x81 reads
        /// as ACK plus an unnamed 0x80.
        /// </summary>
        [Flags]
        public enum DeviceState : byte
        {
            [Description("Подтверждение (ACK)")]
            ACK = 0x01,
            [Description("Вход 2")]
            input2 = 0x02,
            [Description("Вход 3")]
            input3 = 0x04,
            [Description("Вход 4")]
            input4 = 0x08,
            [Description("Вход 5")]
            input5 = 0x10,
            [Description("Вход 6")]
            input6 = 0x20,
            [Description("Вход 7")]
            input7 = 0x40
        }

        /// <summary>
        /// This enum and the two indicator enums below are single values, not masks.
        /// </summary>
        public enum WDState : byte
        {
            [Description("Отключен")]
            OFF = 0,
            [Description("Включен")]
            ON = 1,
            [Description("Сработал")]
            TRIGGERED = 2
        }

        public enum ElectricityIndState : byte
        {
            [Description("Норма")]
            NORMAL = 0,
            [Description("Нет тока")]
            NO_CURRENT = 1,
            [Description("Перегрузка")]
            OVERLOAD = 2
        }

        public enum PowerIndState : byte
        {
            [Description("Норма")]
            NORMAL = 0,
            [Description("Пониженное напряжение")]
            LOW = 1,
            [Description("Нет питания")]
            OFF = 2
        }

        /// <summary>
        /// A new instance reads as READY with no sensor or input bits set, the watchdog OFF and
        /// both indicators NORMAL, because each zero value means exactly that. C# enum fields can
        /// still hold values outside the declared members.
        /// </summary>
        public StateType StateTypeValue;
        public IndicatorState IndicatorStateValue;
        public DeviceState DeviceStateValue;
        public WDState WDStateValue;
        public ElectricityIndState ElectricityIndStateValue;
        public PowerIndState PowerIndStateValue;
        public bool isActions;
        public byte Action_Code;
    }
}
