// Stand-in for the vendor SDK's device plugins (namespace Neurotec.Plugins): only the members the
// project calls. There are no vendor device plugins here, so the plugin list is empty; the list
// of disabled plugin names is kept as given.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Neurotec.Plugins
{
    public enum NPluginState
    {
        Unplugged,
        Plugged,
        Failed
    }

    public sealed class NPluginManager
    {
        private readonly ReadOnlyCollection<NPlugin> plugins = new ReadOnlyCollection<NPlugin>(new List<NPlugin>());
        private readonly Collection<string> disabledPlugins = new Collection<string>();

        internal NPluginManager()
        {
        }

        public ReadOnlyCollection<NPlugin> Plugins
        {
            get { return plugins; }
        }

        public Collection<string> DisabledPlugins
        {
            get { return disabledPlugins; }
        }

        public void Refresh()
        {
        }

        public void PlugAll()
        {
        }

        public void UnplugAll()
        {
        }
    }

    public sealed class NPlugin
    {
        private NPlugin()
        {
        }

        public NPluginState State { get; private set; }

        public NPluginModule Module { get; private set; }

        public string FileName { get; private set; }

        public void Plug()
        {
        }

        public void Unplug()
        {
        }
    }

    public sealed class NPluginModule
    {
        private NPluginModule()
        {
        }

        public string PluginName { get; private set; }
    }
}
