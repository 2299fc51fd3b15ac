/*
 * Talks to a serial device through framed request and answer exchanges, and keeps the outcome of
 * the last call in instance fields. ExecuteCommand builds a frame from the address, command and
 * data with a checksum. Exchange opens a fresh SerialDevice for each call, writes the frame and
 * reads one answer frame through ReadFrame. ExecuteCommand then checks the address, command and
 * error byte before returning the data. Failures are recorded in LastResult, DriverException and
 * DeviceErrorCode rather than thrown, except in SendData, which rethrows. TestConnection probes an
 * address with a short timeout by reading device info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SerialDeviceLib;
using Sydevia.ParkMaster.Common.Auxilliary;
using Sydevia.ParkMaster.Common.Compat;

namespace Sydevia.Devices.Common
{
    public delegate void PortOpenedDelegate(object sender);

    public delegate void PortClosedDelegate(object sender);

    /// <summary>
    /// Драйвер устройства с протоколом «Штрих»: кадр 02 ADDR LEN CMD DATA... LRC,
    /// LEN - число байтов CMD и DATA, LRC - XOR всех предыдущих байтов.
    /// Первый байт данных ответа - код ошибки (0 - выполнено).
    /// </summary>
    public class BaseStrihDriver
    {
        /// <summary>
        /// Starts every frame. ReadFrame also uses it to skip incoming bytes until a frame begins.
        /// </summary>
        public const byte STX = 0x02;
        private const byte CMD_DEVICE_INFO = 0xFC;
        /// <summary>
        /// Ожидание ответа на команду, мс
        /// </summary>
        protected const int AnswerTimeout = 1000;
        /// <summary>
        /// Ожидание ответа при поиске устройств, мс
        /// </summary>
        protected const int TestTimeout = 150;

        /// <summary>
        /// Port, speed and address are read through the properties on every exchange. A later
        /// change to DeviceAddress on this shared object therefore applies to the next command.
        /// </summary>
        protected DeviceConnectionParams _Params;
        /// <summary>
        /// Read and write timeout in milliseconds, passed to SerialDevice.Open. TestConnection
        /// lowers it to TestTimeout.
        /// </summary>
        protected int Timeout = AnswerTimeout;

        /// <summary>
        /// Outcome of the last operation. Exchange resets it at the start of each call, and
        /// ExecuteCommand, ReadDeviceInfo or SetResult then update it.
        /// </summary>
        private bool _LastResult;
        private Exception _DriverException;
        private int _DeviceErrorCode;
        /// <summary>
        /// Raw request and answer of the last exchange, kept for SentBytesStr and ReceivedBytesStr.
        /// The answer stays null when no full frame arrived.
        /// </summary>
        private byte[] _SentBytes;
        private byte[] _ReceivedBytes;

        public BaseStrihDriver(DeviceConnectionParams parms)
        {
            _Params = parms;
        }

        #region Свойства
        public int ComPort
        {
            get { return _Params.PortNumber; }
        }

        public int DeviceAddress
        {
            get { return _Params.DeviceAddress; }
        }

        public int BaudRate
        {
            get { return _Params.BaudRate; }
        }

        public bool LastResult
        {
            get { return _LastResult; }
        }

        public Exception DriverException
        {
            get { return _DriverException; }
        }

        public int DeviceErrorCode
        {
            get { return _DeviceErrorCode; }
        }

        public string DeviceErrorCodeDescription
        {
            get
            {
                // 0 gives an empty string and codes 1 to 3 have fixed texts. Any other code falls
                // through to a generic text ending in the number, for example 7.
                switch (_DeviceErrorCode)
                {
                    case 0: return string.Empty;
                    case 1: return "Неизвестная команда";
                    case 2: return "Нет такой таблицы, строки или поля";
                    case 3: return "Неверное значение или длина данных";
                }
                return "Ошибка устройства " + _DeviceErrorCode;
            }
        }

        public string SentBytesStr
        {
            get { return BytesToString(_SentBytes); }
        }

        public string ReceivedBytesStr
        {
            get { return BytesToString(_ReceivedBytes); }
        }
        #endregion

        private static string BytesToString(byte[] data)
        {
            // Null gives an empty string, so the diagnostic properties can be read before any
            // exchange.
            if (data == null) return string.Empty;
            return new wLog().WriteBytes(string.Empty, data, data.Length, false);
        }

        /// <summary>
        /// Результат операции, выполненной без обмена с устройством
        /// </summary>
        protected void SetResult(bool result, Exception exception)
        {
            _LastResult = result;
            _DriverException = exception;
            // Clearing the code keeps a device error from an earlier command from being reported
            // alongside this result.
            _DeviceErrorCode = 0;
        }

        /// <summary>
        /// Посылает байты в порт как есть и возвращает кадр ответа
        /// </summary>
        public byte[] SendData(byte[] request)
        {
            // Exchange returns null only after storing the cause in _DriverException, so that
            // exception is rethrown here. The returned frame is checked only for its checksum, not
            // for its address or command.
            byte[] answer = Exchange(request);
            if (answer == null) throw _DriverException;
            return answer;
        }

        /// <summary>
        /// Выполняет команду устройства
        /// </summary>
        /// <returns>данные ответа после кода ошибки, null при ошибке</returns>
        protected byte[] ExecuteCommand(byte command, params byte[] data)
        {
            // The frame is five bytes longer than the data: STX, address, length, command and
            // checksum. For example, data 01 02 with address 3 and command 0x11 gives 02 03 03 11
            // 01 02 and then the checksum.
            byte[] frame = new byte[data.Length + 5];
            frame[0] = STX;
            frame[1] = (byte)DeviceAddress;
            frame[2] = (byte)(data.Length + 1);
            frame[3] = command;
            data.CopyTo(frame, 4);
            frame[frame.Length - 1] = Converter.Xor(frame);

            byte[] answer = Exchange(frame);
            // A failed exchange has already set LastResult to false and stored DriverException.
            if (answer == null) return null;
            // From here LastResult stays false unless the answer passes every check below.
            _LastResult = false;
            // Six bytes is the smallest valid answer: STX, address, length, command, error code
            // and checksum. An answer from another address or for another command is rejected.
            if (answer.Length < 6 || answer[1] != frame[1] || answer[3] != command)
            {
                _DriverException = new InvalidDataException("Неверный ответ устройства");
                return null;
            }
            _DeviceErrorCode = answer[4];
            // A device error returns null with DriverException left null, so callers tell device
            // errors from transport errors by DeviceErrorCode.
            if (_DeviceErrorCode != 0) return null;

            // The data lies between the error code and the checksum. For example, a 9-byte answer
            // yields the 3 bytes at indexes 5 to 7.
            byte[] result = new byte[answer.Length - 6];
            Array.Copy(answer, 5, result, 0, result.Length);
            _LastResult = true;
            return result;
        }

        /// <summary>
        /// Обмен с устройством: запрос и один кадр ответа
        /// </summary>
        private byte[] Exchange(byte[] request)
        {
            // All result state is cleared first, so nothing from a previous call survives a
            // failure here.
            _LastResult = false;
            _DriverException = null;
            _DeviceErrorCode = 0;
            _SentBytes = request;
            _ReceivedBytes = null;
            // A new port object is opened and disposed for every exchange, so this class holds no
            // port between commands.
            SerialDevice port = new SerialDevice(ComPort, BaudRate);
            try
            {
                try
                {
                    port.Open(Timeout);
                }
                catch (Exception e)
                {
                    // The wrapped open failure, with the port number added, is caught by the
                    // generic handler below and stored as DriverException.
                    throw new IOException("Не удалось открыть порт COM" + ComPort, e);
                }
                port.Write(request);
                _ReceivedBytes = ReadFrame(port);
                // Here LastResult means only that a frame with a matching checksum arrived.
                // ExecuteCommand resets it before validating the content.
                _LastResult = true;
                return _ReceivedBytes;
            }
            catch (TimeoutException e)
            {
                // A read or write timeout, including a missing answer, is reported with a
                // not-responding message that keeps the original as its inner exception.
                _DriverException = new TimeoutException("Устройство не отвечает", e);
            }
            catch (Exception e)
            {
                _DriverException = e;
            }
            finally
            {
                // Runs on every path, so the port is closed after a timeout or a bad checksum as
                // well.
                port.Dispose();
            }
            return null;
        }

        private static byte[] ReadFrame(SerialDevice port)
        {
            // Bytes before the start byte are discarded. Any read can time out, which ends the
            // wait with a TimeoutException.
            while (port.ReadByte() != STX) { }
            List<byte> frame = new List<byte>();
            frame.Add(STX);
            frame.Add(port.ReadByte());
            frame.Add(port.ReadByte());
            // Reads LEN + 1 more bytes: LEN for the command and data, plus the checksum. For
            // example, LEN 4 gives a frame of 3 + 5 = 8 bytes.
            for (int i = 0; i <= frame[2]; i++)
                frame.Add(port.ReadByte());
            byte[] result = frame.ToArray();
            // A mismatch throws, and Exchange records the exception as DriverException.
            if (Converter.Xor(result) != result[result.Length - 1])
                throw new InvalidDataException("Неверная контрольная сумма ответа");
            return result;
        }

        /// <summary>
        /// Чтение информации об устройстве (команда FC)
        /// </summary>
        protected DeviceInfo ReadDeviceInfo()
        {
            byte[] data = ExecuteCommand(CMD_DEVICE_INFO);
            if (data == null) return null;
            // The layout needs nine single-byte fields, four serial number bytes and at least one
            // byte from index 13 on, where the name is read.
            if (data.Length < 14)
            {
                // The command itself succeeded, so LastResult is reset here to mark the short
                // answer as a failure.
                _LastResult = false;
                _DriverException = new InvalidDataException("Неверный ответ устройства");
                return null;
            }
            DeviceInfo info = new DeviceInfo();
            info.type = data[0];
            info.subType = data[1];
            info.protocolVersion = data[2];
            info.protocolSubVersion = data[3];
            info.firmwareVersion = data[4];
            info.firmwareSubVersion = data[5];
            info.firmwareDay = data[6];
            info.firmwareMonth = data[7];
            info.firmwareYear = data[8];
            info.serialNumber = new byte[4];
            Array.Copy(data, 9, info.serialNumber, 0, 4);
            info.name = Converter.BytesToString(13, data.Length - 1, data);
            return info;
        }

        /// <summary>
        /// Проверка связи с устройством по адресу на порту
        /// </summary>
        /// <returns>информация об ответившем устройстве, иначе null</returns>
        public static DeviceInfo TestConnection(int address, int port, int baudRate)
        {
            // Uses a separate driver with its own parameters. The result is null when nothing
            // answers, the answer is malformed or the device reports an error.
            BaseStrihDriver driver = new BaseStrihDriver(new DeviceConnectionParams(port, baudRate, address));
            driver.Timeout = TestTimeout;
            return driver.ReadDeviceInfo();
        }
    }
}
