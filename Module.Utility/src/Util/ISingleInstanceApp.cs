using System;
using System.Collections.Generic;

namespace Module.Utility.Util
{
    /// <summary>
    /// Interface for Single Instance apps communication between the next instance starting up and the main instance.
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// Passes the later instance's command-line arguments to the running instance; the meaning
        /// of the result is up to the implementer.
        /// </summary>
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
