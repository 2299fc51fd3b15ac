/*
 * Database record of a program module that adds a packed long version, a setup date and an active
 * flag to Id, ChangedAt, Code and Description. RealVersion converts between the long and
 * System.Version through Util, and DescriptionFull builds a readable line from these fields.
 */
using System;
using System.Diagnostics;
using Briririx.ParkMaster.Common.Auxiliary;

namespace Briririx.ParkMaster.Common.Entity
{
    [Serializable]
    [DebuggerDisplay("Id={Id}, Code={Code}, VersionInfo={VersionInfo}, ChangedAt = {ChangedAt}, Description={Description}")]
    internal class ModuleInfo : ST.DbCodeDesc
    {
        public long VersionInfo;

        public Version RealVersion
        {
            get
            {
              // Zero means no version is stored, so an empty Version (0.0) is returned without
              // unpacking.
              if (0 == VersionInfo) return new Version();
              Version result = Util.Int2Version(VersionInfo);
              return result;
            }
            set
            {
              if (value == null) throw new ArgumentNullException("value");
              VersionInfo = Util.VersionToLong(value);
            }
        }

        public string UniqueId
        {
            [DebuggerStepThrough]
            get
            {
                return Code;
            }
        }

        public override string DescriptionFull
        {
            get
            {
                // The setup date part is left out when its year is below CommonConst.YearMin, so
                // an unset NO_DATE value does not appear in the text.
                string result = base.DescriptionFull + ", Версия=\""
                    + RealVersion +
                    (SetupDate.Year < CommonConst.YearMin ? null :
                    "\", Дата установки=\"" + SetupDate)
                    + "\", Активен=\""
                    + (Active ? "Да" : "Нет")
                    + "\"";
                return result;
            }
        }

        public DateTime SetupDate = Sydevia.ParkMaster.Common.Compat.Util.NO_DATE;

        public bool Active = true;
    }
}
