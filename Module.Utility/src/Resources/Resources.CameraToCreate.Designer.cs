namespace Module.Utility.Resources {
    public partial class Resources {
        
        public static string CameraStartedTooltip {
            get {
                return ResourceManager.GetString("CameraStartedTooltip", HcVJ1CyYGs);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", HcVJ1CyYGs);
            }
        }
        
        public static string CancelNoUnderscore {
            get {
                return ResourceManager.GetString("CancelNoUnderscore", HcVJ1CyYGs);
            }
        }
        
        public static string Cannot_connect_to_access_database {
            get {
                return ResourceManager.GetString("Cannot_connect_to_access_database", HcVJ1CyYGs);
            }
        }
        
        public static string CannotConnectToServer {
            get {
                return ResourceManager.GetString("CannotConnectToServer", HcVJ1CyYGs);
            }
        }
        
        public static string CantConnectAdminDataWrong {
            get {
                return ResourceManager.GetString("CantConnectAdminDataWrong", HcVJ1CyYGs);
            }
        }
        
        public static string CantConnectAdminNotFound {
            get {
                return ResourceManager.GetString("CantConnectAdminNotFound", HcVJ1CyYGs);
            }
        }
        
        public static string CantConnectDbPassWrong {
            get {
                return ResourceManager.GetString("CantConnectDbPassWrong", HcVJ1CyYGs);
            }
        }
        
        public static string CantConnectError {
            get {
                return ResourceManager.GetString("CantConnectError", HcVJ1CyYGs);
            }
        }
        
        public static string CantConnectExistingDb {
            get {
                return ResourceManager.GetString("CantConnectExistingDb", HcVJ1CyYGs);
            }
        }
        
        public static string Capture {
            get {
                return ResourceManager.GetString("Capture", HcVJ1CyYGs);
            }
        }
        
        public static string CaptureDevId {
            get {
                return ResourceManager.GetString("CaptureDevId", HcVJ1CyYGs);
            }
        }
        
        public static string CapturedPhoto {
            get {
                return ResourceManager.GetString("CapturedPhoto", HcVJ1CyYGs);
            }
        }
        
        public static string CaptureFace {
            get {
                return ResourceManager.GetString("CaptureFace", HcVJ1CyYGs);
            }
        }
        
        public static string CapturePhoto {
            get {
                return ResourceManager.GetString("CapturePhoto", HcVJ1CyYGs);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeAdminPass {
            get {
                return ResourceManager.GetString("ChangeAdminPass", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeAdminPassFailed {
            get {
                return ResourceManager.GetString("ChangeAdminPassFailed", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeBarcode {
            get {
                return ResourceManager.GetString("ChangeBarcode", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeConnectionSettings {
            get {
                return ResourceManager.GetString("ChangeConnectionSettings", HcVJ1CyYGs);
            }
        }
        
        public static string Changedatabase {
            get {
                return ResourceManager.GetString("Changedatabase", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeLoginAction {
            get {
                return ResourceManager.GetString("ChangeLoginAction", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeNoUnderscore {
            get {
                return ResourceManager.GetString("ChangeNoUnderscore", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeRFIDTag {
            get {
                return ResourceManager.GetString("ChangeRFIDTag", HcVJ1CyYGs);
            }
        }
        
        public static string ChangeServiceSettings {
            get {
                return ResourceManager.GetString("ChangeServiceSettings", HcVJ1CyYGs);
            }
        }
        
        public static string CheckedIn {
            get {
                return ResourceManager.GetString("CheckedIn", HcVJ1CyYGs);
            }
        }
        
        public static string CheckIn {
            get {
                return ResourceManager.GetString("CheckIn", HcVJ1CyYGs);
            }
        }
        
        public static string CheckingServerVersion {
            get {
                return ResourceManager.GetString("CheckingServerVersion", HcVJ1CyYGs);
            }
        }
        
        public static string CheckInRestricted {
            get {
                return ResourceManager.GetString("CheckInRestricted", HcVJ1CyYGs);
            }
        }
        
        public static string CheckMailConfigured {
            get {
                return ResourceManager.GetString("CheckMailConfigured", HcVJ1CyYGs);
            }
        }
        
        public static string CheckOut {
            get {
                return ResourceManager.GetString("CheckOut", HcVJ1CyYGs);
            }
        }
        
        public static string CheckOutRestricted {
            get {
                return ResourceManager.GetString("CheckOutRestricted", HcVJ1CyYGs);
            }
        }
        
        public static string CheckOutTime {
            get {
                return ResourceManager.GetString("CheckOutTime", HcVJ1CyYGs);
            }
        }
        
        public static string CheckPreviledges {
            get {
                return ResourceManager.GetString("CheckPreviledges", HcVJ1CyYGs);
            }
        }
        
        public static string ClearAll {
            get {
                return ResourceManager.GetString("ClearAll", HcVJ1CyYGs);
            }
        }
        
        public static string ClearUnidentifiedImages {
            get {
                return ResourceManager.GetString("ClearUnidentifiedImages", HcVJ1CyYGs);
            }
        }
        
        public static string ClientCode {
            get {
                return ResourceManager.GetString("ClientCode", HcVJ1CyYGs);
            }
        }
        
        public static string ClientConfiguration {
            get {
                return ResourceManager.GetString("ClientConfiguration", HcVJ1CyYGs);
            }
        }
        
        public static string ClientDevices {
            get {
                return ResourceManager.GetString("ClientDevices", HcVJ1CyYGs);
            }
        }
        
        public static string ClientDevicesAlwaysOn {
            get {
                return ResourceManager.GetString("ClientDevicesAlwaysOn", HcVJ1CyYGs);
            }
        }
        
        public static string ClientDevicesOnbyUserRequest {
            get {
                return ResourceManager.GetString("ClientDevicesOnbyUserRequest", HcVJ1CyYGs);
            }
        }
        
        public static string ClientDevicesOnPeriod {
            get {
                return ResourceManager.GetString("ClientDevicesOnPeriod", HcVJ1CyYGs);
            }
        }
        
        public static string ClientDevicesShutdowntimeout {
            get {
                return ResourceManager.GetString("ClientDevicesShutdowntimeout", HcVJ1CyYGs);
            }
        }
        
        public static string ClientLoginPanelHelptext {
            get {
                return ResourceManager.GetString("ClientLoginPanelHelptext", HcVJ1CyYGs);
            }
        }
        
        public static string Clients {
            get {
                return ResourceManager.GetString("Clients", HcVJ1CyYGs);
            }
        }
        
        public static string ClientSettings {
            get {
                return ResourceManager.GetString("ClientSettings", HcVJ1CyYGs);
            }
        }
        
        public static string ClientsInformation {
            get {
                return ResourceManager.GetString("ClientsInformation", HcVJ1CyYGs);
            }
        }
        
        public static string ClientsNoUnderscore {
            get {
                return ResourceManager.GetString("ClientsNoUnderscore", HcVJ1CyYGs);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", HcVJ1CyYGs);
            }
        }
        
        public static string Code {
            get {
                return ResourceManager.GetString("Code", HcVJ1CyYGs);
            }
        }
        
        public static string ComInUse {
            get {
                return ResourceManager.GetString("ComInUse", HcVJ1CyYGs);
            }
        }
        
        public static string ComPort {
            get {
                return ResourceManager.GetString("ComPort", HcVJ1CyYGs);
            }
        }
        
        public static string Configuration {
            get {
                return ResourceManager.GetString("Configuration", HcVJ1CyYGs);
            }
        }
        
        public static string ConfigurationForInDevices {
            get {
                return ResourceManager.GetString("ConfigurationForInDevices", HcVJ1CyYGs);
            }
        }
        
        public static string ConfigurationForOutDevices {
            get {
                return ResourceManager.GetString("ConfigurationForOutDevices", HcVJ1CyYGs);
            }
        }
        
        public static string ConfigureDb {
            get {
                return ResourceManager.GetString("ConfigureDb", HcVJ1CyYGs);
            }
        }
        
        public static string ConfigureTheSMTPAunthentication {
            get {
                return ResourceManager.GetString("ConfigureTheSMTPAunthentication", HcVJ1CyYGs);
            }
        }
        
        public static string ConfiguringNetworkFailed {
            get {
                return ResourceManager.GetString("ConfiguringNetworkFailed", HcVJ1CyYGs);
            }
        }
        
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", HcVJ1CyYGs);
            }
        }
        
        public static string ConfirmCode {
            get {
                return ResourceManager.GetString("ConfirmCode", HcVJ1CyYGs);
            }
        }
        
        public static string ConfirmDbPass {
            get {
                return ResourceManager.GetString("ConfirmDbPass", HcVJ1CyYGs);
            }
        }
        
        public static string ConfirmPass {
            get {
                return ResourceManager.GetString("ConfirmPass", HcVJ1CyYGs);
            }
        }
        
        public static string ConfirmPassword {
            get {
                return ResourceManager.GetString("ConfirmPassword", HcVJ1CyYGs);
            }
        }
        
        public static string ConfirmTag {
            get {
                return ResourceManager.GetString("ConfirmTag", HcVJ1CyYGs);
            }
        }
        
        public static string ConfirmYourAction {
            get {
                return ResourceManager.GetString("ConfirmYourAction", HcVJ1CyYGs);
            }
        }
        
        public static string ConfrmBarcode {
            get {
                return ResourceManager.GetString("ConfrmBarcode", HcVJ1CyYGs);
            }
        }
        
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", HcVJ1CyYGs);
            }
        }
        
        public static string ConnectedCamera {
            get {
                return ResourceManager.GetString("ConnectedCamera", HcVJ1CyYGs);
            }
        }
        
        public static string ConnectedDate {
            get {
                return ResourceManager.GetString("ConnectedDate", HcVJ1CyYGs);
            }
        }
        
        public static string ConnectedFp {
            get {
                return ResourceManager.GetString("ConnectedFp", HcVJ1CyYGs);
            }
        }
        
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", HcVJ1CyYGs);
            }
        }
        
        public static string ConnectingExistingDb {
            get {
                return ResourceManager.GetString("ConnectingExistingDb", HcVJ1CyYGs);
            }
        }
        
        public static string ConnectingServer {
            get {
                return ResourceManager.GetString("ConnectingServer", HcVJ1CyYGs);
            }
        }
        
        public static string ConnectionSettings {
            get {
                return ResourceManager.GetString("ConnectionSettings", HcVJ1CyYGs);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", HcVJ1CyYGs);
            }
        }
        
        public static string ContinueForWeeks {
            get {
                return ResourceManager.GetString("ContinueForWeeks", HcVJ1CyYGs);
            }
        }
        
        public static string ControlPanel {
            get {
                return ResourceManager.GetString("ControlPanel", HcVJ1CyYGs);
            }
        }
        
        public static string CorruptedClient {
            get {
                return ResourceManager.GetString("CorruptedClient", HcVJ1CyYGs);
            }
        }
        
        public static string countItemSelected {
            get {
                return ResourceManager.GetString("countItemSelected", HcVJ1CyYGs);
            }
        }
        
        public static string countItemsSelected {
            get {
                return ResourceManager.GetString("countItemsSelected", HcVJ1CyYGs);
            }
        }
        
        public static string Create {
            get {
                return ResourceManager.GetString("Create", HcVJ1CyYGs);
            }
        }
        
        public static string CreateAPass {
            get {
                return ResourceManager.GetString("CreateAPass", HcVJ1CyYGs);
            }
        }
        
        public static string CreateAPassword {
            get {
                return ResourceManager.GetString("CreateAPassword", HcVJ1CyYGs);
            }
        }
        
        public static string CreateDatabase {
            get {
                return ResourceManager.GetString("CreateDatabase", HcVJ1CyYGs);
            }
        }
    }
}
