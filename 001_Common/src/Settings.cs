/*
 * Keeps one process-wide Settings object, whose string-keyed lookup each subclass defines, in a
 * static settable property.
 */
using Microsoft.Win32;


namespace Briririx.ParkMaster.Common.Auxiliary
{
    public abstract class Settings
    {
        public abstract string this[string key] { get; }
    }

    public sealed class ConfigManager
    {
        /// <summary>
        /// Null until assigned, so earlier reads of AppSettings return null.
        /// </summary>
        static Settings _AppSettings;
        public static Settings AppSettings
        {
            set
            {
                _AppSettings = value;
            }

            get
            {
                return _AppSettings;
            }
        }

        private ConfigManager()
        {
        }
    }
}
