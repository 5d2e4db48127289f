// Stand-in for the module initialiser of the string hiding that Module.Utility's ImageResources calls
// (ModuleInitializer.Initialize()). It does nothing.
namespace Module.Utility.Resources
{
    public static class ModuleInitializer
    {
        public static void Initialize()
        {
        }
    }
}
