namespace Module.Utility.Util
{
    /// <summary>
    /// File names of the helper programs started by <see cref="ExecutionUtil"/>.
    /// </summary>
    public static class UtilLibrary
    {
        /// <summary>
        /// The licence manager, started elevated with an ExecutionFlag argument.
        /// </summary>
        public const string CEXE = "LicenseManager.exe";
    }
}
