namespace Module.Utility.Util
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Logger class for storing logs in uCheckClient and 
    /// uCheckPresenterService modules.
    /// Place log files in different folders, create log appenders etc.
    /// </summary>
    public static class NLogger
    {
        /// <summary>
        /// Dictionary to hold the Module name string as key
        /// and <see cref="NCheckLogger"/> as the value. This 
        /// ensures only one object of <see cref="NCheckLogger"/>
        /// is created per module. 
        /// This throw out multiple object creation and corruption
        /// of log files.
        /// </summary>
        private static Dictionary<ModuleName, NCheckLogger> moduleLoggers =
            new Dictionary<ModuleName, NCheckLogger>();

        /// <summary>
        /// A static object to enable thread safety 
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Gets the corresponding <see cref="NCheckLogger"/> for the
        /// specified module.
        /// </summary>
        /// <param name="module">The module name or client type</param>
        /// <returns>
        /// The corresponding <see cref="NCheckLogger"/> 
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NCheckLogger GetLogger(ModuleName module)
        {
            try
            {
                lock (lockObj)
                {
                    if (!moduleLoggers.ContainsKey(module))
                    {
                        NCheckLogger newLogger = new NCheckLogger(module);
                        moduleLoggers.Add(module, newLogger);
                    }

                    return moduleLoggers[module];
                }
            }
            catch (Exception)
            {
                // Do Nothing
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="NCheckLogger"/> of the <see cref="ModuleName.ControlPanel"/> module,
        /// for callers that name no module.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NCheckLogger GetLogger()
        {
            return GetLogger(ModuleName.ControlPanel);
        }

        /// <summary>
        /// Creates the logger used by the HID scanner settings ahead of their first message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeHhidsimLogger()
        {
            GetLogger();
        }

        /// <summary>
        /// Gets the path of the log file location.
        /// </summary>
        /// <returns>
        /// The absolute path of the log file
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LogFileLocation()
        {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ConfigurationMetaData.TempFolderLocation), "Logs");
        }
    }
}
