/*
 * Integer window kinds, numbered User 0, Device 1, Policy 2 and UserGroup 3.
 */
namespace Module.Utility
{
    public enum WindowType : int
    {
        User,
        Device,
        Policy,
        UserGroup
    }
}
