// Stand-in for the vendor SDK's device manager (Neurotec.Devices.NDeviceManager): only the members
// the project calls. There are no vendor device drivers here, so it never finds a device: its
// device list stays empty (CollectionChanged is never raised) and its plugin manager has no
// plugins.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Neurotec.Plugins;

namespace Neurotec.Devices
{
    public sealed class NDeviceManager
    {
        private static readonly NPluginManager pluginManager = new NPluginManager();
        private readonly DeviceCollection devices = new DeviceCollection();

        public static NPluginManager PluginManager
        {
            get { return pluginManager; }
        }

        public NDeviceType DeviceTypes { get; set; }

        public bool AutoPlug { get; set; }

        public DeviceCollection Devices
        {
            get { return devices; }
        }

        /// <summary>Looks for devices; none are found.</summary>
        public void Initialize()
        {
        }

        public sealed class DeviceCollection : ReadOnlyObservableCollection<NDevice>
        {
            internal DeviceCollection()
                : base(new ObservableCollection<NDevice>())
            {
            }

            public new event NotifyCollectionChangedEventHandler CollectionChanged
            {
                add { base.CollectionChanged += value; }
                remove { base.CollectionChanged -= value; }
            }
        }
    }
}
