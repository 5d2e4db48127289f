namespace Module.Utility.Resources {
    // The properties from IPAddress to MinDbPasswordCharLen (between Resources.ExportingToIP and
    // Resources.ModeToOut), then five the tray application (NCheckTray) names, then the two the
    // terminal's closing dialog (BaseWindow.ShowClosingDialog) names. Keys are the property
    // names, as in the files beside this one; the text is in Resources.resx.
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to IP Address.
        /// </summary>
        public static string IPAddress {
            get {
                return ResourceManager.GetString("IPAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is Trial.
        /// </summary>
        public static string IsTrialPg {
            get {
                return ResourceManager.GetString("IsTrialPg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep rotating your head.
        /// </summary>
        public static string KeepRotatingYaw {
            get {
                return ResourceManager.GetString("KeepRotatingYaw", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep still.
        /// </summary>
        public static string KeepStill {
            get {
                return ResourceManager.GetString("KeepStill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keyboard.
        /// </summary>
        public static string Keyboard {
            get {
                return ResourceManager.GetString("Keyboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Large.
        /// </summary>
        public static string Large {
            get {
                return ResourceManager.GetString("Large", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Name.
        /// </summary>
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lat.
        /// </summary>
        public static string Lat {
            get {
                return ResourceManager.GetString("Lat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Late Arrival.
        /// </summary>
        public static string LateArrival {
            get {
                return ResourceManager.GetString("LateArrival", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Late Check-In Report.
        /// </summary>
        public static string LateCheckInReport {
            get {
                return ResourceManager.GetString("LateCheckInReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Late Check-Out Report.
        /// </summary>
        public static string LateCheckOutReport {
            get {
                return ResourceManager.GetString("LateCheckOutReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Late Departure.
        /// </summary>
        public static string LateDeptarture {
            get {
                return ResourceManager.GetString("LateDeptarture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Late Hours.
        /// </summary>
        public static string LateHours {
            get {
                return ResourceManager.GetString("LateHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length.
        /// </summary>
        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License activation with the dongle failed..
        /// </summary>
        public static string LicenseFailedDongle {
            get {
                return ResourceManager.GetString("LicenseFailedDongle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License activation with the serial number or license file failed..
        /// </summary>
        public static string LicenseFailedSerialOrLic {
            get {
                return ResourceManager.GetString("LicenseFailedSerialOrLic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licensing Status.
        /// </summary>
        public static string LicensingStatus {
            get {
                return ResourceManager.GetString("LicensingStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The licensing service is not installed..
        /// </summary>
        public static string LicServiceNotInstalled {
            get {
                return ResourceManager.GetString("LicServiceNotInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading the device failed..
        /// </summary>
        public static string LoadingDeviceFail {
            get {
                return ResourceManager.GetString("LoadingDeviceFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading the server configuration failed..
        /// </summary>
        public static string LoadingServerConfigFailed {
            get {
                return ResourceManager.GetString("LoadingServerConfigFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .resources.dll.
        /// </summary>
        public static string LocalizationResourseFileNameExt {
            get {
                return ResourceManager.GetString("LocalizationResourseFileNameExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local server found..
        /// </summary>
        public static string LocalServerFound {
            get {
                return ResourceManager.GetString("LocalServerFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local server not found..
        /// </summary>
        public static string LocalServerNotFound {
            get {
                return ResourceManager.GetString("LocalServerNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location access.
        /// </summary>
        public static string LocationAccess {
            get {
                return ResourceManager.GetString("LocationAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location Code.
        /// </summary>
        public static string LocationCode {
            get {
                return ResourceManager.GetString("LocationCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location is {0} m away from the expected place..
        /// </summary>
        public static string LocationDescription {
            get {
                return ResourceManager.GetString("LocationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location restricted..
        /// </summary>
        public static string LocRestricted {
            get {
                return ResourceManager.GetString("LocRestricted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log Details.
        /// </summary>
        public static string LogDetails {
            get {
                return ResourceManager.GetString("LogDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log Details With Location.
        /// </summary>
        public static string LogDetailsWithLocation {
            get {
                return ResourceManager.GetString("LogDetailsWithLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log File.
        /// </summary>
        public static string LogFile {
            get {
                return ResourceManager.GetString("LogFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login.
        /// </summary>
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login Name.
        /// </summary>
        public static string LoginName {
            get {
                return ResourceManager.GetString("LoginName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lon.
        /// </summary>
        public static string Lon {
            get {
                return ResourceManager.GetString("Lon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Look at the camera.
        /// </summary>
        public static string LookAtCamera {
            get {
                return ResourceManager.GetString("LookAtCamera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low quality scan, please try again..
        /// </summary>
        public static string LowQualityScan {
            get {
                return ResourceManager.GetString("LowQualityScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max In.
        /// </summary>
        public static string MaxIn {
            get {
                return ResourceManager.GetString("MaxIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max Out.
        /// </summary>
        public static string MaxOut {
            get {
                return ResourceManager.GetString("MaxOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message.
        /// </summary>
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password must have at least 3 characters..
        /// </summary>
        public static string MinDbPassCharCount {
            get {
                return ResourceManager.GetString("MinDbPassCharCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The database password must have at least 3 characters..
        /// </summary>
        public static string MinDbPasswordCharLen {
            get {
                return ResourceManager.GetString("MinDbPasswordCharLen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the backup folder path..
        /// </summary>
        public static string BackupPath {
            get {
                return ResourceManager.GetString("BackupPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the full FTP backup path..
        /// </summary>
        public static string FtpBackupFullPath {
            get {
                return ResourceManager.GetString("FtpBackupFullPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select the backup day..
        /// </summary>
        public static string SelectBackupPeriod {
            get {
                return ResourceManager.GetString("SelectBackupPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please set the backup time..
        /// </summary>
        public static string SetTime {
            get {
                return ResourceManager.GetString("SetTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update NCheck Database.
        /// </summary>
        public static string UpdateNCheckDatabase {
            get {
                return ResourceManager.GetString("UpdateNCheckDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NCheck Bio Attendance.
        /// </summary>
        public static string LabelAppName {
            get {
                return ResourceManager.GetString("LabelAppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The settings file of {0} was damaged and has been removed. Please start {0} again..
        /// </summary>
        public static string MsgCloseApplication {
            get {
                return ResourceManager.GetString("MsgCloseApplication", resourceCulture);
            }
        }
    }
}
