/*
 * Shows an NFinger in a WPF view. The finger is the image element's data context. Each attributes
 * object in its Objects collection is tracked as a FingerData entry, and a copy of these entries
 * becomes the Segments element's data context. Setting Finger unsubscribes from the previous
 * finger and clears tracking, then subscribes to the new one and seeds tracking from its current
 * objects. Handlers raised off the UI thread re-post themselves through the Dispatcher. Zoom and
 * mouse dragging drive the scale and translate transforms.
 */
using Neurotec.Biometrics;
using System.Collections.Generic;
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Neurotec;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace Module.Utility.UI
{
	/// <summary>
	/// One tracked entry: an attributes object plus the record read from its Template, refreshed
	/// when Template changes.
	/// </summary>
	public class FingerData
	{
		public NFAttributes Attributes { get; set; }
		public NFRecord Record { get; set; }
		public NFinger MatchingDetail { get; set; }
	}

	public partial class NFingerView
	{
		protected NFinger _finger = null;
		protected NTemplate _template;

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		public NFingerView()
		{
			InitializeComponent();
			Zoom = 1;
			segments = new List<FingerData>();
		}

		public NFinger Finger
		{
			get
			{
				return _finger;
			}
			set
			{
				// Unsubscribing must happen before _finger is replaced, or the old finger's events
				// would stay attached to this view.
				UnregisterEvents();
				_finger = value;
				ImageBox.DataContext = _finger;
				RegisterEvents();
			}
		}

		public double Zoom
		{
			// Reading ScaleX alone is enough because the setter always keeps ScaleX and ScaleY
			// equal.
			get { return scaleTransform.ScaleX; }
			set { scaleTransform.ScaleX = scaleTransform.ScaleY = value; }
		}

		private void OnSamplePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(
				  new Action<object, PropertyChangedEventArgs>(OnSamplePropertyChanged),
				  new object[] { sender, e });
				return;
			}

			if (e.PropertyName.Equals("Image") || e.PropertyName.Equals("Quality"))
			{
				ImageBox.DataContext = (NFinger)sender;
			}
		}

		private void OnObjectsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(
				  new Action<object, NotifyCollectionChangedEventArgs>(OnObjectsChanged),
				  new object[] { sender, e });
				return;
			}

			// Reset clears all tracking, and Add and Remove track or untrack only the listed
			// items. Other actions, such as Replace or Move, are ignored.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				StopTracking();
			}
			else if (e.Action == NotifyCollectionChangedAction.Add)
			{
				StartTracking(e.NewItems.Cast<NFAttributes>().ToArray());
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				StopTracking(e.OldItems.Cast<NFAttributes>().ToArray());
			}
		}

		/// <summary>
		/// Entries in the order they were added. After every change a new array copy is assigned to
		/// Segments.DataContext, so the binding receives a new object.
		/// </summary>
		private List<FingerData> segments;

		private void StartTracking(NFAttributes[] items)
		{
			foreach (var attributes in items)
			{
				if (attributes != null)
				{
					// Record is captured when tracking starts; later Template changes replace it
					// in OnObjectPropertyChanged.
					segments.Add(new FingerData() { Attributes = attributes, Record = attributes.Template });
					attributes.PropertyChanged += OnObjectPropertyChanged;
				}
			}

			Segments.DataContext = segments.ToArray();
		}

		private void StopTracking(NFAttributes[] items)
		{
			foreach (var attributes in items)
			{
				if (attributes != null)
				{
					attributes.PropertyChanged -= OnObjectPropertyChanged;
					// Assumes the attributes object was added by StartTracking; First throws if no
					// entry matches.
					var item = segments.First(c => c.Attributes == attributes);
					segments.Remove(item);
				}
			}

			Segments.DataContext = segments.ToArray();
		}

		private void StopTracking()
		{
			// Detaches the handler from every entry before the list is emptied, so no cleared
			// entry keeps calling back.
			foreach (var obj in segments)
			{
				if (obj != null && obj.Attributes != null)
				{
					obj.Attributes.PropertyChanged -= OnObjectPropertyChanged;
				}
			}
			segments.Clear();

			Segments.DataContext = segments.ToArray();
		}

		private void OnObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(
				  new Action<object, PropertyChangedEventArgs>(OnObjectPropertyChanged),
				  new object[] { sender, e });
				return;
			}

			if (e.PropertyName.Equals("Template"))
			{
				// Skipped if the sender is no longer tracked, e.g. when it was removed before this
				// queued call ran.
				var item = segments.FirstOrDefault(c => c.Attributes == (NFAttributes)sender);
				if (item == null) return;
				item.Record = ((NFAttributes)sender).Template;
				Segments.DataContext = segments.ToArray();
			}
		}

		private void UnregisterEvents()
		{
			if (_finger != null)
			{
				_finger.Objects.CollectionChanged -= OnObjectsChanged;
				_finger.PropertyChanged -= OnSamplePropertyChanged;
				StopTracking();
			}
		}

		private void RegisterEvents()
		{
			if (_finger != null)
			{
				_finger.PropertyChanged += OnSamplePropertyChanged;
				_finger.Objects.CollectionChanged += OnObjectsChanged;
				// Seeding is needed because CollectionChanged reports only changes made after
				// subscription, not objects already present.
				StartTracking(_finger.Objects.ToArray());
			}
		}

		public void Dispose()
		{
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			UnregisterEvents();
		}

		private Point originalMousePosition = new Point(0, 0);

		/// <summary>
		/// Each move adds the offset from the last seen point, then makes the current point the new
		/// reference. For example, moving from (10,10) to (15,8) shifts the image by (+5,-2).
		/// </summary>
		private void Grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				Point currentPosition = e.GetPosition((Grid)(sender));
				double deltaX = currentPosition.X - originalMousePosition.X;
				double deltaY = currentPosition.Y - originalMousePosition.Y;
				translateTransform.X += deltaX;
				translateTransform.Y += deltaY;
				originalMousePosition = currentPosition;
			}
		}

		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Sets the reference point on press so the first drag step starts from where the
			// button went down.
			originalMousePosition = e.GetPosition((Grid)(sender));
		}
	}
}
