/*
 * Drives a cross board over a serial line through the base driver's command exchange. Each device
 * method sends one command byte with its arguments through ExecuteCommand and, where there is a
 * reply, decodes its bytes. Table 1 has a fixed field layout, Table1Fields, which ReadTableField
 * and WriteTableField both use to convert between .NET values and field bytes; other tables pass
 * raw bytes. Connection parameters are stored under HKLM keys named by port and address, and
 * GetRegisteredDevices reads them back. Registry writes report through SetResult, the same result
 * state whose LastResult GetCrossBoardTable and ChangeDeviceAddress check after commands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using Sydevia.Devices.Common;
using Sydevia.ParkMaster.Common.Compat;

namespace Sydevia.Devices.CrossBoardLib
{
    /// <summary>
    /// Драйвер кросс-платы на последовательном порту
    /// </summary>
    public class DrvCrossBoard : BaseStrihDriver, ICrossBoard
    {
        /// <summary>
        /// Fallback speed for a registered key that has no BaudRate value.
        /// </summary>
        public const int DefaultBaudRate = 9600;

        /// <summary>
        /// Раздел реестра (HKLM) с зарегистрированными кросс-платами
        /// </summary>
        public const string RegistryPath = @"SOFTWARE\Sydevia\CrossBoard";

        private const byte CMD_STATE = 0x11;
        private const byte CMD_FULL_RESET = 0x1A;
        private const byte CMD_RESET_TABLE = 0x1D;
        private const byte CMD_WRITE_FIELD = 0x1E;
        /// <summary>
        /// Reading and writing a field share a 4-byte header: table, row low byte, row high byte,
        /// field.
        /// </summary>
        private const byte CMD_READ_FIELD = 0x1F;
        private const byte CMD_PRESS_BUTTON = 0x30;
        private const byte CMD_PC_LOCK = 0x31;
        private const byte CMD_WD = 0x32;
        private const byte CMD_ADDRESS = 0x33;

        /// <summary>
        /// Поле таблицы настроек
        /// </summary>
        private class TableField
        {
            public string Name;
            public Type DataType;
            /// <summary>
            /// Byte length of the field; WriteTableField sizes string values by it, so a name is
            /// always sent as 16 bytes.
            /// </summary>
            public int Size;

            public TableField(string name, Type dataType, int size)
            {
                Name = name;
                DataType = dataType;
                Size = size;
            }
        }

        /// <summary>
        /// Поля таблицы 1 (одна строка, 0), номера полей с 0
        /// </summary>
        private static readonly TableField[] Table1Fields = new TableField[]
        {
            new TableField("Имя устройства", typeof(string), 16),
            new TableField("Таймаут Watch Dog, с", typeof(Int32), 4),
            new TableField("Длительность нажатия кнопки, мс", typeof(Int16), 2),
            new TableField("Яркость индикации", typeof(byte), 1)
        };

        public DrvCrossBoard(DeviceConnectionParams parms)
            : base(parms)
        {
        }

        #region Реестр
        private string RegistryKeyName
        {
            // Example: ComPort 3 and DeviceAddress 5 give SOFTWARE\Sydevia\CrossBoard\COM3_5, so
            // each port and address pair has its own key.
            get { return RegistryPath + @"\COM" + ComPort + "_" + DeviceAddress; }
        }

        /// <summary>
        /// Параметры подключения всех зарегистрированных кросс-плат
        /// </summary>
        public static DeviceConnectionParams[] GetRegisteredDevices()
        {
            List<DeviceConnectionParams> result = new List<DeviceConnectionParams>();
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(RegistryPath))
            {
                // OpenSubKey gives null when nothing has been registered yet, which yields an
                // empty array rather than an error.
                if (root == null) return result.ToArray();
                foreach (string name in root.GetSubKeyNames())
                {
                    using (RegistryKey key = root.OpenSubKey(name))
                    {
                        // A missing value falls back to its default, so Port and Address become 0.
                        // The casts need DWORD values, which is how SaveCurrentSettings writes
                        // them.
                        result.Add(new DeviceConnectionParams((int)key.GetValue("Port", 0),
                            (int)key.GetValue("BaudRate", DefaultBaudRate), (int)key.GetValue("Address", 0)));
                    }
                }
            }
            return result.ToArray();
        }

        public void SaveCurrentSettings()
        {
            RegistryOperation(delegate
            {
                // CreateSubKey opens an existing key or creates it, so saving again overwrites the
                // values. This needs write access to HKLM, and failures are caught by
                // RegistryOperation.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryKeyName))
                {
                    key.SetValue("Port", ComPort, RegistryValueKind.DWord);
                    key.SetValue("Address", DeviceAddress, RegistryValueKind.DWord);
                    key.SetValue("BaudRate", BaudRate, RegistryValueKind.DWord);
                }
            });
        }

        public void DeleteCurrentSettings()
        {
            // DeleteSubKeyTree throws when the key does not exist, so deleting unsaved settings is
            // reported as a failure.
            RegistryOperation(delegate { Registry.LocalMachine.DeleteSubKeyTree(RegistryKeyName); });
        }

        /// <summary>
        /// Any exception becomes a failed result with that exception instead of propagating to the
        /// caller.
        /// </summary>
        private void RegistryOperation(Action operation)
        {
            try
            {
                operation();
                SetResult(true, null);
            }
            catch (Exception e)
            {
                SetResult(false, e);
            }
        }
        #endregion

        #region Команды устройства
        public DeviceInfo GetDeviceInfo()
        {
            return ReadDeviceInfo();
        }

        public CrossBoardState GetCrossBoardState()
        {
            byte[] data = ExecuteCommand(CMD_STATE);
            // On a null reply the method returns null and builds no state.
            if (data == null) return null;
            CrossBoardState state = new CrossBoardState();
            // Reply layout: byte 0 is the state type, bytes 1-2 the indicator Int16, then the
            // device, WD, electricity and power bytes, the actions flag and the action code. A
            // reply shorter than 9 bytes throws IndexOutOfRangeException.
            state.StateTypeValue = (CrossBoardState.StateType)data[0];
            state.IndicatorStateValue = (CrossBoardState.IndicatorState)Converter.BytesToInt16(1, data);
            state.DeviceStateValue = (CrossBoardState.DeviceState)data[3];
            state.WDStateValue = (CrossBoardState.WDState)data[4];
            state.ElectricityIndStateValue = (CrossBoardState.ElectricityIndState)data[5];
            state.PowerIndStateValue = (CrossBoardState.PowerIndState)data[6];
            state.isActions = Converter.ByteToBoolean(data[7]);
            state.Action_Code = data[8];
            return state;
        }

        /// <summary>
        /// Таблица настроек: колонки "Название (N)" типа поля (байты для таблиц, кроме 1), одна строка
        /// </summary>
        public DataTable GetCrossBoardTable(byte num)
        {
            DataTable table = new DataTable("CrossBoardTable" + num);
            for (byte i = 0; i < Table1Fields.Length; i++)
                table.Columns.Add(Table1Fields[i].Name + " (" + i + ")", num == 1 ? Table1Fields[i].DataType : typeof(byte[]));
            object[] values = new object[Table1Fields.Length];
            for (byte i = 0; i < Table1Fields.Length; i++)
            {
                values[i] = ReadTableField(num, 0, i);
                // Reads row 0 one field at a time and returns null at the first failed read,
                // leaving LastResult false.
                if (!LastResult) return null;
            }
            table.Rows.Add(values);
            return table;
        }

        public object ReadTableField(byte tableNum, short tableRow, byte tableField)
        {
            // The row is split low byte first: row 258 is sent as 0x02, 0x01.
            byte[] data = ExecuteCommand(CMD_READ_FIELD, tableNum, (byte)tableRow, (byte)(tableRow >> 8), tableField);
            if (data == null) return null;
            // Tables other than 1, and field numbers beyond the known layout, return the raw reply
            // bytes.
            if (tableNum != 1 || tableField >= Table1Fields.Length) return data;
            Type type = Table1Fields[tableField].DataType;
            if (type == typeof(string)) return Converter.BytesToString(0, data.Length - 1, data);
            if (type == typeof(Int32)) return Converter.BytesToInt32(0, data);
            if (type == typeof(Int16)) return Converter.BytesToInt16(0, data);
            // The remaining table 1 type is byte, so the value is taken from the first reply byte.
            return data[0];
        }

        /// <summary>
        /// Запись поля: string, Int32, Int16, byte или байты для прочих типов
        /// </summary>
        public void WriteTableField(byte tableNum, short tableRow, byte tableField, Object value)
        {
            byte[] bytes;
            if (value is string)
            {
                // A string written to table 1 uses a buffer of the field's full size. For example,
                // "AB" written to field 0 still produces a 16-byte value.
                int size = (tableNum == 1 && tableField < Table1Fields.Length) ? Table1Fields[tableField].Size : value.ToString().Length;
                bytes = new byte[size];
                Converter.StringToBytes((string)value, 0, size - 1, bytes);
            }
            else if (value is Int32)
                bytes = BitConverter.GetBytes((Int32)value);
            else if (value is Int16)
                bytes = BitConverter.GetBytes((Int16)value);
            else if (value is byte)
                bytes = new byte[] { (byte)value };
            else
                bytes = (byte[])value;

            // Example: Int16 500 for table 1, row 0, field 2 becomes 01 00 00 02 F4 01, since
            // BitConverter is little-endian on the usual platforms.
            byte[] data = new byte[bytes.Length + 4];
            data[0] = tableNum;
            data[1] = (byte)tableRow;
            data[2] = (byte)(tableRow >> 8);
            data[3] = tableField;
            bytes.CopyTo(data, 4);
            ExecuteCommand(CMD_WRITE_FIELD, data);
        }

        public void ResetTable()
        {
            ExecuteCommand(CMD_RESET_TABLE);
        }

        public void Reset()
        {
            ExecuteCommand(CMD_FULL_RESET);
        }

        public void PressPCButton(PCButton button)
        {
            // The PCButton value is sent as its byte code.
            _PressPCButton((byte)button);
        }

        public void _PressPCButton(byte button)
        {
            ExecuteCommand(CMD_PRESS_BUTTON, button);
        }

        public void SetPC(bool on)
        {
            ExecuteCommand(CMD_PC_LOCK, Converter.BooleanToByte(on));
        }

        public void SetWD(bool on)
        {
            ExecuteCommand(CMD_WD, Converter.BooleanToByte(on));
        }

        /// <summary>
        /// Смена адреса (ответ приходит со старого адреса)
        /// </summary>
        public void ChangeDeviceAddress(byte adr)
        {
            ExecuteCommand(CMD_ADDRESS, adr);
            // The stored address changes only after a successful reply, so later commands go to
            // the new address, and a failed change keeps the old one.
            if (LastResult) _Params.DeviceAddress = adr;
        }
        #endregion
    }
}
