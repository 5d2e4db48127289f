namespace Module.Utility.Util
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Layout;
    using log4net.Repository.Hierarchy;
    using System.Security.AccessControl;
    using System.Security.Principal;

    /// <summary>
    /// Logger class for storing logs in uCheckClient and 
    /// uCheckPresenterService modules.
    /// </summary>
    public class NCheckLogger
    {
        /// <summary>
        /// The <see cref="ILog"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Required for proper markup")]
        private readonly ILog log4netLogger;

        /// <summary>
        /// Holds the complete log file name along with absolute path
        /// </summary>
        public string LogFileName;

        /// <summary>
        /// Initializes a new instance of the <see cref="NCheckLogger"/> class.
        /// Configures the logging from code. Gets the 
        /// <see cref="ILog"/> logger from <see cref="LogManager"/>.
        /// </summary>
        /// <param name="module">The client name.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckLogger(ModuleName module)
        {
            try
            {
                string loggerName = GetLoggerName(module);
                string repositoryName = loggerName + "Repository";

                // PatternLayout which defines the log data string.
                PatternLayout patternLayout = new PatternLayout
                {
                    ConversionPattern = "%date [%thread] %-12level [%-10logger] - %message%newline"
                };
                patternLayout.ActivateOptions();

                // Hierarchy creates a logger heirarchy.
                Hierarchy hierarchy = (Hierarchy)LogManager.CreateRepository(repositoryName);

                // Turn off the additive property on the root logger, so it doesn't double log.
                hierarchy.Root.Additivity = false;

                RollingFileAppender roller = new RollingFileAppender
                {
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Composite,
                    MaxSizeRollBackups = 5,
                    MaximumFileSize = "512KB",
                    LockingModel = new FileAppender.MinimalLock(),
                    PreserveLogFileNameExtension = true, // Keeps the extension at the end of the file after date.
                    StaticLogFileName = true
                };

                roller.Layout = patternLayout;
                LogFileName = PathToLog(module);
                roller.File = LogFileName;
                roller.ActivateOptions();
                hierarchy.Root.AddAppender(roller);

                hierarchy.Configured = true;
                this.log4netLogger = LogManager.GetLogger(repositoryName, loggerName);
            }
            catch (Exception)
            {
                // Do Nothing
            }
        }

        /// <summary>
        /// Gets the path of the log file.
        /// Stores the log file in the "Logs" folder below the
        /// application's folder in the common application data,
        /// named "LoggerName_Log.txt".
        /// </summary>
        /// <param name="module">The <see cref="ModuleName"/>.</param>
        /// <returns>The localtion of the log file</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string PathToLog(ModuleName module)
        {
            string fileName = GetLoggerName(module);

            fileName += "_Log.txt";

            string parentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation);
            string directoryName = Path.Combine(parentPath, "Logs");
            string fullPath = Path.Combine(directoryName, fileName);

            if (!Directory.Exists(parentPath))
            {
                DirectoryInfo parentDirectoryInfo = Directory.CreateDirectory(parentPath);
                try
                {
                    DirectorySecurity parentDirSecurity = parentDirectoryInfo.GetAccessControl();
                    parentDirSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.ReadAndExecute | FileSystemRights.CreateFiles | FileSystemRights.CreateDirectories, InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                    parentDirectoryInfo.SetAccessControl(parentDirSecurity);
                }
                catch (PlatformNotSupportedException)
                {
                    // No access control lists on this platform (Mono): the folder keeps its default rights.
                }
            }

            if (!Directory.Exists(directoryName))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(directoryName);
                try
                {
                    DirectorySecurity security = directoryInfo.GetAccessControl();
                    security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.ReadAndExecute | FileSystemRights.CreateFiles | FileSystemRights.CreateDirectories, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                    directoryInfo.SetAccessControl(security);
                }
                catch (PlatformNotSupportedException)
                {
                    // No access control lists on this platform (Mono): the folder keeps its default rights.
                }
            }

            return fullPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetLoggerName(ModuleName module)
        {
            string loggerString = "AcceesLogger";

            if (module == ModuleName.Service)
            {
                loggerString = "ServiceLogger";
            }
            else if (module == ModuleName.TrayApplication)
            {
                loggerString = "TrayLogger";
            }
            else if (module == ModuleName.License)
            {
                loggerString = "LicenseLogger";
            }
            else if (module == ModuleName.ClientUserImportExport)
            {
                loggerString = "ClientExportImportLogger";
            }
            else if (module == ModuleName.ServerUserImportExport)
            {
                loggerString = "ServerExportImportLogger";
            }

            return loggerString;
        }

        /// <summary>
        /// Logs the <see cref="Exception"/> as error.
        /// </summary>
        /// <param name="exception">The <see cref="Exception"/> object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogException(Exception exception)
        {
            if (this.log4netLogger != null && this.log4netLogger.IsErrorEnabled)
            {
                this.log4netLogger.Error(string.Format(CultureInfo.InvariantCulture, "{0}", exception.Message), exception);
            }
        }

        /// <summary>
        /// Logs the <see cref="Exception"/> as error.
        /// </summary>
        /// <param name="message">The log message.</param>
        /// <param name="exception">The <see cref="Exception"/> object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string message, Exception exception)
        {
            if (this.log4netLogger != null && this.log4netLogger.IsErrorEnabled)
            {
                this.log4netLogger.Error(string.Format(CultureInfo.InvariantCulture, "{0}", message));
                this.log4netLogger.Error(string.Format(CultureInfo.InvariantCulture, "{0}", exception.Message), exception);
            }
        }

        /// <summary>
        /// Logs the <paramref name="message"/> as error.
        /// </summary>
        /// <param name="message">The log message.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string message)
        {
            if (this.log4netLogger != null && this.log4netLogger.IsErrorEnabled)
            {
                this.log4netLogger.Error(string.Format(CultureInfo.InvariantCulture, "{0}", message));
            }
        }

        /// <summary>
        /// Logs the <paramref name="message"/> as warning.
        /// </summary>
        /// <param name="message">The log message.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogWarningMessage(string message)
        {
            if (this.log4netLogger != null && this.log4netLogger.IsWarnEnabled)
            {
                this.log4netLogger.Warn(string.Format(CultureInfo.InvariantCulture, "{0}", message));
            }
        }

        /// <summary>
        /// Logs the <paramref name="message"/> as info.
        /// </summary>
        /// <param name="message">The log message.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogInfoMessage(string message)
        {
            if (this.log4netLogger != null)
            {
                this.log4netLogger.Info(string.Format(CultureInfo.InvariantCulture, "{0}", message));
            }
        }
    }
}
