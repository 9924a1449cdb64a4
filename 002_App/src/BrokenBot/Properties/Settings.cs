/*
 * The program's user settings. They are stored per user under the local application-data folder,
 * in a folder named after the assembly's company, and a setting that was never saved reads as its
 * default.
 */
using System.Configuration;

namespace BrokenBot.Properties
{
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings) Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The folder that holds the Logs folder; empty by default, so Logger uses its fallback.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DataFolder
        {
            get { return (string) this["DataFolder"]; }
            set { this["DataFolder"] = value; }
        }
    }
}
