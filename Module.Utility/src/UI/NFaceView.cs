/*
 * Displays live face frames from an NFace, together with the rectangles of the objects it has
 * found. Assigning Face moves the event subscriptions from the old face to the new one. Image
 * property changes then copy frames into one reused WriteableBitmap, at most one per 65 ms.
 * Changes to the object collection refresh the rectangle list and hand the first object to LC.
 * Handlers called off the UI thread re-invoke themselves through the Dispatcher with a two-second
 * timeout. Most failures inside them are caught and ignored, so a bad frame leaves the previous
 * image on screen.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Neurotec.Biometrics;
using Neurotec.Images;
using Neurotec.Licensing;
using Module.Utility.Util;

namespace Module.Utility.UI
{
    /// <summary>
    /// Custom control for displaying NFace items.
    /// </summary>
    public partial class NFaceView : System.Windows.Controls.UserControl
    {
        #region Private fields
        /// <summary>
        /// _showMarks holds the caller's request and _hasFaceRect whether any object exists. The
        /// face rectangle is shown only when both are true.
        /// </summary>
        private bool _showMarks = true;
        private bool _hasFaceRect = false;

        #endregion

        #region Public fields

        public double _zoomX;
        public double _zoomY;
        protected NFace _face;

        #endregion

        #region Constructor

        public NFaceView()
        {
            _zoomX = 1.2;
            _zoomY = 1.6;
            InitializeComponent();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Can be called from any thread. Off the UI thread, it re-invokes itself synchronously
        /// through the Dispatcher, waiting up to two seconds.
        /// </summary>
        public void ShowFaceRectangle(bool show)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(ShowFaceRectangle), new System.TimeSpan(0, 0, 2), show);
                return;
            }
            _showMarks = show;
            FaceRectangle.Visibility = _showMarks && _hasFaceRect ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// A scale of -1 on X mirrors the image panel horizontally, and false restores the normal
        /// scale.
        /// </summary>
        public void FlipView(bool flip)
        {
            if (flip)
                ImagePanel.RenderTransform = new ScaleTransform(-1, 1);
            else
                ImagePanel.RenderTransform = new ScaleTransform(1, 1);
        }
        #endregion

        #region Public properties

        public NFace Face
        {
            get { return _face; }
            // Order matters here. Events are detached while _face still refers to the old face and
            // attached only after the new one is stored, so the old face's events stop reaching
            // this view. A null face, or one without an image, leaves the view cleared.
            set
            {
                ClearFaceView();
                DetachFaceEvents();
                _face = value;
                NLogger.GetLogger(Util.ModuleName.ControlPanel).LogInfoMessage("OnFaceChanged");
                AttachFaceEvents();
                if (_face != null && _face.Image != null)
                {
                    ImageView.DataContext = _face.Image;
                    // ToArray binds a snapshot of the objects, and later changes arrive through
                    // face_objectsChanged.
                    FaceRectangles.ItemsSource = _face.Objects.ToArray();
                }
                else
                {
                    ClearFaceView();
                }
            }
        }

        /// <summary>
        /// Empties both the image and rectangle bindings. Any exception, including a Dispatcher
        /// timeout, is swallowed.
        /// </summary>
        private void ClearFaceView()
        {
            try
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(ClearFaceView), new System.TimeSpan(0, 0, 2));
                    return;
                }

                FaceRectangles.ItemsSource = null;
                ImageView.DataContext = null;
            }
            catch (Exception ex)
            {

            }
        }

        private void face_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, System.ComponentModel.PropertyChangedEventArgs>(face_PropertyChanged), new System.TimeSpan(0, 0, 2), sender, e);
                return;
            }

            try
            {
                // it is causing performance problem if ImageView.Source changes rapidly, Hence controlling update here
                if ((DateTime.Now - _lastFaceChanged).TotalMilliseconds < 65) // 65ms == 15 fps
                    return;
                // The timestamp is reset for any property that gets past the throttle, not only
                // Image. For example, with changes at 0, 40 and 70 ms, the one at 40 is dropped
                // (40 < 65) and the one at 70 is handled.
                _lastFaceChanged = DateTime.Now;
                if (e.PropertyName.Equals("Image"))
                {
                    // The using disposes the image returned by the Image getter once its pixels
                    // are copied into _bitmap.
                    using (var image = ((NFace)sender).Image)
                    {
                        if (image != null)
                        {
                            UpdateWriteableBitmap(image);
                            ImageView.Source = _bitmap;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Copies the frame pixels into _bitmap. The bitmap is created from a frame's size and
        /// format and is rebuilt when the size changes, so later frames are assumed to match its format.
        /// </summary>
        private void UpdateWriteableBitmap(NImage nImage)
        {
            try
            {
                if (nImage == null)
                    return;

                using (Bitmap bitmap = nImage.ToBitmap())
                {
                    // A new WriteableBitmap is made on the first frame and whenever width or
                    // height changes. A format that Convert cannot map is logged and falls back to
                    // PixelFormats.Default.
                    if (_bitmap == null || _bitmap.PixelWidth != bitmap.Width || _bitmap.PixelHeight != bitmap.Height)
                    {
                        var pixelFormat = PixelFormats.Default;
                        try
                        {
                            pixelFormat = Convert(bitmap.PixelFormat);
                        }
                        catch (Exception ex)
                        {
                            NLogger.GetLogger(Util.ModuleName.ControlPanel).LogError("Error converting pixel format");
                            NLogger.GetLogger(Util.ModuleName.ControlPanel).LogException(ex);
                        }

                        _bitmap = new WriteableBitmap(bitmap.Width, bitmap.Height, 96, 96, pixelFormat, null);
                    }
                    System.Drawing.Imaging.BitmapData Img = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                    _bitmap.Lock();
                    // The byte count is the WriteableBitmap's stride times the height, so the rows
                    // from LockBits must have that same stride. The dirty rect is added while the
                    // bitmap is locked so that WPF redraws the whole frame on Unlock.
                    CopyMemory((IntPtr)_bitmap.BackBuffer, (IntPtr)Img.Scan0, (uint)(_bitmap.BackBufferStride * bitmap.Height));
                    _bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.Width, bitmap.Height));
                    _bitmap.Unlock();
                    bitmap.UnlockBits(Img);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Rebinds the rectangle list from a snapshot of the collection. LC gets the first object
        /// as its DataContext, or null when the collection is empty or sender is null.
        /// </summary>
        private void face_objectsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(face_objectsChanged), new System.TimeSpan(0, 0, 2), sender, e);
                return;
            }

            FaceRectangles.ItemsSource = sender != null ? ((NFace.ObjectCollection)sender).ToArray() : null;
            _hasFaceRect = sender != null && ((NFace.ObjectCollection)sender).Count > 0;
            FaceRectangle.Visibility = _showMarks && _hasFaceRect ? Visibility.Visible : Visibility.Hidden;

            if (_hasFaceRect)
                LC.DataContext = ((NFace.ObjectCollection)sender)[0];
            else
                LC.DataContext = null;
        }

        /// <summary>
        /// Removes both subscriptions together, mirroring AttachFaceEvents, and does nothing when
        /// no face is set.
        /// </summary>
        private void DetachFaceEvents()
        {
            try
            {
                if (_face != null)
                {
                    _face.PropertyChanged -= face_PropertyChanged;
                    _face.Objects.CollectionChanged -= face_objectsChanged;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void AttachFaceEvents()
        {
            try
            {
                if (_face != null)
                {
                    _face.PropertyChanged += face_PropertyChanged;
                    _face.Objects.CollectionChanged += face_objectsChanged;
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        /// <summary>
        /// Reused across frames by UpdateWriteableBitmap and null until the first frame arrives.
        /// </summary>
        private WriteableBitmap _bitmap = null;
        /// <summary>
        /// MinValue lets the first property change pass the 65 ms throttle.
        /// </summary>
        private DateTime _lastFaceChanged = DateTime.MinValue;

        /// <summary>
        /// Raw byte copy with no bounds check, so count must not exceed either buffer.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CopyMemory", SetLastError = false)]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

		/// <summary>
		/// Maps a GDI+ pixel format to a WPF one by exact match, and any format not listed throws
		/// NotSupportedException. Format32bppArgb and Format32bppRgb both map to Bgr32, so alpha is
		/// not kept.
		/// </summary>
		public static System.Windows.Media.PixelFormat Convert(System.Drawing.Imaging.PixelFormat pixelFormat)
		{
			if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppGrayScale)
				return System.Windows.Media.PixelFormats.Gray16;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppRgb555)
				return System.Windows.Media.PixelFormats.Bgr555;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppRgb565)
				return System.Windows.Media.PixelFormats.Bgr565;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Indexed)
				return System.Windows.Media.PixelFormats.Bgr101010;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
				return System.Windows.Media.PixelFormats.Indexed1;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format4bppIndexed)
				return System.Windows.Media.PixelFormats.Indexed4;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
				return System.Windows.Media.PixelFormats.Indexed8;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
				return System.Windows.Media.PixelFormats.Bgr24;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
				return System.Windows.Media.PixelFormats.Bgr32;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppPArgb)
				return System.Windows.Media.PixelFormats.Pbgra32;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppRgb)
				return System.Windows.Media.PixelFormats.Bgr32;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format48bppRgb)
				return System.Windows.Media.PixelFormats.Rgb48;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format64bppArgb)
				return System.Windows.Media.PixelFormats.Prgba64;
			else if (pixelFormat == System.Drawing.Imaging.PixelFormat.Undefined)
				return System.Windows.Media.PixelFormats.Default;
			else
				throw new NotSupportedException("Unsupported pixel type: " + pixelFormat.ToString());
		}
    }
}
