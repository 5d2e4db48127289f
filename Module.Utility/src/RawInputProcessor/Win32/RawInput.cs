namespace RawInputProcessor.Win32
{
    /// <summary>
    /// Data follows Header directly; the header's device type picks which view of Data holds valid
    /// input.
    /// </summary>
    internal struct RawInput
    {
        public RawInputHeader Header;
        public RawInputProcessor.Win32.RawData Data;
    }
}
