/*
 * Prepares a machine-wide configuration file and then hands control to a single-instance launcher.
 * Main first runs InitApplicationSetting, which picks a folder under the common application data
 * directory, creates it with added Everyone Modify rights when missing, writes the embedded
 * configuration resource there if no usable file exists, and points the AppDomain's configuration
 * at that file. Only after that does Main attach an unhandled-exception logger and start
 * SingleInstanceManager. Failures on this path are caught and logged rather than rethrown.
 */
using Module.Utility;
using Module.Utility.Util;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows;

namespace NCheckTray
{
    public class EntryPoint
    {
        /// <summary>
        /// Main application method
        /// </summary>
        [STAThread]
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void Main(string[] args)
        {
            // Exceptions that escape the launcher end up here and are only logged, after which
            // Main returns and the process exits.
            try
            {
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // This call comes first so the redirected configuration file is in place before
                // the launcher or the WPF application starts.
                InitApplicationSetting();
                currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainOnUnhandledException);
                SingleInstanceManager manager = new SingleInstanceManager();
                // Blocks for the life of the first instance; in a second launch this returns once
                // its arguments have been passed to the running instance.
                manager.Run(args);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Took reference of exception");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Only logs the message; the exception is not marked handled, so the runtime still ends
        /// the process afterwards.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            Exception ex = (Exception)unhandledExceptionEventArgs.ExceptionObject;
            NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Got a unhandled exception" + ex.Message);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void InitApplicationSetting()
        {
            try
            {
                // The base path is the machine-wide application data folder joined with
                // ConfigurationMetaData.TempFolderLocation, and an existing OfflineClient
                // sub-folder beneath it is preferred.
                string configurationTempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                  ConfigurationMetaData.TempFolderLocation);

                string subFolderPath = Path.Combine(configurationTempPath, "OfflineClient");
                if (Directory.Exists(subFolderPath))
                {
                    configurationTempPath = subFolderPath;
                }
                else
                {
                    try
                    {
                        // The parent is created only when missing, and only then gets its Everyone
                        // Modify rule; an existing parent keeps its current permissions.
                        if (!Directory.Exists(configurationTempPath))
                        {
                            DirectoryInfo parentFolder = Directory.CreateDirectory(configurationTempPath);
                            var securityIdentifierD = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                            var directorySecurityF = parentFolder.GetAccessControl();
                            var rule = new System.Security.AccessControl.FileSystemAccessRule(securityIdentifierD, System.Security.AccessControl.FileSystemRights.Modify, System.Security.AccessControl.AccessControlType.Allow);
                            directorySecurityF.ModifyAccessRule(System.Security.AccessControl.AccessControlModification.Add, rule, out var b);
                            parentFolder.SetAccessControl(directorySecurityF);
                        }

                        DirectoryInfo dir = Directory.CreateDirectory(subFolderPath);
                        var securityIdentifier = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                        var directorySecurity = dir.GetAccessControl();
                        // Container and object inheritance with InheritOnly gives Everyone Modify
                        // on files and folders created inside OfflineClient, not on the folder
                        // entry itself.
                        var rule1 = new System.Security.AccessControl.FileSystemAccessRule(securityIdentifier,System.Security.AccessControl.FileSystemRights.Modify,System.Security.AccessControl.InheritanceFlags.ObjectInherit | System.Security.AccessControl.InheritanceFlags.ContainerInherit,System.Security.AccessControl.PropagationFlags.InheritOnly, System.Security.AccessControl.AccessControlType.Allow);
                        directorySecurity.ModifyAccessRule(System.Security.AccessControl.AccessControlModification.Add, rule1, out var b1);
                        dir.SetAccessControl(directorySecurity);
                        // Reached only when creation succeeded; if anything above throws, the path
                        // stays on the parent folder and the configuration file goes there
                        // instead.
                        configurationTempPath = subFolderPath;
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.TrayApplication).LogError("Unable to create temp folder");
                        NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
                    }
                }
                string configurationPath = Path.Combine(configurationTempPath, ConfigurationMetaData.ConfigurationFile);

                if (!File.Exists(configurationPath))
                {
                    CreateConfigurationFile(configurationPath);
                }
                else
                {
                    var configMap = new ExeConfigurationFileMap();
                    configMap.ExeConfigFilename = configurationPath;
                    Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
                    // A file without the TempFolderLocation key in appSettings is treated as
                    // unusable, so it is deleted before being rewritten from the embedded
                    // resource, since CreateConfigurationFile opens with CreateNew.
                    KeyValueConfigurationElement Element = configuration.AppSettings.Settings[ConfigurationMetaData.TempFolderLocation];
                    if (Element == null)
                    {
                        File.Delete(configurationPath);
                        CreateConfigurationFile(configurationPath);
                    }
                }
                // Redirects this AppDomain's application configuration to the chosen file, whether
                // it was just written or already present.
                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configurationPath);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Took reference of exception");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Copies the embedded resource byte for byte into a new file, returning true on success
        /// and false after logging any failure.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static bool CreateConfigurationFile(string configurationPath)
        {
            try
            {
                // GetManifestResourceStream returns null when the resource name is not found, so
                // the first Read then throws and the method returns false.
                var manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly()
                                            .GetManifestResourceStream("NCheckTray.Application.Configuration.config");

                // CreateNew throws if the file already exists, which is why the caller deletes an
                // old file first.
                var fileStream = new FileStream(configurationPath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite);
                var buffer = new byte[1024];
                int bytesTakenCount;
                do
                {
                    // Read returns 0 only at end of stream, which ends the loop; a partial read
                    // such as 300 bytes writes just those 300.
                    bytesTakenCount = manifestResourceStream.Read(buffer, 0, 1024);
                    if (bytesTakenCount > 0)
                    {
                        fileStream.Write(buffer, 0, bytesTakenCount);
                    }
                } while (bytesTakenCount > 0);
                fileStream.Close();
                manifestResourceStream.Close();
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("unable to create configuration file");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
                return false;
            }
        }
    }
}
