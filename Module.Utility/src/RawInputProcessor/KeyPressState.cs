namespace RawInputProcessor
{
    /// <summary>
    /// Up is zero, so a default value means the key is released.
    /// </summary>
    public enum KeyPressState : int
    {
        /// <summary>
        /// Key Is Up
        /// </summary>
        Up,
        /// <summary>
        /// Key Is Down
        /// </summary>
        Down
    }
}
