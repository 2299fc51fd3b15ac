/*
 * Declares what a cross board driver offers callers. It includes the status members and raw
 * SendData found on BaseStrihDriver, plus reads of device info, state, numbered tables and single
 * table fields, and writes of table fields. It also covers resets, PC power and buttons, the
 * watchdog, the device address and saved settings.
 */
using System;
using System.Data;
using Sydevia.Devices.Common;

namespace Sydevia.Devices.CrossBoardLib
{
    /// <summary>
    /// Кросс-плата
    /// </summary>
    public interface ICrossBoard
    {
        int ComPort { get; }
        int DeviceAddress { get; }
        bool LastResult { get; }
        Exception DriverException { get; }
        int DeviceErrorCode { get; }
        string DeviceErrorCodeDescription { get; }
        string ReceivedBytesStr { get; }

        byte[] SendData(byte[] request);
        DeviceInfo GetDeviceInfo();
        CrossBoardState GetCrossBoardState();
        DataTable GetCrossBoardTable(byte num);
        object ReadTableField(byte tableNum, short tableRow, byte tableField);
        void WriteTableField(byte tableNum, short tableRow, byte tableField, Object value);
        void ResetTable();
        void Reset();
        void PressPCButton(PCButton button);
        void SetPC(bool on);
        void SetWD(bool on);
        void ChangeDeviceAddress(byte adr);
        void SaveCurrentSettings();
        void DeleteCurrentSettings();
    }
}
