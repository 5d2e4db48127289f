/*
 * Byte-sized arrow directions for buttons, numbered Down 0, Up 1, Left 2, Right 3.
 */
namespace Module.Utility
{
    public enum ButtonArrowType : byte
    {
        Down,
        Up,
        Left,
        Right
    }
}
