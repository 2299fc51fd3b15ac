/*
 * Maps each AuditExtType value to a fixed code string and to a numeric id loaded from the
 * database. OnCacheInit fills the name map first and then the id map, and ToString and ToId read
 * from them after CheckInit.
 */
using System;
using System.Collections.Generic;
using Briririx.ParkMaster.Common.Entity;
using Briririx.ParkMaster.Common.Auxiliary;
using Briririx.ParkMaster.Common.DataAccess;

namespace Briririx.ParkMaster.Common.Audit
{
	internal class AuditExtTypeCache : Cache
	{
		/// <summary>
		/// Id for each audit extension type, filled from database rows whose Code must match a name
		/// in _NameMap.
		/// </summary>
		private SortedList<AuditExtType, int> _Cache = new SortedList<AuditExtType, int>();
		private Dictionary<AuditExtType, String> _NameMap = new Dictionary<AuditExtType, String>();

		public String ToString(AuditExtType auditExtType)
		{
			CheckInit();
			return _NameMap[auditExtType];
		}
		public int ToId(AuditExtType auditExtType)
		{
			CheckInit();
			return _Cache[auditExtType];
		}
		#region Cache implementation

		/// <summary>
		/// Fill the cache with data from database
		/// </summary>
		protected override void OnCacheInit()
		{
			FillNames();

			AuditType[] AuditExtensionTypes;
			using (SA_Dalc dalc = new SA_Dalc())
				AuditExtensionTypes = dalc.AuditExtensionTypeGetArray();
			lock (_Cache)
			{
				// A non-empty cache means the rows were already added, and returning here keeps
				// Add from throwing on duplicate keys.
				if (_Cache.Count > 0)
					return;
				foreach (AuditType type in AuditExtensionTypes)
					_Cache.Add(StringToType(type.Code), type.Id);
			}
		}
		/// <summary>
		/// Reverse lookup by a linear scan of _NameMap. A database code with no matching name stops
		/// the init with BaseException.
		/// </summary>
		private AuditExtType StringToType(String typeName)
		{
			foreach (KeyValuePair<AuditExtType, String> pair in _NameMap)
				if (pair.Value == typeName)
					return pair.Key;
			throw new BaseException("Тип расширений аудита " + typeName + " отсутствует.");

		}

		private void FillNames()
		{
			lock (_NameMap)
			{
				if (_NameMap.Count > 0)
					return;
				_NameMap.Add(AuditExtType.Message, "Message");
				_NameMap.Add(AuditExtType.Log, "Log");
				_NameMap.Add(AuditExtType.Error, "Error");
				_NameMap.Add(AuditExtType.ErrorStack, "ErrorStack");
				_NameMap.Add(AuditExtType.TaskStart, "TaskStart");
				// Code strings need not match enum names: TaskParam is stored as TaskParameters
				// and TaskEnd as TaskDone.
				_NameMap.Add(AuditExtType.TaskParam, "TaskParameters");
				_NameMap.Add(AuditExtType.TaskEnd, "TaskDone");
			}
		}
		#endregion

	}
}
