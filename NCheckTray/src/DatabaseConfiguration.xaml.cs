/*
 * Lets the user pick the database for the tray application: create a new SQLite file, connect to
 * an existing SQLite file, or import an older .mda database into a new SQLite file. Menu handlers
 * set CreateNewDb, call Browse to choose a path, and then show the password fields that fit the
 * chosen mode. DatabseSettingsOk validates what was typed, and ApplyDatabaseSettings acts on it by
 * creating or connecting the file, setting the admin password and storing the final connection
 * string. The import path copies each old user, their password and biometric records, and their
 * attendance logs into the new file. The fields dayBeginTime and taskImportedCount carry state
 * between the import steps.
 */
namespace NCheckTray
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Module = global::Module;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;

    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;

    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using IdentificationRecord = NCheck.Core.Model.IdentificationRecord;
    using User = NCheck.Core.Model.User;
    using NCheck.Infastructure.Repositories.Ef.SQLite;
    using NCheck.Infastructure.Service;

    using ServiceUtil;

    /// <summary>
    /// Interaction logic for DatabaseConfiguration.xaml
    /// </summary>
    public partial class DatabaseConfiguration : UserControl
    {
        /// <summary>
        /// Number of event logs imported from the old database
        /// </summary>
        private int taskImportedCount;

        /// <summary>
        /// Day begin time of the old database
        /// </summary>
        private DateTime dayBeginTime;

        /// <summary>
        /// Set focus to the UI element
        /// </summary>
        /// <param name="element">UI element</param>
        public static void Focus(UIElement element)
        {
            // Focus returns false when the element cannot take focus yet, for example while it is
            // collapsed or not yet loaded. The retry is then queued on the element's dispatcher at
            // Input priority, so it runs after the pending layout work.
            if (!element.Focus())
            {
                // ThreadStart serves here only as a parameterless delegate type for BeginInvoke;
                // no thread is started.
                ThreadStart action = () => element.Focus();

                element.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, action);
            }
        }

        /// <summary>
        /// Gets a value indicating whether to create new db field
        /// </summary>
        public bool CreateNewDb { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether b new DB types
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> NewDbTypes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether connected db path
        /// </summary>
        public string SelectedDbPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether user changed Db setting
        /// </summary>
        public bool ChangeDatabaseSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether e version db path
        /// </summary>
        public string ImportOldDbPath { get; set; }

        /// <summary>
        /// Gets the db user name
        /// </summary>
        public string DbUserName
        {
            // Read from the control on every access and not cached, so the value is whatever is
            // typed at the moment of the call.
            get { return this.UserNameText.Text; }
        }

        /// <summary>
        /// Gets the db password
        /// </summary>
        public string DbPassword
        {
            // Read live from the password box. When creating files, ApplyDatabaseSettings and
            // CheckAndWriteOldDatabase use this value rather than their dbPass argument.
            get { return this.DatabasePasswordText.Password; }
        }

        /// <summary>
        /// Gets the db admin password
        /// </summary>
        public string DbAdminPassword
        {
            // Read live; this is the password that ChangeAdminPassword hashes and stores for the
            // admin user.
            get { return this.AdminPasswordText.Password; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConfiguration"/> class.
        /// </summary>
        public DatabaseConfiguration()
        {
            // The paths start as empty strings rather than null, so the IsNullOrEmpty and
            // Path.GetExtension checks work before any file has been chosen.
            this.ImportOldDbPath = string.Empty;
            this.SelectedDbPath = string.Empty;
            this.ChangeDatabaseSettings = false;

            this.InitializeComponent();

            // Offers two entries, in this order: creating a database and updating an existing one.
            // Their text comes from the resource file.
            this.NewDbTypes = new System.Collections.ObjectModel.ObservableCollection<string>();
            this.NewDbTypes.Add(Module.Utility.Resources.Resources.CreateDatabase);
            this.NewDbTypes.Add(Module.Utility.Resources.Resources.UpdateNCheckDatabase);
        }

        /// <summary>
        /// Shows the connected db path
        /// </summary>
        /// <param name="str">database connection string</param>
        public void ShowConnectedDb(string str)
        {
            // Any parsing failure, such as a missing Data Source key or a value without '=', is
            // logged and leaves the label unchanged.
            try
            {
                // Can be called from any thread. Off the UI thread it re-invokes itself
                // synchronously on the dispatcher and returns, so the label is only touched on the
                // UI thread.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action<string>(this.ShowConnectedDb), new object[] { str });
                    return;
                }

                // DbConnectionStringBuilder splits the string into key/value pairs, which allows
                // Data Source to be read by key.
                DbConnectionStringBuilder cb = new DbConnectionStringBuilder() { ConnectionString = str };

                string path = cb["Data Source"] as string;
                if (!string.IsNullOrEmpty(path))
                {
                    // The Data Source value is expected to hold a further key=value pair; the
                    // label shows the text after the first '=' up to the next ';'. For a value
                    // "x=C:\db.sqlite;y=1" the label reads C:\db.sqlite. A value without '=' makes
                    // the index throw, and the catch logs it.
                    this.lblConnectedTo.Text = path.Split('=')[1].Split(';')[0];
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Sets the default database path
        /// </summary>
        /// <param name="dbPath">database file path</param>
        public void SetDefaultDatabase(string dbPath)
        {
            // Puts the control into create mode for a path given by the caller, skipping the file
            // dialog that Browse would show.
            this.CreateNewDb = true;
            this.TextBlockNewPath.Visibility = Visibility.Collapsed;
            // Both path labels are hidden; TextBlockCurrent carries the creating message instead.
            this.lblConnectedTo.Visibility = Visibility.Collapsed;

            this.SelectedDbPath = dbPath;
            this.TextBlockCurrent.Text = string.Format(Module.Utility.Resources.Resources.CreatingDbAt, this.SelectedDbPath);

            // Shows the new-password and confirmation fields and sets ChangeDatabaseSettings, the
            // same as after a successful create-mode Browse.
            this.MenuFunctionConfig_Click();
        }

        /// <summary>
        /// Displays menu items
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event argument</param>
        private void MenuItemExisting_Click(object sender, RoutedEventArgs e)
        {
            // Existing mode must be set before Browse, because Browse uses this flag to choose an
            // open dialog instead of a save dialog.
            this.CreateNewDb = false;
            // Browse returns false on cancel, on an already connected file or on an error. The
            // form is then left as it was, although SelectedDbPath has been cleared.
            if (this.Browse())
            {
                // The confirmation fields are hidden because DatabseSettingsOk compares no
                // confirmations in existing mode.
                this.LabelConfirmDatabasePassword.Visibility = System.Windows.Visibility.Collapsed;
                this.ConfirmDatabasePasswordText.Visibility = System.Windows.Visibility.Collapsed;
                this.ConfirmAdminPasswordText.Visibility = System.Windows.Visibility.Collapsed;
                this.AdminConfirmPasswordLabel.Visibility = System.Windows.Visibility.Collapsed;
                this.LabelDBPassMessage.Text = Module.Utility.Resources.Resources.EnterDbPass;
                this.LabelAdminPassMessage.Text = Module.Utility.Resources.Resources.EnterExistingAdminPass;
                this.ExpanderDatabaseFilePassword.Visibility = System.Windows.Visibility.Visible;
                this.ExpanderAdminPassword.Visibility = System.Windows.Visibility.Visible;
                this.StackPanelNewDbLocation.Visibility = System.Windows.Visibility.Visible;

                // Clears any earlier error left from a previous attempt.
                this.ShowMessage(string.Empty);

                // An .mda file is imported into a new SQLite file by ApplyDatabaseSettings. The
                // import-location panel is therefore shown, and focus moves to its browse button.
                if (Path.GetExtension(this.SelectedDbPath).Equals(".mda", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.StackPanelImportOldDetails.Visibility = System.Windows.Visibility.Visible;
                    Focus(this.ButtonBrowseNewLocation);
                }
                else
                {
                    // For a .sqlite file any earlier import target is cleared, so
                    // ApplyDatabaseSettings will not redirect the stored connection to it.
                    this.StackPanelImportOldDetails.Visibility = System.Windows.Visibility.Collapsed;
                    this.TextBoxImportOldDbPath.Text = string.Empty;
                    this.ImportOldDbPath = string.Empty;
                    Focus(this.DatabasePasswordText);
                }

                // Records that the user changed the database choice.
                this.ChangeDatabaseSettings = true;
            }
        }

        /// <summary>
        /// Handles menu item
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event argument</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Create mode is set first so Browse shows a save dialog and rejects existing files.
            this.CreateNewDb = true;
            if (this.Browse())
            {
                // Display create new db related fields
                this.MenuFunctionConfig_Click();
            }
        }

        /// <summary>
        /// Handles menu function
        /// </summary>
        private void MenuFunctionConfig_Click()
        {
            // Shared by both create-mode paths. It shows both password pairs with confirmation and
            // the wording for a new database.
            this.LabelConfirmDatabasePassword.Visibility = System.Windows.Visibility.Visible;
            this.ConfirmDatabasePasswordText.Visibility = System.Windows.Visibility.Visible;
            this.ConfirmAdminPasswordText.Visibility = System.Windows.Visibility.Visible;
            this.AdminConfirmPasswordLabel.Visibility = System.Windows.Visibility.Visible;
            this.LabelDBPassMessage.Text = Module.Utility.Resources.Resources.EnterNewDbPass;
            this.LabelAdminPassMessage.Text = Module.Utility.Resources.Resources.EnterAdminPassForNewAccount;
            this.ExpanderDatabaseFilePassword.Visibility = System.Windows.Visibility.Visible;
            this.ExpanderAdminPassword.Visibility = System.Windows.Visibility.Visible;
            this.StackPanelNewDbLocation.Visibility = System.Windows.Visibility.Visible;

            // Import settings are cleared so that an earlier .mda selection cannot make
            // ApplyDatabaseSettings switch SelectedDbPath to a stale import target.
            this.StackPanelImportOldDetails.Visibility = System.Windows.Visibility.Collapsed;
            this.TextBoxImportOldDbPath.Text = string.Empty;
            this.ImportOldDbPath = string.Empty;

            this.ShowMessage(string.Empty);
            Focus(this.DatabasePasswordText);

            this.ChangeDatabaseSettings = true;
        }

        /// <summary>
        /// Handles Button Browse New Location Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event argument</param>
        private void ButtonBrowseNewLocation_Click(object sender, RoutedEventArgs e)
        {
            // Chooses where the imported SQLite file will be created. OverwritePrompt is off
            // because an existing file is refused outright below rather than confirmed.
            System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog()
                {
                    Title = Module.Utility.Resources.Resources.CreateDatabase,
                    Filter = string.Format("{0}(*.sqlite)|*.sqlite", Module.Utility.Resources.Resources.SqLiteDatabase),
                    OverwritePrompt = false,
                };

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // An import always creates a fresh file, so an existing file is rejected and the
                // previous import path is kept.
                if (File.Exists(fileDialog.FileName))
                {
                    this.ShowMessage(Module.Utility.Resources.Resources.DbAlreadyExists, System.Windows.Media.Brushes.Red);
                    return;
                }

                // The property and the text box are set together. DatabseSettingsOk later re-reads
                // the text box into ImportOldDbPath.
                this.ImportOldDbPath = fileDialog.FileName;
                this.TextBoxImportOldDbPath.Text = this.ImportOldDbPath;
            }
        }

        /// <summary>
        /// Browse the options and returns a value indicating whether to preceed further or not
        /// </summary>
        /// <returns>value which indicates whether to preceed the selection or not</returns>
        private bool Browse()
        {
            // Any exception from the dialogs is logged and an error message is shown. The method
            // then returns false because SelectedDbPath stays empty.
            try
            {
                // Cleared first so the return value reflects only this call's choice; a cancelled
                // dialog leaves it empty and the method returns false.
                this.SelectedDbPath = string.Empty;
                this.ShowMessage(string.Empty);

                if (this.CreateNewDb)
                {
                    System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog()
                    {
                        Title = Module.Utility.Resources.Resources.CreateDatabase,
                        Filter = string.Format("{0}(*.sqlite)|*.sqlite", Module.Utility.Resources.Resources.SqLiteDatabase),
                    };

                    // No overwrite prompt is shown, because the explicit File.Exists check below
                    // refuses any file that already exists.
                    fileDialog.OverwritePrompt = false;

                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (File.Exists(fileDialog.FileName))
                        {
                            // The path stays empty here, so Browse returns false and the create
                            // fields stay hidden.
                            this.ShowMessage(Module.Utility.Resources.Resources.DbAlreadyExists, System.Windows.Media.Brushes.Red);
                        }
                        else
                        {
                            this.SelectedDbPath = fileDialog.FileName;

                            this.TextBlockNewPath.Text =
                                string.Format("{0} : {1}", Module.Utility.Resources.Resources.NewDbName, this.SelectedDbPath);

                            this.TextBlockNewPath.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // Existing mode accepts both SQLite files and older .mda files; later steps
                    // tell them apart by extension.
                    System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog()
                    {
                        Title = Module.Utility.Resources.Resources.OpenDb,
                        Filter = string.Format("{0}(*.sqlite)|*.sqlite|{1}(*.mda)|*.mda", Module.Utility.Resources.Resources.SqLiteDatabase, Module.Utility.Resources.Resources.MSAccessDb),
                    };

                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Choosing the file already shown as connected is refused. The comparison
                        // is exact and case-sensitive against the label text set by
                        // ShowConnectedDb.
                        if (this.lblConnectedTo.Text.Equals(fileDialog.FileName))
                        {
                            this.ShowMessage(Module.Utility.Resources.Resources.DbAlreadyConnected, System.Windows.Media.Brushes.Red);
                        }
                        else
                        {
                            this.SelectedDbPath = fileDialog.FileName;
                            // Shows the chosen path in the existing-database wording, not the
                            // new-database wording used in create mode.
                            this.TextBlockNewPath.Text = string.Format(Module.Utility.Resources.Resources.ConnectingExistingDb, this.SelectedDbPath);
                            this.TextBlockNewPath.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
                this.ShowMessage(Module.Utility.Resources.Resources.OperationFailed, System.Windows.Media.Brushes.Red);
            }

            // True exactly when a path was accepted in this call.
            return !string.IsNullOrEmpty(this.SelectedDbPath);
        }

        /// <summary>
        /// Validates the db and settings
        /// </summary>
        /// <returns>returns a value indicating whether validation passed or not</returns>
        public bool DatabseSettingsOk()
        {
            // Returns true only when the inputs for the current mode pass. Each failing check
            // shows its own red message and focuses the field to be corrected.
            try
            {
                this.ShowMessage(string.Empty);

                // Create mode checks the database password first and then the admin password with
                // its confirmation. The && stops at the first failure, so only one message
                // appears.
                if (this.CreateNewDb)
                {
                    if (this.ValidateDatabasePassword() && this.ValidateAdminPassword())
                    {
                        return true;
                    }
                }
                else
                {
                    // The import path is read from the text box at validation time; for a .sqlite
                    // selection the box was emptied, so the path becomes empty too.
                    this.ImportOldDbPath = this.TextBoxImportOldDbPath.Text;

                    // An .mda source needs an import target, because ApplyDatabaseSettings creates
                    // the new SQLite file at that location.
                    if (Path.GetExtension(this.SelectedDbPath).Equals(".mda", StringComparison.InvariantCultureIgnoreCase) &&
                        string.IsNullOrEmpty(this.TextBoxImportOldDbPath.Text))
                    {
                        // Focus goes to the browse button because the import path can only be set
                        // through the save dialog.
                        this.ShowMessage(Module.Utility.Resources.Resources.SpecifyDbImportLocation, System.Windows.Media.Brushes.Red);
                        this.ButtonBrowseNewLocation.Focus();
                        return false;
                    }

                    // Existing mode checks only the admin password length; no confirmation is
                    // compared and the database password is not checked.
                    if (this.ValidateAdminPassword(false))
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
                this.ShowMessage(Module.Utility.Resources.Resources.OperationFailed, System.Windows.Media.Brushes.Red);
            }

            // Reached when a create-mode check fails or after an exception has been logged.
            return false;
        }

        /// <summary>
        /// Validates admin password.
        /// </summary>
        /// <param name="newAdmin">check while creating admin account?</param>
        /// <returns>value indicating whether entered admin passwords are valid or not</returns>
        private bool ValidateAdminPassword(bool newAdmin = true)
        {
            // The minimum is three characters after trimming, but the untrimmed password is what
            // gets compared and later hashed. For " ab " the trimmed length is 2, so the check
            // fails.
            if (string.IsNullOrEmpty(this.AdminPasswordText.Password) ||
                this.AdminPasswordText.Password.Trim().Length < 3)
            {
                // Selecting the text lets the user retype it directly.
                this.ShowMessage(Module.Utility.Resources.Resources.MinDbPassCharCount, System.Windows.Media.Brushes.Red);
                this.AdminPasswordText.Focus();
                this.AdminPasswordText.SelectAll();
                return false;
            }

            // Confirmation is required only when a new admin password is being set. The comparison
            // uses the current culture and is case-sensitive.
            if (newAdmin &&
                !this.AdminPasswordText.Password.Equals(
                    this.ConfirmAdminPasswordText.Password, StringComparison.CurrentCulture))
            {
                this.ShowMessage(Module.Utility.Resources.Resources.AdminPassConfirmationFailed, System.Windows.Media.Brushes.Red);
                this.AdminPasswordText.SelectAll();
                this.AdminPasswordText.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates database password
        /// </summary>
        /// <returns>value indicating whether Validates database password were valid or not</returns>
        private bool ValidateDatabasePassword()
        {
            // Both fields empty means the database gets no password, and that is accepted. If only
            // the confirmation is filled, the empty password fails the length check below.
            if (string.IsNullOrEmpty(this.DatabasePasswordText.Password) && string.IsNullOrEmpty(this.ConfirmDatabasePasswordText.Password))
            {
                return true;
            }

            // Same three-character minimum after trimming as for the admin password, but with its
            // own message.
            if (this.DatabasePasswordText.Password.Trim().Length < 3)
            {
                this.ShowMessage(Module.Utility.Resources.Resources.MinDbPasswordCharLen, System.Windows.Media.Brushes.Red);
                this.DatabasePasswordText.Focus();
                this.DatabasePasswordText.SelectAll();
                return false;
            }

            // A password such as "abcd" with an empty confirmation fails here, and focus moves
            // back to the password field.
            if (this.DatabasePasswordText.Password.Equals(this.ConfirmDatabasePasswordText.Password, StringComparison.CurrentCulture))
            {
                return true;
            }

            this.DatabasePasswordText.SelectAll();
            this.DatabasePasswordText.Focus();

            this.ShowMessage(Module.Utility.Resources.Resources.ConfirmDbPass, System.Windows.Media.Brushes.Red);

            return false;
        }

        /// <summary>
        /// displays message to the user
        /// </summary>
        /// <param name="message">message to be displayed</param>
        /// <param name="forgroundColor">color to be applied to text</param>
        public void ShowMessage(string message, Brush forgroundColor = null)
        {
            // Can be called from any thread: it marshals itself synchronously onto the UI thread
            // before touching the label.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string, Brush>(this.ShowMessage), new object[] { message, forgroundColor });
                return;
            }

            // An empty or null message hides the label, which is how the other methods clear an
            // earlier error.
            if (!string.IsNullOrEmpty(message))
            {
                this.lblMessage.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblMessage.Visibility = Visibility.Collapsed;
            }

            // A null brush means black, so informational messages need no colour argument.
            this.lblMessage.Foreground = forgroundColor ?? System.Windows.Media.Brushes.Black;
            this.lblMessage.Text = message;
        }

        /// <summary>
        /// Applies database settings
        /// </summary>
        /// <param name="userName">application user name</param>
        /// <param name="dbPass">database file password</param>
        /// <param name="adminPass">admin password</param>
        /// <returns>returns a value indicating whether user settings applied or not</returns>
        public bool ApplyDatabaseSettings(string userName, string dbPass, string adminPass)
        {
            // Expects DatabseSettingsOk to have passed and SelectedDbPath to be set. Create mode
            // builds the file with the password typed in the form, not the dbPass argument, and
            // then sets the admin password in it.
            if (this.CreateNewDb)
            {
                if (!ServiceUtil.DataBaseManager.CreateNewDatabase(this.SelectedDbPath, this.DbPassword, string.Empty))
                {
                    this.ShowMessage(Module.Utility.Resources.Resources.DbCreationFailed, System.Windows.Media.Brushes.Red);
                    return false;
                }

                // ChangeAdminPassword also rewrites the application's connection strings to point
                // at the new file before it writes the admin record.
                if (!this.ChangeAdminPassword(this.SelectedDbPath, this.DbPassword, this.DbAdminPassword))
                {
                    this.ShowMessage(Module.Utility.Resources.Resources.ChangeAdminPassFailed, System.Windows.Media.Brushes.Red);
                    // A new file whose admin password could not be set is deleted, so it is not
                    // left behind. A failed delete is only logged.
                    this.DeleteDatabase(this.SelectedDbPath);
                    return false;
                }
            }
            else
            {
                // An .mda selection is not connected to directly. It is imported into a new SQLite
                // file at ImportOldDbPath.
                if (Path.GetExtension(this.SelectedDbPath).Equals(".mda", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Shown in black as progress; CheckAndWriteOldDatabase replaces it with its
                    // own messages.
                    this.ShowMessage(Module.Utility.Resources.Resources.PreviousVersionDetcted);

                    if (!this.CopyOldDbToSqliteDb())
                    {
                        // The import has already shown its own failure message, so none is added
                        // here.
                        return false;
                    }
                }
                else
                {
                    // A .sqlite file is checked by opening a connection with the dbPass argument;
                    // the remaining arguments are passed as false and empty strings.
                    DatabaseConnectionStatus status = ServiceUtil.DataBaseManager.ConnectSqliteDb(
                        this.SelectedDbPath, dbPass, false, string.Empty, string.Empty);

                    // Each failing status maps to its own message, and any status not listed gets
                    // the generic error text. Nothing is stored when the connection fails.
                    if (status != DatabaseConnectionStatus.CanConnect)
                    {
                        if (status == DatabaseConnectionStatus.IncompatibleDb)
                        {
                            // The message includes the core version reported by CoreVersion.
                            this.ShowMessage(
                                string.Format(Module.Utility.Resources.Resources.SelectedVerionCantImport, NCheck.Core.CoreVersion.GetVersion()),
                                System.Windows.Media.Brushes.Red);
                        }
                        else if (status == DatabaseConnectionStatus.InvalidDatabasePassword)
                        {
                            this.ShowMessage(Module.Utility.Resources.Resources.CantConnectDbPassWrong, System.Windows.Media.Brushes.Red);
                        }
                        else if (status == DatabaseConnectionStatus.InvalidAdminPassword)
                        {
                            this.ShowMessage(Module.Utility.Resources.Resources.CantConnectAdminNotFound, System.Windows.Media.Brushes.Red);
                        }
                        else if (status == DatabaseConnectionStatus.UserNotFound)
                        {
                            this.ShowMessage(Module.Utility.Resources.Resources.CantConnectAdminDataWrong, System.Windows.Media.Brushes.Red);
                        }
                        else
                        {
                            this.ShowMessage(Module.Utility.Resources.Resources.CantConnectError, System.Windows.Media.Brushes.Red);
                        }

                        return false;
                    }
                }
            }

            // After an import, the stored connection points at the new SQLite file at
            // ImportOldDbPath, not at the .mda source. In the other paths ImportOldDbPath has been
            // cleared, so SelectedDbPath is kept.
            if (!string.IsNullOrEmpty(this.ImportOldDbPath))
            {
                this.SelectedDbPath = this.ImportOldDbPath;
            }

            // Built with the dbPass argument; ServerConfig stores it under the application's
            // connection string name.
            string connStr = ServiceUtil.DataBaseManager.GetConnectionString(
                this.SelectedDbPath, dbPass, string.Empty);
            ServiceUtil.ServerConfig.SetConnectionString(
                connStr, Module.Utility.Constants.ConnectionStringName);
            // The label is updated from the same string that was stored, so what is shown matches
            // what is saved.
            this.ShowConnectedDb(connStr);

            return true;
        }

        /// <summary>
        /// Deletes the database file permanently
        /// </summary>
        /// <param name="e">sqlite database file path</param>
        private void DeleteDatabase(string e)
        {
            // Errors such as a locked or missing file are logged and not rethrown, so the caller
            // still returns its own failure message.
            try
            {
                File.Delete(e);
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// change admin password
        /// </summary>
        /// <param name="sqlPath">sqlite file path</param>
        /// <param name="dbPass">database file password</param>
        /// <param name="adminPass">admin password</param>
        /// <returns>returns a value indicating whether admin password changed or not</returns>
        private bool ChangeAdminPassword(string sqlPath, string dbPass, string adminPass)
        {
            // Returns true only when a first customer, at least one ClientAdmin group and a user
            // named admin in those groups are all found. Otherwise, or on any exception, it
            // returns false.
            try
            {
                // Clear the connections before updateing the conenction string
                this.ClearAccessAndSqliteConnections(sqlPath, dbPass);

                // All four repositories share this one connection string for the target file.
                string connectionString = ServiceUtil.DataBaseManager.GetConnectionString(sqlPath, dbPass, string.Empty);

                CustomerRepository custRepository = new CustomerRepository(connectionString);

                UserGroupRepository grpRepository = new UserGroupRepository(connectionString);

                UserRepository userRepository = new UserRepository(connectionString);

                SettingsRepository settingsRepository = new SettingsRepository(connectionString);

                // -1 means no customer exists, and the method then ends with false.
                long customerId = custRepository.GetFirstCustomerId();

                if (customerId != -1)
                {
                    IList<UserGroupWithTasks> userGroupAcount = grpRepository.GetUserGroupsForCustomer(customerId, UserGroupRole.ClientAdmin);

                    if (userGroupAcount != null && userGroupAcount.Count > 0)
                    {
                        // Group ids are collected so the admin lookup covers every ClientAdmin
                        // group of the customer.
                        List<long> userGrps = new List<long>();

                        foreach (UserGroupWithTasks group in userGroupAcount)
                        {
                            userGrps.Add(group.UserGroupId);
                        }

                        // Only the first user returned is updated, even if several groups contain
                        // a user named admin.
                        IList<User> users = grpRepository.GetUsersByUserName("admin", userGrps, false);

                        if (users != null && users.Count > 0)
                        {
                            // Every existing password record of that user is removed, so the
                            // record added below replaces them.
                            IList<IdentificationRecord> records = userRepository.GetIdentificationRecords(
                                users.First().UserId, false, IdentificationType.Password);

                            if (records != null && records.Count > 0)
                            {
                                List<long> ids = new List<long>();
                                foreach (IdentificationRecord rec in records)
                                {
                                    ids.Add(rec.Id);
                                }

                                userRepository.RemoveIdentificationRecords(ids);
                            }

                            List<IdentificationRecord> adminIdRecords = new List<IdentificationRecord>();
                            // The stored value is the UTF-8 bytes of the string that GetMd5Hash
                            // returns, not the raw hash bytes. Any code that checks this password
                            // must build the value the same way.
                            IdentificationRecord pwdTemplateRecord = new IdentificationRecord()
                            {
                                Id = Constants.IdNotSet,
                                UserId = users.First().UserId,
                                IdType = IdentificationType.Password,
                                IdentificationValue = Encoding.UTF8.GetBytes(this.GetMd5Hash(adminPass)),
                            };

                            adminIdRecords.Add(pwdTemplateRecord);

                            // Added only after the old records are removed; an exception between
                            // the two steps leaves the user without a password record.
                            userRepository.AddIdentificationRecords(adminIdRecords);

                            // Sets admin flag
                            settingsRepository.SetPasswordConfigured(customerId, true);

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogInfoMessage("Failed to change admin password");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Clear the connections before updateing the conenction string
        /// </summary>
        /// <param name="sqlitePath">sqlite file path</param>
        /// <param name="dbPass">database file password</param>
        private void ClearAccessAndSqliteConnections(string sqlitePath, string dbPass)
        {
            // Opens the configuration file of the running executable itself, not a per-user file.
            System.Configuration.Configuration configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            string connectionString = ServiceUtil.DataBaseManager.GetConnectionString(sqlitePath, dbPass, string.Empty);
            System.Configuration.ConnectionStringSettings connString = new System.Configuration.ConnectionStringSettings
            {
                ConnectionString = connectionString,
                Name = Module.Utility.Constants.ConnectionStringName,
            };

            // The provider name is set to the application's EntityClient constant.
            connString.ProviderName = Module.Utility.Constants.EntityClient;

            // Every existing connection string is removed and only this one remains.
            // CheckAndWriteOldDatabase later reads ConnectionStrings[0] and gets this entry.
            configFile.ConnectionStrings.ConnectionStrings.Clear();
            configFile.ConnectionStrings.ConnectionStrings.Add(connString);

            // Saves with forceSaveAll set to true and waits two seconds. RefreshSection then makes
            // later ConfigurationManager reads load the saved section instead of the cached one.
            configFile.Save(System.Configuration.ConfigurationSaveMode.Modified, true);
            Thread.Sleep(2000);
            System.Configuration.ConfigurationManager.RefreshSection("connectionStrings");
        }

        /// <summary>
        /// Copies the old database to sqlite database
        /// </summary>
        /// <returns>returns a value indicating whether Db is copied or not</returns>
        private bool CopyOldDbToSqliteDb()
        {
            try
            {
                // Any exception that escapes the import is logged and turned into false.
                return this.CheckAndWriteOldDatabase();
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("Import Old db failed");

                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Copies settings from the old database to new database
        /// </summary>
        /// <returns>value indicating whether settings copied successfully or not</returns>
        private bool CheckAndWriteOldDatabase()
        {
            // Returns true only when the old database was reached and the user loop finished.
            // Per-user failures inside AddBiometricTemplates and AddOldFile are logged and do not
            // change the result.
            bool success = false;
            // The count of imported logs starts at zero for each import and grows across all
            // users; it appears in every progress message.
            this.taskImportedCount = 0;

            try
            {
                // The new SQLite file goes at ImportOldDbPath and uses the database password typed
                // in the form.
                if (!ServiceUtil.DataBaseManager.CreateNewDatabase(this.ImportOldDbPath, this.DbPassword, string.Empty))
                {
                    this.ShowMessage(Module.Utility.Resources.Resources.NewDbCreationFailed, System.Windows.Media.Brushes.Red);
                    return false;
                }

                // Besides setting the admin password, this call rewrites the config connection
                // strings to the new file, and the read below depends on that.
                if (!this.ChangeAdminPassword(this.ImportOldDbPath, this.DbPassword, this.DbAdminPassword))
                {
                    this.ShowMessage(Module.Utility.Resources.Resources.ChangeAdminPassFailed, System.Windows.Media.Brushes.Red);
                    return false;
                }

                this.ShowMessage(Module.Utility.Resources.Resources.ImportingData);

                /* From new DB path get info to create eneitites */
                string newDbPath = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None)
                                       .ConnectionStrings.ConnectionStrings[0]
                                       .ConnectionString;

                // newDbPath is a full connection string: the single entry ChangeAdminPassword just
                // wrote. Every repository below therefore works on the new file.
                CustomerRepository custRepository = new CustomerRepository(newDbPath);
                UserGroupRepository grpRepository = new UserGroupRepository(newDbPath);
                UserRepository userRepository = new UserRepository(newDbPath);

                // GetFirstCustomerId returns -1 when no customer exists, which is checked below.
                long customerId = custRepository.GetFirstCustomerId();
                TaskRepository taskRepository = new TaskRepository(newDbPath);
                // The service is used only to match faces against templates already in the new
                // database.
                LocalAdministratorService userService = new LocalAdministratorService(newDbPath, false);
                SettingsRepository settingsRepository = new SettingsRepository(newDbPath);

                // The first task of the new database receives the old day-begin time and all
                // imported logs.
                long taskId = taskRepository.GetFirstTaskId();

                if (customerId != -1)
                {
                    // Imported users join the first Common-role group of the customer; without any
                    // such group nothing is imported.
                    IList<UserGroupWithTasks> userGrpsList = grpRepository.GetUserGroupsForCustomer(customerId, UserGroupRole.Common);

                    if (userGrpsList != null && userGrpsList.Count > 0)
                    {
                        // Connect to Old database
                        NCheck.Core.Model.DatabaseConnectionStatus connStatus =
                            ServiceUtil.DataBaseManager.Connect(this.SelectedDbPath, this.DbPassword);

                        // The DataBaseManager calls below that fetch old data run while this
                        // connection is open. The finally block disconnects it on every path.
                        if (connStatus == DatabaseConnectionStatus.CanConnect)
                        {
                            settingsRepository.SetPasswordConfigured(customerId, true);
                            // Stored in a field because AddOldFile uses it to align each user's
                            // first log window.
                            this.dayBeginTime = ServiceUtil.DataBaseManager.GetDayBeginTime();

                            /* Get Task */
                            NCheck.Core.Model.Task task = taskRepository.GetTask(taskId);

                            // hard coding because old database don't have any reference for task
                            task.StartTimeSeconds =
                                (long)new TimeSpan(this.dayBeginTime.Hour, this.dayBeginTime.Minute, this.dayBeginTime.Second).TotalSeconds;

                            // The task starts at the old day-begin time of day and spans 86399
                            // seconds, one second short of a full day. For example, a day begin of
                            // 06:30:15 gives StartTimeSeconds = 6*3600 + 30*60 + 15 = 23415.
                            task.SpanTimeSeconds = 86399;
                            taskRepository.UpdateTask(task);

                            List<OldNCheckUser> oldUsers = ServiceUtil.DataBaseManager.GetUsersData();

                            int totalUsers = 0;
                            int currUser = 1;

                            foreach (OldNCheckUser oldUser in oldUsers)
                            {
                                // The progress text holds a 1-based user number, the total number
                                // of users and the logs imported so far. The same string is passed
                                // to AddOldFile.
                                string strUserImportDetails =
                                    string.Format(Module.Utility.Resources.Resources.UserImportText, currUser++, oldUsers.Count, this.taskImportedCount);

                                this.ShowMessage(strUserImportDetails);

                                /*** Add this old User to New User Table&  Atach to the first user group ***/
                                long userId = Constants.IdNotSet;
                                // UserId starts as IdNotSet. AddUser returns the assigned id
                                // through its out parameter, and that id is used for the group,
                                // template and log records.
                                User newUser = new User
                                {
                                    CustomerId = customerId,
                                    CreatedDate = DateTime.Now,
                                    EmailAddress = oldUser.Email,
                                    FirstName = oldUser.Name,
                                    Status = oldUser.IsBlocked ? UserStatus.Blocked : UserStatus.Active,
                                    LastName = oldUser.LastName,
                                    LoginName = oldUser.LoginName,
                                    StringField1 = oldUser.EmpId,
                                    Photo = oldUser.Photo,
                                    UserId = userId,
                                    ModifiedDate = DateTime.Now,
                                };

                                bool saveSucceed = false, isUpdate = false;

                                // When AddUser returns false, the user gets no groups, templates
                                // or logs, and the loop moves on to the next user.
                                if (userRepository.AddUser(newUser, out userId, out saveSucceed, out isUpdate))
                                {
                                    // Add user to the first user group of the customer
                                    grpRepository.AttachUsers(userGrpsList[0].UserGroupId, new List<long> { userId }, false);

                                    // Add user to TimeTrackingUserGroup user group
                                    UserGroupWithTasks attendantJobGrp = grpRepository.GetUserGroupByRole(UserGroupRole.Common);
                                    // Each imported user is attached twice: to the first group
                                    // from the Common-role list and to the group that
                                    // GetUserGroupByRole returns for Common.
                                    grpRepository.AttachUsers(attendantJobGrp.UserGroupId, new List<long> { userId }, false);

                                    // Templates are added before logs. A failure in one is logged
                                    // inside its method and does not stop the other.
                                    this.AddBiometricTemplates(userId, userRepository, oldUser, userGrpsList[0], userService);

                                    // now import all elog for this user
                                    this.AddOldFile(userId, oldUser, customerId, task, taskRepository, strUserImportDetails);
                                }

                                totalUsers++;
                            }

                            success = true;
                        }
                        else if (connStatus == DatabaseConnectionStatus.InvalidDatabasePassword)
                        {
                            this.ShowMessage(Module.Utility.Resources.Resources.InvalidDatabaseFilePassword, System.Windows.Media.Brushes.Red);
                        }
                        else
                        {
                            this.ShowMessage(Module.Utility.Resources.Resources.Cannot_connect_to_access_database, System.Windows.Media.Brushes.Red);
                        }
                    }
                    else
                    {
                        // A customer without Common-role groups gets the same message as a missing
                        // customer.
                        this.ShowMessage(Module.Utility.Resources.Resources.Customer_do_not_exists, System.Windows.Media.Brushes.Red);
                    }
                }
                else
                {
                    this.ShowMessage(Module.Utility.Resources.Resources.Customer_do_not_exists, System.Windows.Media.Brushes.Red);
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("Import Old db failed");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
            }
            finally
            {
                // The old-database connection is closed whether the import succeeded, failed or
                // threw.
                ServiceUtil.DataBaseManager.Disconnect();
            }

            return success;
        }

        /// <summary>
        /// Adds biometric fingerprints to new database
        /// </summary>
        /// <param name="usrId">user identifier</param>
        /// <param name="userRepository">userRepository</param>
        /// <param name="oldUser">old user account</param>
        /// <param name="userGroup">user group of the new user</param>
        /// <param name="userService">service used to match existing face templates</param>
        private void AddBiometricTemplates(long usrId, UserRepository userRepository, OldNCheckUser oldUser, NCheck.Core.Model.UserGroup userGroup, LocalAdministratorService userService)
        {
            // Needed only as an out argument for MatchSync.
            UserGroupRole matchedGroupRole = default(UserGroupRole);

            try
            {
                // Templates are looked up by the old user's ID in the old database, which must
                // still be connected.
                OldNCheckBioTemplate[] templates = ServiceUtil.DataBaseManager.GetTemplates(oldUser.ID);
                // A user with neither templates nor an old password gets no identification
                // records.
                if ((templates != null && templates.Length > 0) || !string.IsNullOrEmpty(oldUser.Password))
                {
                    // Attach all templates to the new user
                    List<IdentificationRecord> idRecords = new List<IdentificationRecord>();

                    // Add password for the user if exists
                    if (!string.IsNullOrEmpty(oldUser.Password))
                    {
                        // The old password is trimmed before hashing, and it is stored in the same
                        // form that ChangeAdminPassword writes.
                        IdentificationRecord pwdTemplateRecord = new IdentificationRecord()
                        {
                            Id = Constants.IdNotSet,
                            UserId = usrId,
                            IdType = IdentificationType.Password,
                            IdentificationValue = Encoding.UTF8.GetBytes(this.GetMd5Hash(oldUser.Password.Trim())),
                        };

                        idRecords.Add(pwdTemplateRecord);
                    }

                    // A null template array is treated as empty.
                    foreach (OldNCheckBioTemplate bioTemplate in templates ?? new OldNCheckBioTemplate[0])
                    {
                        // Entries without template data are skipped instead of failing the whole
                        // user.
                        if (bioTemplate == null || bioTemplate.Template == null)
                        {
                            continue;
                        }

                        // The stored bytes are parsed as an NTemplate; its face, finger and iris
                        // records are handled separately below.
                        Neurotec.Biometrics.NTemplate template = new Neurotec.Biometrics.NTemplate(bioTemplate.Template);

                        if (template.Faces != null && template.Faces.Records.Count > 0)
                        {
                            foreach (Neurotec.Biometrics.NLRecord face in template.Faces.Records)
                            {
                                NCheck.Core.Model.IdentificationTypeValuePair idValuePair =
                                    new NCheck.Core.Model.IdentificationTypeValuePair()
                                {
                                    IdType = IdentificationType.Face,
                                    IdentificationValue = face.Save().ToArray()
                                };

                                bool saveSucceed = false;
                                bool isUpdate = false;
                                List<int> addedTemplateIndexes = new List<int>();

                                // Each face is matched against the new database before it is
                                // stored. Only a face that matches no existing user is added, so
                                // one face is not stored under two users.
                                NCheck.Core.Model.NCheckServiceReturnValue<IList<User>> existingFaceUsers = userService.MatchSync(
                                    1, 
                                    string.Empty, 
                                    null, 
                                    idValuePair, 
                                    out saveSucceed, 
                                    out matchedGroupRole, 
                                    out isUpdate,
                                    ref addedTemplateIndexes,
                                    false,
                                    false,
                                    -1);

                                // This is not added to the db, add it to the User
                                if (existingFaceUsers == null || existingFaceUsers.ReturnValue == null || existingFaceUsers.ReturnValue.Count <= 0)
                                {
                                    // The PNG image of the whole old template is attached to every
                                    // record made from that template.
                                    IdentificationRecord idRecord =
                                        new IdentificationRecord()
                                        {
                                            Id = Constants.IdNotSet,
                                            UserId = usrId,
                                            IdType = IdentificationType.Face,
                                            Image = bioTemplate.ImagePng,
                                            IdentificationValue = face.Save().ToArray()
                                        };

                                    idRecords.Add(idRecord);
                                }
                            }
                        }

                        if (template.Fingers != null && template.Fingers.Records.Count > 0)
                        {
                            // Finger and iris records are added without any matching, one
                            // identification record for each record in the template.
                            idRecords.AddRange(
                                from Neurotec.Biometrics.NFRecord finger in template.Fingers.Records 
                                select new NCheck.Core.Model.IdentificationRecord()
                                {
                                    Id = Constants.IdNotSet,
                                    UserId = usrId,
                                    IdType = IdentificationType.Fp,
                                    Image = bioTemplate.ImagePng,
                                    IdentificationValue = finger.Save().ToArray()
                                });
                        }

                        if (template.Irises != null && template.Irises.Records.Count > 0)
                        {
                            idRecords.AddRange(
                                from Neurotec.Biometrics.NERecord iris in template.Irises.Records 
                                select new NCheck.Core.Model.IdentificationRecord()
                                {
                                    Id = Constants.IdNotSet,
                                    UserId = usrId,
                                    IdType = IdentificationType.Iris,
                                    Image = bioTemplate.ImagePng,
                                    IdentificationValue = iris.Save().ToArray()
                                });
                        }
                    }

                    // All of the user's records are written in one call at the end. An exception
                    // anywhere before this point means none of the user's records are stored.
                    if (idRecords.Count > 0)
                    {
                        userRepository.AddIdentificationRecords(idRecords);
                    }
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("Failed to import user template");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Adds the log history from old database to new database
        /// </summary>
        /// <param name="newUsrId">new database user identifier</param>
        /// <param name="oldUser">old application account detailing</param>
        /// <param name="custId">customer identifier</param>
        /// <param name="task">new database task</param>
        /// <param name="taskRepository">taskReposiotry</param>
        /// <param name="detailString">string to be displayed to the user on system tray</param>
        private void AddOldFile(long newUsrId, OldNCheckUser oldUser, long custId, NCheck.Core.Model.Task task, TaskRepository taskRepository, string detailString)
        {
            // Imports one user's old logs into the given task in 365-day windows. It starts at the
            // task day that holds the user's first log and stops once a window would start after
            // now. Errors are logged, and windows already imported stay imported.
            try
            {
                // Only the first and last events of the task are used; they act as the two ends of
                // a toggle.
                IList<NCheck.Core.Model.Event> events = taskRepository.GetAttachedEvents(task.TaskId);

                if (task.TaskId != Constants.IdNotSet)
                {
                    // At least two events are needed so that the first and last events differ.
                    if (events != null && events.Count >= 2)
                    {
                        // Get the first log of this user
                        OldNcheckLog firstUserLog = ServiceUtil.DataBaseManager.GetUsersFirstLogData(oldUser.ID);

                        // An ID equal to IdNotSet marks a user with no logs in the old database.
                        if (firstUserLog.ID == Constants.IdNotSet)
                        {
                            return;
                        }

                        // First log day begin time
                        DateTime fromDate = firstUserLog.Time.Date + this.dayBeginTime.TimeOfDay;

                        // fromDate is the day-begin time on the date of the first log, and a log
                        // before that time belongs to the previous task day. With a day begin of
                        // 06:00 and a first log at 03:00, fromDate moves back to 06:00 the day
                        // before.
                        if (firstUserLog.Time < fromDate)
                        {
                            fromDate = fromDate.AddDays(-1);
                        }

                        // Each window covers 365 days, and the next window starts where the
                        // previous one ends.
                        DateTime toDate = fromDate.AddDays(365);

                        do
                        {
                            List<OldNcheckLog> logData = ServiceUtil.DataBaseManager.GetlogDataRange(fromDate, toDate, oldUser.ID);

                            // An empty window imports nothing but still advances the loop.
                            if (logData != null && logData.Count > 0)
                            {
                                List<NCheck.Core.Model.EventLog> newLogs = new List<NCheck.Core.Model.EventLog>();
                                // The event id restarts at the last event for every window, so the
                                // first Login or Logout log of a window toggles to the first
                                // event.
                                long eventId = events[events.Count - 1].EventId;

                                for (int i = 0; i < logData.Count; i++)
                                {
                                    eventId = this.ChangeEvents(eventId, events, logData[i].RegisterType);

                                    // if previous and this event are same and biometric and time is changed toggle the event
                                    NCheck.Core.Model.EventLog prevEvtLog = newLogs.LastOrDefault();
                                    // When the toggle lands on the last event but the previous log
                                    // lies in a different task instance, the sequence restarts at
                                    // the first event. The check uses the task start and span set
                                    // in CheckAndWriteOldDatabase.
                                    if (prevEvtLog != null && eventId == events[events.Count - 1].EventId &&
                                        !NCheck.Infastructure.Util.TaskHelper.IsSameInstance(
                                        task.StartTimeSeconds, task.SpanTimeSeconds, prevEvtLog.TimeStamp, logData[i].Time))
                                    {
                                        eventId = events[0].EventId;
                                    }

                                    // LogType depends only on LoginType: 5 means Login and every
                                    // other value means Logout. TaskStart is the start of the task
                                    // instance that contains the log time.
                                    NCheck.Core.Model.EventLog eventLog = new NCheck.Core.Model.EventLog()
                                    {
                                        EventLogId = Constants.IdNotSet,
                                        CreatedDate = DateTime.Now,
                                        TimeStamp = logData[i].Time,
                                        UserId = newUsrId,
                                        Description = "Usre Logged",
                                        CustomerId = custId,
                                        TaskId = task.TaskId,
                                        LogType = (logData[i].LoginType == 5) ? EventLogType.Login : EventLogType.Logout,

                                        AttendantId = Constants.IdNotSet,
                                        EventId = eventId,
                                        DeviceId = Constants.IdNotSet,
                                        ModifiedDate = DateTime.Now,
                                        WorkTimeInSeconds = task.WorkTmeInSeconds,
                                        TaskStart = this.GetOldTaskStartDate(task, logData[i].Time),
                                        TaskEndInSeconds = task.SpanTimeSeconds
                                    };

                                    newLogs.Add(eventLog);
                                }

                                // Each window's logs go in as one batch together with the first
                                // event id. The running count grows only when the batch reports
                                // success.
                                if (this.importEventLogInTransaction(taskRepository, newLogs, events[0].EventId, firstUserLog.ID))
                                {
                                    this.taskImportedCount += newLogs.Count;
                                }
                            }

                            // The loop runs at least once and stops when the next window would
                            // start after the current time.
                            fromDate = toDate;
                            toDate = fromDate.AddDays(365);
                        } while (!(fromDate > DateTime.Now));
                    }
                    else
                    {
                        Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("Evetns count less than 2");
                    }
                }
                else
                {
                    Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("no TaskId");
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("AddOldFile Failed");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
            }
        }

        /// <summary>
        /// Gets the task start date
        /// </summary>
        /// <param name="task">neurotec task</param>
        /// <param name="dt">date time</param>
        /// <returns>task start date</returns>
        private DateTime GetOldTaskStartDate(NCheck.Core.Model.Task task, DateTime dt)
        {
            // Works out which daily task instance contains dt. Today's start is midnight of dt
            // plus StartTimeSeconds, and yesterday's instance ends SpanTimeSeconds after
            // yesterday's start.
            DateTime dateTimeCurrentDate = new DateTime(dt.Year, dt.Month, dt.Day);

            dateTimeCurrentDate = dateTimeCurrentDate.AddSeconds(task.StartTimeSeconds);
            DateTime dateTimeCurrentStart = dateTimeCurrentDate.AddDays(-1);
            DateTime dateTimeCurrentEnd = dateTimeCurrentStart.AddSeconds(task.SpanTimeSeconds);

            // With a start of 21600 (06:00) and a span of 86399, yesterday's instance ends today
            // at 05:59:59. A dt of today 05:00 returns yesterday 06:00, and a dt of today 07:00
            // returns today 06:00.
            if (dt <= dateTimeCurrentEnd)
            {
                return dateTimeCurrentStart;
            }
            else
            {
                dateTimeCurrentDate = new DateTime(dt.Year, dt.Month, dt.Day);

                // Otherwise dt falls in the instance that started today.
                return dateTimeCurrentDate.AddSeconds(task.StartTimeSeconds);
            }
        }

        /// <summary>
        /// imports even log in an transaction
        /// </summary>
        /// <param name="taskRepository">task repository instance</param>
        /// <param name="eventLogs">event log instance</param>
        /// <param name="eventIdFromEvents">event id</param>
        /// <param name="logId">log identifier</param>
        /// <returns>returns a value indicating whether event log is imported/created successfully or not</returns>
        private bool importEventLogInTransaction(
            TaskRepository taskRepository, IList<NCheck.Core.Model.EventLog> eventLogs, long eventIdFromEvents, int logId)
        {
            // Receives only BatchImportEventLog's out value.
            long lastEventLogId = 0;
            try
            {
                // A false result and an exception both log the id passed in and return false; the
                // caller then leaves the running count unchanged.
                if (!taskRepository.BatchImportEventLog(eventLogs, eventIdFromEvents, out lastEventLogId))
                {
                    Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("FrontDesk attendance not imported for user id=" + logId);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("FrontDesk attendance not imported for user id=" + logId);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Change log type; without this, Present and Absent will not be balanced
        /// </summary>
        /// <param name="eventId">event id</param>
        /// <param name="events">list of events</param>
        /// <param name="type">Event log type</param>
        /// <returns>the event identifier to be used for the log</returns>
        private long ChangeEvents(long eventId, IList<NCheck.Core.Model.Event> events, int type)
        {
            // With events A, B, C, types 0 and 3 flip between A and C: from C they give A, and
            // from A or B they give C. Type 1 gives A and type 2 gives C. Any other type logs an
            // error and keeps the incoming id.
            long evt = eventId;

            if (type == 3 || type == 0)     // Login || Logout
            {
                if (evt == events[events.Count - 1].EventId)
                {
                    evt = events[0].EventId;
                }
                else
                {
                    evt = events[events.Count - 1].EventId;
                }
            }
            else if (type == 1)     // Auto-Login
            {
                evt = events[0].EventId;
            }
            else if (type == 2)     // Auto-Logout
            {
                evt = events[events.Count - 1].EventId;
            }
            else
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.TrayApplication).LogError("Wrong type=" + type);
            }

            return evt;
        }

        /// <summary>
        /// Logic to get Md5 password from a given string
        /// </summary>
        /// <param name="password">password to be encrypted</param>
        /// <returns>md5 password</returns>
        private string GetMd5Hash(string password)
        {
            // Encoding.ASCII turns characters outside ASCII into '?' before hashing, so such
            // passwords hash as if '?' stood in their place.
            System.Security.Cryptography.MD5CryptoServiceProvider md5Hasher =
                            new System.Security.Cryptography.MD5CryptoServiceProvider();

            byte[] arrbytHashValue = System.Text.Encoding.ASCII.GetBytes(password);

            arrbytHashValue = md5Hasher.ComputeHash(arrbytHashValue);

            // The 16 hash bytes are decoded as ASCII text, which also turns bytes above 127 into
            // '?'. Callers store this string as UTF-8 bytes, so any code that checks a password
            // must repeat these exact steps.
            return System.Text.Encoding.ASCII.GetString(arrbytHashValue);
        }
    }
}
