using System;
using System.Reflection;

namespace NCheck.Core
{
    /// <summary>
    /// Provides the version of the core assembly.
    /// </summary>
    public class CoreVersion
    {
        /// <summary>
        /// Gets the version of the executing assembly.
        /// </summary>
        public static Version GetVersion()
        {
            // GetExecutingAssembly is the assembly holding this code, NCheck.Core, not the calling
            // application.
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
