/*
 * Reads and writes the Windows service's own .config file: app settings for execution mode, HTTPS,
 * statistics logging, locale and database backup, the WCF service entries that hold the admin and
 * web addresses, and the connection string. Every public getter and setter first opens the file
 * through OpenServerConfiguration, which returns null when the file is absent. On null, getters
 * return defaults, SetDbBackupSettings and SetConnectionString return false, and SetLocale,
 * SetNetworkSettings and SetLogStatistics return true without writing. Setters change a
 * Configuration object in memory and persist it with Save, so a later getter opens the file again
 * and sees the written values. Each Get and Set pair shares key names and value formats, so what a
 * setter writes, its getter parses back.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel.Configuration;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;

namespace ServiceUtil
{
    /// <summary>
    /// Static and without fields, so no state is kept between calls and each call opens and parses
    /// the file again.
    /// </summary>
    public static class ServerConfig
    {
        /// <summary>
        /// Returns a Configuration mapped onto the service's config file, or null when the file
        /// does not exist or opening it throws. Callers must null-check the result, and none of
        /// them create the file when it is missing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Configuration OpenServerConfiguration()
        {
            try
            {
                // The service's own config file (the one it reads and watches), so this name must
                // match the one returned by GetConfigFilePath.
                var path = Path.Combine(ServerUtil.GetServerConfigLocation(), "NCheckWindowsService.exe.config");
                if (File.Exists(path))
                {
                    var map = new ExeConfigurationFileMap();
                    map.ExeConfigFilename = path;
                    // Marks the cached appSettings section of this process's own configuration for
                    // re-reading from disk on its next access. The mapped Configuration returned
                    // below is opened from the file on its own, apart from that cache.
                    ConfigurationManager.RefreshSection("appSettings");
                    // ConfigurationUserLevel.None opens the exe-level file alone, with no per-user
                    // roaming or local file layered on top.
                    return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged here and swallowed, so callers see the same null as for
                // a missing file.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Setup and service is currently running from same folder. Reading configuration from default location.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Fills the six ref outputs from the file. They are reset to defaults first, so a missing
        /// file yields Networked mode, an empty host, port 8010, web port 8000, and both flags
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetNetworkSettings(ref ExecutionMode mode, ref string hostName, ref int port,ref bool useHttpsForWeb,ref int webPort,ref bool logStats)
        {
            hostName = string.Empty;
            port = 8010;
            useHttpsForWeb = false;
            mode = ExecutionMode.Networked;
            logStats = false;
            webPort = 8000;
            try
            {
                // A failure partway through leaves the outputs set so far. For example, a missing
                // UseHttpsForWeb key throws after mode was parsed, so mode keeps the file's value
                // and the rest keep their defaults.
                var config = OpenServerConfiguration();
                if (config != null)
                {
                    // ExecutionMode and UseHttpsForWeb are read without a null check, so both keys
                    // must be present. LogStatistics is optional.
                    var executionMode = config.AppSettings.Settings["ExecutionMode"].Value;
                    // Enum.Parse here is case-sensitive and throws on an unknown name such as
                    // "networked", which ends reading with mode still Networked.
                    mode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode), executionMode);

                    // bool.TryParse accepts "True" or "false" in any letter case. Any other text
                    // sets useHttpsForWeb to false rather than failing.
                    bool.TryParse(config.AppSettings.Settings["UseHttpsForWeb"].Value,out useHttpsForWeb);

                    if (config.AppSettings.Settings["LogStatistics"] != null)
                    {
                        bool.TryParse(config.AppSettings.Settings["LogStatistics"].Value, out logStats);
                    }

                    // Addresses are read only in networked mode. In standalone mode hostName, port
                    // and webPort keep their defaults.
                    if (mode == ExecutionMode.Networked)
                    {
                        // The as-cast gives null when the section is absent or of another type.
                        // The loop then throws, and the catch below logs it.
                        var serviceSectionGroup = config.GetSection("system.serviceModel/services") as ServicesSection;

                        foreach (ServiceElement item in serviceSectionGroup.Services)
                        {
                            foreach (System.ServiceModel.Configuration.BaseAddressElement baseAddress in item.Host.BaseAddresses)
                            {
                                // The admin service's address sets the host and port, and the
                                // web hosting service's address ("/web") sets webPort.
                                if (item.Name.Equals("NCheck.Infastructure.Service.LocalAdministratorService"))
                                {
                                    var uri = new Uri(baseAddress.BaseAddress);
                                    hostName = uri.Host;
                                    port = uri.Port;
                                }
                                else if (baseAddress.BaseAddress.EndsWith("/web"))
                                {
                                    // Matched only by the "/web" suffix, so any non-admin service
                                    // whose base address ends that way sets webPort.
                                    // SetNetworkSettings writes that suffix for the web hosting
                                    // service.
                                    var uri = new Uri(baseAddress.BaseAddress);
                                    webPort = uri.Port;
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Logged only. The outputs stay as they were when the failure happened, and the
                // caller gets no error signal.
                NLogger.GetLogger(ModuleName.Service).LogError("Unable to load network configuration");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Replaces the caller's object with a fresh BackupSettings. Returns true only when the
        /// file exists and BackupDatabase parses as true. In every other case, all fields except
        /// BackupEnabled keep the BackupSettings constructor defaults.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool GetDbBackupSettings(ref BackupSettings _backupSettings)
        {
            _backupSettings = new BackupSettings();
            bool enabled = false;
            var config = OpenServerConfiguration();
            if (config != null)
            {
                // Keys are the enum member names from ToString, the same ones SetDbBackupSettings
                // writes.
                var pmd = config.AppSettings.Settings[BackupSettingValues.BackupDatabase.ToString()];
                if (pmd != null)
                {
                    // A missing key, or text other than true or false, leaves enabled false, so
                    // backup counts as off.
                    bool.TryParse(pmd.Value, out enabled);
                }
                if (enabled)
                {
                    _backupSettings.BackupEnabled = true;
                    var day = config.AppSettings.Settings[BackupSettingValues.Day.ToString()];
                    if (day != null)
                    {
                        int i = 6;
                        int.TryParse(day.Value, out i);
                        _backupSettings.Day = i;
                    }

                    var time = config.AppSettings.Settings[BackupSettingValues.TimeSeconds.ToString()];
                    if (time != null)
                    {
                        int i = 0;
                        // int.TryParse assigns its out argument in every case, so text that does
                        // not parse, such as "3600s", stores 0.
                        int.TryParse(time.Value, out i);
                        _backupSettings.TimeInSeconds = i;
                    }

                    var ftp = config.AppSettings.Settings[BackupSettingValues.FtpMode.ToString()];
                    if (ftp != null)
                    {
                        bool i = false;
                        bool.TryParse(ftp.Value, out i);
                        _backupSettings.BackupToFtp = i;
                    }

                    var path = config.AppSettings.Settings[BackupSettingValues.Path.ToString()];
                    if (path != null)
                    {
                        // Path, UserName and Password are copied as raw strings without checks. An
                        // absent key leaves the constructor default.
                        _backupSettings.BackupPath = path.Value;
                    }

                    var uname = config.AppSettings.Settings[BackupSettingValues.UserName.ToString()];
                    if (uname != null)
                    {
                        _backupSettings.Username = uname.Value;
                    }

                    var pwd = config.AppSettings.Settings[BackupSettingValues.Password.ToString()];
                    if (pwd != null)
                    {
                        _backupSettings.Password = pwd.Value;
                    }

                    // Absent optional keys do not change this result; only BackupDatabase decides
                    // it.
                    return true;
                }
                else
                {
                    _backupSettings.BackupEnabled = false;
                    return false;
                }
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Adds or updates the Locale key and saves. Returns false only when an exception occurs. A
        /// missing file writes nothing and still returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetLocale(string value)
        {
            try
            {
                var config = OpenServerConfiguration();

                if (config != null)
                {
                    if (config.AppSettings.Settings["Locale"] == null)
                    {
                        config.AppSettings.Settings.Add("Locale", value);
                    }
                    else
                    {
                        config.AppSettings.Settings["Locale"].Value = value;
                    }

                    // Modified with forceSaveAll set to true writes the configuration back even
                    // where the framework sees no change.
                    config.Save(ConfigurationSaveMode.Modified, true);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the locale in three steps. First comes the stored Locale value as written by
        /// SetLocale, e.g. "de-DE". Next, when the file has no Locale key, the UI culture's IETF
        /// tag. Last, when the file is missing or reading throws, the current culture's name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetLocale()
        {
            try
            {
                var config = OpenServerConfiguration();

                if (config != null)
                {
                    var retVal = config.AppSettings.Settings["Locale"];
                    if (retVal != null)
                    {
                        return retVal.Value;
                    }
                    else
                    {
                        // Return the current thread locale if the 'Locale' is not specified.
                        return System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag;
                    }
                    
                }
            }
            catch (Exception)
            {
            }

            // Reached only when no file was opened or an exception was swallowed above. It uses
            // CurrentCulture, while the missing-key branch uses CurrentUICulture, so the two
            // fallbacks differ when formatting culture and display language differ.
            return System.Globalization.CultureInfo.CurrentCulture.ToString();
        }

        /// <summary>
        /// Writes all seven backup keys, adding any that are missing, then saves once. Returns true
        /// after a successful save. Returns false when the file is missing or anything throws, e.g.
        /// for a null argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetDbBackupSettings(BackupSettings _backupSettings)
        {
            try
            {
                var config = OpenServerConfiguration();

                if (config != null)
                {
                    // Values pass through bool and int ToString, e.g. "True" and "3600", forms
                    // that GetDbBackupSettings parses back unchanged.
                    if (config.AppSettings.Settings[BackupSettingValues.BackupDatabase.ToString()] == null)
                    {
                        config.AppSettings.Settings.Add(BackupSettingValues.BackupDatabase.ToString(), _backupSettings.BackupEnabled.ToString());
                    }
                    else
                    {
                        config.AppSettings.Settings[BackupSettingValues.BackupDatabase.ToString()].Value = _backupSettings.BackupEnabled.ToString();
                    }

                    if (config.AppSettings.Settings[BackupSettingValues.Day.ToString()] == null)
                    {
                        config.AppSettings.Settings.Add(BackupSettingValues.Day.ToString(), _backupSettings.Day.ToString());
                    }
                    else
                    {
                        config.AppSettings.Settings[BackupSettingValues.Day.ToString()].Value = _backupSettings.Day.ToString();
                    }

                    if (config.AppSettings.Settings[BackupSettingValues.TimeSeconds.ToString()] == null)
                    {
                        config.AppSettings.Settings.Add(BackupSettingValues.TimeSeconds.ToString(), _backupSettings.TimeInSeconds.ToString());
                    }
                    else
                    {
                        config.AppSettings.Settings[BackupSettingValues.TimeSeconds.ToString()].Value = _backupSettings.TimeInSeconds.ToString();
                    }

                    if (config.AppSettings.Settings[BackupSettingValues.Path.ToString()] == null)
                    {
                        config.AppSettings.Settings.Add(BackupSettingValues.Path.ToString(), _backupSettings.BackupPath);
                    }
                    else
                    {
                        config.AppSettings.Settings[BackupSettingValues.Path.ToString()].Value = _backupSettings.BackupPath;
                    }

                    if (config.AppSettings.Settings[BackupSettingValues.FtpMode.ToString()] == null)
                    {
                        config.AppSettings.Settings.Add(BackupSettingValues.FtpMode.ToString(), _backupSettings.BackupToFtp.ToString());
                    }
                    else
                    {
                        config.AppSettings.Settings[BackupSettingValues.FtpMode.ToString()].Value = _backupSettings.BackupToFtp.ToString();
                    }

                    if (config.AppSettings.Settings[BackupSettingValues.UserName.ToString()] == null)
                    {
                        config.AppSettings.Settings.Add(BackupSettingValues.UserName.ToString(), _backupSettings.Username);
                    }
                    else
                    {
                        config.AppSettings.Settings[BackupSettingValues.UserName.ToString()].Value = _backupSettings.Username;
                    }

                    if (config.AppSettings.Settings[BackupSettingValues.Password.ToString()] == null)
                    {
                        config.AppSettings.Settings.Add(BackupSettingValues.Password.ToString(), _backupSettings.Password);
                    }
                    else
                    {
                        config.AppSettings.Settings[BackupSettingValues.Password.ToString()].Value = _backupSettings.Password;
                    }
                    
                    // Nothing reaches the file before this line, so an exception while keys are
                    // being set leaves the file untouched.
                    config.Save(ConfigurationSaveMode.Modified, true);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the two mode keys and rebuilds the admin service entry, plus the web hosting
        /// entry in networked mode, then saves. Returns false only on an exception, which is
        /// logged. A missing file returns true without writing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetNetworkSettings(ExecutionMode mode, string hostName, int port, bool useHttpsForWeb, int webPort)
        {
            try
            {
                var config = OpenServerConfiguration();

                if (config != null)
                {
                    // The indexer returns null for an absent key, and this method does not add
                    // keys, so both keys must already exist. A missing one ends in the catch with
                    // nothing saved.
                    config.AppSettings.Settings["ExecutionMode"].Value = mode.ToString();
                    config.AppSettings.Settings["UseHttpsForWeb"].Value = useHttpsForWeb.ToString();
                    
                    // Uses the same as-cast as GetNetworkSettings, which gives null when the
                    // section is missing. RemoveAt then throws, and the catch logs it.
                    var systemModel = config.GetSection("system.serviceModel/services") as ServicesSection;

                    // Each service entry rebuilt below from the arguments is removed first; any
                    // other service entry in the file stays.
                    systemModel.Services.RemoveAt("NCheck.Infastructure.Service.LocalAdministratorService");

                    ServiceElement seCoreServiceRestLib = new ServiceElement { Name = "NCheck.Infastructure.Service.LocalAdministratorService" };

                    // In Standalone mode the LocalWebHostingService entry is neither removed nor
                    // rebuilt, so any existing entry and its "/web" address stay in the file.
                    if (mode == ExecutionMode.Standalone)
                    {
                        // Pipe mode always writes the fixed local pipe address. The hostName
                        // and port arguments are ignored in this mode.
                        seCoreServiceRestLib.BehaviorConfiguration = "NCheckServiceBehavior";
                        ServiceEndpointElement endpoint1 = new ServiceEndpointElement();
                        endpoint1.Address = new Uri("net.pipe://localhost/ncheck/IAdministratorService");
                        endpoint1.Binding = "customBinding";
                        endpoint1.BindingConfiguration = "NCheckPipeBinding";
                        endpoint1.Contract = "NCheck.Core.Services.IAdministratorService";
                        seCoreServiceRestLib.Endpoints.Add(endpoint1);
                        systemModel.Services.Add(seCoreServiceRestLib);

                    }
                    else
                    {
                        // Removed here so the entry built below in either branch takes its place,
                        // rather than sitting beside an old element with the same name.
                        systemModel.Services.RemoveAt("NCheck.Infastructure.Service.LocalWebHostingService");
                        // GetNetworkSettings reads host and port back from this address through
                        // Uri. The string NetworkUtil builds must therefore parse as a URI that
                        // carries them.
                        seCoreServiceRestLib.Host.BaseAddresses.Add(new BaseAddressElement { BaseAddress = NetworkUtil.CreateBaseAddressHttps(typeof(IAdministratorService).Name, hostName, port) });
                        // "NCheckServiceBehavior", "Json", "rest", "web" and "WebRestBinding" name
                        // behavior and binding entries that must already exist in the same file.
                        // WCF fails at host start if one of them is missing.
                        seCoreServiceRestLib.BehaviorConfiguration = "NCheckServiceBehavior";
                        ServiceEndpointElement Endpoint1 = new ServiceEndpointElement();
                        Endpoint1.BehaviorConfiguration = "Json";
                        Endpoint1.Binding = "webHttpBinding";
                        
                        Endpoint1.BindingConfiguration = "rest";
                        Endpoint1.Contract = "NCheck.Core.Services.IAdministratorService";
                        seCoreServiceRestLib.Endpoints.Add(Endpoint1);
                        systemModel.Services.Add(seCoreServiceRestLib);

                        // The web address scheme depends on useHttpsForWeb. Both forms end in
                        // "/web", the suffix GetNetworkSettings matches to find webPort.
                        if (useHttpsForWeb)
                        {
                            ServiceElement seCoreServiceWebLib = new ServiceElement { Name = "NCheck.Infastructure.Service.LocalWebHostingService" };
                            seCoreServiceWebLib.BehaviorConfiguration = "NCheckServiceBehavior";
                            seCoreServiceWebLib.Host.BaseAddresses.Add(new BaseAddressElement { BaseAddress = string.Format("https://{0}:{1}/web",hostName , port, "/web") });
                            ServiceEndpointElement endLib = new ServiceEndpointElement();
                            endLib.BehaviorConfiguration = "Json";
                            endLib.Binding = "webHttpBinding";
                            
                            endLib.BindingConfiguration = "web";
                            endLib.Contract = "NCheck.Core.Services.IWebHostingService";
                            seCoreServiceWebLib.Endpoints.Add(endLib);
                            systemModel.Services.Add(seCoreServiceWebLib);
                        }
                        else
                        {
                            ServiceElement seCoreServiceWebLib = new ServiceElement { Name = "NCheck.Infastructure.Service.LocalWebHostingService" };
                            seCoreServiceWebLib.BehaviorConfiguration = "NCheckServiceBehavior";
                            seCoreServiceWebLib.Host.BaseAddresses.Add(new BaseAddressElement { BaseAddress = string.Format("http://{0}:{1}/web", hostName, webPort, "/web") });
                            ServiceEndpointElement endLib = new ServiceEndpointElement();
                            endLib.BehaviorConfiguration = "Json";
                            endLib.Binding = "webHttpBinding";
                            endLib.BindingConfiguration = "WebRestBinding";
                            endLib.Contract = "NCheck.Core.Services.IWebHostingService";
                            seCoreServiceWebLib.Endpoints.Add(endLib);
                            systemModel.Services.Add(seCoreServiceWebLib);
                        }
                    }

                    // Saved without forceSaveAll, unlike the app-setting setters, so only modified
                    // properties are written.
                    config.Save(ConfigurationSaveMode.Modified);
                }
            }
            catch (Exception ex)
            {
                // Logged, then false is returned. Save is the last step, so a failure before it
                // leaves the file as it was.
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds or updates the optional LogStatistics key that GetNetworkSettings reads into
        /// logStats. Like SetLocale, it returns false only on an exception and true when no file
        /// exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetLogStatistics(bool enable)
        {
            try
            {
                var config = OpenServerConfiguration();

                if (config != null)
                {
                    if (config.AppSettings.Settings["LogStatistics"] == null)
                    {
                        config.AppSettings.Settings.Add("LogStatistics", enable.ToString());
                    }
                    else
                    {
                        config.AppSettings.Settings["LogStatistics"].Value = enable.ToString();
                    }

                    config.Save(ConfigurationSaveMode.Modified, true);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first connection string in the opened configuration. Returns an empty string
        /// when the file is missing, the collection is empty, or reading throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetConnectionString()
        {
            string retVal = string.Empty;

            try
            {
                var config = OpenServerConfiguration();

                if (config != null)
                {
                    // The entry is picked by position, not by name, so the result depends on
                    // order. SetConnectionString leaves a single entry here.
                    var collection = config.ConnectionStrings.ConnectionStrings;
                    if (collection.Count > 0)
                    {
                        retVal = collection[0].ConnectionString;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Unable to read connection string values.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);

                retVal = string.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// Replaces all connection strings with one entry under the given name and saves. Returns
        /// true after saving. Returns false when the file is missing or on any logged exception,
        /// including a null name at the comparison below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetConnectionString(string connectionString, string name)
        {
            try
            {
                var config = OpenServerConfiguration();

                if (config != null)
                {
                    // Clearing first makes the new entry the only one in this collection, so
                    // GetConnectionString finds it at index 0.
                    config.ConnectionStrings.ConnectionStrings.Clear();
                    var connectionStringSettings = new ConnectionStringSettings()
                    {
                        ConnectionString = connectionString,
                        Name = name,
                    };

                    if (name.Equals("CoreDbEntities"))
                    {
                        connectionStringSettings.ProviderName = "System.Data.SQLite";
                    }
                    else
                    {
                        connectionStringSettings.ProviderName = "System.Data.SQLite";
                    }

                    config.ConnectionStrings.ConnectionStrings.Add(connectionStringSettings);
                    // A save failure throws into the catch below, which logs it and leads to
                    // false.
                    config.Save(ConfigurationSaveMode.Modified);
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Unable to modify the connection string values.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Builds the path without checking that the file exists, unlike OpenServerConfiguration.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetConfigFilePath()
        {
            // This is the path of the service's ".config" file. It is the same path that
            // OpenServerConfiguration maps.
            return Path.Combine(ServerUtil.GetServerConfigLocation(), "NCheckWindowsService.exe.config");
        }
    }
}
