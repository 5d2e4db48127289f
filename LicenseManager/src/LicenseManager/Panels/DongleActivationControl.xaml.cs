/*
 * Lets the user pick a hardware dongle and see per-product license counts before continuing. The
 * refresh button enumerates dongles into the combo box and into a list kept in the same order, so
 * a combo index maps directly to a dongle object. Selecting a dongle fills the license list from a
 * background task while a progress bar advances once per product. Continue and cancel are
 * forwarded to the owning form through events, and continue is refused with an error box while the
 * combo is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Neurotec.Licensing;
using Module.Utility.Resources;
using Module.Utility.Util;

namespace LicenseManager.Panels
{
    /// <summary>
    /// Interaction logic for DongleActivationControl.xaml
    /// </summary>
    public partial class DongleActivationControl : UserControl
    {
        /// <summary>
        /// Kept parallel to cbDongles.Items: entry i is the dongle whose distributor id is shown at
        /// index i. Entries are disposed and replaced on each refresh.
        /// </summary>
        private readonly List<NLicManDongle> _dongleList;

        public DongleActivationControl()
        {
            _dongleList = new List<NLicManDongle>();

            InitializeComponent();
            DataContext = this;
        }

        #region EVENTS

        public event DongleActivationEventHandler OnContinuePressed;

        public event DongleActivationEventHandler OnCancelPressed;

        #endregion EVENTS

        private void btnDongleContinue_Click(object sender, RoutedEventArgs e)
        {
            // Only checks that some dongle is listed; the event carries no dongle.
            if (cbDongles.Items.Count > 0)
                OnContinuePressed();
            else
                MessageBox.Show(Module.Utility.Resources.Resources.UnableDetectDongle, Module.Utility.Resources.Resources.Error, MessageBoxButton.OK,
                                MessageBoxImage.Hand);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            OnCancelPressed();
        }

        #region Neurotec

        /// <summary>
        /// Rebuilds the list from scratch, disposing the previous dongle objects first. Any
        /// exception is logged and swallowed, leaving the combo in whatever state it had reached.
        /// </summary>
        private void FindDongle()
        {
            try
            {
                //need to cleanup the dongles
                foreach (NLicManDongle d in _dongleList)
                {
                    d.Dispose();
                }
                _dongleList.Clear();

                // Keeps the previous position across a refresh. If index 2 was selected and three
                // dongles are found, index 2 is selected again; if only two are found, nothing is
                // selected. With no earlier selection, the first dongle found is selected.
                int curIndex = 0;

                if (cbDongles.SelectedIndex >= 0)
                {
                    curIndex = cbDongles.SelectedIndex;
                }

                cbDongles.BeginInit();

                cbDongles.Items.Clear();
                _dongleList.Clear();

                // Enumeration continues until FindNextDongle returns null. The combo item and the
                // list entry are added together so their indices stay aligned.
                NLicManDongle dongle = NLicenseManager.FindFirstDongle();

                if (dongle != null)
                {
                    do
                    {
                        cbDongles.Items.Add(dongle.DistributorId.ToString(CultureInfo.InvariantCulture));

                        _dongleList.Add(dongle);

                        dongle = NLicenseManager.FindNextDongle();
                    } while (dongle != null);
                }
                cbDongles.EndInit();
                
                if (curIndex < cbDongles.Items.Count)
                {
                    // Changing SelectedIndex fires cbDongles_SelectionChanged, which loads the
                    // license counts for that dongle.
                    cbDongles.SelectedIndex = curIndex;
                }
                
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.License).LogError("DongleActivationControl.FindDongle:", ex);
            }
        }

        #endregion Neurotec

        private void cbDongles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is emptied even when the selection was lost during a refresh (index -1),
            // which then returns with nothing shown.
            lvLicCount.Items.Clear();

            if (cbDongles.SelectedIndex < 0)
                return;


            NLicManDongle dongle = _dongleList[cbDongles.SelectedIndex];
            // Product ids come from the license manager, not from the dongle. With 4 products the
            // bar starts at 1 and then receives four increments.
            uint[] productList = NLicenseManager.GetProductIds();

            progressBar1.Visibility = Visibility.Visible;
            progressBar1.Value = 1;
            progressBar1.Maximum = productList.Length;

            // The loop runs on a thread-pool task and touches the UI only through queued
            // Dispatcher.BeginInvoke calls. Each product adds up to three rows, one per supported
            // license type. Each row sits in its own local so the queued lambda adds that exact
            // row.
            Task task = Task.Factory.StartNew(() =>
            {
                foreach (uint prod in productList)
                {
                    //Development
                    if (NLicenseManager.IsLicenseTypeSupported(prod, NLicenseType.Development))
                    {
                        int nDev = dongle.GetLicenses().Length;
                        Product devProduct = new Product
                        {
                            ProductName = NLicenseManager.GetLongProductName(prod, NLicenseType.Development),
                            Count = nDev.ToString(CultureInfo.InvariantCulture)
                        };
                        Dispatcher.BeginInvoke(new Action(() => lvLicCount.Items.Add(devProduct)));
                    }
                    //Float
                    if (NLicenseManager.IsLicenseTypeSupported(prod, NLicenseType.FloatingAppServer))
                    {
                        int nFloat = dongle.GetLicenses().Length;
                        Product floatProduct = new Product
                        {
                            ProductName = NLicenseManager.GetLongProductName(prod, NLicenseType.FloatingAppServer),
                            Count = nFloat.ToString(CultureInfo.InvariantCulture)
                        };
                        Dispatcher.BeginInvoke(new Action(() => lvLicCount.Items.Add(floatProduct)));
                    }
                    //Fulltime
                    if (NLicenseManager.IsLicenseTypeSupported(prod, NLicenseType.FullTimeEmployee))
                    {
                        int nFull = dongle.GetLicenses().Length;
                        Product fullProduct = new Product
                        {
                            ProductName = NLicenseManager.GetLongProductName(prod, NLicenseType.FullTimeEmployee),
                            Count = nFull.ToString(CultureInfo.InvariantCulture)
                        };
                        Dispatcher.BeginInvoke(new Action(() => lvLicCount.Items.Add(fullProduct)));
                    }

                    // Advances once per product, however many rows that product added.
                    Dispatcher.BeginInvoke(new Action(() => progressBar1.Value += 1));
                }
            });

            // The continuation runs whether the task completed or faulted, so the bar is hidden on
            // the UI thread in both cases.
            task.ContinueWith(t => Dispatcher.Invoke(new Action(() =>
            {
                progressBar1.Visibility = Visibility.Hidden;
            })));
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            FindDongle();
        }

    }
}
