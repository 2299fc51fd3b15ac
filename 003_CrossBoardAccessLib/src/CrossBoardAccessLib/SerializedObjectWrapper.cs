/*
 * Turns any object into a SerializedObject that carries the object's BinaryFormatter bytes, so the
 * object can be passed on as a byte array.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;

namespace Sydevia.Devices.CrossBoardAccessLib
{
    internal class SerializedObjectWrapper
    {
        private SerializedObject _object;
        public SerializedObjectWrapper(Object Data)
        {
            _object = new SerializedObject();
            // With null Data, the wrapper still holds a new SerializedObject, but its _data is
            // never assigned.
            if (Data != null)
            {
                /// Сериализация
                BinaryFormatter formatter = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                formatter.Serialize(ms, Data);
                _object._data = ms.ToArray();
            }
        }
        
        public SerializedObject Object
        {
            get
            {
                return _object;
            }
        }
    }
}
