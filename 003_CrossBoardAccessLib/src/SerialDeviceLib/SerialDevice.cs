using System;
using System.IO.Ports;

namespace SerialDeviceLib
{
    /// <summary>
    /// Транспорт последовательного порта: порт N - это порт с именем "COM" + N
    /// </summary>
    public class SerialDevice : IDisposable
    {
        private SerialPort _Port;

        public SerialDevice(int portNumber, int baudRate)
        {
            _Port = new SerialPort("COM" + portNumber, baudRate, Parity.None, 8, StopBits.One);
        }

        /// <summary>
        /// Открытие порта с таймаутом чтения и записи (мс)
        /// </summary>
        public void Open(int timeout)
        {
            _Port.ReadTimeout = timeout;
            _Port.WriteTimeout = timeout;
            _Port.Open();
            _Port.DiscardInBuffer();
        }

        public void Write(byte[] data)
        {
            _Port.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Чтение одного байта (TimeoutException, если ответа нет или другой конец линии закрыт)
        /// </summary>
        public byte ReadByte()
        {
            int value = _Port.ReadByte();
            if (value < 0) throw new TimeoutException();
            return (byte)value;
        }

        public void Dispose()
        {
            if (_Port.IsOpen)
                _Port.Close();
            _Port.Dispose();
        }
    }
}
