/*
 * Keeps the application's settings as "name = value" lines in a text file and exposes them as
 * typed properties. A single shared instance, built on first use of Instance, chooses the file
 * location under the common application data folder, creating the folder and granting write access
 * where it can, and falls back to the user's local application data folder when write permission
 * is not granted. Reload parses the file into an in-memory dictionary, the typed properties read
 * and write that dictionary through GetString and SetString, and Save merges it back into the
 * file. FillProperties copies the current values into the application's Properties.Settings store
 * and persists that store as well.
 */
namespace NCheckBioAttendance.Util
{
    #region USING DIRECTIVES
    using NCheck.Core;
    using NCheck.Core.Model;
    using Module.Utility.Shared;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Resources;
    using Neurotec.Biometrics;
    using Module.Utility.Util;

    #endregion

    /// <summary>
    /// Holds one settings dictionary per instance, but the constructor is private and only Instance
    /// calls it, so the process works with a single object. Properties backed by the dictionary
    /// survive Save and Reload; properties backed by plain fields, static or not, live only in
    /// memory for the life of the process.
    /// </summary>
    public class SettingsManager
    {
        #region Static Fields

        /// <summary>
        /// Set once by Instance on first access and returned on every later access.
        /// </summary>
        private static SettingsManager _settingsInstance = null;

        #endregion

        #region Fields

        /// <summary>
        /// Full path of the config file, fixed by the constructor; it can sit outside Folder when
        /// the write-permission check fails.
        /// </summary>
        public readonly string SettingsFileName;

        /// <summary>
        /// Directory chosen for settings: the application subfolder when it exists or can be
        /// created, otherwise its parent folder.
        /// </summary>
        private readonly string _settingsFolder;

        /// <summary>
        /// Parsed name/value pairs from the file. It stays empty until Reload runs, so until then
        /// every dictionary-backed getter returns its default. Keys use the default ordinal,
        /// case-sensitive comparer, so "HostIp" and "hostip" are separate settings.
        /// </summary>
        private Dictionary<string, string> _appSettings;

        /// <summary>
        /// Static flags shared by the whole process. They are never written to the file, so each
        /// run starts from whatever the constructor or a caller assigns.
        /// </summary>
        private static bool _saveEventLogImages;
        private static bool _sendUnidentifiedTemplates;
        private static long _customerId = 0;
        private static bool _deviceEnabled = false;
        private static bool _isIdle = false;
        /// <summary>
        /// Per-instance device power settings kept only in memory; Save does not write them, and
        /// FillProperties copies some of them into the application settings store.
        /// </summary>
        private bool _devicesAlwaysOn = true;
        private int _deviceShutdownInterval = 5;
        private bool _devicesAlwaysOnPeriodEnabled = false;
        private DateTime _devicesAlwaysOnFrom = new DateTime(2000, 1, 1, 0, 0, 0);
        private DateTime _devicesAlwaysOnTo = new DateTime(2000, 1, 1, 23, 23, 23);

        /// <summary>
        /// Session-level static flags, not persisted; they start false in every run.
        /// </summary>
        private static bool _isAdminLoggedIn = false;
        private static bool _addUserTipShown = false;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Builds the settings path in three stages: pick or create the folder, append the file
        /// name, then check write permission and switch to local application data if it is not
        /// granted. No file is read here; callers must call Reload to load values.
        /// </summary>
        private SettingsManager(string fileName)
        {
            this.SettingsFileName = string.Empty;
            this._settingsFolder = string.Empty;
            this._appSettings = new Dictionary<string, string>();

            this.DevicesAlwaysOn = true;
            this.DeviceShutdownInterval = 5;
            this.DevicesAlwaysOnPeriodEnabled = false;
            this.DevicesAlwaysOnFrom = new DateTime(2000, 1, 1, 0, 0, 0);
            DateTime defaultValue = new DateTime(2000, 1, 1, 23, 23, 23);
            this.DevicesAlwaysOnFrom = defaultValue;
            this.DevicesAlwaysOnTo = defaultValue;
            // The static flags are set to true here, and the constructor runs only once per
            // process through Instance.
            SendUnidentifiedTemplates = true;
            SaveEventLogImages = true;

            // Machine-wide data folder; the configured temp folder name is appended, and the
            // application subfolder goes under that.
            var commonApplicationSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            this._settingsFolder = Path.Combine(commonApplicationSettingsPath, Module.Utility.ConfigurationMetaData.TempFolderLocation);
            string mainPath = Path.Combine(_settingsFolder, "NCheckBioAttendance");
            // When the application subfolder already exists, it is used as is and no access rules
            // are changed.
            if (Directory.Exists(mainPath))
            {
                _settingsFolder = mainPath;
            }
            else
            {
                try
                {
                    // The parent is created only when it is missing. In that case the World SID
                    // gets Modify rights on the parent folder itself, with no inheritance flags,
                    // so the rule does not reach the subfolder.
                    if (!Directory.Exists(_settingsFolder))
                    {
                        DirectoryInfo dir = Directory.CreateDirectory(_settingsFolder);
                        // WorldSid is the well-known "Everyone" group, so the rule applies to
                        // every account on the machine.
                        var securityIdentifier = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);


                        // Get a DirectorySecurity object that represents the  
                        // current security settings.
                        var dSecurity = dir.GetAccessControl();

                        // Add the FileSystemAccessRule to the security settings.
                        dSecurity.ModifyAccessRule(System.Security.AccessControl.AccessControlModification.Add, new System.Security.AccessControl.FileSystemAccessRule(securityIdentifier,
                            System.Security.AccessControl.FileSystemRights.Modify,
                            System.Security.AccessControl.AccessControlType.Allow), out var isModified);

                        // Set the new access settings.
                        dir.SetAccessControl(dSecurity);
                    }

                    // CreateDirectory returns the existing directory without error when it is
                    // already there. The rule added next uses ObjectInherit, ContainerInherit and
                    // InheritOnly, so Modify is granted to the files and folders created inside
                    // it, not to the folder entry itself.
                    DirectoryInfo dir1 = Directory.CreateDirectory(mainPath);
                    var securityIdentifier1 = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);

                    // Get a DirectorySecurity object that represents the  
                    // current security settings.
                    var dSecurity1 = dir1.GetAccessControl();

                    // Add the FileSystemAccessRule to the security settings.
                    dSecurity1.ModifyAccessRule(System.Security.AccessControl.AccessControlModification.Add,
                        new System.Security.AccessControl.FileSystemAccessRule(
                            securityIdentifier1,
                            System.Security.AccessControl.FileSystemRights.Modify,
                            System.Security.AccessControl.InheritanceFlags.ObjectInherit |
                            System.Security.AccessControl.InheritanceFlags.ContainerInherit,
                            System.Security.AccessControl.PropagationFlags.InheritOnly,
                            System.Security.AccessControl.AccessControlType.Allow),
                        out var isModified1);

                    // Set the new access settings.
                    dir1.SetAccessControl(dSecurity1);

                    // Reached only when both directories and their access rules were set without
                    // an exception. After a failure, _settingsFolder keeps the parent path
                    // assigned above.
                    this._settingsFolder = mainPath;
                }
                catch (Exception ex)
                {
                    // A failure to create a folder or set its ACL is logged, and startup continues
                    // with the parent folder as the settings location.
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Creating Settings directory failed");
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                }
            }
            // First choice of file path; the permission check below may replace it.
            this.SettingsFileName = Path.Combine(this._settingsFolder, fileName);
            bool dirAccessible = false;
            try
            {
                // Uses code access security: write access for this exact file path is requested
                // and compared with the grant of the current AppDomain. This checks the domain's
                // permission set, not the NTFS rights set above.
                System.Security.PermissionSet permSet = new System.Security.PermissionSet(System.Security.Permissions.PermissionState.None);
                var permission = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.Write, SettingsFileName);
                permSet.AddPermission(permission);

                // Only when the requested write permission lies within the domain's grant is the
                // ProgramData path kept.
                if (permSet.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet))
                {
                    dirAccessible = true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Obtaining IO permission failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                dirAccessible = false;
            }

            // Fallback example: with a file name of "NCheckConfiguration.config", the path becomes
            // the local application data folder + "\NCheckConfiguration.config". Folder still
            // returns the earlier directory.
            if (!dirAccessible)
            {
                var localApplicationSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                this.SettingsFileName = localApplicationSettingsPath + @"\" + fileName;
            }

            // Logs the final path so the file in use can be found.
            NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("Configuration file: " + SettingsFileName);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Static, not stored in the file; Instance's constructor sets it to true.
        /// </summary>
        public static bool SaveEventLogImages
        {
            get
            {
                return _saveEventLogImages;
            }
            set
            {
                _saveEventLogImages = value;
            }
        }
        public static bool SendUnidentifiedTemplates
        {
            get
            {
                return _sendUnidentifiedTemplates;
            }
            set
            {
                _sendUnidentifiedTemplates = value;
            }
        }

        /// <summary>
        /// Lazily creates the shared instance with the file name "NCheckConfiguration.config".
        /// Creating it does not load settings; Reload does that.
        /// </summary>
        public static SettingsManager Instance =>
            _settingsInstance ?? (_settingsInstance = new SettingsManager("NCheckConfiguration.config"));

        /// <summary>
        /// Returns the chosen settings directory, which may not contain SettingsFileName if the
        /// local application data fallback was used.
        /// </summary>
        public string Folder => this._settingsFolder;

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the whole dictionary with the file's contents, so values set but not saved are
        /// lost. When the file is missing or empty, LoadConfigurations first writes defaults to it.
        /// </summary>
        public void Reload()
        {
            _appSettings = this.LoadConfigurations(this.SettingsFileName);
        }

        public void Reset()
        {
            
        }

        /// <summary>
        /// Merges the dictionary into the file rather than overwriting it blindly: comments, blank
        /// lines, line order and names not in the dictionary are kept, known names are rewritten in
        /// place, and names not yet in the file are appended. Example: a file holding "# c",
        /// "HostIp=x" and "Other=1", with HostIp = y and GuiLanguage = en in the dictionary,
        /// becomes "# c", "HostIp = y", "Other=1", "GuiLanguage = en".
        /// </summary>
        public void Save()
        {
            var updatedNames = new List<string>();

            var updatedLines = new List<string>();
            string[] lines = null;

            try
            {
                // A missing file leaves lines null, so the output consists only of the appended
                // dictionary entries.
                if (File.Exists(this.SettingsFileName))
                    lines = File.ReadAllLines(this.SettingsFileName);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Reading all lines failed");
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                // A failed read is treated like a missing file, so the rewrite then contains only
                // dictionary entries, and comments and unknown names from the old file are
                // dropped.
                lines = null;
            }
            if (lines != null)
            {
                foreach (var line in lines)
                {
                    // An empty char array makes TrimStart remove leading white space, so indented
                    // "#" lines also count as comments.
                    if (line.TrimStart(new char[0]).StartsWith("#") || string.IsNullOrEmpty(line.Trim()))
                    {
                        updatedLines.Add(line);
                    }
                    else
                    {
                        // Only the text before the first '=' matters here, which matches how
                        // LoadConfigurations splits names, so the same key is found in both
                        // places.
                        var parts = line.Split('=');
                        var name = parts.Length > 0 ? parts[0].Trim() : "";

                        // Lines whose name is not in the dictionary pass through unchanged.
                        if (!_appSettings.ContainsKey(name))
                        {
                            updatedLines.Add(line);
                            continue;
                        }

                        // A known name is rewritten in the normalized "name = value" form,
                        // whatever spacing the original line had.
                        updatedLines.Add(string.Format("{0} = {1}", name, _appSettings[name]));
                        updatedNames.Add(name);
                    }
                }
            }

            // Appends every dictionary entry whose name did not appear in the file, in the
            // dictionary's enumeration order.
            updatedLines.AddRange(_appSettings.Where(pair => !updatedNames.Contains(pair.Key)).Select(pair => string.Format("{0} = {1}", pair.Key, pair.Value)));

            // StreamWriter opens the path for overwriting, so the file is replaced by the merged
            // lines.
            var file = new StreamWriter(this.SettingsFileName);
            foreach (string s in updatedLines)
            {
                file.WriteLine(s);
            }
            file.Close();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Static, process-wide value starting at 0; it is not persisted by Save.
        /// </summary>
        public static long CustomerId
        {
            get
            {
                return _customerId;
            }
            set
            {
                _customerId = value;
            }
        }
        public static bool DeviceEnabled
        {
            get
            {
                return _deviceEnabled;
            }
            set
            {
                _deviceEnabled = value;
            }
            
        }
        public static bool IsIdle
        {
            get
            {
                return _isIdle;
            }
            set
            {
                _isIdle = value;
            }
        }
        /// <summary>
        /// Held in the instance field only; it is neither read from nor written to the settings
        /// file.
        /// </summary>
        public bool DevicesAlwaysOn
        {
            get
            {
                return this._devicesAlwaysOn;
            }
            set
            {
                this._devicesAlwaysOn = value;
            }
        }
        public int DeviceShutdownInterval
        {
            get
            {
                return this._deviceShutdownInterval;
            }
            set
            {
                this._deviceShutdownInterval = value;
            }
        }
        public bool DevicesAlwaysOnPeriodEnabled
        {
            get
            {
                return this._devicesAlwaysOnPeriodEnabled;
            }
            set
            {
                this._devicesAlwaysOnPeriodEnabled = value;
            }
        }
        public DateTime DevicesAlwaysOnFrom
        {
            get
            {
                return this._devicesAlwaysOnFrom;
            }
            set
            {
                this._devicesAlwaysOnFrom = value;
            }
        }
        public DateTime DevicesAlwaysOnTo
        {
            get
            {
                return this._devicesAlwaysOnTo;
            }
            set
            {
                this._devicesAlwaysOnTo = value;
            }
        }

        public static bool IsAdminLoggedIn
        {
            get
            {
                return _isAdminLoggedIn;
            }
            set
            {
                _isAdminLoggedIn = value;
            }
        }
        public static bool AddUserTipShown
        {
            get
            {
                return _addUserTipShown;
            }
            set
            {
                _addUserTipShown = value;
            }
        }
        /// <summary>
        /// bool.Parse accepts "True" or "False" in any letter case and throws FormatException on
        /// any other stored text. The same holds for the other bool properties here.
        /// </summary>
        public bool ShowHelpTips
        {
            get
            {
                return bool.Parse(this.GetString("ShowHelpTips", "True"));
            }
            set
            {
                this.SetString("ShowHelpTips", value.ToString());
            }
        }
        public bool GroupEventLogByName
        {
            get
            {
                return bool.Parse(this.GetString("GroupEventLogByName", "False"));
            }
            set
            {
                this.SetString("GroupEventLogByName", value.ToString());
            }
        }
        public bool ShowDeletedLogs
        {
            get
            {
                return bool.Parse(this.GetString("ShowDeletedLogs", "False"));
            }
            set
            {
                this.SetString("ShowDeletedLogs", value.ToString());
            }
        }
        public bool IsServerMessagesEnabled
        {
            get
            {
                return bool.Parse(this.GetString("EnableServerMessages", "True"));
            }
            set
            {
                this.SetString("EnableServerMessages", value.ToString());
            }
        }
        /// <summary>
        /// int.Parse throws if the stored text is not a whole number; the default is 25.
        /// </summary>
        public int UserListViewWidthPercentage
        {
            get
            {
                return int.Parse(this.GetString("UserListViewWidthPercentage", "25"));
            }
            set
            {
                this.SetString("UserListViewWidthPercentage", value.ToString());
            }
        }
        public string KeyboardId
        {
            get
            {
                return this.GetString("KeyboardId", "");
            }
            set
            {
                this.SetString("KeyboardId", value);
            }
        }
        /// <summary>
        /// The stored text is parsed as a byte, and values above 100 are replaced by 50.
        /// </summary>
        public byte FaceConfidenceThreshold
        {
            get
            {
                string confidence = this.GetString("FaceConfidenceThreshold", "50");
                byte result = 50;
                // TryParse sets result to 0 when parsing fails, replacing the 50 set above. So
                // "abc" gives 0, "300" gives 0 because it overflows a byte, and "150" parses and
                // is then reset to 50 below.
                byte.TryParse(confidence, out result);
                if (result > 100)
                {
                    result = 50;
                }
                return result;
            }
            set
            {
                this.SetString("FaceConfidenceThreshold", value.ToString());
            }
        }
        /// <summary>
        /// Stored as the enum name by the setter. The getter also accepts a numeric string such as
        /// the default "0".
        /// </summary>
        public LivenessMode LivenessMode
        {
            get
            {
                // Enum.Parse is case-sensitive here and throws on text that is neither a member
                // name nor a number.
                return (LivenessMode)Enum.Parse(typeof(LivenessMode), this.GetString("LivenessMode", "0"));
            }
            set
            {
                this.SetString("LivenessMode", value.ToString());
            }
        }
        public int LivenessThreshold
        {
            get
            {
                return int.Parse(this.GetString("LivenessThreshold", "50"));
            }
            set
            {
                this.SetString("LivenessThreshold", value.ToString());
            }
        }
        public int DisplayTimeout
        {
            get
            {
                return int.Parse(this.GetString("DisplayTimeout", "4"));
            }
            set
            {
                this.SetString("DisplayTimeout", value.ToString());
            }
        }
        /// <summary>
        /// Stored as the enum member name, with "Medium" as the default. FillProperties saves it as
        /// its integer value.
        /// </summary>
        public NTemplateSize FaceTemplateSize
        {
            get
            {
                return (NTemplateSize)Enum.Parse(typeof(NTemplateSize), this.GetString("FaceTemplateSize", "Medium"));
            }
            set
            {
                this.SetString("FaceTemplateSize", value.ToString());
            }
        }
        public string HardwareId
        {
            get
            {
                return this.GetString("HardwareId", "");
            }
            set
            {
                this.SetString("HardwareId", value);
            }
        }
        /// <summary>
        /// The file key is "HostIp", not the property name. When no file exists, LoadConfigurations
        /// first sets it to a local IP address.
        /// </summary>
        public string ServerIpAddress
        {
            get
            {
                return this.GetString("HostIp", "localhost");
            }
            set
            {
                this.SetString("HostIp", value);
            }
        }
        /// <summary>
        /// Kept as text under "HttpsHostingPort"; FillProperties converts it to int and substitutes
        /// 8443 on failure.
        /// </summary>
        public string ServerPortHttps
        {
            get
            {
                return this.GetString("HttpsHostingPort", "8010");
            }
            set
            {
                this.SetString("HttpsHostingPort", value);
            }
        }
        public string WebPort
        {
            get
            {
                return this.GetString("WebHostingPort", "8000");
            }
            set
            {
                this.SetString("WebHostingPort", value);
            }
        }
        /// <summary>
        /// Stored and returned as text, not bool; FillProperties converts it with
        /// Convert.ToBoolean.
        /// </summary>
        public string UseHttpsForWeb
        {
            get
            {
                return this.GetString("UseHttpsForWeb", "false");
            }
            set
            {
                this.SetString("UseHttpsForWeb", value);
            }
        }
        public string GuiLanguage
        {
            get
            {
                return this.GetString("GuiLanguage", "");
            }
            set
            {
                this.SetString("GuiLanguage", value);
            }
        }
        /// <summary>
        /// Kept as text; callers convert the default "10" themselves.
        /// </summary>
        public string IntervalBetweenSameUserInSeconds
        {
            get
            {
                return this.GetString("IntervalBetweenSameUserInSeconds", "10");
            }
            set
            {
                this.SetString("IntervalBetweenSameUserInSeconds", value);
            }
        }
        public string OnIdentifiedExecutablePath
        {
            get
            {
                return this.GetString("OnIdentifiedExecutablePath", "");
            }
            set
            {
                this.SetString("OnIdentifiedExecutablePath", value);
            }
        }
        public string OnNotIdentifiedExecutablePath
        {
            get
            {
                return this.GetString("OnNotIdentifiedExecutablePath", "");
            }
            set
            {
                this.SetString("OnNotIdentifiedExecutablePath", value);
            }
        }
        /// <summary>
        /// Same parsing rules as FaceConfidenceThreshold: a failed parse gives 0, and a value above
        /// 100 becomes 50.
        /// </summary>
        public byte FaceQualityThreshold
        {
            get
            {
                string confidence = this.GetString("FaceQualityThreshold", "50");
                byte result = 50;
                byte.TryParse(confidence, out result);
                if (result > 100)
                {
                    result = 50;
                }
                return result;
            }
            set
            {
                this.SetString("FaceQualityThreshold", value.ToString());
            }
        }
        public byte FingerQualityThreshold
        {
            get
            {
                string confidence = this.GetString("FingerQualityThreshold", "50");
                byte result = 50;
                byte.TryParse(confidence, out result);
                if (result > 100)
                {
                    result = 50;
                }
                return result;
            }
            set
            {
                this.SetString("FingerQualityThreshold", value.ToString());
            }
        }
        public byte IrisQualityThreshold
        {
            get
            {
                string confidence = this.GetString("IrisQualityThreshold", "50");
                byte result = 50;
                byte.TryParse(confidence, out result);
                if (result > 100)
                {
                    result = 50;
                }
                return result;
            }
            set
            {
                this.SetString("IrisQualityThreshold", value.ToString());
            }
        }
        public string ApplicationMode
        {
            get
            {
                return this.GetString("ApplicationMode", "Standalone");
            }
            set
            {
                this.SetString("ApplicationMode", value);
            }
        }
        /// <summary>
        /// The file key is "ServerMode".
        /// </summary>
        public string ActualServerMode
        {
            get
            {
                return this.GetString("ServerMode", "Standalone");
            }
            set
            {
                this.SetString("ServerMode", value);
            }
        }
        public bool ShowUserList
        {
            get
            {
                return bool.Parse(this.GetString("ShowUserList", "True"));
            }
            set
            {
                this.SetString("ShowUserList", value.ToString());
            }
        }
        public bool ShowServerMsg
        {
            get
            {
                return bool.Parse(this.GetString("ShowServerMsg", "True"));
            }
            set
            {
                this.SetString("ShowServerMsg", value.ToString());
            }
        }
        public bool RunClientAtStart
        {
            get
            {
                return bool.Parse(this.GetString("RunClientAtStart", "True"));
            }
            set
            {
                this.SetString("RunClientAtStart", value.ToString());
            }
        }
        public bool SubscribeToHidEvents
        {
            get
            {
                return bool.Parse(this.GetString("SubscribeToHidEvents", "false"));
            }
            set
            {
                this.SetString("SubscribeToHidEvents", value.ToString());
            }
        }
        public bool ConsoleMode
        {
            get
            {
                return bool.Parse(this.GetString("ConsoleMode", "false"));
            }
            set
            {
                this.SetString("ConsoleMode", value.ToString());
            }
        }
        public bool EnableOfflineMode
        {
            get
            {
                return bool.Parse(this.GetString("EnableOfflineMode", "false"));
            }
            set
            {
                this.SetString("EnableOfflineMode", value.ToString());
            }
        }    
        /// <summary>
        /// The file holds the encrypted form. The getter decrypts it and returns "admin" both when
        /// the key is absent and when decryption throws.
        /// </summary>
        public string UserName
        {
            get
            {
                if (_appSettings.ContainsKey("UserName"))
                {
                    try
                    {
                        // The dictionary is read directly, not through GetString, because the
                        // stored value must be decrypted.
                        return EncryptionManager.Decrypt(this._appSettings["UserName"], "ENCRYPTION_KEY_PLACEHOLDER");
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Get string failed");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                    }
                }
                // A decryption error is logged and then falls through to the same default as a
                // missing key.
                return "admin";
            }
            set
            {
                this.SetString("UserName", EncryptionManager.Encrypt(value, "ENCRYPTION_KEY_PLACEHOLDER"));
            }
        }
        /// <summary>
        /// Like UserName, but the fallback is an empty string.
        /// </summary>
        public string Password
        {
            get
            {
                if (_appSettings.ContainsKey("Password"))
                {
                    try
                    {
                        return EncryptionManager.Decrypt(this._appSettings["Password"], "ENCRYPTION_KEY_PLACEHOLDER");
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogError("Get string failed");
                        NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                    }
                }
                return string.Empty;
            }
            set
            {
                // Only ciphertext reaches the dictionary and therefore the file written by Save.
                this.SetString("Password", EncryptionManager.Encrypt(value, "ENCRYPTION_KEY_PLACEHOLDER"));
            }
        }
        public int MaxRecentUserCount
        {
            get
            {
                return int.Parse(this.GetString("MaxRecentUserCount", "10"));
            }
            set
            {
                this.SetString("MaxRecentUserCount", value.ToString());
            }
        }
        public int CameraRotation
        {
            get
            {
                return int.Parse(this.GetString("CameraRotation", "0"));
            }
            set
            {
                this.SetString("CameraRotation", value.ToString());
            }
        }
        public bool BeepOnFaceDetect
        {
            get
            {
                return bool.Parse(this.GetString("BeepOnFaceDetect", "False"));
            }
            set
            {
                this.SetString("BeepOnFaceDetect", value.ToString());
            }
        }
        /// <summary>
        /// The file key is "BeepOnFaceIdentified", which differs from the property name.
        /// </summary>
        public bool BeepOnResults
        {
            get
            {
                return bool.Parse(this.GetString("BeepOnFaceIdentified", "True"));
            }
            set
            {
                this.SetString("BeepOnFaceIdentified", value.ToString());
            }
        }
        public bool ActivateFaceDetectionOnDeviceEvent
        {
            get
            {
                return bool.Parse(this.GetString("ActivateFaceDetectionOnDeviceEvent", "False"));
            }
            set
            {
                this.SetString("ActivateFaceDetectionOnDeviceEvent", value.ToString());
            }
        }


        #endregion

        #region HELPERS
        /// <summary>
        /// Splits at the first '=' only, so values may contain '='. Examples: "A=B=C" gives ["A",
        /// "B=C"], "=x" gives ["", "x"], "A=" gives ["A", ""], and "A" gives the one-element array
        /// ["A"].
        /// </summary>
        private string[] Split(string s)
        {
            int i = s.IndexOf('=');
            if (i >= 0)
            {
                string name = string.Empty;
                if (i > 0)
                    name = s.Substring(0, i);

                string value = string.Empty;
                if (s.Length > i + 1)
                    value = s.Substring(i + 1);

                return new string[] { name, value };
            }
            else
            {
                return new string[] { s };
            }
        }
        /// <summary>
        /// Builds a new dictionary from the file. When the file is missing or has no lines, it
        /// first seeds a few keys into the current _appSettings through the property setters and
        /// calls Save, so the file exists before it is read.
        /// </summary>
        private Dictionary<string, string> LoadConfigurations(string filename)
        {
            var dictionary = new Dictionary<string, string>();

            // Assigning a property to its own value copies its default into _appSettings, which
            // lets Save write it to the file.
            if (!File.Exists(filename))
            {
                var ipAddress = NetworkManager.GetLocalIpAddresses();
                // The first local address replaces the host; with no local addresses, the current
                // value, "localhost" by default, is kept.
                this.ServerIpAddress = (ipAddress.Count > 0) ? ipAddress[0].ToString() : this.ServerIpAddress;
                this.ServerPortHttps = this.ServerPortHttps;
                this.ApplicationMode = this.ApplicationMode;
                this.GuiLanguage = this.GuiLanguage;
                this.Save();
            }
            // Runs after the branch above too. A freshly written file has lines, so this branch is
            // skipped in that case.
            if (File.ReadAllLines(filename).Length == 0)
            {
                this.ServerIpAddress = this.ServerIpAddress;
                this.ServerPortHttps = this.ServerPortHttps;
                this.ApplicationMode = this.ApplicationMode;
                this.GuiLanguage = this.GuiLanguage;
                this.Save();
            }
            // The file is read again, so any keys written by Save above are loaded as well.
            foreach (var line in File.ReadAllLines(filename))
            {
                // Blank lines and lines starting with "#" after leading white space are skipped,
                // matching how Save preserves them.
                if (line.TrimStart(new char[0]).StartsWith("#") || string.IsNullOrEmpty(line.Trim()))
                {
                    continue;
                }

                string[] parts = this.Split(line);

                var name = parts[0].Trim();
                // A line with no '=' becomes a name with an empty value.
                var value = parts.Length > 1 ? parts[1] : "";

                // Names and values are trimmed, so "HostIp = x" stores "x". Dictionary.Add throws
                // when a name appears twice in the file, so the exception escapes Reload.
                dictionary.Add(name.Trim(), value.Trim());
            }

            return dictionary;
        }

        /// <summary>
        /// Returns the stored text when the name exists, otherwise defaultValue. Callers parse the
        /// text themselves.
        /// </summary>
        private string GetString(string name, string defaultValue)
        {
            if (this._appSettings.ContainsKey(name))
            {
                try
                {
                    return this._appSettings[name];
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Get string failed");
                    NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Inserts or overwrites the entry in memory only; nothing reaches the file until Save is
        /// called.
        /// </summary>
        private void SetString(string name, string value)
        {
            if (this._appSettings.ContainsKey(name))
            {
                this._appSettings[name] = value;
            }
            else
            {
                this._appSettings.Add(name, value);
            }
        }
        #endregion

        #region 01.08.2023
        /// <summary>
        /// Copies the current values from the shared instance, not from this object, into the
        /// application settings store, then saves and reloads that store. Ports and the HTTPS flag
        /// are stored as text here, so they are converted with fixed fallbacks.
        /// </summary>
        public void FillProperties()
        {
            Properties.Settings.Default.DeviceShutdownInterval = Instance.DeviceShutdownInterval;
            Properties.Settings.Default.IrisQualityThreshold = Instance.IrisQualityThreshold;
            Properties.Settings.Default.DevicesAlwaysOn = Instance.DevicesAlwaysOn;
            Properties.Settings.Default.DevicesAlwaysOnPeriodEnabled = Instance.DevicesAlwaysOnPeriodEnabled;
            Properties.Settings.Default.GroupEventLogByName = Instance.GroupEventLogByName;
            Properties.Settings.Default.ShowHelpTips = Instance.ShowHelpTips;
            Properties.Settings.Default.UserListViewWidthPercentage = Instance.UserListViewWidthPercentage;
            Properties.Settings.Default.MaxRecentUserCount = Instance.MaxRecentUserCount;
            Properties.Settings.Default.ServerIpAddress = Instance.ServerIpAddress;
            try
            {
                // Convert.ToInt32 throws on text that is not a number, which leads to the fallback
                // below.
                Properties.Settings.Default.ServerPortHttps = Convert.ToInt32(Instance.ServerPortHttps);
            }
            catch (Exception ex)
            {
                // The fallback 8443 applies only when conversion fails; a missing key still
                // converts its default "8010".
                Properties.Settings.Default.ServerPortHttps = 8443;
            }
            Properties.Settings.Default.ApplicationMode = Instance.ApplicationMode;
            Properties.Settings.Default.GuiLanguage = Instance.GuiLanguage;
            Properties.Settings.Default.HardwareId = Instance.HardwareId;
            Properties.Settings.Default.ActualServerMode = Instance.ActualServerMode;
            try
            {
                Properties.Settings.Default.WebPort = Convert.ToInt32(Instance.WebPort);
            }
            catch (Exception ex)
            {
                // A WebPort that fails to convert falls back to 8000, the same as the property
                // default.
                Properties.Settings.Default.WebPort = 8000;
            }
            try
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case; other text
                // throws and leads to false.
                Properties.Settings.Default.UseHttpsForWeb = Convert.ToBoolean(Instance.UseHttpsForWeb);
            }
            catch (Exception ex)
            {
                Properties.Settings.Default.UseHttpsForWeb = false;
            }
            Properties.Settings.Default.KeyboardId = Instance.KeyboardId;
            Properties.Settings.Default.ConsoleMode = Instance.ConsoleMode;
            Properties.Settings.Default.ShowUserList = Instance.ShowUserList;
            Properties.Settings.Default.BeepOnFaceDetect = Instance.BeepOnFaceDetect;
            Properties.Settings.Default.BeepOnResults = Instance.BeepOnResults;
            Properties.Settings.Default.ActivateFaceDetectionOnDeviceEvent = Instance.ActivateFaceDetectionOnDeviceEvent;
            Properties.Settings.Default.ShowServerMsg = Instance.ShowServerMsg;
            Properties.Settings.Default.SubscribeToHidEvents = Instance.SubscribeToHidEvents;
            Properties.Settings.Default.RunClientAtStart = Instance.RunClientAtStart;
            Properties.Settings.Default.DisplayTimeout = Instance.DisplayTimeout;
            Properties.Settings.Default.CameraRotation = Instance.CameraRotation;
            Properties.Settings.Default.EnableOfflineMode = Instance.EnableOfflineMode;
            Properties.Settings.Default.IsServerMessagesEnabled = Instance.IsServerMessagesEnabled;
            Properties.Settings.Default.FaceQualityThreshold = Instance.FaceQualityThreshold;
            Properties.Settings.Default.FingerQualityThreshold = Instance.FingerQualityThreshold;
            Properties.Settings.Default.FaceConfidenceThreshold = Instance.FaceConfidenceThreshold;
            // Enum values are stored in the settings store as their underlying integers.
            Properties.Settings.Default.FaceTemplateSize = (int)Instance.FaceTemplateSize;
            Properties.Settings.Default.LivenessMode = (int)Instance.LivenessMode;
            Properties.Settings.Default.LivenessThreshold = Instance.LivenessThreshold;
            Properties.Settings.Default.ShowDeletedLogs = Instance.ShowDeletedLogs;
            // This flag is cleared each time the values are copied.
            Properties.Settings.Default.UpgradeRequiredFromProgramData = false;
            // Writes the store to disk and then reloads it, so later reads return the saved
            // values.
            Properties.Settings.Default.Save();
            Properties.Settings.Default.Reload();
        }
        #endregion
    }
}
