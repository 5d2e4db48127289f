/*
 * Shows one of several lists (devices, employees, policies or user groups) in a shared grid,
 * picked by the window type given to the constructor. The constructor builds and loads the grid,
 * sets a localized title, collapses menu items not offered for that list and puts the grid in the
 * content panel. Double-clicking a row passes that row's object to the callback the caller
 * assigned, then closes the window, so the caller uses the form to pick an item. The Edit and Add
 * menus can open a device dialog over this window and reload the grid once it is unloaded. Errors
 * are logged, and the menu and double-click handlers also show them in a message box.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheckBioAttendance.GUI.Controls;
using NCheckBioAttendance.Shared;
using System;
using System.Windows;
using System.Windows.Input;

namespace NCheckBioAttendance.GUI.Forms
{
    public partial class CommonForm : MetroWindow
    {
        /// <summary>
        /// The picked row arrives typed as object, so the receiver must cast it back to the type
        /// its list holds.
        /// </summary>
        public delegate void SetParameterValueDelegate(object commonObject);
        /// <summary>
        /// Set once at construction; it decides which grid SetWindow builds and which branch each
        /// menu handler takes.
        /// </summary>
        private readonly WindowType _windowType;
        /// <summary>
        /// Stays null when the window type matches no case in SetWindow or building the grid
        /// throws.
        /// </summary>
        private DataGridBase _grid;
        /// <summary>
        /// The caller assigns this before a row can be double-clicked, because
        /// GridOnMouseDoubleClick invokes it directly with the chosen object.
        /// </summary>
        public SetParameterValueDelegate SetParameterValueCallback;

        public CommonForm(WindowType type)
        {
            InitializeComponent();
            _windowType = type;
            // InitializeComponent must run first because SetWindow uses the XAML elements AddMenu,
            // EditMenu and ContentPanel.
            SetWindow();

            // When the window closes, WindowOnClosed re-enables the owner window.
            Closed += WindowOnClosed;
        }

        private void WindowOnClosed(object sender, EventArgs e)
        {
            // A window opened without an owner skips the re-enable.
            if (Owner != null)
                Owner.IsEnabled = true;
            Close();
        }
        private void SetWindow()
        {
            try
            {
                // Each case picks the column set and list type, builds and loads the grid, sets
                // the localized title and collapses menu items not offered for that list.
                switch (_windowType)
                {
                    case WindowType.Device:
                        var colDevice = GridColumnsSetting.GetDeviceListColumns();
                        _grid = new DataGridBase(colDevice, null, ListViewType.Device);
                        _grid.LoadData();
                        Title = Module.Utility.Resources.Resources.Devices;
                        AddMenu.Visibility = Visibility.Collapsed;
                        break;
                    
                    case WindowType.User:
                        var colUser = GridColumnsSetting.GetUserListColumns();
                        _grid = new DataGridBase(colUser, null);
                        _grid.LoadData();
                        Title = Module.Utility.Resources.Resources.Employees;

                        break;
                    
                    case WindowType.Policy:
                        var colPolicy = GridColumnsSetting.GetPolicyListColumns();
                        _grid = new DataGridBase(colPolicy, null, ListViewType.Policies);
                        _grid.LoadData();
                        AddMenu.Visibility = Visibility.Collapsed;
                        // Both menu items are hidden for policies, so no Add or Edit action can be
                        // reached from this list.
                        EditMenu.Visibility = Visibility.Collapsed;
                        Title = Module.Utility.Resources.Resources.Policies;
                        break;

                    case WindowType.UserGroup:
                        var colGroup = GridColumnsSetting.GetUserGroupColumns();
                        _grid = new DataGridBase(colGroup, null, ListViewType.UserGroups);
                        AddMenu.Visibility = Visibility.Collapsed;
                        _grid.LoadData();
                        Title = Module.Utility.Resources.Resources.Groups;
                        break;
                }

                // If no case matched, or a step above threw first, no grid is hooked up or shown.
                if (_grid != null)
                {
                    // The double-click handler is attached to the inner list view, which is what
                    // lets the caller use this window as a picker.
                    _grid.BaseListView.MouseDoubleClick += GridOnMouseDoubleClick;                    
                    ContentPanel.Children.Add(_grid);
                }
            }
            catch (Exception ex)
            {
                // Build failures are only logged, so the window still opens, possibly with an
                // empty content panel.
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }            
        }

        private async void GridOnMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            try
            {                
                if (mouseButtonEventArgs.OriginalSource == null) return;
                // ContainerFromElement walks up from the clicked element to the ListViewItem
                // holding it; a click on a header or on empty space gives null.
                var container = System.Windows.Controls.ItemsControl.ContainerFromElement((System.Windows.Controls.ListView)sender, mouseButtonEventArgs.OriginalSource as DependencyObject) as System.Windows.Controls.ListViewItem;

                if (container != null)
                {
                    // The checks compare exact runtime types, so an object of a derived type
                    // matches no branch and no callback fires; the branches differ only in the
                    // cast.
                    if (container.Content.GetType() == typeof(User))
                    {
                        var userC = (User)container.Content;
                        SetParameterValueCallback(userC);
                    }
                    else if (container.Content.GetType() == typeof(ActiveUserView))
                    {
                        var userC = (ActiveUserView)container.Content;
                        SetParameterValueCallback(userC);
                    }
                    else if (container.Content.GetType() == typeof(IdPolicy))
                    {
                        var policyC = (IdPolicy)container.Content;
                        SetParameterValueCallback(policyC);
                    }
                    else if (container.Content.GetType() == typeof(UserGroup))
                    {
                        var groupC = (UserGroup)container.Content;
                        SetParameterValueCallback(groupC);
                    }
                    else if (container.Content.GetType() == typeof(Device))
                    {
                        var devC = (Device)container.Content;
                        SetParameterValueCallback(devC);
                    }
                }
                // The window closes whether or not a row was hit, so a double-click on empty space
                // closes the window without calling the callback.
                Close();
            }
            catch (Exception exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
                // On failure the window stays open and shows a localized error message.
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }
        /// <summary>
        /// Handles DeviceForm's CloseDialog event; the sender is the dialog itself, which is then
        /// hidden from this window.
        /// </summary>
        private async void CloseCustomDialog(object sender, RoutedEventArgs e)
        {            
            try
            {
                var dialog = (BaseMetroDialog)sender;
                var parent = this;
                await DialogManager.HideMetroDialogAsync(parent, dialog);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
        private async void MenuEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the Device and User window types have edit actions; for other types the
                // click does nothing.
                switch (_windowType)
                {
                    case WindowType.Device:
                        // With no row selected the click does nothing.
                        if (_grid.BaseListView.SelectedItem != null)
                        {
                            var device = (Device)_grid.BaseListView.SelectedItem;
                            var deviceForm = new DeviceForm();
                            deviceForm.CloseDialog += CloseCustomDialog;
                            deviceForm.LoadEditMode(device);

                            var dialog = (BaseMetroDialog)deviceForm;
                            var dialogParent = this;
                            // The dialog is shown over this window, and the next step waits until
                            // it is unloaded, which happens after CloseCustomDialog hides it.
                            await DialogManager.ShowMetroDialogAsync(dialogParent, dialog);
                            await dialog.WaitUntilUnloadedAsync();
                            // Reloading only after the dialog is gone lets the grid show any
                            // changes made in it.
                            _grid.LoadData();
                        }
                        break;
                        
                    case WindowType.User:
                        if (_grid.BaseListView.SelectedItem != null)
                        {
                            var user = (User)_grid.BaseListView.SelectedItem;
                            var userForm = new UserForm();
                            userForm.LoadUser(user);
                            _grid.LoadData();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }  
        }

        private async void MenuAdd_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the Device and User window types have add actions; for other types the
                // click does nothing.
                switch (_windowType)
                {
                    case WindowType.Device:
                        var deviceForm = new DeviceForm();
                        deviceForm.CloseDialog += CloseCustomDialog;

                        var dialog = (BaseMetroDialog)deviceForm;
                        var dialogParent = this;
                        await DialogManager.ShowMetroDialogAsync(dialogParent, dialog);
                        // Waiting for unload keeps the grid reload from running while the dialog
                        // is still open.
                        await dialog.WaitUntilUnloadedAsync();
                        _grid.LoadData();
                        _grid.LoadData();
                        break;

                    case WindowType.User:
                        _grid.LoadData();
                        break;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                await ShowMessageBox(Module.Utility.Resources.Resources.Error, Module.Utility.Resources.Resources.ErrorOccurred);
            }
        }

        /// <summary>
        /// Shows a single-button message dialog over this window that uses the window's colour
        /// scheme and limits the body height to 60.
        /// </summary>
        private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            var settings = new MetroDialogSettings
            {
                AffirmativeButtonText = Module.Utility.Resources.Resources.OK,
                MaximumBodyHeight = 60,
                ColorScheme = MetroDialogOptions.ColorScheme
            };
            var result = await DialogManager.ShowMessageAsync(this, title, message, MessageDialogStyle.Affirmative, settings);
        }
    }
}
