using System;
using System.Configuration;

namespace WindowsClientBRARIVEL.Services
{
    /// <summary>
    /// The settings in the running program's appSettings. The two that the pages choose,
    /// HistoryFilterBy and SelectedCamera, are saved back to that file, so the next start reads
    /// them.
    /// </summary>
    public static class ConfigSettings
    {
        public static string HistoryFilterBy { get => Read("HistoryFilterBy"); set => Save("HistoryFilterBy", value); }
        public static string SelectedCamera { get => Read("SelectedCamera"); set => Save("SelectedCamera", value); }
        public static string SkillSightAPI { get => Read("SkillSightAPI"); }
        public static string SkillSightAPIKey { get => Read("SkillSightAPIKey"); }
        public static string ProxyUri { get => Read("ProxyUri"); }
        public static string ProxyUsername { get => Read("ProxyUsername"); }
        public static string ProxyPassword { get => Read("ProxyPassword"); }
        public static string AppVersion { get => Read("AppVersion"); }
        public static string StationID { get => Read("StationID"); }

        /// <summary>
        /// The file is read anew each time, so a value saved before is what is read.
        /// </summary>
        private static string Read(string key)
        {
            return Open().AppSettings.Settings[key]?.Value;
        }

        private static void Save(string key, string value)
        {
            var config = Open();
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
        }

        private static Configuration Open()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
    }
}
