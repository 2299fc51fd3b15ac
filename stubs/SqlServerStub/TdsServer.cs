// Заглушка (stand-in) SQL Server - сервера БД, которого здесь нет.
// Небольшой слушатель протокола TDS 7.4 на 127.0.0.1, достаточный для System.Data.SqlClient в Mono:
// PRELOGIN (без шифрования), LOGIN7 (любой SQL-логин), вызовы RPC хранимых процедур схемы 001_Common/sql/ParkMaster.sql
// над таблицами в памяти (Database.cs), наборы результатов, выходные параметры, код возврата и транзакции
// (begin, commit, rollback с отменой изменений). Для SqlCommandBuilder - схема процедуры под SET FMTONLY ON и
// SET NO_BROWSETABLE ON (базовая таблица, ключ Id) и его INSERT, UPDATE, DELETE через sp_executesql.
// Прочие SQL-пакеты получают ошибку: заглушка выполняет только процедуры.
// Запуск: mono SqlServerStub.exe ПОРТ
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStub
{
    class TdsServer
    {
        const int PacketSize = 4096;

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            Database db = new Database();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SqlServerStub слушает 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(delegate() { new TdsServer(client, db).Run(); });
                thread.IsBackground = true;
                thread.Start();
            }
        }

        readonly TcpClient _client;
        readonly NetworkStream _stream;
        readonly Database _db;
        List<Action> _transaction;
        long _transactionId;
        bool _schemaOnly;

        TdsServer(TcpClient client, Database db)
        {
            _client = client;
            _stream = client.GetStream();
            _db = db;
        }

        void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while ((message = ReadMessage(out type, out status)) != null)
                {
                    // On a reset flag this stub only rolls back its pending transaction and keeps
                    // the FMTONLY setting; SQL Server also resets the session's SET options and
                    // other session state.
                    if ((status & 0x18) != 0) Rollback(); // сброс соединения из пула
                    TdsWriter w = new TdsWriter();
                    switch (type)
                    {
                        case 0x12: PreLogin(w); break;
                        case 0x10: Login(w); break;
                        case 0x01: SqlBatch(new TdsReader(message), w); break;
                        case 0x03: Rpc(new TdsReader(message), w); break;
                        case 0x0E: TransactionRequest(new TdsReader(message), w); break;
                        case 0x06: w.Done(0xFD, 0x0020, 0, 0); break;
                        default:
                            w.Error("Заглушка SQL Server выполняет только хранимые процедуры.");
                            w.Done(0xFD, 0x0002, 0, 0);
                            break;
                    }
                    Send(w.ToArray());
                }
            }
            catch (IOException) { }
            finally
            {
                Rollback();
                _client.Close();
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            do
            {
                if (!ReadExactly(header)) return null;
                type = header[0];
                status = header[1];
                byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(data)) return null;
                message.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        bool ReadExactly(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = _stream.Read(buffer, read, buffer.Length - read)) <= 0) return false;
            return true;
        }

        void Send(byte[] data)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        /// <summary>
        /// The client's PRELOGIN options are never read: SQL Server negotiates encryption and the
        /// other options from them, while this stub always sends the fixed reply below.
        /// </summary>
        static void PreLogin(TdsWriter w)
        {
            // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, MARS
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0, 1, 2, 4 };
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                w.Byte(tokens[i]);
                w.UInt16BE(offset);
                w.UInt16BE(options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] option in options) w.Bytes(option);
        }

        /// <summary>
        /// The LOGIN7 body is not read, so any user name and password are accepted, the database is
        /// always reported as ParkMaster and the packet size as 4096; SQL Server checks the login
        /// and uses the requested database and packet size.
        /// </summary>
        static void Login(TdsWriter w)
        {
            TdsWriter ack = new TdsWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("SqlServerStub");
            ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Token(0xAD, ack);
            w.EnvChange(1, Encoding.Unicode.GetBytes("ParkMaster"), "ParkMaster".Length, new byte[0], 0);
            w.EnvChange(7, TdsWriter.Collation, TdsWriter.Collation.Length, new byte[0], 0);
            w.EnvChange(4, Encoding.Unicode.GetBytes(PacketSize.ToString()), 4, Encoding.Unicode.GetBytes(PacketSize.ToString()), 4);
            w.Done(0xFD, 0, 0, 0);
        }

        void TransactionRequest(TdsReader r, TdsWriter w)
        {
            r.SkipAllHeaders();
            int request = r.UInt16();
            byte[] descriptor = BitConverter.GetBytes(_transactionId);
            if (request == 5) // TM_BEGIN_XACT
            {
                Rollback();
                _transaction = new List<Action>();
                descriptor = BitConverter.GetBytes(++_transactionId);
                w.EnvChange(8, descriptor, descriptor.Length, new byte[0], 0);
            }
            else if (request == 7 || request == 8) // TM_COMMIT_XACT, TM_ROLLBACK_XACT
            {
                if (request == 8) Rollback();
                _transaction = null;
                w.EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], 0, descriptor, descriptor.Length);
            }
            // Transaction requests other than begin, commit and rollback, such as save points, get
            // only this DONE here; SQL Server carries them out.
            w.Done(0xFD, 0, 0, 0);
        }

        void Rollback()
        {
            if (_transaction == null) return;
            _db.Undo(_transaction);
            _transaction = null;
        }

        /// <summary>
        /// Только SET FMTONLY и SET NO_BROWSETABLE, которыми SqlCommandBuilder читает схему процедуры
        /// </summary>
        void SqlBatch(TdsReader r, TdsWriter w)
        {
            r.SkipAllHeaders();
            string text = r.Ucs2(r.Remaining / 2).Trim();
            // SQL Server runs any T-SQL batch and parses each SET statement; here FMTONLY is on
            // only when the batch text ends with SET FMTONLY ON;, and a batch not starting with
            // SET gets an error.
            if (text.StartsWith("SET FMTONLY") || text.StartsWith("SET NO_BROWSETABLE"))
                _schemaOnly = text.EndsWith("SET FMTONLY ON;");
            else
                w.Error("Заглушка SQL Server выполняет только хранимые процедуры.");
            w.Done(0xFD, text.StartsWith("SET") ? 0 : 0x0002, 0, 0);
        }

        void Rpc(TdsReader r, TdsWriter w)
        {
            r.SkipAllHeaders();
            int nameLength = r.UInt16();
            string name = nameLength == 0xFFFF ? "#" + r.UInt16() : r.Ucs2(nameLength);
            r.UInt16(); // OptionFlags
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<Parameter> outputs = new List<Parameter>();
            while (r.HasMore && r.Peek() != 0x80 && r.Peek() != 0xFF)
            {
                Parameter p = new Parameter();
                p.Ordinal = parameters.Count;
                p.Name = r.BVarChar();
                byte status = r.Byte();
                p.Value = r.TypedValue(out p.TypeInfo);
                parameters[p.Name.Length == 0 ? "#" + p.Ordinal : p.Name.TrimStart('@')] = p.Value; // sp_executesql: #0 - запрос
                if ((status & 0x01) != 0) outputs.Add(p);
            }

            Database.Result result;
            try
            {
                if (name == "#10") // sp_executesql
                {
                    result = new Database.Result();
                    result.RowCount = _db.ExecuteSql((string)parameters["#0"], parameters, _transaction);
                }
                else
                    result = _db.Execute(name, parameters, _transaction);
            }
            catch (Exception e)
            {
                Console.WriteLine(name + ": " + e.Message);
                w.Error(e.Message);
                w.Done(0xFE, 0x0002, 0, 0);
                return;
            }
            Console.WriteLine(name + ": выполнена");
            if (result.Columns != null && _schemaOnly)
            {
                w.ColumnMetadata(result.Columns, result.Types, result.Table);
                w.Done(0xFF, 0x0001, 0xC1, 0);
            }
            else if (result.Columns != null)
            {
                w.ColumnMetadata(result.Columns, result.Types, null);
                foreach (object[] row in result.Rows)
                {
                    w.Byte(0xD1);
                    for (int i = 0; i < row.Length; i++) w.Value(TdsWriter.TypeInfo(result.Types[i]), row[i]);
                }
                w.Done(0xFF, 0x0011, 0xC1, result.Rows.Count);
            }
            // The return status is always 0 here, whereas SQL Server sends the value of the
            // procedure's RETURN statement.
            w.Byte(0x79);
            w.Int32(0);
            foreach (Parameter p in outputs)
            {
                object value;
                parameters.TryGetValue(p.Name.TrimStart('@'), out value);
                w.ReturnValue(p, value);
            }
            w.Done(0xFE, 0x0010, 0xE0, result.RowCount);
        }
    }

    /// <summary>
    /// Параметр вызова процедуры
    /// </summary>
    class Parameter
    {
        public int Ordinal;
        public string Name;
        public byte[] TypeInfo;
        public object Value;
    }

    /// <summary>
    /// Чтение сообщения клиента
    /// </summary>
    class TdsReader
    {
        readonly byte[] _data;
        int _pos;

        public TdsReader(byte[] data) { _data = data; }

        public bool HasMore { get { return _pos < _data.Length; } }
        public int Remaining { get { return _data.Length - _pos; } }
        public byte Peek() { return _data[_pos]; }
        public byte Byte() { return _data[_pos++]; }
        public int UInt16() { _pos += 2; return BitConverter.ToUInt16(_data, _pos - 2); }
        public byte[] Bytes(int count)
        {
            byte[] result = new byte[count];
            Array.Copy(_data, _pos, result, 0, count);
            _pos += count;
            return result;
        }
        public string Ucs2(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }
        public string BVarChar() { return Ucs2(Byte()); }
        public void SkipAllHeaders() { _pos += BitConverter.ToInt32(_data, _pos); }

        /// <summary>
        /// TYPE_INFO и значение параметра RPC
        /// </summary>
        public object TypedValue(out byte[] typeInfo)
        {
            int start = _pos;
            byte type = Byte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6F: case 0x6D: case 0x24: // INTN, BITN, DATETIMN, FLTN, GUID
                    {
                        Byte();
                        typeInfo = Slice(start);
                        int length = Byte();
                        return length == 0 ? null : Decode(type, Bytes(length));
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // NVARCHAR, NCHAR, VARCHAR, CHAR, VARBINARY, BINARY
                    {
                        int maxLength = UInt16();
                        if (type != 0xA5 && type != 0xAD) Bytes(5);
                        typeInfo = Slice(start);
                        byte[] data = maxLength == 0xFFFF ? Plp() : ShortLengthData();
                        if (data == null || type == 0xA5 || type == 0xAD) return data;
                        return (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1251)).GetString(data);
                    }
            }
            // SQL Server also takes decimal, money, xml, table-valued and other parameter types;
            // this stub throws for every type not listed above.
            throw new NotSupportedException("Тип параметра 0x" + type.ToString("X2") + " не поддерживается заглушкой");
        }

        byte[] Slice(int start)
        {
            byte[] result = new byte[_pos - start];
            Array.Copy(_data, start, result, 0, result.Length);
            return result;
        }

        byte[] ShortLengthData()
        {
            int length = UInt16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Bytes(8), 0);
            if (total == ulong.MaxValue) return null;
            MemoryStream data = new MemoryStream();
            for (int chunk = BitConverter.ToInt32(Bytes(4), 0); chunk != 0; chunk = BitConverter.ToInt32(Bytes(4), 0))
                data.Write(Bytes(chunk), 0, chunk);
            return data.ToArray();
        }

        static object Decode(byte type, byte[] v)
        {
            switch (type)
            {
                case 0x26:
                    if (v.Length == 1) return (int)v[0];
                    if (v.Length == 2) return (int)BitConverter.ToInt16(v, 0);
                    if (v.Length == 4) return BitConverter.ToInt32(v, 0);
                    return BitConverter.ToInt64(v, 0);
                case 0x68: return v[0] != 0;
                case 0x6D: return v.Length == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                case 0x24: return new Guid(v);
            }
            if (v.Length == 4)
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2));
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToUInt32(v, 4) * 10 / 3.0);
        }
    }

    /// <summary>
    /// Запись токенов ответа
    /// </summary>
    class TdsWriter
    {
        public static readonly byte[] Collation = { 0x19, 0x04, 0xD0, 0x00, 0x00 }; // Cyrillic_General_CI_AS
        readonly MemoryStream _data = new MemoryStream();

        public byte[] ToArray() { return _data.ToArray(); }
        public void Byte(byte value) { _data.WriteByte(value); }
        public void Bytes(byte[] value) { _data.Write(value, 0, value.Length); }
        public void UInt16(int value) { Bytes(BitConverter.GetBytes((ushort)value)); }
        public void UInt16BE(int value) { Byte((byte)(value >> 8)); Byte((byte)value); }
        public void Int32(int value) { Bytes(BitConverter.GetBytes(value)); }
        public void BVarChar(string value) { Byte((byte)value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }
        public void UsVarChar(string value) { UInt16(value.Length); Bytes(Encoding.Unicode.GetBytes(value)); }

        public void Token(byte token, TdsWriter body)
        {
            byte[] data = body.ToArray();
            Byte(token);
            UInt16(data.Length);
            Bytes(data);
        }

        public void EnvChange(byte type, byte[] newValue, int newLength, byte[] oldValue, int oldLength)
        {
            TdsWriter body = new TdsWriter();
            body.Byte(type);
            body.Byte((byte)newLength);
            body.Bytes(newValue);
            body.Byte((byte)oldLength);
            body.Bytes(oldValue);
            Token(0xE3, body);
        }

        public void Done(byte token, int status, int command, long rowCount)
        {
            Byte(token);
            UInt16(status);
            UInt16(command);
            Bytes(BitConverter.GetBytes(rowCount));
        }

        public void Error(string message)
        {
            TdsWriter body = new TdsWriter();
            body.Int32(50000);
            body.Byte(1);
            body.Byte(16);
            body.UsVarChar(message);
            body.BVarChar("SqlServerStub");
            body.BVarChar("");
            body.Int32(1);
            Token(0xAA, body);
        }

        /// <summary>
        /// TYPE_INFO колонки по типу .NET: int, long, bool, DateTime, string (nvarchar(max))
        /// </summary>
        public static byte[] TypeInfo(Type type)
        {
            if (type == typeof(int)) return new byte[] { 0x26, 4 };
            if (type == typeof(long)) return new byte[] { 0x26, 8 };
            if (type == typeof(bool)) return new byte[] { 0x68, 1 };
            if (type == typeof(DateTime)) return new byte[] { 0x6F, 8 };
            byte[] info = new byte[8];
            info[0] = 0xE7;
            info[1] = info[2] = 0xFF;
            Collation.CopyTo(info, 3);
            return info;
        }

        /// <summary>
        /// COLMETADATA; с таблицей (схема для SqlCommandBuilder) - колонки не NULL и изменяемые, Id - IDENTITY и ключ,
        /// затем TABNAME и COLINFO
        /// </summary>
        public void ColumnMetadata(string[] names, Type[] types, string table)
        {
            Byte(0x81);
            UInt16(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                Int32(0);
                if (table == null) UInt16(0x0001); // fNullable
                else UInt16(names[i] == "Id" ? 0x0018 : 0x0008); // usUpdateable = 1, fIdentity
                Bytes(TypeInfo(types[i]));
                BVarChar(names[i]);
            }
            if (table == null) return;
            TdsWriter tableName = new TdsWriter();
            tableName.Byte(1);
            tableName.UsVarChar(table);
            Token(0xA4, tableName);
            TdsWriter columns = new TdsWriter();
            for (int i = 0; i < names.Length; i++)
            {
                columns.Byte((byte)(i + 1));
                columns.Byte(1);
                columns.Byte((byte)(names[i] == "Id" ? 0x08 : 0)); // KEY
            }
            Token(0xA5, columns);
        }

        public void ReturnValue(Parameter p, object value)
        {
            Byte(0xAC);
            UInt16(p.Ordinal);
            BVarChar(p.Name);
            Byte(0x01);
            Int32(0);
            UInt16(0x0001);
            Bytes(p.TypeInfo);
            Value(p.TypeInfo, value);
        }

        /// <summary>
        /// Значение по TYPE_INFO
        /// </summary>
        public void Value(byte[] typeInfo, object value)
        {
            switch (typeInfo[0])
            {
                case 0x26:
                case 0x68:
                case 0x6F:
                    if (value == null)
                    {
                        Byte(0);
                        return;
                    }
                    Byte(typeInfo[1]);
                    if (typeInfo[0] == 0x68) Byte((byte)((bool)value ? 1 : 0));
                    else if (typeInfo[0] == 0x6F)
                    {
                        DateTime date = (DateTime)value;
                        Int32((date.Date - new DateTime(1900, 1, 1)).Days);
                        Int32((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 3 / 10));
                    }
                    else if (typeInfo[1] == 8) Bytes(BitConverter.GetBytes(Convert.ToInt64(value)));
                    else Int32(Convert.ToInt32(value));
                    return;
                case 0xE7:
                    byte[] data = value == null ? null : Encoding.Unicode.GetBytes(value.ToString());
                    if (typeInfo[1] != 0xFF || typeInfo[2] != 0xFF)
                    {
                        UInt16(data == null ? 0xFFFF : data.Length);
                        if (data != null) Bytes(data);
                        return;
                    }
                    if (data == null)
                    {
                        Bytes(BitConverter.GetBytes(ulong.MaxValue));
                        return;
                    }
                    Bytes(BitConverter.GetBytes((ulong)data.Length));
                    if (data.Length > 0)
                    {
                        Int32(data.Length);
                        Bytes(data);
                    }
                    Int32(0);
                    return;
            }
            throw new NotSupportedException("Тип 0x" + typeInfo[0].ToString("X2") + " не поддерживается заглушкой");
        }
    }
}
