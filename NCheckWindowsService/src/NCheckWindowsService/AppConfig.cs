using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Module.Utility.Util;

namespace NCheckWindowsService
{
    /// <summary>
    /// Points the service's application configuration at its config file in the server config folder, where
    /// it can be written (the program folder cannot). NCheckService calls it at start.
    /// </summary>
    public static class AppConfig
    {
        private const string ConfigName = "NCheckWindowsService.exe.config";

        public static bool RelocateAppConfig()
        {
            try
            {
                var configPath = Path.Combine(ServerUtil.GetServerConfigLocation(), ConfigName);
                if (!File.Exists(configPath))
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("Config file not found: " + configPath);
                    return false;
                }

                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configPath);
                ResetConfigMechanism(configPath);

                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Application config relocated to " + configPath);
                return true;
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Unable to relocate the application config.");
                NLogger.GetLogger(ModuleName.Service).LogException(exception);
                return false;
            }
        }

        private static void ResetConfigMechanism(string configPath)
        {
            FieldInfo initState = typeof(ConfigurationManager).GetField("s_initState", BindingFlags.NonPublic | BindingFlags.Static);
            if (initState != null)
            {
                // .NET Framework: clearing the cached configuration system makes the next read open APP_CONFIG_FILE.
                initState.SetValue(null, 0);

                typeof(ConfigurationManager)
                    .GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, null);

                typeof(ConfigurationManager).Assembly.GetTypes()
                    .First(x => x.FullName == "System.Configuration.ClientConfigPaths")
                    .GetField("s_current", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, null);
            }
            else
            {
                // Mono ignores APP_CONFIG_FILE once started: a client configuration system holding the
                // relocated file takes the place of the current one. System.Web (which EF loads) puts its
                // own in place when its HttpRuntime starts, so that is started first.
                RuntimeHelpers.RunClassConstructor(typeof(System.Web.HttpRuntime).TypeHandle);

                Type clientSystemType = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
                object configSystem = Activator.CreateInstance(clientSystemType, true);

                clientSystemType
                    .GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(configSystem, ConfigurationManager.OpenMappedExeConfiguration(
                        new ExeConfigurationFileMap { ExeConfigFilename = configPath }, ConfigurationUserLevel.None));

                typeof(ConfigurationManager)
                    .GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, configSystem);
            }
        }
    }
}
