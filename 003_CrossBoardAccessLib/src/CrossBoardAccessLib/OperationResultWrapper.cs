/*
 * Decodes the byte payloads of a service OperationResult back into objects. Ret_Value and
 * DriverException deserialize on every get, each time with a new BinaryFormatter and a nested
 * SerializationBinder. The binder only resolves types that pass a given predicate and throws
 * SerializationException for any other type, including types that cannot be resolved. Return
 * values may be primitives, DataTable, Version or types from the assembly that holds DeviceInfo;
 * the exception payload may contain only Exception-derived types.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;
using Sydevia.Devices.Common;

namespace Sydevia.Devices.CrossBoardAccessLib
{
    internal class OperationResultWrapper
    {
        /// <summary>
        /// The reply being decoded. Its fields are read anew on each property access.
        /// </summary>
        OperationResult _result;

        /// <summary>
        /// Восстанавливает из ответа службы только допустимые типы, на прочих - SerializationException
        /// </summary>
        private class ResultBinder : SerializationBinder
        {
            private readonly Predicate<Type> _allowed;

            public ResultBinder(Predicate<Type> allowed)
            {
                _allowed = allowed;
            }

            /// <summary>
            /// Joins the names into an assembly-qualified name, e.g. "System.Int32" and "mscorlib,
            /// ..." become "System.Int32, mscorlib, ...". If Type.GetType cannot resolve it and
            /// returns null, this is rejected like a disallowed type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !_allowed(type))
                    throw new SerializationException("Недопустимый тип в ответе службы: " + typeName);
                return type;
            }
        }

        public OperationResultWrapper(OperationResult result)
        {
            _result = result;

        }
        public Object Ret_Value
        {
            get
            {
                // An absent payload yields null rather than an error, so callers that cast to
                // value types must have a payload.
                if (_result._ret != null)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // результаты операций платы: простые типы, таблица настроек (с версией её формата) и типы этой библиотеки
                    formatter.Binder = new ResultBinder(delegate(Type type)
                    {
                        return type.IsPrimitive || type == typeof(DataTable) || type == typeof(Version) || type.Assembly == typeof(DeviceInfo).Assembly;
                    });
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
                    // Exception itself and any subclass are accepted, so custom driver exceptions
                    // can be reconstructed if their types resolve.
                    formatter.Binder = new ResultBinder(delegate(Type type) { return typeof(Exception).IsAssignableFrom(type); });
                    MemoryStream ms = new MemoryStream(_result._exception);
                    return (Exception)formatter.Deserialize(ms);
                }
                return null;
            }
        }
    }
}
