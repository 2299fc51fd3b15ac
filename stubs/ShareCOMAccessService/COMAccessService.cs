// Заглушка (stand-in) службы совместного доступа к COM-портам ShareCOMAccessService - другой программы, которой здесь нет.
// Небольшой WCF-хост контракта ICOMAccess (basicHttpBinding), выполняющий операции на DrvCrossBoard.
// Запуск: mono ShareCOMAccessService.exe [адрес]   (по умолчанию http://localhost:8733/ShareCOMAccessService,
// как в App.config CrossBoardUtil); порты COMN открываются в текущем каталоге.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.Threading;
using Sydevia.Devices.Common;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;
using Sydevia.Devices.CrossBoardLib;

namespace ShareCOMAccessService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class COMAccessService : ICOMAccess
    {
        private Dictionary<Guid, DrvCrossBoard> _Devices = new Dictionary<Guid, DrvCrossBoard>();

        private Guid Add(DrvCrossBoard board)
        {
            Guid guid = Guid.NewGuid();
            _Devices.Add(guid, board);
            return guid;
        }

        public Guid[] GetRegisteredDevices(DType type)
        {
            List<Guid> result = new List<Guid>();
            foreach (DeviceConnectionParams parms in DrvCrossBoard.GetRegisteredDevices())
                result.Add(Add(new DrvCrossBoard(parms)));
            Console.WriteLine("GetRegisteredDevices: " + result.Count);
            return result.ToArray();
        }

        public Guid Connect(DType type, DeviceConnectionParams parms, bool isSaveSettings)
        {
            DrvCrossBoard board = new DrvCrossBoard(parms);
            if (isSaveSettings) board.SaveCurrentSettings();
            Console.WriteLine("Connect: COM" + parms.PortNumber + " адрес " + parms.DeviceAddress);
            return Add(board);
        }

        public bool TestConnection(DType type, DeviceConnectionParams parms)
        {
            DeviceInfo info = BaseStrihDriver.TestConnection(parms.DeviceAddress, parms.PortNumber, DrvCrossBoard.DefaultBaudRate);
            return info != null && (info.name.Equals("Cross_CUBE") || info.name.Equals("Cross_USB"));
        }

        public OperationResult DoDeviceOperation(Guid device, string op, SerializedObject[] _params)
        {
            DrvCrossBoard board = _Devices[device];
            object[] args = new object[_params == null ? 0 : _params.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = Deserialize(_params[i]._data);

            object ret = null;
            Exception exception = null;
            try
            {
                PropertyInfo property = typeof(DrvCrossBoard).GetProperty(op);
                if (property != null)
                    ret = property.GetValue(board, null);
                else
                    ret = typeof(DrvCrossBoard).GetMethod(op).Invoke(board, args);
            }
            catch (TargetInvocationException e)
            {
                exception = e.InnerException;
            }

            OperationResult result = new OperationResult();
            result.isSuccess = board.LastResult && exception == null;
            result.ErrorCode = board.DeviceErrorCode;
            result.ErrorDescription = board.DeviceErrorCodeDescription;
            result.Sent = board.SentBytesStr;
            result.Received = board.ReceivedBytesStr;
            result._ret = Serialize(ret);
            result._exception = Serialize(exception ?? board.DriverException);
            Console.WriteLine(op + ": " + (result.isSuccess ? "выполнено" : "ошибка") + ", отправлено " + result.Sent + ", получено " + result.Received);
            return result;
        }

        private static byte[] Serialize(object data)
        {
            if (data == null) return null;
            MemoryStream ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, data);
            return ms.ToArray();
        }

        private static object Deserialize(byte[] data)
        {
            if (data == null) return null;
            return new BinaryFormatter().Deserialize(new MemoryStream(data));
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://localhost:8733/ShareCOMAccessService";
            ServiceHost host = new ServiceHost(new COMAccessService(), new Uri(address));
            host.AddServiceEndpoint(typeof(ICOMAccess), new BasicHttpBinding(), "");
            host.Open();
            Console.WriteLine("ShareCOMAccessService (заглушка) слушает " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
