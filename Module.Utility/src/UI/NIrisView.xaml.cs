/*
 * Displays a Neurotec NIris image together with rectangles for its detected objects. Assigning
 * Iris moves the event subscriptions from the previous iris to the new one, binds its image as
 * ImageView's DataContext and fills FaceRectangles from its object collection. Later property and
 * collection events may arrive on other threads, so they are marshalled to the dispatcher before
 * they refresh the image or the rectangle list. The rectangle is shown only when the caller's show
 * flag and the has-objects flag are both true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Neurotec.Biometrics;

namespace Module.Utility.UI
{
    /// <summary>
    /// Interaction logic for NIrisView.xaml
    /// </summary>
    public partial class NIrisView : UserControl
    {
        /// <summary>
        /// The caller's show or hide choice, kept separately so a later collection change can
        /// reapply it.
        /// </summary>
        private bool _showFaceInfo = true;
        /// <summary>
        /// Set only by collection changes, so assigning Iris alone leaves it at its previous value.
        /// </summary>
        private bool _faceInfo;

        private double _irisScale = 0;
        public double _zoomX = 1.2;
        public double _zoomY = 1.6;

        /// <summary>
        /// Create Iris view
        /// </summary>
        public NIrisView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Show/Hide face rectangle
        /// </summary>
        /// <param name="show">True - show rectangle, False - hide rectangle</param>
        public void ShowIrisRectangle(bool show)
        {
            _showFaceInfo = show;
            // Both flags must hold; for example, show set to true with no objects yet keeps the
            // rectangle Hidden.
            FaceRectangle.Visibility = _showFaceInfo && _faceInfo ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Flip view
        /// </summary>
        /// <param name="flip">True - flip view, False - normal view</param>
        public void FlipView(bool flip)
        {
            if (flip)
            {
                // A horizontal mirror about the panel's origin; RenderTransform does not change
                // layout.
                ImagePanel.RenderTransform = new ScaleTransform(-1, 1);
            }
            else
            {
                ImagePanel.RenderTransform = new ScaleTransform(1, 1);
            }
        }

        /// <summary>
        /// NIris Image property.
        /// </summary>
        public NIris Iris
        {
            get { return _iris; }
            set
            {
                // Detaching from the old iris first stops it from calling back into this view
                // after replacement.
                UnsubscribeIris();

                _iris = value;

                if (_iris != null)
                {
                    SubscribeIris();
                }

                // A null image leaves the previous image displayed instead of clearing it.
                if (_iris != null && _iris.Image != null)
                {
                    ImageView.DataContext = _iris.Image;
                }

                // A snapshot array; later changes arrive through NewIrisListForView.
                FaceRectangles.ItemsSource = _iris != null ? _iris.Objects.ToArray() : null;
            }
        }

        protected NIris _iris;

        #region Module.

        private void SubscribeIris()
        {
            try
            {
                if (_iris != null)
                {
                    _iris.PropertyChanged += IrisImageChanged;
                    _iris.Objects.CollectionChanged += NewIrisListForView;
                }
            }
            catch (Exception) { }
        }

        private void UnsubscribeIris()
        {
            try
            {
                if (_iris != null)
                {
                    _iris.PropertyChanged -= IrisImageChanged;
                    _iris.Objects.CollectionChanged -= NewIrisListForView;
                }
            }
            catch (Exception) { }
        }

        private void IrisImageChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Re-runs this handler synchronously on the UI thread, waiting at most two
                // seconds.
                Dispatcher.Invoke(new Action<object, System.ComponentModel.PropertyChangedEventArgs>(IrisImageChanged), new TimeSpan(0, 0, 2), sender, e);
                return;
            }

            try
            {
                // Ignores every other property.
                if (e.PropertyName.Equals("Image"))
                {
                    var image = ((NIris)sender).Image;
                    if (image != null)
                    {
                        ImageView.DataContext = image;
                    }
                }
            }
            catch (Exception) { }
        }

        private void NewIrisListForView(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(NewIrisListForView), new TimeSpan(0, 0, 2), sender, e);
                return;
            }

            // Rebuilds the whole list instead of applying the change delta.
            FaceRectangles.ItemsSource = sender != null ? ((NIris.ObjectCollection)sender).ToArray() : null;
            _faceInfo = sender != null && ((NIris.ObjectCollection)sender).Count > 0;
            FaceRectangle.Visibility = _showFaceInfo && _faceInfo ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion
    }
}
