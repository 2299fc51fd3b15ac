// Заглушка (stand-in) кросс-платы - устройства, которого здесь нет.
// Играет одну плату на последовательной линии (конец пары псевдотерминалов, созданной socat, см. crossboard.sh):
// отвечает по протоколу кросс-платы (02 ADDR LEN CMD DATA... LRC) на своём адресе, хранит своё состояние
// (поля таблицы 1 и их начальные значения, Watch Dog, блокировку ПК, последнюю кнопку как код действия, адрес)
// и молчит на чужой адрес, неверный LRC или кадр без команды (LEN 0).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace CrossBoardStub
{
    class Board
    {
        const byte STX = 0x02;
        const int FrameGapMs = 200;

        static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);
        static readonly int[] FieldSizes = { 16, 4, 2, 1 };

        static byte address;
        static string name;
        static byte[][] initial = new byte[FieldSizes.Length][];
        static byte[][] fields = new byte[FieldSizes.Length][];
        static ushort sensors = 0x0005;
        static byte deviceFlags = 0x01;
        static bool watchDog, pcLock, actions;
        static byte actionCode;
        static byte newAddress;

        static void Main(string[] args)
        {
            address = byte.Parse(args[1]);
            name = args.Length > 2 ? args[2] : "Cross_CUBE";
            initial[0] = new byte[16];
            Cp1251.GetBytes("Кросс-плата").CopyTo(initial[0], 0);
            initial[1] = BitConverter.GetBytes(60);
            initial[2] = BitConverter.GetBytes((short)500);
            initial[3] = new byte[] { 5 };
            ResetFields();

            // чтение и запись - отдельными потоками: общий буфер FileStream в Mono смешивает их
            using (FileStream port = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (FileStream output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                Log("Плата на " + args[0] + ", адрес " + address);
                List<byte> frame = new List<byte>();
                Stopwatch sinceLast = Stopwatch.StartNew();
                int b;
                while ((b = port.ReadByte()) >= 0)
                {
                    // пауза в линии начинает новый кадр
                    if (sinceLast.ElapsedMilliseconds > FrameGapMs) frame.Clear();
                    sinceLast.Restart();
                    if (frame.Count == 0 && b != STX) continue;
                    frame.Add((byte)b);
                    if (frame.Count < 3 || frame.Count < frame[2] + 4) continue;
                    byte[] answer = Handle(frame.ToArray());
                    frame.Clear();
                    if (answer == null) continue;
                    output.Write(answer, 0, answer.Length);
                    output.Flush();
                }
            }
        }

        static void Log(string message)
        {
            Console.WriteLine(message);
            Console.Out.Flush();
        }

        static void ResetFields()
        {
            for (int i = 0; i < fields.Length; i++)
                fields[i] = (byte[])initial[i].Clone();
        }

        static byte Lrc(byte[] frame, int count)
        {
            byte lrc = 0;
            for (int i = 0; i < count; i++) lrc ^= frame[i];
            return lrc;
        }

        static byte[] Handle(byte[] frame)
        {
            if (frame[1] != address || frame[2] == 0 || Lrc(frame, frame.Length - 1) != frame[frame.Length - 1]) return null;
            byte cmd = frame[3];
            byte[] data = new byte[frame[2] - 1];
            Array.Copy(frame, 4, data, 0, data.Length);
            byte[] result = new byte[0];
            byte error = Execute(cmd, data, ref result);
            Log(string.Format("Адрес {0}: команда {1:X2} [{2}] -> код {3}", address, cmd, BitConverter.ToString(data), error));

            byte[] answer = new byte[result.Length + 6];
            answer[0] = STX;
            answer[1] = address;
            answer[2] = (byte)(result.Length + 2);
            answer[3] = cmd;
            answer[4] = error;
            result.CopyTo(answer, 5);
            answer[answer.Length - 1] = Lrc(answer, answer.Length - 1);
            if (newAddress != 0)
            {
                address = newAddress;
                newAddress = 0;
            }
            return answer;
        }

        /// <returns>код ошибки: 0 - выполнено, 1 - неизвестная команда, 2 - нет таблицы/строки/поля, 3 - неверное значение или длина</returns>
        static byte Execute(byte cmd, byte[] data, ref byte[] result)
        {
            switch (cmd)
            {
                case 0xFC:
                    List<byte> info = new List<byte> { 1, 1, 1, 0, 2, 5, 15, 3, 24, 0x00, 0x01, 0xE2, 0x40 };
                    info.AddRange(Cp1251.GetBytes(name));
                    result = info.ToArray();
                    return 0;
                case 0x11:
                    result = new byte[] { 0, (byte)sensors, (byte)(sensors >> 8), deviceFlags, (byte)(watchDog ? 1 : 0), 0, 0,
                        (byte)(actions ? 1 : 0), actionCode };
                    return 0;
                case 0x1F:
                case 0x1E:
                    if (data.Length < 4 || (cmd == 0x1F && data.Length != 4)) return 3;
                    if (data[0] != 1 || data[1] != 0 || data[2] != 0 || data[3] >= fields.Length) return 2;
                    if (cmd == 0x1F)
                    {
                        result = (byte[])fields[data[3]].Clone();
                        return 0;
                    }
                    if (data.Length - 4 != FieldSizes[data[3]]) return 3;
                    Array.Copy(data, 4, fields[data[3]], 0, data.Length - 4);
                    return 0;
                case 0x1D:
                    ResetFields();
                    return 0;
                case 0x1A:
                    ResetFields();
                    watchDog = pcLock = actions = false;
                    actionCode = 0;
                    return 0;
                case 0x30:
                    if (data.Length != 1 || data[0] < 1 || data[0] > 4) return 3;
                    actions = true;
                    actionCode = data[0];
                    return 0;
                case 0x31:
                case 0x32:
                    if (data.Length != 1 || data[0] > 1) return 3;
                    if (cmd == 0x31) pcLock = data[0] == 1;
                    else watchDog = data[0] == 1;
                    return 0;
                case 0x33:
                    if (data.Length != 1 || data[0] == 0 || data[0] == 0xFF) return 3;
                    newAddress = data[0];
                    return 0;
            }
            return 1;
        }
    }
}
