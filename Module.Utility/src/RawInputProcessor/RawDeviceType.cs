namespace RawInputProcessor
{
    /// <summary>
    /// Indicates device type
    /// </summary>
    public enum RawDeviceType : int
    {
        /// <summary>
        /// The mouse.
        /// </summary>
        Mouse,

        /// <summary>
        /// The keyboard.
        /// </summary>
        Keyboard,

        /// <summary>
        /// The HID.
        /// </summary>
        Hid,

        /// <summary>
        /// The serial.
        /// </summary>
        Serial
    }
}
