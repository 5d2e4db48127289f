/*
 * Lists the device plugins known to NDeviceManager's plugin manager and lets the user plug or
 * unplug one plugin or all of them. Each action button changes plugin state through the manager
 * and then rebuilds the list. A rebuild refreshes the manager, copies its plugins into a new
 * collection bound to the grid, and saves the names of failed or unplugged plugins to the
 * RemovedPlugins setting. The Load and Unload buttons follow the selected row's state.
 * Button_Click resets settings and plugs or unplugs each plugin by that setting. Errors from the
 * buttons are logged, not shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Util;
using Neurotec.Devices;
using Neurotec.Plugins;
using NPlugin = Neurotec.Plugins.NPlugin;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for PluginManager.xaml
    /// </summary>
    public partial class PluginManager : INotifyPropertyChanged
    {

        /// <summary>
        /// Names of plugins found Failed or Unplugged at the last load; rebuilt from empty on each
        /// load and saved as one comma-joined string.
        /// </summary>
        private readonly List<string> _removedPlugins;
	    private ObservableCollection<NPlugin> _plugins;

        /// <summary>
        /// Replaced whole on each load rather than edited, so the setter's change notice is what
        /// makes bindings pick up the new rows.
        /// </summary>
        public ObservableCollection<NPlugin> Plugins
        {
            get { return _plugins; }
            set
            {
                _plugins = value;
                OnPropertyChanged("Plugins");
            }
        }

        private int _pluginCount;

        public int PluginCount
        {
            get { return _pluginCount; }
            set
            {
                _pluginCount = value;
                OnPropertyChanged("PluginCount");
            }
        }

		public PluginManager()
		{
			_removedPlugins = new List<string>();
			InitializeComponent();
			// Set after InitializeComponent and before LoadPlugins, so the first Plugins and
			// PluginCount notices already reach the bound controls.
			DataContext = this;
			LoadPlugins();
		}

		private void LoadPlugins()
		{
			_removedPlugins.Clear();
			// Refreshed first so the enumeration below reflects plugins added or removed since the
			// last load.
			NDeviceManager.PluginManager.Refresh();
			ObservableCollection<NPlugin> plugins = new ObservableCollection<NPlugin>();

			foreach (NPlugin plugin in NDeviceManager.PluginManager.Plugins)
			{
				plugins.Add(plugin);
				if (plugin.State == NPluginState.Failed || plugin.State == NPluginState.Unplugged)
				{
					_removedPlugins.Add(plugin.Module.PluginName);
				}
			}
			// Example: among plugins A, B and C, with A Failed and C Unplugged, the setting
			// becomes "A,C"; with none removed it becomes an empty string.
			string x = string.Join(",", _removedPlugins.ToArray());
			Settings.Default.RemovedPlugins = x;
			Settings.Default.Save();
			Settings.Default.Reload();
		    Plugins = plugins;
		    PluginCount = plugins.Count;
		}

		/// <summary>
		/// Like LoadPlugins, this sets a new collection on Plugins so the grid and the State
		/// column re-read each row.
		/// </summary>
		private void RefreshPlugins()
		{
			_removedPlugins.Clear();
			NDeviceManager.PluginManager.Refresh();
			ObservableCollection<NPlugin> plugins = new ObservableCollection<NPlugin>();
			foreach (NPlugin plugin in NDeviceManager.PluginManager.Plugins)
			{
				plugins.Add(plugin);
				if (plugin.State == NPluginState.Failed || plugin.State == NPluginState.Unplugged)
				{
					_removedPlugins.Add(plugin.Module.PluginName);
				}
			}
			string x = string.Join(",", _removedPlugins.ToArray());
			Settings.Default.RemovedPlugins = x;
			Settings.Default.Save();
			Settings.Default.Reload();
			// Called with null sender and args, which the handler allows; it runs before Plugins
			// is replaced, so it reads the grid's current selection.
			PluginGrid_OnSelectionChanged(null, null);
			Plugins = plugins;
			PluginCount = plugins.Count;
		}

		private void UnPlugPlugin(NPlugin plugin)
		{
			plugin.Unplug();
		}

		private void PlugPlugin(NPlugin plugin)
		{
			// Drops the name from the manager's disabled list before plugging, so a plugin
			// disabled there is not left listed as disabled once plugged.
			if (NDeviceManager.PluginManager.DisabledPlugins.Contains(plugin.Module.PluginName))
			{
				NDeviceManager.PluginManager.DisabledPlugins.Remove(plugin.Module.PluginName);
			}
			plugin.Plug();
		}

		private void PlugAll()
		{
			// Empties the disabled list first, the same way PlugPlugin does for a single plugin.
			NDeviceManager.PluginManager.DisabledPlugins.Clear();
			NDeviceManager.PluginManager.PlugAll();			
		}

		private void UnPlugAll()
		{
			NDeviceManager.PluginManager.UnplugAll();
		}

		private void OnPropertyChanged(string property)
		{
			// Copied to a local so a handler removed between the null check and the call cannot
			// cause a null invocation.
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(property));
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

        #region Events

        private void ButtonLoadAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PlugAll();
                // The rebuild also rewrites RemovedPlugins, so the saved list follows the new
                // plugin states.
                RefreshPlugins();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }


        private void ButtonUnloadAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UnPlugAll();
                RefreshPlugins();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private void ButtonLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NPlugin plugin = PluginGrid.SelectedItem as NPlugin;
                if (plugin != null)
                {
                    PlugPlugin(plugin);
                    RefreshPlugins();
                }
                
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }


        private void ButtonUnload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NPlugin plugin = PluginGrid.SelectedItem as NPlugin;
                if (plugin != null)
                {
                    UnPlugPlugin(plugin);
                    RefreshPlugins();
                }
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reset returns every setting to its default, so the RemovedPlugins value read
                // next is the default, not the one LoadPlugins saved.
                Settings.Default.Reset();
                string[] removedPlugins = Settings.Default.RemovedPlugins.Split(',');
                foreach (var plugin in NDeviceManager.PluginManager.Plugins)
                {
                    // FirstOrDefault yields null when no entry equals the plugin name, so unlisted
                    // plugins are plugged and listed ones unplugged; with entries "A,C", plugin B
                    // is plugged while A and C are unplugged.
                    if (string.IsNullOrEmpty(removedPlugins.FirstOrDefault(x => x.Equals(plugin.Module.PluginName))))
                        plugin.Plug();
                    else
                        plugin.Unplug();
                }
                RefreshPlugins();
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
        }
        #endregion

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PluginGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A null SelectedItem returns early and leaves both buttons as they were.
                if (PluginGrid == null || PluginGrid.SelectedItem == null)
                    return;
                NPlugin plugin = PluginGrid.SelectedItem as NPlugin;
                if (plugin != null)
                {
                    // Only Plugged enables Unload; every other state, such as Failed or Unplugged,
                    // enables Load instead.
                    if (plugin.State == NPluginState.Plugged)
                    {
                        ButtonUnload.IsEnabled = true;
                        ButtonLoad.IsEnabled   = false;
                    }
                    else
                    {
                        ButtonUnload.IsEnabled = false;
                        ButtonLoad.IsEnabled = true ;
                    }

                }
                else
                {
                    ButtonLoad.IsEnabled   = false;
                    ButtonUnload.IsEnabled = false;
                }

                // e is null when RefreshPlugins calls this directly.
                if (e != null)
                    e.Handled = true;
            }
            catch (Exception exc)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exc);
            }
            
        }
    }
}
