using System.Windows.Controls;
using System.ComponentModel;
using System;
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using UtilityResources = Module.Utility.Resources.Resources;
using NCheck.Core.Model;

namespace NCheckTray
{
    public partial class DbCreateWizardWindow : MetroWindow
    {
        BackgroundWorker bwDbAction;

        #region Private Variables
        bool dbUpdateSuccess = false;
        string DbUserName;
        string DbPassword;
        string DbAdminPassword;
        #endregion

        /// <summary>
        /// Event called when window is closed
        /// </summary>
        public event Action OnCloseEvent;

        /// <summary>
        /// Event called after all the database actions are finished
        /// </summary>
        public event Action OnApplyAndCloseEvent;

        public DbCreateWizardWindow()
        {
            InitializeComponent();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (!DbConfigControl.DatabseSettingsOk())
                return;

            //retrieve inputted data from creddential fields
            DbUserName = DbConfigControl.DbUserName;
            DbPassword = DbConfigControl.DbPassword;
            DbAdminPassword = DbConfigControl.DbAdminPassword;

            // Disabled so a second click cannot start another worker while one is running.
            btnApply.IsEnabled = false;
            bwDbAction = new BackgroundWorker();
            bwDbAction.DoWork += BwDbAction_DoWork;
            bwDbAction.RunWorkerCompleted += BwDbAction_RunWorkerCompleted;
            // Reset before each run so a success from an earlier run cannot close the window after
            // a failed one.
            dbUpdateSuccess = false;
            bwDbAction.RunWorkerAsync();
        }

        /// <summary>
        /// Sets the window in error mode.
        /// </summary>
        /// <param name="status"></param>
        public void SetError(StatusEnum status)
        {
            switch (status)
            {
                // With no database URL there is no server message to show, so the label is hidden.
                // Status values not listed here leave the label as it is.
                case StatusEnum.NoDatabase:
                    LabelServerMessage.Visibility = Visibility.Collapsed;
                    break;

                case StatusEnum.DbError:
                    LabelServerMessage.Content = UtilityResources.CantConnectExistingDb;
                    LabelServerMessage.Visibility = Visibility.Visible;
                    break;

                case StatusEnum.DbPasswordError:
                    LabelServerMessage.Content = UtilityResources.PasswdUnknown;
                    LabelServerMessage.Visibility = Visibility.Visible;
                    break;

                case StatusEnum.IncompatibleDb:
                    LabelServerMessage.Content = UtilityResources.IncompatibleDb;
                    LabelServerMessage.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Implements the actions to be done during the background thread work.
        /// </summary>
        private void BwDbAction_DoWork(object sender, DoWorkEventArgs e)
        {
            // With no database selected, success stays false and the run ends without a restart
            // prompt or closing.
            bool success = false;

            //apply the database settings when a database has been selected
            if (!string.IsNullOrEmpty(DbConfigControl.SelectedDbPath))
            {
                success = DbConfigControl.ApplyDatabaseSettings(DbUserName, DbPassword, DbAdminPassword);
                // On failure, dbUpdateSuccess keeps the false set in btnApply_Click, so the
                // completed handler only re-enables the button.
                if (!success)
                    return;
            }

            if (success)
            {
                dbUpdateSuccess = true;
            }
            else
            {
                dbUpdateSuccess = false;
            }
        }

        /// <summary>
        /// Implements the actions to be done after the background thread has completes the work.
        /// </summary>
        private async void BwDbAction_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The button is re-enabled whatever the outcome, so the user can correct the settings
            // and try again after a failure.
            btnApply.IsEnabled = true;

            if (dbUpdateSuccess)
            {
                //ask the user to restart the application so the database changes take effect
                await MessageDialog(UtilityResources.NCheckServer, UtilityResources.RestartApp);

                // Close raises Closing, which also fires OnCloseEvent, so listeners hear
                // OnApplyAndCloseEvent first and then OnCloseEvent. The worker already counts as
                // not busy here, so the close goes through.
                ApplyAndClose();
            }
        }

        /// <summary>
        /// Notifies the listeners that the database actions are finished and closes the window.
        /// </summary>
        private void ApplyAndClose()
        {
            OnApplyAndCloseEvent();
            this.Close();
        }

        /// <summary>
        /// Shows an MahApps MetroDialog for information for the user
        /// </summary>
        /// <param name="title">Title of message dialog</param>
        /// <param name="message">Content message to display</param>
        /// <returns></returns>
        async System.Threading.Tasks.Task MessageDialog(string title, string message)
        {
            MetroDialogSettings settings = new MetroDialogSettings()
            {
                AffirmativeButtonText = UtilityResources.OK,
                MaximumBodyHeight = 60,
                ColorScheme = this.MetroDialogOptions.ColorScheme
            };

            await this.ShowMessageAsync(title, message, MessageDialogStyle.Affirmative, settings);
        }

        /// <summary>
        /// Implements the OnWindowClosing event of the NC_Window window.
        /// </summary>
        private void NC_Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while the worker runs, so the window cannot go away halfway
            // through applying settings. A null worker means Apply was never pressed.
            if (bwDbAction != null && bwDbAction.IsBusy)
            {
                MessageBox.Show(UtilityResources.DbImportInProgress);
                e.Cancel = true;
                return;
            }

            OnCloseEvent();
        }

        /// <summary>
        /// Implements the when the user sets a default path.
        /// </summary>
        /// <param name="path">Path to the default database</param>
        internal void SelectDefaultDatabase(string path)
        {
            DbConfigControl.SetDefaultDatabase(path);
        }
    }
}
