namespace Module.Utility
{
    /// <summary>
    /// Password Score Table
    /// </summary>
    public enum PasswordScore : int
    {
        /// <summary>
        /// Scores are explicit and ordered, so a higher number means a stronger password.
        /// </summary>
        Blank = 0,
        VeryWeak = 1,
        Weak = 2,
        Medium = 3,
        Strong = 4,
        VeryStrong = 5,

    }
}
