namespace Module.Utility.Util
{
    /// <summary>
    /// Available modules in the application
    /// </summary>
    public enum ModuleName : int
    {
        /// <summary>
        /// ControlPanel module name
        /// </summary>
        ControlPanel,

        /// <summary>
        /// TrayApplication name
        /// </summary>
        TrayApplication,

        /// <summary>
        /// Service name
        /// </summary>
        Service,

        /// <summary>
        /// License name
        /// </summary>
        License,

        /// <summary>
        /// The client user import export
        /// </summary>
        ClientUserImportExport,

        /// <summary>
        /// The server user import export
        /// </summary>
        ServerUserImportExport
    }
}
