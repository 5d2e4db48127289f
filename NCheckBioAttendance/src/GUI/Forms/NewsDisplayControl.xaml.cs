/*
 * Shows the current news text beside a mail icon and refreshes it from a two-second dispatcher
 * timer created in the constructor. UpdateNews only replaces the stored text. Each Tick rebuilds
 * the displayed content from the item at the rolling index, so new text appears on the next tick
 * rather than at once.
 */
namespace NCheckBioAttendance.GUI.Forms
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Windows.Threading;

	using MahApps.Metro.Controls;

	public partial class NewsDisplayControl : UserControl
	{
		/// <summary>
		/// Holds at most one entry because UpdateNews clears the list before adding to it; an empty
		/// list makes Tick return without changing the display.
		/// </summary>
		private List<string> _newsItems;
		
		/// <summary>
		/// Index of the next item to show. Tick wraps it back to 0 once it reaches the count, so
		/// with a single item it goes 0, then 1, then back to 0 on every tick.
		/// </summary>
		private int _newsIndex;
		private DispatcherTimer t;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NewsDisplayControl()
		{
			this._newsItems = new List<string>();
			this.InitializeComponent();
			// The timer raises Tick on this control's Dispatcher, which is what lets Tick touch
			// NewsDisplayTransitionText directly.
			this.t = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, Tick, Dispatcher);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        ~NewsDisplayControl()
		{
			try
			{
				this.t.Stop();
			}
			catch (Exception)
			{
			}

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateNews(string news)
		{
			this._newsItems.Clear();
			if (!string.IsNullOrEmpty(news))
			{
				this._newsItems.Add(news);
			}
		}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Tick(object sender, EventArgs e)
		{
			try
			{
				if (_newsItems.Count == 0)
					return;
				BitmapImage bi3 = new BitmapImage();
				bi3.BeginInit();
				bi3.UriSource = new Uri("pack://application:,,,/Module.Utility;component/Images/mail_32.png");
				bi3.EndInit();
				var image = new Image();
				image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				image.Stretch = Stretch.None;
				image.Source = bi3;
				this.NewsDisplayTransitionText.Visibility = Visibility.Visible;
				var stackPanel = new WrapPanel();
				stackPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
				stackPanel.Children.Add(image);
				stackPanel.Children.Add(new TextBlock()
				{
					Text = this._newsItems[_newsIndex++],
					SnapsToDevicePixels = true,
					VerticalAlignment = System.Windows.VerticalAlignment.Center,
					TextWrapping = System.Windows.TextWrapping.Wrap
				});
				this.NewsDisplayTransitionText.Content = stackPanel;
				if (this._newsItems.Count <= this._newsIndex)
				{
					_newsIndex = 0;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
