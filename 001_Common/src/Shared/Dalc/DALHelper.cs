/*
 * Builds SqlParameter objects for stored procedure calls and appends them to a list owned by the
 * caller. Each typed public helper funnels into the private AddParameter, which prefixes the name
 * with @, sets a size only when it is positive, applies the direction and maps a null value to
 * DBNull.Value. The overloads without a direction pass Input. The int and long helpers pass size
 * 0, so no size is set for them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Briririx.ParkMaster.Common.DataAccess
{
    /// <summary>
    /// Добавление типизированных параметров хранимых процедур
    /// </summary>
    public sealed class DALHelper
    {
        private DALHelper()
        {
        }

        public static void AddStringAsParameter(List<SqlParameter> parameters, string name, int size, string value)
        {
            AddParameter(parameters, name, SqlDbType.NVarChar, size, value, ParameterDirection.Input);
        }

        public static void AddIdAsParameter(List<SqlParameter> parameters, string name, int? value)
        {
            AddIdAsParameter(parameters, name, value, ParameterDirection.Input);
        }

        public static void AddIdAsParameter(List<SqlParameter> parameters, string name, int? value, ParameterDirection direction)
        {
            AddParameter(parameters, name, SqlDbType.Int, 0, value, direction);
        }

        public static void AddLongAsParameter(List<SqlParameter> parameters, string name, long? value)
        {
            AddLongAsParameter(parameters, name, value, ParameterDirection.Input);
        }

        public static void AddLongAsParameter(List<SqlParameter> parameters, string name, long? value, ParameterDirection direction)
        {
            AddParameter(parameters, name, SqlDbType.BigInt, 0, value, direction);
        }

        /// <summary>
        /// Дата Util.NO_DATE передаётся как NULL
        /// </summary>
        public static void AddDateTimeAsParameter(List<SqlParameter> parameters, string name, DateTime value, ParameterDirection direction)
        {
            // AddParameter turns the null chosen here into DBNull.Value. The cast to object lets
            // both branches of the conditional share one type.
            AddParameter(parameters, name, SqlDbType.DateTime, 0,
                value == Sydevia.ParkMaster.Common.Compat.Util.NO_DATE ? null : (object)value, direction);
        }

        private static void AddParameter(List<SqlParameter> parameters, string name, SqlDbType type, int size, object value, ParameterDirection direction)
        {
            SqlParameter parameter = new SqlParameter("@" + name, type);
            // A size of zero or less leaves Size at its default. For example, 50 stays 50, 4000
            // stays 4000 and 4001 becomes -1.
            if (size > 0)
                parameter.Size = size > 4000 ? -1 : size; // больше 4000 символов - nvarchar(max)
            parameter.Direction = direction;
            // A null int?, long? or string becomes DBNull.Value, so the procedure receives SQL
            // NULL.
            parameter.Value = value ?? DBNull.Value;
            parameters.Add(parameter);
        }
    }
}
