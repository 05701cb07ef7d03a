using System.Configuration;

namespace FlashAnzan_Competition.Properties
{
    /// <summary>
    /// アプリケーション設定。App.config の applicationSettings で切り替える
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// True writes the splash screen's log to RecInfo.txt.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool OutputLog
        {
            get { return (bool)this["OutputLog"]; }
        }
    }
}
