/*
 * Data records for an audit entry (module, user and type ids) and for a text line linked to an
 * entry by AuditId.
 */
using System;

namespace Briririx.ParkMaster.Common.Entity
{
    internal class Audit : ST.DbLongPKCreatedAt
    {
        public int ModuleId;

        public int UserId;

        public int TypeId;
    }

    internal class AuditExtension : ST.DbLongPKCreatedAt
    {
        public long AuditId;
        public int AuditTypeId;
        public String Data = String.Empty;
    }
}
