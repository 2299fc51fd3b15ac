/*
 * Implements the cross-board device interfaces as a remote proxy: each member forwards to the
 * shared COMAccessClient's DoDeviceOperation, passing this device's Guid, an operation name string
 * and, where there are arguments, each one serialized into a SerializedObject. Every reply goes
 * through SetNewResult, which throws on a null reply and otherwise copies the success flag, error
 * code, description and driver exception into fields. LastResult, DeviceErrorCode,
 * DeviceErrorCodeDescription and DriverException read those fields, so they describe only the most
 * recent remote call. Return values are decoded by OperationResultWrapper and cast to the member's
 * declared type. The time and raw byte-log members, except ReceivedBytesStr, throw
 * NotSupportedException without contacting the service.
 */
using System;
using System.Data;
using Sydevia.Devices.Common;
using Sydevia.Devices.CrossBoardLib;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;

namespace Sydevia.Devices.CrossBoardAccessLib
{
    class CrossBoardWrapper : ICrossBoard
    {
        /// <summary>
        /// Service-side identity of the board, sent as the first argument of every
        /// DoDeviceOperation call.
        /// </summary>
        private Guid _guid;

        /// <summary>
        /// Supplied by the caller; WCFHandler passes the same client instance to every wrapper it
        /// creates.
        /// </summary>
        private COMAccessClient _client;

        /// <summary>
        /// Produces one SerializedObject per argument, keeping argument order. For example,
        /// {tableNum, tableRow, tableField, value} becomes four entries in that order. A null array
        /// would throw here, so operations without arguments pass null straight to the client
        /// instead of calling this.
        /// </summary>
        private SerializedObject[] SerializeParams(Object[] _params)
        {
            SerializedObject[] result = new SerializedObject[_params.Length];
            for (int i = 0; i < result.Length; i++)
            {
                SerializedObjectWrapper wrap = new SerializedObjectWrapper(_params[i]);
                result[i] = wrap.Object;
            }

            return result;
        }

        /// <summary>
        /// Shared post-processing for every remote call. It turns the reply into a wrapper and
        /// records its status in this instance's error fields before the caller reads the return
        /// value.
        /// </summary>
        private OperationResultWrapper SetNewResult(OperationResult result)
        {
            if (result == null)
            {
                throw new Exception("Ошибка взаимодействия с сервисом: получен пустой результат");
            }
            OperationResultWrapper wrap = new OperationResultWrapper(result);
            // The status fields are set before the caller casts Ret_Value. If that cast fails,
            // LastResult and the error fields still describe the call that just ran.
            _LastResult = result.isSuccess;
            ErrorCode = result.ErrorCode;
            ErrorDescription = result.ErrorDescription;
            // Reading DriverException deserializes the exception payload right away. A payload
            // that the binder rejects therefore raises SerializationException from this method,
            // before any return value is read.
            DrvException = wrap.DriverException;
            return wrap;

        }
        #region Конструкторы
        public CrossBoardWrapper(Guid guid, COMAccessClient client)
        {
            _guid = guid;
            _client = client;
        }
        #endregion

        #region Интерфейс ICrossBoard
        public DataTable GetCrossBoardTable(byte num)
        {
            // The byte argument is boxed and serialized as a byte, not widened to int.
            OperationResult result = _client.DoDeviceOperation(_guid, "GetCrossBoardTable", SerializeParams(new Object[] { num }));
            OperationResultWrapper wrap = SetNewResult(result);
            // The cast expects the service to have returned a serialized DataTable. If the reply
            // has no return payload, the result is null.
            return (DataTable)wrap.Ret_Value;
        }

        public bool Test()
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "Test",null);
            OperationResultWrapper wrap = SetNewResult(result);
            // Unboxing to bool needs a non-null payload. A reply without one makes this line
            // throw.
            return (bool)wrap.Ret_Value;
        }

        public DeviceInfo GetDeviceInfo()
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "GetDeviceInfo", null);
            OperationResultWrapper wrap = SetNewResult(result);
            return (DeviceInfo)wrap.Ret_Value;
        }

        public CrossBoardState GetCrossBoardState()
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "GetCrossBoardState", null);
            OperationResultWrapper wrap = SetNewResult(result);
            return (CrossBoardState)wrap.Ret_Value;
        }

        public void PressPCButton(PCButton button)
        {
            // The enum is reduced to its byte value, so the service receives the "_PressPCButton"
            // operation with a byte, not a PCButton.
            _PressPCButton((byte)button);
        }

        public void _PressPCButton(byte button)
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "_PressPCButton", SerializeParams(new Object[]{button}));
            SetNewResult(result);
        }

        public void SetWD(bool on)
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "SetWD", SerializeParams(new Object[]{on}));
            SetNewResult(result);

        }

        public void SetPC(bool on)
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "SetPC", SerializeParams(new Object[] { on }));
            SetNewResult(result);
        }

        public void WriteTableField(byte tableNum, short tableRow, byte tableField, Object value)
        {
            // The four arguments are serialized positionally. The value object is passed to the
            // serializer as-is, whatever its runtime type.
            OperationResult result = _client.DoDeviceOperation(_guid, "WriteTableField", SerializeParams(new Object[]{tableNum,tableRow,tableField,value}));
            SetNewResult(result);
        }
        #endregion

        #region Интерфейс IDevice
        public void ChangeDeviceAddress(byte adr)
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "ChangeDeviceAddress", SerializeParams(new Object[] { adr }));
            SetNewResult(result);

        }
        #endregion

        #region Интерфейс IDeviceSettings
        public void ResetTable()
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "ResetTable", null);
            SetNewResult(result);
        }

        public void Reset()
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "Reset", null);
            SetNewResult(result);
        }

        public void DeleteCurrentSettings()
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "DeleteCurrentSettings", null);
            SetNewResult(result);
        }

        /// <summary>
        /// Each read is a full remote round trip and overwrites the recorded error state, just like
        /// a method call.
        /// </summary>
        public int ComPort
        {
            get
            {
                OperationResult result = _client.DoDeviceOperation(_guid,"ComPort" , null);
                OperationResultWrapper wrap = SetNewResult(result);
                return (int)wrap.Ret_Value;
            }
        }
        #endregion

        /// <summary>
        /// Success flag of the latest reply, written only by SetNewResult.
        /// </summary>
        private bool _LastResult;

        #region Интерфейс ICommandExecutionController
        public bool LastResult
        {
            get 
            {
                return _LastResult;
            }
        }

        public void SaveCurrentSettings()
        {
            OperationResult result = _client.DoDeviceOperation(_guid,"SaveCurrentSettings",null);
            SetNewResult(result);
        }

        /// <summary>
        /// Returns the service's boolean result. LastResult separately reports whether the
        /// operation itself succeeded.
        /// </summary>
        public bool LoadDefaultSettings()
        {
            OperationResult result = _client.DoDeviceOperation(_guid,"LoadDefaultSettings",null);
            OperationResultWrapper wrap = SetNewResult(result);
            return (bool)wrap.Ret_Value;
        }

        #endregion

        /// <summary>
        /// These three fields mirror the latest reply and are exposed read-only through the
        /// error-controller properties.
        /// </summary>
        private int ErrorCode;
        private string ErrorDescription;
        private Exception DrvException;

        #region Интерфейс IErrorController
        public Exception DriverException
        {
            get { return DrvException; }
        }

        public int DeviceErrorCode
        {
            get { return ErrorCode; }
        }

        public string DeviceErrorCodeDescription
        {
            get { return ErrorDescription; }
        }


        #endregion

        #region Интерфейс ITimeController
        public DateTime StartTime
        {
            // Operation timing is not tracked by this proxy, so all three time members throw.
            get { throw new NotSupportedException(); }
        }

        public DateTime EndTime
        {
            get { throw new NotSupportedException(); }
        }

        public TimeSpan Duration
        {
            get { throw new NotSupportedException(); }
        }
        #endregion

        #region Реализация IDevice
        /// <summary>
        /// Свойство DeviceAddress
        /// </summary>
        public int DeviceAddress
        {
            get
            {
                // The address is read from the service on every access rather than cached locally.
                OperationResult result = _client.DoDeviceOperation(_guid, "DeviceAddress", null);
                OperationResultWrapper wrap = SetNewResult(result);
                return (int)wrap.Ret_Value;
            }
        }
        /// <summary>
        /// Свойство BaudRate
        /// </summary>
        public int BaudRate
        {
            get
            {
                OperationResult result = _client.DoDeviceOperation(_guid, "BaudRate", null);
                OperationResultWrapper wrap = SetNewResult(result);
                return (int)wrap.Ret_Value;
            }
        }
        /// <summary>
        /// Свойство SentBytes
        /// </summary>
        public byte[] SentBytes
        {
            get
            {
                // Raw sent and received byte logs are unavailable through this proxy; only
                // ReceivedBytesStr is fetched remotely.
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Свойство ReceivedBytes
        /// </summary>
        public byte[] ReceivedBytes
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Свойство SentBytesStr
        /// </summary>
        public string SentBytesStr
        {
            get
            {
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Свойство ReceivedBytesStr
        /// </summary>
        public string ReceivedBytesStr
        {
            get
            {
                OperationResult result = _client.DoDeviceOperation(_guid, "ReceivedBytesStr", null);
                OperationResultWrapper wrap = SetNewResult(result);
                // ToString on the decoded value requires a non-null return payload; a reply
                // without one makes this line throw.
                return wrap.Ret_Value.ToString();
            }
        }
        
       
        /// <summary>
        /// Событие OnPortOpened
        /// </summary>
        public event PortOpenedDelegate OnPortOpened;
        /// <summary>
        /// Событие OnPortClosed
        /// </summary>        
        public event PortClosedDelegate OnPortClosed;
        /// <summary>
        /// Метод SendData
        /// </summary>
        /// <param name="request">массив байтов, представляющих команду, посылаемую драйверу</param>
        /// <returns>массив байтов, возвращенных драйвером</returns>
        public byte[] SendData(byte[] request)
        {
            // The request array travels as a single serialized argument, and the reply payload is
            // cast back to a byte array.
            OperationResult result = _client.DoDeviceOperation(_guid, "SendData", SerializeParams(new Object[] { request }));
            OperationResultWrapper wrap = SetNewResult(result);
            return (byte[])wrap.Ret_Value;
        }
        #endregion


        /// <summary>
        /// Returns the decoded value uncast, since its type depends on which table field is read.
        /// </summary>
        public object ReadTableField(byte tableNum, short tableRow, byte tableField)
        {
            OperationResult result = _client.DoDeviceOperation(_guid, "ReadTableField", SerializeParams(new Object[] { tableNum, tableRow, tableField }));
            OperationResultWrapper wrap = SetNewResult(result);
            return wrap.Ret_Value;
        }
    }
}
