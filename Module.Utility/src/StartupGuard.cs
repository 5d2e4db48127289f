/*
 * Internal class that holds a private static flag and an empty static Initialize method.
 */
namespace Module.Utility
{
    internal class StartupGuard
    {
        private static bool initialized;

        internal static void Initialize()
        {
        }
    }
}
