/*
 * Holds the serial port number, baud rate and device address that a driver reads for every
 * exchange. Port and speed are fixed at construction, but the address can be changed later, and a
 * driver sharing this object then uses it on its next command.
 */
using System;

namespace Sydevia.Devices.Common
{
    /// <summary>
    /// Параметры подключения к устройству
    /// </summary>
    [Serializable]
    public class DeviceConnectionParams
    {
        private int _PortNumber;
        private int _BaudRate;
        private int _DeviceAddress;

        public DeviceConnectionParams(int port, int baudRate, int deviceAddress)
        {
            _PortNumber = port;
            _BaudRate = baudRate;
            _DeviceAddress = deviceAddress;
        }

        /// <summary>
        /// Номер COM-порта
        /// </summary>
        public int PortNumber
        {
            get { return _PortNumber; }
        }

        /// <summary>
        /// Скорость обмена
        /// </summary>
        public int BaudRate
        {
            get { return _BaudRate; }
        }

        /// <summary>
        /// Адрес устройства
        /// </summary>
        public int DeviceAddress
        {
            get { return _DeviceAddress; }
            set { _DeviceAddress = value; }
        }
    }
}
