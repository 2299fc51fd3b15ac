using System;
using System.Collections.Generic;
using Briririx.ParkMaster.Common.Entity;
using Briririx.ParkMaster.Common.DataAccess;

namespace Briririx.ParkMaster.Common.Audit
{
	internal class AuditTypeCache : Cache
	{
		private Dictionary<String, int> _Cache = new Dictionary<String, int>();

		/// <summary>
		/// Возвращает Id типа аудита по коду действия (отсутствующий тип добавляется в БД)
		/// </summary>
		public int GetTypeId(String action)
		{
			CheckInit();
			lock (_Cache)
			{
				int id;
				if (_Cache.TryGetValue(action, out id))
					return id;
				AuditType type = new AuditType();
				type.Code = action;
				type.Description = action;
				// The insert runs inside the lock, so two threads asking for the same new code
				// never insert it twice. Other callers wait for the database call to finish.
				using (SA_Dalc dalc = new SA_Dalc())
					id = dalc.AuditTypeInsert(type);
				_Cache.Add(action, id);
				return id;
			}
		}

		/// <summary>
		/// Fill the cache with data from database
		/// </summary>
		protected override void OnCacheInit()
		{
			AuditType[] auditTypes;
			using (SA_Dalc dalc = new SA_Dalc())
				auditTypes = dalc.AuditTypeGetArray();
			lock (_Cache)
			{
				foreach (AuditType type in auditTypes)
					_Cache[type.Code] = type.Id;
			}
		}
	}
}
