using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Module.Utility;
using NCheckTray;
using Xunit;

namespace NCheck.Tests
{
    // Part 008's own non-UI logic: the entry point's application config (written out from the embedded default
    // and kept only while it carries the tray's key). The windows need WPF, which does not run here.
    public class TrayTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp folder, so runs never share files; Dispose deletes
        /// it with everything in it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "Tray_" + Guid.NewGuid().ToString("N"));

        public TrayTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static object CallEntryPoint(string method, params object[] args)
        {
            // CreateConfigurationFile and InitApplicationSetting are private statics on
            // EntryPoint, so they are reached by reflection; a renamed method fails here before
            // Invoke.
            return typeof(EntryPoint).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
        }

        private static Configuration Open(string path)
        {
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        [Fact]
        public void DefaultConfigIsWrittenOutWithTheTraysKey()
        {
            var path = Path.Combine(dir, ConfigurationMetaData.ConfigurationFile);

            Assert.True((bool)CallEntryPoint("CreateConfigurationFile", path));

            var config = Open(path);
            Assert.NotNull(config.AppSettings.Settings[ConfigurationMetaData.TempFolderLocation]);
            // The default config written out carries no connection strings.
            Assert.Empty(config.ConnectionStrings.ConnectionStrings);
        }

        [Fact]
        public void AConfigWithoutTheTraysKeyIsReplacedByTheDefault()
        {
            // InitApplicationSetting works on this fixed file under the common application data,
            // not the test folder, so any existing file is saved first and put back in finally.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation, "OfflineClient");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, ConfigurationMetaData.ConfigurationFile);
            var saved = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"Other\" value=\"1\" /></appSettings></configuration>");

                CallEntryPoint("InitApplicationSetting");

                var config = Open(path);
                Assert.NotNull(config.AppSettings.Settings[ConfigurationMetaData.TempFolderLocation]);
                // The whole file is replaced by the default, so keys the default lacks are
                // dropped.
                Assert.Null(config.AppSettings.Settings["Other"]);
            }
            finally
            {
                if (saved != null)
                {
                    File.WriteAllText(path, saved);
                }
                else
                {
                    File.Delete(path);
                }
            }
        }
    }
}
