/*
 * Lookup record that pairs an audit type's integer Id from ST.DbPrimaryKey with its Code and
 * Description, which both default to empty.
 */
using System;
using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.Entity
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("Id={Id}, Code={Code}, Description={Description}")]
    internal class AuditType : ST.DbPrimaryKey
    {
        public string Code = String.Empty;

        public string Description = String.Empty;
    }
}
