/*
 * Hosts one biometric capture control, chosen by the identification type given to the constructor,
 * and collects the records it reports into an observable list. A 50 ms timer started in the
 * constructor puts off creating that control until its first tick, then stops. Each reported
 * record is stamped with the form's user id and appended through the dispatcher, which also
 * enables saving and refreshes the count text. On save, the list is handed to ExecuteMethod
 * subscribers. Save, cancel and back each tear down the control before raising CloseDialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheckBioAttendance.GUI.Controls;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using Timer = System.Windows.Forms.Timer;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    ///     Interaction logic for TemplateForm.xaml
    /// </summary>
    public partial class TemplateForm
    {
        /// <summary>
        /// Records reported by the capture control, bound through DataContext = this and sent to
        /// ExecuteMethod subscribers by SaveData.
        /// </summary>
        private ObservableCollection<IdentificationRecord> _templateCaptured;
        /// <summary>
        /// Backing delegate for CloseDialog, raised with null event args by the save, cancel and
        /// back paths.
        /// </summary>
        private EventHandler<RoutedEventArgs> _closeDialogEvent;
        private readonly long _userId;
        /// <summary>
        /// Backing delegate for ExecuteMethod, raised with the record list as sender and a
        /// TypeEventArgs carrying _idType.
        /// </summary>
        private EventHandler _executeMethodEvent;
        private readonly IdentificationType _idType;
        private FingerPrintCntrl _fpCtrl;
        private IrisCntrl _irisCtrl;
        private FaceCntrl _faceCtrl;
        /// <summary>
        /// One-shot timer whose first tick starts capture and then stops the timer.
        /// </summary>
        private Timer _statusTimer;


        public ObservableCollection<IdentificationRecord> CapturedTemplateList
        {
            get { return _templateCaptured; }
            set { _templateCaptured = value; }
        }

        public event EventHandler<RoutedEventArgs> CloseDialog
        {
            add => _closeDialogEvent += value;
            remove => _closeDialogEvent -= value;
        }
        public event EventHandler ExecuteMethod
        {
            add => _executeMethodEvent += value;
            remove => _executeMethodEvent -= value;
        }

        public TemplateForm(IdentificationType identificationType, long userId)
        {
            try
            {
                InitializeComponent();
                _templateCaptured = new ObservableCollection<IdentificationRecord>();
                DataContext = this;
                _idType = identificationType;
                _userId = userId;
                // Saving stays disabled until Event_AddTemplateToList receives a first record.
                SaveButton.IsEnabled = false;
                RefreshListButtons();
                _statusTimer = new Timer();
                _statusTimer.Tick += StatusTimerOnTick;
                _statusTimer.Interval = 50;
                _statusTimer.Start();

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex.InnerException);
            }
        }

        private void RemoveTemplate(object sender, RoutedEventArgs e)
        {
            // Remove buttons carry their record in Tag; a tag of another type leaves the list
            // unchanged, but the count is still refreshed.
            if (((Button)e.Source).Tag is IdentificationRecord item) _templateCaptured.Remove(item);
            RefreshListButtons();
        }


        private void RefreshListButtons()
        {
           // Runs on the UI thread and formats a resource string with the current record count.
           Dispatcher?.Invoke(() =>
           {
               var count = _templateCaptured.Count();
               tbSelectedCountCaptured.Text = string.Format(Module.Utility.Resources.Resources.countItemsSelected, count);
           });
        }

        private void StatusTimerOnTick(object sender, EventArgs eventArgs)
        {
            // StartCapture returns early while a control is docked, so a repeated tick would not
            // add a second one.
            StartCapture();
            _statusTimer.Stop();
        }

        private void ButtonSaveTemplateList_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
               SaveData();
                ClearCtrls();
                _closeDialogEvent(this, null);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex.InnerException);
            }

        }

        /// <summary>
        /// Clears the dock panel and drops all three control references, but calls UnInit only on
        /// the face control.
        /// </summary>
        private void ClearCtrls()
        {
            try
            {
                dockScanner.Children.Clear();
                _fpCtrl = null;
                _irisCtrl = null;
                if (_faceCtrl != null)
                {
                    _faceCtrl.UnInit();
                    _faceCtrl = null;

                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        private async void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            ClearCtrls();
            _closeDialogEvent(this, null);
        }

        public void BackButtonClick()
        {
            ClearCtrls();
            _closeDialogEvent(this, null);

        }


        private void SaveData()
        {
            // ToList passes subscribers a new list rather than the bound collection.
            OnExecuteMethod(CapturedTemplateList.ToList());
        }

        private void OnExecuteMethod(List<IdentificationRecord> templates)
        {
            // The sender is the record list, not this form, so subscribers cast it back and read
            // the type from TypeEventArgs.
            if (_executeMethodEvent != null) _executeMethodEvent(templates, new TypeEventArgs(_idType));
        }

        private void SortBySelected()
        {
            try
            {
                // The default view of the bound ItemsSource is sorted descending by
                // IsSelectedValue, and any failure is ignored.
                var cslView = CollectionViewSource.GetDefaultView(CapturedTemplatesListView.ItemsSource) as CollectionView;
                if (cslView != null)
                {
                    cslView.SortDescriptions.Clear();
                    cslView.SortDescriptions.Add(new SortDescription("IsSelectedValue", ListSortDirection.Descending));
                }
            }
            catch (Exception)
            {
            }
        }

        private void Event_AddTemplateToList(object sender, EventArgs e)
        {
            // The list and button changes go through Dispatcher.Invoke, so they run on the UI
            // thread whichever thread raised the event.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (sender != null)
                    {
                        // The capture control passes the new record as the sender, and it is given
                        // this form's user id before it is added.
                        var template = (IdentificationRecord)sender;
                        template.UserId = _userId;
                        CapturedTemplateList.Add(template);
                        SaveButton.IsEnabled = true;
                        SortBySelected();
                        RefreshListButtons();
                    }
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex.InnerException);
                }
            });

        }

        private void StartCapture()
        {
            try
            {
                // Prevents a second scanner control from being docked while one is present.
                if (dockScanner.Children.Count > 0) return;
                // An identification type other than Iris, Fp or Face docks nothing.
                switch (_idType)
                {
                    case IdentificationType.Iris:
                        _irisCtrl = new IrisCntrl();
                        _irisCtrl.ExecuteMethod += Event_AddTemplateToList;
                        dockScanner.Children.Add(_irisCtrl);
                        break;
                    case IdentificationType.Fp:
                        _fpCtrl = new FingerPrintCntrl();
                        _fpCtrl.ExecuteMethod += Event_AddTemplateToList;
                        dockScanner.Children.Add(_fpCtrl);
                        break;
                    case IdentificationType.Face:
                        _faceCtrl = new FaceCntrl();
                        _faceCtrl.ExecuteMethod += Event_AddTemplateToList;
                        dockScanner.Children.Add(_faceCtrl);
                        break;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }
    }
}
