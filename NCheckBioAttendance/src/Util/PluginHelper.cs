/*
 * Unplugs from the Neurotec device manager each loaded plugin whose module name is listed in the
 * comma-separated RemovedPlugins setting, and logs each one. An exception is logged and ends the
 * loop early.
 */
using Neurotec.Devices;
using Neurotec.Licensing;
using System.Linq;

namespace NCheckBioAttendance.Util
{
    public class PluginHelper
    {
        public static void RefreshPlugins()
        {
            try
            {
                var pluginToBeRemove = NCheckBioAttendance.Properties.Settings.Default.RemovedPlugins.Split(',');
                foreach (var plugin in NDeviceManager.PluginManager.Plugins)
                {
                    // Names must match exactly, with no trimming, so the setting "A, B" leaves "
                    // B" unmatched.
                    if (!string.IsNullOrEmpty(pluginToBeRemove.FirstOrDefault(x => x.Equals(plugin.Module.PluginName))))
                    {
                        plugin.Unplug();
                        Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogInfoMessage($"Unplugged {plugin.FileName}");
                    }
                }
            }
            catch (System.Exception e) { Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.ControlPanel).LogException(e); }
        }

    }
}
