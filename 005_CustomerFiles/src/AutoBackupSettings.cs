using System;
using System.Configuration;

namespace CustomerFiles
{
    /// <summary>
    /// The user settings of the automatic customer database backup. LastBackupTime has no default:
    /// before the first Save there is no stored time, and reading it throws.
    /// </summary>
    public sealed class AutoBackupSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        public DateTime LastBackupTime
        {
            get
            {
                var value = this["LastBackupTime"];
                if (value == null)
                    throw new SettingsPropertyNotFoundException("No backup time is stored.");
                return (DateTime)value;
            }
            set { this["LastBackupTime"] = value; }
        }
    }
}
