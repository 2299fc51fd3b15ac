using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;
using Sydevia.Devices.Common;

namespace Sydevia.Devices.CrossBoardAccessLib
{
    internal class OperationResultWrapper
    {
        OperationResult _result;

        public OperationResultWrapper(OperationResult result)
        {
            _result = result;

        }
        public Object Ret_Value
        {
            get
            {
                if (_result._ret != null)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    MemoryStream ms = new MemoryStream(_result._ret);
                    return formatter.Deserialize(ms);
                }
                return null;
            }
        }

        public Exception DriverException
        {
            get 
            {
                if (_result._exception != null)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    MemoryStream ms = new MemoryStream(_result._exception);
                    return (Exception)formatter.Deserialize(ms);
                }
                return null;
            }
        }
    }
}
