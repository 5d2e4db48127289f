/*
 * Lists the camera devices of a shared device manager, shows a live preview from the selected
 * camera inside ClientPanel, and captures one face on demand. The camera list follows the
 * manager's collection-change events, which are marshalled onto the UI thread. Adding a camera
 * while none is active starts a preview, and removing the active camera tears it down. A finished
 * capture raises ExecuteMethod with an IdentificationRecord built from a resized image and the
 * first template record, then raises ExecutePhotoSave with the full image bytes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Module.Utility;
using Module.Utility.Resources;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheckBioAttendance.GUI.CaptureDevices;
using Neurotec.Biometrics;
using Neurotec.Devices;
using Neurotec.IO;
using Neurotec.Images;
using NCheckBioAttendance.Properties;
using UtilityResources = Module.Utility.Resources.Resources;

#endregion

namespace NCheckBioAttendance.GUI.Controls
{
	/// <summary>
	/// Interaction logic for FaceCntrl.xaml
	/// </summary>
	[SuppressMessage("ReSharper", "RedundantUsingDirective")]
	public partial class FaceCntrl
	{
		#region Private Fields

		/// <summary>
		/// Static counter shared by every instance and pre-incremented per saved capture, so the
		/// first record gets -9999 and the next -9998.
		/// </summary>
		private static int _unidentifiedId = -10000;

		private NDeviceManager _deviceManager;

		/// <summary>
		/// The capture control hosted in ClientPanel; null means no camera is active, which
		/// Devices_CollectionChanged checks before starting a new preview.
		/// </summary>
		private FaceCaptureDevice _faceDevice;

		#endregion

		#region Public Methods
		/// <summary>
		/// Raised once per saved capture with the IdentificationRecord as sender and empty args.
		/// </summary>
		public event EventHandler ExecuteMethod;

		/// <summary>
		/// Raised after ExecuteMethod with the full-size image's byte array as sender.
		/// </summary>
		public event EventHandler ExecutePhotoSave; 

		/// <summary>
		/// ctor
		/// </summary>
		public FaceCntrl()
		{
			InitializeComponent();
			CaptureButton.Content = UtilityResources.Capture;
			DataContext = this;
			// The manager comes from BaseWindow and is shared, so this control only subscribes;
			// UnInit or the finalizer detaches the handler.
			_deviceManager = BaseWindow.BaseDeviceManager;
			_deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
			UpdateCameraList();

			if (DeviceComboBox.Items.Count > 0)
			{
				ClientPanel.Visibility = Visibility.Visible;
			}
			else
			{
				ShowStatus(UtilityResources.NoCameraDetected);
			}
		}

		/// <summary>
		/// After UnInit the field is null and this throws; the empty catch absorbs that on the
		/// finalizer thread.
		/// </summary>
		~FaceCntrl()
		{
			try
			{
				_deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
			}
			catch (Exception ex)
			{

			}
		}

		public void UnInit()
		{
			try
			{
				_deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
				_deviceManager = null;
			}
			catch (Exception ex)
			{
			}
		}

		private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Manager events may arrive off the UI thread, so the handler re-runs itself
			// synchronously on the dispatcher before touching the ComboBox or panel.
			if (!CheckAccess())
			{
				Dispatcher.Invoke(new Action<object, NotifyCollectionChangedEventArgs>(Devices_CollectionChanged), sender, e);
				return;
			}

			try
			{
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
						foreach (NDevice device in e.NewItems)
						{
							// DeviceType is a flag set, so a device combining camera with other
							// types still qualifies.
							if ((device.DeviceType & NDeviceType.Camera) != 0)
								DeviceComboBox.Items.Add(device);
						}
						if (DeviceComboBox.Items.Count > 0)
							DeviceComboBox.SelectedIndex = 0;
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (NDevice device in e.OldItems)
						{
							// Items are matched by Id, and the loop breaks right after removing so
							// it does not keep enumerating a changed collection.
							foreach (NDevice cbitem in DeviceComboBox.Items)
							{
								if (cbitem.Id == device.Id)
								{
									DeviceComboBox.Items.Remove(cbitem);
									break;
								}
							}
							// When the removed device is the one previewing, preview and capture
							// stop and the panel is emptied before clearing _faceDevice, letting
							// the check below start another camera.
							if (_faceDevice != null && _faceDevice.DeviceId.Equals(device.Id))
							{
								StopPreview();
								StopCapture();
								ClientPanel.Children.Clear();
								_faceDevice = null;
							}
						}
						if (DeviceComboBox.Items.Count > 0)
							DeviceComboBox.SelectedIndex = 0;
						break;
				}
				// Starts only when nothing is active; if a camera is already previewing, a newly
				// added one just joins the list.
				if (DeviceComboBox.Items.Count > 0 && _faceDevice == null)
				{
					ShowStatus("");
					ClientPanel.Visibility = Visibility.Visible;
					StartCapture();
				}
				else if (DeviceComboBox.Items.Count == 0)
				{
					ClientPanel.Visibility = Visibility.Hidden;
					ShowStatus(UtilityResources.NoCameraDetected);
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Device manager collection changed failed");
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
		}

		private void StartCapture()
		{
			try
			{
				var camera = DeviceComboBox.SelectedItem as NCamera;
				if (camera == null) return;
				// Selecting the same camera keeps its existing preview, which lets
				// CaptureButton_Click call this before starting capture without rebuilding the
				// device.
				if (_faceDevice != null && _faceDevice.DeviceId.Equals(camera.Id))
				{
					return;
				}
				else
				{
					_faceDevice = new FaceCaptureDevice(camera.Id, -1, CaptureMode.Enroll)
					{
						QualityThreshold = Settings.Default.FaceQualityThreshold,
						ConfidenceThreshold = 50,
						MinimalInterOcularDistance = 70,
						IdleText = UtilityResources.PressCaptureToStart
					};
					_faceDevice.CaptureCompleted += faceDevice_CaptureCompleted;
					ClientPanel.Visibility = Visibility.Visible;
					ShowStatus(string.Empty);
					ClientPanel.Children.Clear();
					ClientPanel.Children.Add(_faceDevice);
					// Preview begins as soon as the control is placed; capture itself waits for
					// the button.
					_faceDevice.StartPriview();
				}
			}
			catch (Exception ex)
			{
				ShowStatus("Start capture failed");
			}
		}

		/// <summary>
		/// async void, so callers cannot observe failures; every exception is logged and shown in a
		/// dialog here.
		/// </summary>
		private async void SaveTemplate(NImage image, byte[] templateBytes)
		{
			try
			{
				using (var resizedImage = CoreHelper.ResizeImage(image, ImageSize.Medium, true))
				{
					var record = new IdentificationRecord(-1, IdentificationType.FaceFromImage, Helper.GetImgBytes(resizedImage), templateBytes, ++_unidentifiedId);
					if (ExecuteMethod != null) ExecuteMethod(record, EventArgs.Empty);
				}
				// Capture is cancelled after the record is raised, so one face is taken per button
				// press.
				StopCapture();

				if (ExecutePhotoSave != null) ExecutePhotoSave(Helper.ImageToByteArray(image, true), EventArgs.Empty);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error while canceling capture");
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
				await ShowMessageBox(UtilityResources.Error, UtilityResources.ErrorOccurred);
			}
		}

		void faceDevice_CaptureCompleted(object sender, EventArgs e)
		{
			var device = sender as FaceCaptureDevice;
			var args = e as NFaceCaptureEventArgs;
			try
			{
				if (device != null && args != null && args.Image != null && args.Template != null)
				{
					try
					{
						// Only the first record of the captured template is serialized.
						using (var buffer = args.Template.Records[0].Save())
						{
							var templateBytes = buffer.ToArray();
							// SaveTemplate has no await in its try block, so it finishes with the
							// image before returning; that ordering allows the image and template
							// to be disposed just below.
							SaveTemplate(args.Image, templateBytes);
							CaptureButton.Content = UtilityResources.Capture;
						}
						if (args.Image != null) args.Image.Dispose();
						if (args.Template != null) args.Template.Dispose();
					}
					catch (Exception ex)
					{
						NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("faceDevice_CaptureCompleted failed");
						NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
					}
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("faceDevice_CaptureCompleted failed");
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
			// Runs whatever happened above, handing the device a result with status
			// EnrollmentFailed.
			if (device != null) device.SetResults(new TaskEnrollEventData { Status = TaskEnrollmentStatusCode.EnrollmentFailed });
		}

		private void UpdateCameraList()
		{
			try
			{
				DeviceComboBox.Items.Clear();
				// The list is rebuilt from scratch, keeping only camera-flagged devices.
				foreach (NDevice device in _deviceManager.Devices)
				{
					if ((device.DeviceType & NDeviceType.Camera) != 0)
					{
						DeviceComboBox.Items.Add(device);
					}
				}

				if (DeviceComboBox.Items.Count > 0)
				{
					DeviceComboBox.SelectedIndex = 0;
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
		}

		private void CaptureButton_Click(object sender, RoutedEventArgs e)
		{
			// The button's label is the state deciding the action, compared against the resource
			// string for Stop.
			if (CaptureButton.Content.Equals(UtilityResources.Stop))
			{
				StopCapture();
				CaptureButton.Content = UtilityResources.Capture;
			}
			else
			{
				try
				{
					// With no camera selected StartCapture returns without creating a device, so
					// the next line throws and the failure status is shown.
					StartCapture();
					_faceDevice.StartCapture();
					CaptureButton.Content = UtilityResources.Stop;
				}
				catch (Exception ex)
				{
					ShowStatus(UtilityResources.StartCaptureFailed);
				}
			}
		}

		private void StopPreview()
		{
			if (_faceDevice != null)
				_faceDevice.StopPriview();
			// Resets the label too, so every path that stops preview returns the button to its
			// capture state.
			CaptureButton.Content = UtilityResources.Capture;
		}

		private void StopCapture()
		{
			if (_faceDevice != null)
				_faceDevice.CancelCapture();
		}

		private void ShowStatus(string message)
		{
			// Invoke runs synchronously, so the label is updated before ShowStatus returns, from
			// any thread.
			Dispatcher.Invoke(
				new Action(delegate
				{
					try
					{
						lblStatus.Visibility = Visibility.Visible;
						lblStatus.Content = message;
					}
					catch (Exception e1)
					{
						NLogger.GetLogger(ModuleName.ControlPanel).LogError("Error displaying status message");
						NLogger.GetLogger(ModuleName.ControlPanel).LogException(e1);
                    }
				}));
		}

	    private async System.Threading.Tasks.Task ShowMessageBox(string title, string message)
	    {
	        var settings = new MetroDialogSettings
	        {
	            AffirmativeButtonText = UtilityResources.OK,
	            MaximumBodyHeight = 60
	        };
            // The dialog appears only when the control sits inside a MetroWindow; otherwise the
            // task completes without showing anything.
            var window = this.TryFindParent<MetroWindow>();
	        if (window != null)
	            await window.ShowMessageAsync(title, message, MessageDialogStyle.Affirmative, settings);
	    }

		#endregion

		/// <summary>
		/// Unloading stops preview and capture but leaves the device manager subscription in place.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				StopPreview();
				StopCapture();
			}
			catch (Exception)
			{
			}

		}

		private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				StopPreview();
				StopCapture();
				// Clearing _faceDevice makes StartCapture build a fresh device even if the same
				// camera is reselected.
				_faceDevice = null;
				StartCapture();
				e.Handled = true;
			}
			catch (Exception)
			{
			}
		}
	}
}
