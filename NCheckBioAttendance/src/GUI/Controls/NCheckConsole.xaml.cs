/*
 * Code-behind for a console view that joins a user time sheet, a capture-device container, a
 * customer banner and a news display. On Loaded it reads saved settings, sizes the user-list
 * column and creates the device container. It also routes device user events to the time sheet and
 * time-sheet selections to a password device. Most internal methods only forward to the container
 * and do nothing while it is null, that is, before Loaded has run. The threshold setters switch to
 * the UI thread first. The layout methods read and write the user-list width as a percentage of
 * the parent width.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Module.Utility;
using Module.Utility.Data;
using Module.Utility.Util;
using NCheck.Core;
using System.Runtime.CompilerServices;
using NCheckBioAttendance.Util;
using NCheckBioAttendance.GUI.CaptureDevices;
using Module.Utility.Converters;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for NCheckConsole.xaml
    /// </summary>
    public partial class NCheckConsole
    {
        /// <summary>
        /// This field is created only in the Loaded handler, so it stays null until then or if
        /// loading failed earlier.
        /// </summary>
        private CaptureDeviceContainer _deviceContainer;
        /// <summary>
        /// Holds the current DataContext, or null when that context is not a BaseWindowViewModel.
        /// </summary>
        private BaseWindowViewModel _ctx;   

        public NCheckConsole()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NCheckConsoleWindow_Loaded(object sender, RoutedEventArgs e)
        {
          try{
            
            // Reload discards unsaved in-memory values, so the column width comes from the stored
            // percentage.
            Properties.Settings.Default.Reload();
            Window currentWindow = Window.GetWindow(this);
            if (currentWindow != null)
            {
                // The percentage is of the window width, rounded up: 30 percent of a 1000-wide
                // window gives a column of 300.
                UserListViewColumn.Width = new GridLength(Math.Ceiling(Properties.Settings.Default.UserListViewWidthPercentage*currentWindow.Width/100));
            }
             
            // Selecting a user in the time sheet fills the login name of the password device; see
            // OnTimeSheetUserSelect.
            TimeSheet.OnUserSelected += OnTimeSheetUserSelect;


            //instantiate capturing device
            _deviceContainer = new CaptureDeviceContainer();
            // User events raised by the devices update that user's status row in the time sheet.
            _deviceContainer.OnUserEvent += TimeSheet.UpdateUserStatus;

            DeviceContainerDock.Children.Add(_deviceContainer);
            LoadCustomerBanner();
           
          }
          catch(Exception exp){
              // Any failure is only logged, so the steps after the failing one are skipped and the
              // forwarding methods may stay no-ops.
              NLogger.GetLogger().LogException(exp);
          }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadCustomerBanner()
        {
          // The outer try swallows whatever the logging in the inner catch might throw, so a
          // banner failure never leaves this method.
          try{
            try{
            // A null logo leaves the banner as the XAML defines it; otherwise the logo is disposed
            // when the block exits.
            using(var imageLogo = ConfigurationMetaData.GetCustomerLogo()){
                if (imageLogo == null)
                    return;
                var buffer = imageLogo.Save(Neurotec.Images.NImageFormat.Png);
                if(buffer != null){
                    // The array has exactly the buffer's length, and the fixed-size MemoryStream
                    // writes into it in place, so imgData holds the PNG bytes after WriteTo.
                    byte[] imgData = new byte [buffer.LongSize];
                    MemoryStream imgStream = new MemoryStream(imgData);
                    buffer.WriteTo(imgStream);
                    ImageCustomerBanner.Source = ByteImageConverter.ByteToImage(imgData);
                    ViewboxCustomerBanner.Visibility = Visibility.Visible;
                    buffer.Dispose();
                    imgStream.Dispose();
                }
            }
            }catch(Exception  exp){
                NLogger.GetLogger().LogException(exp);
            }
          }catch(Exception){
          }
        }

        //store data context
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _ctx = DataContext as BaseWindowViewModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTimeSheetUserSelect(NCheck.Core.Model.Custom.ActiveUserView info)
        {
            // Only a PasswordCaptureDevice named "_this" receives the selection; with none present
            // the selection is ignored.
            var passwordControl = _deviceContainer.ClientPanel.Children.OfType<PasswordCaptureDevice>().FirstOrDefault(d => d.Name == "_this");
            if (passwordControl != null)
                passwordControl.SetLoginName(info);
        }
        
      [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] GetImageBuffer(BitmapSource bitmap,BitmapEncoder encoder){
            // Each call adds one frame to the encoder it is given, so passing the same encoder
            // again would save the earlier frames too.
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream()){
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
       
        /// <summary>
        /// Returns DateTime.MinValue until the device container exists.
        /// </summary>
        public DateTime LastPeripheralUpdatedTime{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{
                if(_deviceContainer != null){
                     return _deviceContainer.LastPeripheralUpdatedTime;
                }
                return DateTime.MinValue;
            }
        }
        
        /// <summary>
        /// Returns DateTime.MinValue until the device container exists.
        /// </summary>
        public DateTime LastMappingUpdatedTime{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{
                if(_deviceContainer != null){
                    return _deviceContainer.LastMappingUpdatedTime;
                }
                return DateTime.MinValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateDevices()
        {
            if(_deviceContainer != null){
                _deviceContainer.UpdateDevices();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeletePeripheral(string hwId)
        {
            if(_deviceContainer != null){
                _deviceContainer.DeleteDevice(hwId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdatePeripheralMappings()
        {
            if(_deviceContainer != null){
                _deviceContainer.UpdatePeripheralMappings();
            }
                
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DisconnectAllDevices(bool serverNotConnected, bool clearPeripherals = false)
        {
            if (_deviceContainer != null)
            {
                _deviceContainer.DisconnectAllDevices(serverNotConnected, clearPeripherals);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ClearDeviceMappings()
        {
            if(_deviceContainer != null){
                _deviceContainer.ClearDeviceMappings();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetTimeSheet()
        {
            if (TimeSheet != null)
            {
                TimeSheet.Reset();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RefreshPeripherals()
        {
            if(_deviceContainer != null){
                _deviceContainer.RefreshPeripherals();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void StartAllDevicesIfEnabled(bool serverNotConnected)
        {
            if(_deviceContainer != null){
                _deviceContainer.StartAllDevicesIfEnabled(serverNotConnected);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadExecutablesList(DateTime lastUpdatedTime)
        {
            if (_deviceContainer != null)
            {
                _deviceContainer.LoadExecutablesList(lastUpdatedTime);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ChangeFaceQualityThreshold(byte value)
        {
            // When called from another thread, the call is re-run synchronously on the UI thread
            // and this call returns, so the threshold is applied only once.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<byte>(ChangeFaceQualityThreshold), value);
                return;
            }
            if (_deviceContainer != null)
            {
                _deviceContainer.ChangeFaceQualityThreshold(value);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ChangeFaceConfidenceThreshold(byte value)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<byte>(ChangeFaceConfidenceThreshold), value);
                return;
            }
            if (_deviceContainer != null)
            {
                _deviceContainer.ChangeFaceConfidenceThreshold(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ChangeFingerQualityThreshold(byte value)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<byte>(ChangeFingerQualityThreshold), value);
                return;
            }
            if (_deviceContainer != null)
            {
                _deviceContainer.ChangeFingerQualityThreshold(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ChangeIrisQualityThreshold(byte value)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<byte>(ChangeIrisQualityThreshold), value);
                return;
            }
            if (_deviceContainer != null)
            {
                _deviceContainer.ChangeIrisQualityThreshold(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UnloadAllPlugins()
        {
            if(_deviceContainer != null){
                _deviceContainer.UnloadAllPlugins();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyParams()
        {
            if(_deviceContainer !=  null){
                _deviceContainer.ApplyParams();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ToggleConsoleMode(bool changeMode, double parentWidth)
        {
            // The ratio of the current time-sheet width to the parent width; multiplying it back
            // keeps the present width: 300/1200 = 0.25, which gives 300 again.
            double coef = TimeSheet.ActualWidth/parentWidth;
            
            // Console mode only locks the splitter; the supervisor layout is applied only when the
            // caller requests a mode change.
            if (Properties.Settings.Default.ConsoleMode)
            {
                // If Console mode
                mainSplitter.IsEnabled = false;
            } else if (changeMode)
            {
                // If Supervisor mode
                mainSplitter.IsEnabled = true;
                TimeSheet.Visibility = Visibility.Visible;
                UserListViewColumn.MinWidth = 250;
                UserListViewColumn.Width = new GridLength(coef * parentWidth);   
                NewsDisplayControl.Visibility= Visibility.Visible ;
            }

            // These settings run after the mode branch, so ShowUserList decides the final
            // time-sheet visibility and column width.
            if (Properties.Settings.Default.ShowUserList)
            {
                TimeSheet.Visibility = Visibility.Visible;
                UserListViewColumn.MinWidth = 250;
                UserListViewColumn.Width = new GridLength(coef * parentWidth);
            }
            else
            {
                TimeSheet.Visibility = Visibility.Collapsed;
                UserListViewColumn.MinWidth = 0;
                UserListViewColumn.Width = new GridLength(0);
            }


            // News is shown only when both settings are on, which overrides the visibility set in
            // the supervisor branch.
            if (Properties.Settings.Default.ShowServerMsg && Properties.Settings.Default.IsServerMessagesEnabled)
            {
                NewsDisplayControl.Visibility = Visibility.Visible;
            }
            else
            {
                NewsDisplayControl.Visibility = Visibility.Collapsed;
            }
        }
       
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveUiSettings(double parentWidth) {

            // Stores the column width as a percentage of the parent, rounded up: 300 of 1200 gives
            // 25, and 301 gives 26. Width.Value is treated as pixels, matching the absolute
            // GridLengths set in this class.
            Properties.Settings.Default.UserListViewWidthPercentage = (int)Math.Ceiling(UserListViewColumn.Width.Value / parentWidth * 100);
            Properties.Settings.Default.Save();
            // Reloading after Save makes the in-memory settings match what was written.
            Properties.Settings.Default.Reload();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateNews()
        {
            // The news visibility here depends only on IsServerMessagesEnabled, unlike
            // ToggleConsoleMode, which also requires ShowServerMsg.
            NewsDisplayControl.UpdateNews(StaticData.DeviceNews);
            if (Properties.Settings.Default.IsServerMessagesEnabled)
            {
                NewsDisplayControl.Visibility = Visibility.Visible;
            }
            else
            {
                NewsDisplayControl.Visibility = Visibility.Collapsed;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ForceStart() {
            if(_deviceContainer != null){
                _deviceContainer.ForceStart();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetDeviceContainerOffline(bool value) {
            if (_deviceContainer != null ) {
                // Before the container exists the offline flag is dropped rather than kept for
                // later.
                _deviceContainer.IsOfflineMode = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RefreshTimeSheet() {
            // Refresh failures are swallowed without logging, so the time sheet keeps its previous
            // content.
            try {
                TimeSheet.RefreshTimeSheet();
            }
            catch (Exception) {
            }
        }
    }
}
