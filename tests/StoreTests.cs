using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using WindowsClientBRARIVEL.Data;
using WindowsClientBRARIVEL.Model;
using WindowsClientBRARIVEL.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsClientBRARIVEL.Tests
{
    /// <summary>
    /// Base of the tests that need the SQLite store: each test gets a new database file, named by
    /// the connection string's |DataDirectory|. .ci/run leaves them out where SQLite has no native
    /// build (Arm).
    /// </summary>
    [Trait("Category", "Store")]
    public abstract class StoreTests
    {
        protected readonly CardScanService Service;

        protected StoreTests()
        {
            var folder = Path.Combine(Path.GetTempPath(), "brarivel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            // The initializer runs once per connection string on its own; a new file needs it again.
            using (var context = new BRARIVELContext())
                context.Database.Initialize(true);
            Service = new CardScanService();
        }

        protected static BRARIVELAppletData NewRead(string surname, CardScanStatus status, params ThirdPartyAppletData[] applets)
        {
            return new BRARIVELAppletData
            {
                Title = "Mr", Initial = surname.Substring(0, 1), Surname = surname, RegNo = "REG-" + surname,
                QRText = "qr-" + surname, CardScanStatus = status, SwipeDateTime = DateTime.UtcNow,
                ThirdPartyAppletsData = new List<ThirdPartyAppletData>(applets)
            };
        }

        /// <summary>
        /// Moves a stored read's creation back by whole days, as if it had been stored then.
        /// </summary>
        protected static void Age(BRARIVELAppletData read, int days)
        {
            using (var context = new BRARIVELContext())
                context.Database.ExecuteSqlCommand("UPDATE DBCardScans SET CreatedDate = @p0 WHERE Id = @p1", DateTime.Now.AddDays(-days), read.Id);
        }

        /// <summary>
        /// Writes an appSetting into the running program's config file, as a user edits it.
        /// </summary>
        protected static void SetSetting(string key, string value)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
