namespace Module.Utility.Resources {
    public partial class Resources {
        
        public static string CameraStartedTooltip {
            get {
                return ResourceManager.GetString("CameraStartedTooltip", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CancelNoUnderscore {
            get {
                return ResourceManager.GetString("CancelNoUnderscore", resourceCulture);
            }
        }
        
        public static string Cannot_connect_to_access_database {
            get {
                return ResourceManager.GetString("Cannot_connect_to_access_database", resourceCulture);
            }
        }
        
        public static string CannotConnectToServer {
            get {
                return ResourceManager.GetString("CannotConnectToServer", resourceCulture);
            }
        }
        
        public static string CantConnectAdminDataWrong {
            get {
                return ResourceManager.GetString("CantConnectAdminDataWrong", resourceCulture);
            }
        }
        
        public static string CantConnectAdminNotFound {
            get {
                return ResourceManager.GetString("CantConnectAdminNotFound", resourceCulture);
            }
        }
        
        public static string CantConnectDbPassWrong {
            get {
                return ResourceManager.GetString("CantConnectDbPassWrong", resourceCulture);
            }
        }
        
        public static string CantConnectError {
            get {
                return ResourceManager.GetString("CantConnectError", resourceCulture);
            }
        }
        
        public static string CantConnectExistingDb {
            get {
                return ResourceManager.GetString("CantConnectExistingDb", resourceCulture);
            }
        }
        
        public static string Capture {
            get {
                return ResourceManager.GetString("Capture", resourceCulture);
            }
        }
        
        public static string CaptureDevId {
            get {
                return ResourceManager.GetString("CaptureDevId", resourceCulture);
            }
        }
        
        public static string CapturedPhoto {
            get {
                return ResourceManager.GetString("CapturedPhoto", resourceCulture);
            }
        }
        
        public static string CaptureFace {
            get {
                return ResourceManager.GetString("CaptureFace", resourceCulture);
            }
        }
        
        public static string CapturePhoto {
            get {
                return ResourceManager.GetString("CapturePhoto", resourceCulture);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string ChangeAdminPass {
            get {
                return ResourceManager.GetString("ChangeAdminPass", resourceCulture);
            }
        }
        
        public static string ChangeAdminPassFailed {
            get {
                return ResourceManager.GetString("ChangeAdminPassFailed", resourceCulture);
            }
        }
        
        public static string ChangeBarcode {
            get {
                return ResourceManager.GetString("ChangeBarcode", resourceCulture);
            }
        }
        
        public static string ChangeConnectionSettings {
            get {
                return ResourceManager.GetString("ChangeConnectionSettings", resourceCulture);
            }
        }
        
        public static string Changedatabase {
            get {
                return ResourceManager.GetString("Changedatabase", resourceCulture);
            }
        }
        
        public static string ChangeLoginAction {
            get {
                return ResourceManager.GetString("ChangeLoginAction", resourceCulture);
            }
        }
        
        public static string ChangeNoUnderscore {
            get {
                return ResourceManager.GetString("ChangeNoUnderscore", resourceCulture);
            }
        }
        
        public static string ChangeRFIDTag {
            get {
                return ResourceManager.GetString("ChangeRFIDTag", resourceCulture);
            }
        }
        
        public static string ChangeServiceSettings {
            get {
                return ResourceManager.GetString("ChangeServiceSettings", resourceCulture);
            }
        }
        
        public static string CheckedIn {
            get {
                return ResourceManager.GetString("CheckedIn", resourceCulture);
            }
        }
        
        public static string CheckIn {
            get {
                return ResourceManager.GetString("CheckIn", resourceCulture);
            }
        }
        
        public static string CheckingServerVersion {
            get {
                return ResourceManager.GetString("CheckingServerVersion", resourceCulture);
            }
        }
        
        public static string CheckInRestricted {
            get {
                return ResourceManager.GetString("CheckInRestricted", resourceCulture);
            }
        }
        
        public static string CheckMailConfigured {
            get {
                return ResourceManager.GetString("CheckMailConfigured", resourceCulture);
            }
        }
        
        public static string CheckOut {
            get {
                return ResourceManager.GetString("CheckOut", resourceCulture);
            }
        }
        
        public static string CheckOutRestricted {
            get {
                return ResourceManager.GetString("CheckOutRestricted", resourceCulture);
            }
        }
        
        public static string CheckOutTime {
            get {
                return ResourceManager.GetString("CheckOutTime", resourceCulture);
            }
        }
        
        public static string CheckPreviledges {
            get {
                return ResourceManager.GetString("CheckPreviledges", resourceCulture);
            }
        }
        
        public static string ClearAll {
            get {
                return ResourceManager.GetString("ClearAll", resourceCulture);
            }
        }
        
        public static string ClearUnidentifiedImages {
            get {
                return ResourceManager.GetString("ClearUnidentifiedImages", resourceCulture);
            }
        }
        
        public static string ClientCode {
            get {
                return ResourceManager.GetString("ClientCode", resourceCulture);
            }
        }
        
        public static string ClientConfiguration {
            get {
                return ResourceManager.GetString("ClientConfiguration", resourceCulture);
            }
        }
        
        public static string ClientDevices {
            get {
                return ResourceManager.GetString("ClientDevices", resourceCulture);
            }
        }
        
        public static string ClientDevicesAlwaysOn {
            get {
                return ResourceManager.GetString("ClientDevicesAlwaysOn", resourceCulture);
            }
        }
        
        public static string ClientDevicesOnbyUserRequest {
            get {
                return ResourceManager.GetString("ClientDevicesOnbyUserRequest", resourceCulture);
            }
        }
        
        public static string ClientDevicesOnPeriod {
            get {
                return ResourceManager.GetString("ClientDevicesOnPeriod", resourceCulture);
            }
        }
        
        public static string ClientDevicesShutdowntimeout {
            get {
                return ResourceManager.GetString("ClientDevicesShutdowntimeout", resourceCulture);
            }
        }
        
        public static string ClientLoginPanelHelptext {
            get {
                return ResourceManager.GetString("ClientLoginPanelHelptext", resourceCulture);
            }
        }
        
        public static string Clients {
            get {
                return ResourceManager.GetString("Clients", resourceCulture);
            }
        }
        
        public static string ClientSettings {
            get {
                return ResourceManager.GetString("ClientSettings", resourceCulture);
            }
        }
        
        public static string ClientsInformation {
            get {
                return ResourceManager.GetString("ClientsInformation", resourceCulture);
            }
        }
        
        public static string ClientsNoUnderscore {
            get {
                return ResourceManager.GetString("ClientsNoUnderscore", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string Code {
            get {
                return ResourceManager.GetString("Code", resourceCulture);
            }
        }
        
        public static string ComInUse {
            get {
                return ResourceManager.GetString("ComInUse", resourceCulture);
            }
        }
        
        public static string ComPort {
            get {
                return ResourceManager.GetString("ComPort", resourceCulture);
            }
        }
        
        public static string Configuration {
            get {
                return ResourceManager.GetString("Configuration", resourceCulture);
            }
        }
        
        public static string ConfigurationForInDevices {
            get {
                return ResourceManager.GetString("ConfigurationForInDevices", resourceCulture);
            }
        }
        
        public static string ConfigurationForOutDevices {
            get {
                return ResourceManager.GetString("ConfigurationForOutDevices", resourceCulture);
            }
        }
        
        public static string ConfigureDb {
            get {
                return ResourceManager.GetString("ConfigureDb", resourceCulture);
            }
        }
        
        public static string ConfigureTheSMTPAunthentication {
            get {
                return ResourceManager.GetString("ConfigureTheSMTPAunthentication", resourceCulture);
            }
        }
        
        public static string ConfiguringNetworkFailed {
            get {
                return ResourceManager.GetString("ConfiguringNetworkFailed", resourceCulture);
            }
        }
        
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        public static string ConfirmCode {
            get {
                return ResourceManager.GetString("ConfirmCode", resourceCulture);
            }
        }
        
        public static string ConfirmDbPass {
            get {
                return ResourceManager.GetString("ConfirmDbPass", resourceCulture);
            }
        }
        
        public static string ConfirmPass {
            get {
                return ResourceManager.GetString("ConfirmPass", resourceCulture);
            }
        }
        
        public static string ConfirmPassword {
            get {
                return ResourceManager.GetString("ConfirmPassword", resourceCulture);
            }
        }
        
        public static string ConfirmTag {
            get {
                return ResourceManager.GetString("ConfirmTag", resourceCulture);
            }
        }
        
        public static string ConfirmYourAction {
            get {
                return ResourceManager.GetString("ConfirmYourAction", resourceCulture);
            }
        }
        
        public static string ConfrmBarcode {
            get {
                return ResourceManager.GetString("ConfrmBarcode", resourceCulture);
            }
        }
        
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        public static string ConnectedCamera {
            get {
                return ResourceManager.GetString("ConnectedCamera", resourceCulture);
            }
        }
        
        public static string ConnectedDate {
            get {
                return ResourceManager.GetString("ConnectedDate", resourceCulture);
            }
        }
        
        public static string ConnectedFp {
            get {
                return ResourceManager.GetString("ConnectedFp", resourceCulture);
            }
        }
        
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        
        public static string ConnectingExistingDb {
            get {
                return ResourceManager.GetString("ConnectingExistingDb", resourceCulture);
            }
        }
        
        public static string ConnectingServer {
            get {
                return ResourceManager.GetString("ConnectingServer", resourceCulture);
            }
        }
        
        public static string ConnectionSettings {
            get {
                return ResourceManager.GetString("ConnectionSettings", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string ContinueForWeeks {
            get {
                return ResourceManager.GetString("ContinueForWeeks", resourceCulture);
            }
        }
        
        public static string ControlPanel {
            get {
                return ResourceManager.GetString("ControlPanel", resourceCulture);
            }
        }
        
        public static string CorruptedClient {
            get {
                return ResourceManager.GetString("CorruptedClient", resourceCulture);
            }
        }
        
        public static string countItemSelected {
            get {
                return ResourceManager.GetString("countItemSelected", resourceCulture);
            }
        }
        
        public static string countItemsSelected {
            get {
                return ResourceManager.GetString("countItemsSelected", resourceCulture);
            }
        }
        
        public static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        public static string CreateAPass {
            get {
                return ResourceManager.GetString("CreateAPass", resourceCulture);
            }
        }
        
        public static string CreateAPassword {
            get {
                return ResourceManager.GetString("CreateAPassword", resourceCulture);
            }
        }
        
        public static string CreateDatabase {
            get {
                return ResourceManager.GetString("CreateDatabase", resourceCulture);
            }
        }
    }
}
