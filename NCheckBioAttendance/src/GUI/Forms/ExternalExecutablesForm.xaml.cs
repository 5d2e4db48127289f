/*
 * Drives a dialog that adds or edits an external executable (or http/https URL) to be run for
 * chosen attendance events on one peripheral. In edit mode the host calls SetEditExecutable, which
 * fills the controls from an existing record and unpacks its stored path. Saving runs Validate,
 * packs the ticked argument names onto the path through CreatePath, and sends the record to the
 * administrator service. The form does not close itself: both save and cancel raise CloseDialog
 * for the host to handle, and a failed save shows a message on the parent MetroWindow.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ControlzEx;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Infastructure.Util;
using UtilityResources = Module.Utility.Resources.Resources;

namespace NCheckBioAttendance.GUI.Forms
{
    public partial class ExternalExecutablesForm : CustomDialog, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for SelectedPeripheral; the setter raises PropertyChanged so the device
        /// combo box binding follows changes made from code.
        /// </summary>
        private Peripheral _peripheral = null;

        public Peripheral SelectedPeripheral
        {
            get => _peripheral;
            set
            {
                _peripheral = value;
                RaisePropertyChanged("SelectedPeripheral");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Null-conditional invoke, so raising the event with no subscribers does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised with null event args on a successful save and on cancel; the host must subscribe
        /// to close the dialog.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CloseDialog;

        public ExternalExecutablesForm()
        {
            InitializeComponent();
            // Makes the form its own binding source, so XAML bindings to Peripherals and
            // SelectedPeripheral resolve against these properties.
            DataContext = this;
        }

        public string ClientCode { get;  set; }

        /// <summary>
        /// Must be assigned by the host before SetEditExecutable is called with a record, since
        /// that method searches this collection.
        /// </summary>
        public ObservableCollection<Peripheral> Peripherals { get; set; } = null;

        /// <summary>
        /// Non-null only in edit mode; ButtonSave_OnClick reuses its Id so the service updates the
        /// record instead of adding one.
        /// </summary>
        ExternalExecutable _editExecutable = null;
        /// <summary>
        /// A null argument leaves the form in add mode with every control at its default. Only the
        /// controls matching values found on the record are set; nothing is cleared first.
        /// </summary>
        internal void SetEditExecutable(ExternalExecutable exec)
        {
            if (exec != null)
            {
                _editExecutable = exec;// Edit mode
                DescriptionTextBlock.Text = exec.Description;
                // If the stored peripheral id is not in Peripherals, the selection is left
                // unchanged and Validate will later require the user to pick a device.
                Peripheral peripheral = Peripherals.FirstOrDefault(x => x.PeripheralId == exec.PeripheralId);
                if ((!ReferenceEquals(peripheral, null)))
                {
                    SelectedPeripheral = peripheral;
                }

                // Event ids map 1 to check-in, 2 to check-out and -1 to not identified; any other
                // id is ignored.
                foreach (int id in exec.EventIdentifiers)
                {
                    if (id == 1)
                    {
                        this.CheckInCheckBox.IsChecked = true;
                    }
                    else if (id == 2)
                    {
                        this.CheckOutCheckBox.IsChecked = true;
                    }
                    else if (id == -1)
                    {
                        this.NotIdentifiedCheckBox.IsChecked = true;
                    }
                }
                // CreatePath joins the path and its argument list with "?" and starts each
                // argument with "&", so the first separator is always "?&". For
                // "C:\a.exe?&uname&date" the split yields "C:\a.exe" first, and only that part is
                // shown for editing.
                var pathArr = exec.ExecutablePath.Split(new string[] { "?&" }, System.StringSplitOptions.RemoveEmptyEntries);
                PathTextBox.Text = pathArr[0];
              
                if (exec.EventArgs)
                {
                    this.CheckBoxPassLoginNameAndDirection.IsChecked = true;
                }

                // Each argument name recognised below ticks the checkbox that CreatePath reads
                // back on save; these names must stay the same in both methods.
                var paraList = exec.GetOptionalArgs();

                if (!ReferenceEquals(paraList, null))
                {
                    foreach (var para in paraList)
                    {
                        if (para.Equals("uname"))
                        {
                            this.CheckBoxPassUserName.IsChecked = true;
                        }
                        else if (para.Equals("usrstatus"))
                        {
                            this.CheckBoxUserStatus.IsChecked = true;
                        }
                        else if (para.Equals("empid"))
                        {
                            this.CheckBoxPassEmpId.IsChecked = true;
                        }
                        else if (para.Equals("latlon"))
                        {
                            this.CheckBoxPassLatLon.IsChecked = true;
                        }
                        else if (para.Equals("pid"))
                        {
                            this.CheckBoxPassPripheralId.IsChecked = true;
                        }
                        else if (para.Equals("shiftgroup"))
                        {
                            this.CheckBoxPassUserGroup.IsChecked = true;
                        }
                        else if (para.Equals("date"))
                        {
                            this.CheckBoxPassDate.IsChecked = true;
                        }
                        else if (para.Equals("time"))
                        {
                            this.CheckBoxPassTime.IsChecked = true;
                        }
                        else if (para.Equals("rfid"))
                        {
                            this.CheckBoxRfid.IsChecked = true;
                        }
                        else if (para.Equals("address"))
                        {
                            this.CheckBoxPassAddress.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which puts its message in ErrorLabel
        /// and moves focus to the offending control. Any exception raised by the checks is logged
        /// and reported as an invalid executable path.
        /// </summary>
        private bool Validate()
        {
            try
            {
                if (string.IsNullOrEmpty(DescriptionTextBlock.Text))
                {
                    ErrorLabel.Content = UtilityResources.PleaseEnterDesc;
                    KeyboardNavigationEx.Focus(DescriptionTextBlock);
                    return false;
                }

                if (string.IsNullOrEmpty(PathTextBox.Text))
                {
                    ErrorLabel.Content = UtilityResources.EnterExecPath;
                    KeyboardNavigationEx.Focus(PathTextBox);
                    return false;
                }

                var extName = Path.GetExtension(PathTextBox.Text);
                if (!(extName.Equals(".exe", System.StringComparison.InvariantCultureIgnoreCase) ||
                      extName.Equals(".bat", System.StringComparison.InvariantCultureIgnoreCase)) && !IsValidUri())
                {
                    ErrorLabel.Content = UtilityResources.InvalidExec;
                    KeyboardNavigationEx.Focus(PathTextBox);
                    return false;
                }

                // SelectedIndex -1 means no device is chosen; save later reads the selected item
                // as a Peripheral, so this check must stay.
                if (this.DeviceComboBox.SelectedIndex == -1)
                {
                    ErrorLabel.Content = UtilityResources.InvalidDevice;
                    KeyboardNavigationEx.Focus(DeviceComboBox);
                    return false;

                }


                var checkIn = this.CheckInCheckBox.IsChecked ?? false;
                var checkOut = this.CheckOutCheckBox.IsChecked ?? false;
                var notIdetify = this.NotIdentifiedCheckBox.IsChecked ?? false;
                // At least one of the three event checkboxes must be ticked, so the saved EventIds
                // is never empty.
                if (checkIn == false && checkOut == false && notIdetify == false)
                {
                    ErrorLabel.Content = UtilityResources.InvalidEvent;
                    KeyboardNavigationEx.Focus(this.CheckInCheckBox);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);

                ErrorLabel.Content = UtilityResources.InvalidExec;
                PathTextBox.Focus();
                PathTextBox.SelectAll();
                return false;
            }
           
        }

        /// <summary>
        /// Requires an absolute URI whose scheme is exactly http or https; relative paths and other
        /// schemes such as file or ftp fail.
        /// </summary>
        private bool IsValidUri()
        {
            Uri uriResult;
            bool result = Uri.TryCreate(this.PathTextBox.Text, UriKind.Absolute, out uriResult)
                          && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            return result;
        }

        private void ButtonBrowseExternalExecutable_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            // Filter limits the file picker to the two extensions Validate accepts as local
            // executables.
            file.Filter = string.Format("{0}|*.exe|{1}|*.bat", UtilityResources.ExecFiles ,UtilityResources.BatchFiles);
            file.Title = UtilityResources.SelectTheExec; 
            if (file.ShowDialog() == DialogResult.OK)
            {
                PathTextBox.Text = file.FileName;
            }


        }

        /// <summary>
        /// Async void because it is an event handler; the service call itself is synchronous and
        /// only the error message is awaited.
        /// </summary>
        private async void ButtonSave_OnClick(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                // The checkbox states are read again here because Validate returns only a bool.
                var checkIn = this.CheckInCheckBox.IsChecked ?? false;
                var checkOut = this.CheckOutCheckBox.IsChecked ?? false;
                var notIdetify = this.NotIdentifiedCheckBox.IsChecked ?? false;
                var eventIds = string.Empty;
                var eventDesc = string.Empty;
                // Ids and labels are joined in the fixed order check-in, check-out, not
                // identified. Ticking check-in and not identified gives EventIds "1,-1" and the
                // two matching labels joined by a comma.
                if (checkIn)
                {
                    eventIds = "1";
                    eventDesc = UtilityResources.CheckIn;
                }

                if (checkOut)
                {
                    if (string.IsNullOrEmpty(eventIds))
                    {
                        eventIds = "2";
                        eventDesc = UtilityResources.CheckOut;
                    }
                    else
                    {
                        eventIds += ",2";
                        eventDesc += string.Format(",{0}", UtilityResources.CheckOut);
                    }

                }

                if (notIdetify)
                {
                    if (string.IsNullOrEmpty(eventIds))
                    {
                        eventIds = "-1";
                        eventDesc = UtilityResources.UserNotFoundEvt;
                    }
                    else
                    {
                        eventIds += ",-1";
                        eventDesc += string.Format(",{0}", UtilityResources.UserNotFoundEvt);
                    }
                }



                var device = DeviceComboBox.SelectedItem as Peripheral;

                // ExecutablePath holds the path with the ticked argument names appended by
                // CreatePath; TaskId is always sent as -1 from this form.
                var extExec = new ExternalExecutable()
                {
                    CustomerId = Properties.Settings.Default.CustomerId,
                    ClientCode = ClientCode,
                    Description = DescriptionTextBlock.Text,
                    LastUpdatedTime = DateTime.Now,
                    PeripheralDescription = device.Name,
                    PeripheralId = device.PeripheralId,
                    TaskId = -1,
                    EventDescription = eventDesc,
                    EventIds = eventIds,
                    ExecutablePath = CreatePath(PathTextBox.Text),
                    EventArgs = this.CheckBoxPassLoginNameAndDirection.IsChecked ?? false
                };

                if (this._editExecutable != null)
                {
                    extExec.Id = this._editExecutable.Id;
                }
                else
                {
                    // Id -1 marks a new record when no record was loaded for editing.
                    extExec.Id = -1;
                }

                var retValue = (NCheckServiceReturnValue)ServiceManager.AdministratorService.PutExternalExecutable(extExec);
                // Only ReturnCode.Ok closes the dialog; any other code keeps the form open with
                // its input so the user can retry.
                if (retValue.Code == ReturnCode.Ok)
                {
                    CloseDialog?.Invoke(this, null);
                }
                else
                {
                    await ShowMessageBox(UtilityResources.Error,UtilityResources.ErrorOccurred);
                }
                
                
            }
        }

        /// <summary>
        /// Appends "&amp;name" for each ticked argument in a fixed order, then prefixes the whole
        /// list with "?". Ticking user name and date on "C:\a.exe" gives
        /// "C:\a.exe?&amp;uname&amp;date". With nothing ticked the path is returned unchanged.
        /// </summary>
        private string CreatePath(string exePath)
        {
            string addPara = string.Empty;
            // A null IsChecked (indeterminate state) is treated the same as unchecked; this
            // pattern repeats for every checkbox below.
            if (this.CheckBoxPassUserName.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassUserName.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "uname");
                }
            }

            if (this.CheckBoxUserStatus.IsChecked != null)
            {
                if ((bool)this.CheckBoxUserStatus.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "usrstatus");
                }
            }

            if (this.CheckBoxPassEmpId.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassEmpId.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "empid");
                }
            }

            if (this.CheckBoxPassLatLon.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassLatLon.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "latlon");
                }
            }

            if (this.CheckBoxPassPripheralId.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassPripheralId.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "pid");
                }
            }

            if (this.CheckBoxPassUserGroup.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassUserGroup.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "shiftgroup");
                }
            }

            if (this.CheckBoxPassDate.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassDate.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "date");
                }
            }

            if (this.CheckBoxPassTime.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassTime.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "time");
                }
            }

            if (this.CheckBoxRfid.IsChecked != null)
            {
                if ((bool)this.CheckBoxRfid.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "rfid");
                }
            }

            if (this.CheckBoxPassAddress.IsChecked != null)
            {
                if ((bool)this.CheckBoxPassAddress.IsChecked)
                {
                    addPara += string.Format("{0}{1}", "&", "address");
                }
            }

            if (!string.IsNullOrEmpty(addPara))
            {
                // The "?" goes only before the first "&", producing the "?&" separator that
                // SetEditExecutable splits on when loading a record.
                exePath += string.Format("{0}{1}", "?", addPara);
            }

            return exePath;
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Cancel discards all input without validating; closing is left to the CloseDialog
            // subscriber.
            CloseDialog?.Invoke(this,null);
        }

        private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
        {
            MetroDialogSettings mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = UtilityResources.OK,
                MaximumBodyHeight = 60,
            };

            // The message box needs the hosting MetroWindow; if none is found among the parents,
            // no message is shown and the call returns at once.
            var win = this.TryFindParent<MetroWindow>();

            if (!ReferenceEquals(win, null))
            {
                await win.ShowMessageAsync(title, message, MessageDialogStyle.Affirmative, mySettings);
            }
        }


    }
}
