/*
 * Maps module, user, audit type, audit and audit-extension records to and from stored procedures,
 * reading result columns by ordinal position. Each instance works on one IDBSession: the
 * parameterless and SqlConnection constructors create their own LiteDBSession, which Dispose
 * closes, while a session passed in is left to its owner. Insert methods read the generated key
 * back from the output parameter added first to the list. SA_AddAuditError is static and runs on
 * its own connection and transaction, apart from any instance session.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Briririx.ParkMaster.Common.Auxiliary;
using Briririx.ParkMaster.Common.DataAccess;

using Sydevia.ParkMaster.Common.Compat;

namespace Briririx.ParkMaster.Common.Entity {
    internal class SA_Dalc : IDisposable {

        const string SessionMustBeSetError = "Сессия работы с БД не была установлена";
        IDBSession _DBSession;
        /// <summary>
        /// Set only when this object created the session; Dispose checks it so a borrowed session
        /// is never closed here.
        /// </summary>
        LiteDBSession _OwnSession;

        public SA_Dalc() {
            _DBSession = _OwnSession = new LiteDBSession(DalcCache.ConnectionStringStatic);
        }

        public SA_Dalc(IDBSession session) {
            this._DBSession = session;
        }

        public SA_Dalc(SqlConnection connection) {
            // Only the connection string is taken, and a new LiteDBSession is built from it; the
            // given connection object itself is not used.
            _DBSession = _OwnSession = new LiteDBSession(connection.ConnectionString);
        }

        /// <summary>
        /// Закрывает сессию, открытую этим объектом (переданную сессию закрывает её владелец)
        /// </summary>
        public void Dispose() {
            if (_OwnSession != null) _OwnSession.Dispose();
        }

        public ModuleInfo ModuleSelectByCode(string code) {
            ModuleInfo module = null;
            List<SqlParameter> parameters;
            parameters = new List<SqlParameter>(1);
            DALHelper.AddStringAsParameter(parameters, "Code", 32, code);

            using (SqlDataReader reader = (SqlDataReader)SQLHelper.ExecuteReader("SA_Module_SelectByCode",
                       CommandType.StoredProcedure, _DBSession.Connection, parameters)) {
                // Reads at most the first row and returns null when no module matches. Column
                // order must be Id, ChangedAt, Code, Description, VersionInfo, Active.
                if (reader.Read()) {
                    module = new ModuleInfo();
                    module.Id = reader.GetInt32(0);
                    module.ChangedAt = reader.GetDateTime(1);
                    module.Code = reader.GetString(2);
                    module.Description = reader.GetString(3);
                    module.VersionInfo = reader.GetInt64(4);
                    module.Active = reader.GetBoolean(5);
                }
            }
            return module;
        }

        public int UserIdSelectByName(string UserName)
        {
            List<SqlParameter> parameters;
            parameters = new List<SqlParameter>(1);
            DALHelper.AddStringAsParameter(parameters, "UserName", 100, UserName);
            // The scalar is unboxed straight to int, so the procedure must return an int; an empty
            // result makes the cast throw instead of yielding 0.
            int UserId = (int)(SQLHelper.ExecuteScalar("SA_UserSelectIdByName",
                       CommandType.StoredProcedure, _DBSession.Connection, parameters));

            return UserId;
        }

        #region AuditType

        public AuditType[] AuditTypeGetArray() {
            return AuditTypeInnerGetArray(false);
        }

        protected AuditType[] AuditTypeInnerGetArray(bool IsExtended) {
            List<AuditType> oList = new List<AuditType>();
            // Both procedures are read with the same three-column layout, Id, Code and
            // Description; an empty result gives an empty array.
            string sStoredProcedureName = (IsExtended) ? "SA_AuditExtensionType_GetArray" : "SA_AuditType_GetArray";
            using (SqlDataReader reader = (SqlDataReader)SQLHelper.ExecuteReader(sStoredProcedureName,
                CommandType.StoredProcedure, _DBSession.Connection, null)) {
                while (reader.Read()) {
                    AuditType oCurType = new AuditType();
                    oCurType.Id = reader.GetInt32(0);
                    oCurType.Code = reader.GetString(1);
                    oCurType.Description = reader.GetString(2);
                    oList.Add(oCurType);
                }
            }
            return oList.ToArray();
        }

        public int AuditTypeInsert(AuditType auditType) {
            List<SqlParameter> parameters = new List<SqlParameter>(5);
            // Must stay the first parameter, since the new key is read back from parameters[0]
            // after execution.
            DALHelper.AddIdAsParameter(parameters, "Id", null, ParameterDirection.Output);
            DALHelper.AddStringAsParameter(parameters, "Code", 128, auditType.Code);
            DALHelper.AddStringAsParameter(parameters, "Desc", 256, auditType.Description);
            SQLHelper.ExecuteNonQuery("SA_AuditType_Insert",
                CommandType.StoredProcedure, _DBSession.Connection, parameters);
            auditType.Id = (int)parameters[0].Value;
            return auditType.Id;
        }

        #endregion

        #region AuditExtensionType

        public AuditType[] AuditExtensionTypeGetArray() {
            return AuditTypeInnerGetArray(true);
        }

        #endregion

        #region Audit

        public Audit[] AuditGetArray(int moduleId, int userId) {
            List<Audit> oList = new List<Audit>();
            List<SqlParameter> oParamsList = new List<SqlParameter>();
            // Both ids go to the procedure as filters; rows map to Id (long), CreatedAt, ModuleId
            // and UserId.
            DALHelper.AddIdAsParameter(oParamsList, "ModuleId", moduleId);
            DALHelper.AddIdAsParameter(oParamsList, "UserId", userId);
            using (SqlDataReader reader = (SqlDataReader)SQLHelper.ExecuteReader("SA_Audit_GetArray",
                CommandType.StoredProcedure, _DBSession.Connection, oParamsList)) {
                while (reader.Read()) {
                    Audit oCurAudit = new Audit();
                    oCurAudit.Id = reader.GetInt64(0);
                    oCurAudit.CreatedAt = reader.GetDateTime(1);
                    oCurAudit.ModuleId = reader.GetInt32(2);
                    oCurAudit.UserId = reader.GetInt32(3);
                    oList.Add(oCurAudit);
                }
            }
            return oList.ToArray();
        }

        public long AuditInsert(Audit audit) {
            List<SqlParameter> parameters = new List<SqlParameter>(6);
            DALHelper.AddLongAsParameter(parameters, "Id", null, ParameterDirection.Output);
            // CreatedAt is an output parameter seeded with NO_DATE; only Id is copied back into
            // the audit object.
            DALHelper.AddDateTimeAsParameter(parameters, "CreatedAt", Sydevia.ParkMaster.Common.Compat.Util.NO_DATE, ParameterDirection.Output);
            DALHelper.AddIdAsParameter(parameters, "ModuleId", audit.ModuleId);
            DALHelper.AddIdAsParameter(parameters, "UserId", audit.UserId);
            DALHelper.AddIdAsParameter(parameters, "AuditTypeId", audit.TypeId);
            SQLHelper.ExecuteNonQuery("SA_Audit_Insert",
                CommandType.StoredProcedure, _DBSession.Connection, parameters);
            // Id was added first, so index 0 holds the generated key; the audit object is updated
            // in place and the same value is returned.
            audit.Id = (long)(parameters[0].Value);
            return audit.Id;
        }

        #endregion

        #region AuditExtension

        public AuditExtension[] AuditExtensionGetArray(long auditId, int auditTypeId) {
            List<AuditExtension> oList = new List<AuditExtension>();
            List<SqlParameter> oParamsList = new List<SqlParameter>(2);
            DALHelper.AddLongAsParameter(oParamsList, "AuditId", auditId);
            DALHelper.AddIdAsParameter(oParamsList, "AuditTypeId", auditTypeId);
            using (SqlDataReader reader = (SqlDataReader)SQLHelper.ExecuteReader("SA_AuditExtension_GetArray",
                CommandType.StoredProcedure, _DBSession.Connection, oParamsList)) {
                while (reader.Read()) {
                    AuditExtension oCurAuditExtension = new AuditExtension();
                    // Columns are read by ordinal as Id, CreatedAt, AuditId, AuditTypeId, Data;
                    // GetString throws if Data is NULL in a row.
                    oCurAuditExtension.Id = reader.GetInt64(0);
                    oCurAuditExtension.CreatedAt = reader.GetDateTime(1);
                    oCurAuditExtension.AuditId = reader.GetInt64(2);
                    oCurAuditExtension.AuditTypeId = reader.GetInt32(3);
                    oCurAuditExtension.Data = reader.GetString(4);
                    oList.Add(oCurAuditExtension);
                }
            }
            return oList.ToArray();
        }

        public long AuditExtensionInsert(AuditExtension auditExtension) {
            List<SqlParameter> parameters = new List<SqlParameter>(5);
            DALHelper.AddLongAsParameter(parameters, "Id", null, ParameterDirection.Output);
            DALHelper.AddDateTimeAsParameter(parameters, "CreatedAt", Sydevia.ParkMaster.Common.Compat.Util.NO_DATE, ParameterDirection.Output);
            DALHelper.AddLongAsParameter(parameters, "AuditId", auditExtension.AuditId);
            DALHelper.AddIdAsParameter(parameters, "AuditExtensionTypeId", auditExtension.AuditTypeId);
            DALHelper.AddStringAsParameter(parameters, "Data", 2147483646, auditExtension.Data);
            SQLHelper.ExecuteNonQuery("SA_AuditExtension_Insert",
                CommandType.StoredProcedure, _DBSession.Connection, parameters);
            // As in AuditInsert, index 0 is the Id output parameter, so the parameter order here
            // must not change.
            auditExtension.Id = (long)(parameters[0].Value);
            return auditExtension.Id;
        }

        #endregion

        /// <summary>
        /// Запрос журнала сообщений
        /// </summary>
        public DataTable AuditExtensionGetDataTable(
            DateTime dBegin, DateTime dEnd,
            string userLogin, string ModuleIds, string AuditTypeIds, string Data,
            int PageNum, int PageSize, string SortString, out int TotalRecordCount, int maxRowsCount)
        {
            // Each argument is passed as an untyped value, so SqlClient infers the parameter
            // types; a null string leaves the value null, which SqlClient sends as not supplied
            // rather than as DBNull.
            SqlParameter[] oParams = new SqlParameter[]{
				new SqlParameter("@dBegin", dBegin),
                new SqlParameter("@dEnd", dEnd),
                new SqlParameter("@UserLogin", userLogin),
                new SqlParameter("@ModuleIds", ModuleIds),
                new SqlParameter("@AuditTypeIds", AuditTypeIds),
				new SqlParameter("@Data", Data),
                new SqlParameter("@PageNum", PageNum),
                new SqlParameter("@PageSize", PageSize),
                new SqlParameter("@SortString", SortString),
                new SqlParameter("@MaxRowCount", maxRowsCount)};
            DataTable oTable = SQLHelper.ExecuteDataTable("SA_AuditExtension_GetPage",
           CommandType.StoredProcedure, _DBSession.Connection, oParams);
            // The total comes from the CountRow column of the first row; a null or empty table
            // yields 0. For example, a page of 20 rows whose first row has CountRow = 350 sets
            // TotalRecordCount to 350.
            if ((oTable != null) && (oTable.Rows.Count > 0))
                TotalRecordCount = (int)oTable.Rows[0]["CountRow"];
            else
                TotalRecordCount = 0;
            return oTable;
        }

        /// <summary>
        /// Static and independent of any instance session: it opens its own connection and commits
        /// its own transaction, so a later rollback of a caller's session does not undo this
        /// record.
        /// </summary>
        public static void SA_AddAuditError(string moduleCode, int userId, string data)
        {
            Logger.VerboseTrace("SA_AddAuditError. moduleCode="+moduleCode+", userId="+userId +", data="+data);

            // Rejects a null or empty module code before any database work; userId and data are
            // passed through unchecked.
            if(string.IsNullOrEmpty(moduleCode)) throw new ArgumentNullException("moduleCode");
            
            using(SqlConnection cn = DalcCache.CreateOpenConnection()) {
                using(SqlCommand cm = DalcCache.CreateCommand("SA_AddAuditError", cn)) {
                    cm.Parameters.AddWithValue("@SAMOD_CODE", moduleCode);
                    cm.Parameters.AddWithValue("@SAUSR_USER_ID", userId);
                    cm.Parameters.AddWithValue("@SAAUD_DATA", data);

                    // If ExecuteNonQuery throws, the transaction is disposed without Commit and is
                    // rolled back.
                    using(SqlTransaction tr = cn.BeginTransaction()) {
                        cm.Transaction = tr;
                        cm.ExecuteNonQuery();
                        tr.Commit();
                    }
                }
            }
        }

    }
}
