namespace Module.Utility.Resources {
    public partial class Resources {
        
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        public static string Moderate {
            get {
                return ResourceManager.GetString("Moderate", resourceCulture);
            }
        }
        
        public static string ModerateFaceConfidence {
            get {
                return ResourceManager.GetString("ModerateFaceConfidence", resourceCulture);
            }
        }
        
        public static string Mon {
            get {
                return ResourceManager.GetString("Mon", resourceCulture);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        public static string Monthly {
            get {
                return ResourceManager.GetString("Monthly", resourceCulture);
            }
        }
        
        public static string MonthlyRptStartDay {
            get {
                return ResourceManager.GetString("MonthlyRptStartDay", resourceCulture);
            }
        }
        
        public static string MonthlySummary {
            get {
                return ResourceManager.GetString("MonthlySummary", resourceCulture);
            }
        }
        
        public static string Months {
            get {
                return ResourceManager.GetString("Months", resourceCulture);
            }
        }
        
        public static string MonthStartDateSelection {
            get {
                return ResourceManager.GetString("MonthStartDateSelection", resourceCulture);
            }
        }
        
        public static string MSAccessDb {
            get {
                return ResourceManager.GetString("MSAccessDb", resourceCulture);
            }
        }
        
        public static string MulitpleUsersFound {
            get {
                return ResourceManager.GetString("MulitpleUsersFound", resourceCulture);
            }
        }
        
        public static string MustGreaterThanZero {
            get {
                return ResourceManager.GetString("MustGreaterThanZero", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NCheckAdminAccount {
            get {
                return ResourceManager.GetString("NCheckAdminAccount", resourceCulture);
            }
        }
        
        public static string NCheckBioAttendance {
            get {
                return ResourceManager.GetString("NCheckBioAttendance", resourceCulture);
            }
        }
        
        public static string NCheckBioServer {
            get {
                return ResourceManager.GetString("NCheckBioServer", resourceCulture);
            }
        }
        
        public static string NCheckClientruninfullscreenonKoiskmode {
            get {
                return ResourceManager.GetString("NCheckClientruninfullscreenonKoiskmode", resourceCulture);
            }
        }
        
        public static string NCheckServer {
            get {
                return ResourceManager.GetString("NCheckServer", resourceCulture);
            }
        }
        
        public static string NCheckServerSettings {
            get {
                return ResourceManager.GetString("NCheckServerSettings", resourceCulture);
            }
        }
        
        public static string NeedUsers {
            get {
                return ResourceManager.GetString("NeedUsers", resourceCulture);
            }
        }
        
        public static string NetVersions {
            get {
                return ResourceManager.GetString("NetVersions", resourceCulture);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        public static string NewDbCreationFailed {
            get {
                return ResourceManager.GetString("NewDbCreationFailed", resourceCulture);
            }
        }
        
        public static string NewDbName {
            get {
                return ResourceManager.GetString("NewDbName", resourceCulture);
            }
        }
        
        public static string NewPassCantBeEmpty {
            get {
                return ResourceManager.GetString("NewPassCantBeEmpty", resourceCulture);
            }
        }
        
        public static string NewPassword {
            get {
                return ResourceManager.GetString("NewPassword", resourceCulture);
            }
        }
        
        public static string News {
            get {
                return ResourceManager.GetString("News", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string NextMonth {
            get {
                return ResourceManager.GetString("NextMonth", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoCameraDetected {
            get {
                return ResourceManager.GetString("NoCameraDetected", resourceCulture);
            }
        }
        
        public static string NoEndDate {
            get {
                return ResourceManager.GetString("NoEndDate", resourceCulture);
            }
        }
        
        public static string NoFpScanner {
            get {
                return ResourceManager.GetString("NoFpScanner", resourceCulture);
            }
        }
        
        public static string NoLicInActFolder {
            get {
                return ResourceManager.GetString("NoLicInActFolder", resourceCulture);
            }
        }
        
        public static string NoLicInFolder {
            get {
                return ResourceManager.GetString("NoLicInFolder", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string NonTiralModeEnabled {
            get {
                return ResourceManager.GetString("NonTiralModeEnabled", resourceCulture);
            }
        }
        
        public static string NoSchedules {
            get {
                return ResourceManager.GetString("NoSchedules", resourceCulture);
            }
        }
        
        public static string NoSession {
            get {
                return ResourceManager.GetString("NoSession", resourceCulture);
            }
        }
        
        public static string NoShiftForUser {
            get {
                return ResourceManager.GetString("NoShiftForUser", resourceCulture);
            }
        }
        
        public static string NoShiftForUsers {
            get {
                return ResourceManager.GetString("NoShiftForUsers", resourceCulture);
            }
        }
        
        public static string NOT_CHECKED_IN {
            get {
                return ResourceManager.GetString("NOT_CHECKED_IN", resourceCulture);
            }
        }
        
        public static string NOT_CHECKED_OUT {
            get {
                return ResourceManager.GetString("NOT_CHECKED_OUT", resourceCulture);
            }
        }
        
        public static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", resourceCulture);
            }
        }
        
        public static string NoTaskList {
            get {
                return ResourceManager.GetString("NoTaskList", resourceCulture);
            }
        }
        
        public static string NotDetected {
            get {
                return ResourceManager.GetString("NotDetected", resourceCulture);
            }
        }
        
        public static string NotificationContent {
            get {
                return ResourceManager.GetString("NotificationContent", resourceCulture);
            }
        }
        
        public static string NotificationRecipients {
            get {
                return ResourceManager.GetString("NotificationRecipients", resourceCulture);
            }
        }
        
        public static string Notifications {
            get {
                return ResourceManager.GetString("Notifications", resourceCulture);
            }
        }
        
        public static string NotificationSendingTime {
            get {
                return ResourceManager.GetString("NotificationSendingTime", resourceCulture);
            }
        }
        
        public static string NotifyLateCheckout {
            get {
                return ResourceManager.GetString("NotifyLateCheckout", resourceCulture);
            }
        }
        
        public static string NotifyNotCheckedOut {
            get {
                return ResourceManager.GetString("NotifyNotCheckedOut", resourceCulture);
            }
        }
        
        public static string NotInCorrectFormat {
            get {
                return ResourceManager.GetString("NotInCorrectFormat", resourceCulture);
            }
        }
        
        public static string NotInteger {
            get {
                return ResourceManager.GetString("NotInteger", resourceCulture);
            }
        }
        
        public static string NoTips {
            get {
                return ResourceManager.GetString("NoTips", resourceCulture);
            }
        }
        
        public static string NotValidValue {
            get {
                return ResourceManager.GetString("NotValidValue", resourceCulture);
            }
        }
        
        public static string NoUnidentifiedImages {
            get {
                return ResourceManager.GetString("NoUnidentifiedImages", resourceCulture);
            }
        }
        
        public static string NoUserGroups {
            get {
                return ResourceManager.GetString("NoUserGroups", resourceCulture);
            }
        }
        
        public static string NoUserGroupsInShift {
            get {
                return ResourceManager.GetString("NoUserGroupsInShift", resourceCulture);
            }
        }
        
        public static string NUsersAssignedToShift {
            get {
                return ResourceManager.GetString("NUsersAssignedToShift", resourceCulture);
            }
        }
        
        public static string NUsersSelected {
            get {
                return ResourceManager.GetString("NUsersSelected", resourceCulture);
            }
        }
        
        public static string ObtainingLicense {
            get {
                return ResourceManager.GetString("ObtainingLicense", resourceCulture);
            }
        }
        
        public static string ObtainLicenseFailed {
            get {
                return ResourceManager.GetString("ObtainLicenseFailed", resourceCulture);
            }
        }
        
        public static string Of {
            get {
                return ResourceManager.GetString("Of", resourceCulture);
            }
        }
        
        public static string OfflineOperation {
            get {
                return ResourceManager.GetString("OfflineOperation", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OldServer {
            get {
                return ResourceManager.GetString("OldServer", resourceCulture);
            }
        }
        
        public static string OldVersionDetected {
            get {
                return ResourceManager.GetString("OldVersionDetected", resourceCulture);
            }
        }
        
        public static string One {
            get {
                return ResourceManager.GetString("One", resourceCulture);
            }
        }
        
        public static string OneUserSelected {
            get {
                return ResourceManager.GetString("OneUserSelected", resourceCulture);
            }
        }
        
        public static string OnlineActivationInProgress {
            get {
                return ResourceManager.GetString("OnlineActivationInProgress", resourceCulture);
            }
        }
        
        public static string OnlyEnabledEventsForClient {
            get {
                return ResourceManager.GetString("OnlyEnabledEventsForClient", resourceCulture);
            }
        }
        
        public static string OnShiftEnd {
            get {
                return ResourceManager.GetString("OnShiftEnd", resourceCulture);
            }
        }
        
        public static string OnShiftStart {
            get {
                return ResourceManager.GetString("OnShiftStart", resourceCulture);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        public static string OpenDb {
            get {
                return ResourceManager.GetString("OpenDb", resourceCulture);
            }
        }
        
        public static string Openexisting {
            get {
                return ResourceManager.GetString("Openexisting", resourceCulture);
            }
        }
        
        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }
        
        public static string OptionalSettings {
            get {
                return ResourceManager.GetString("OptionalSettings", resourceCulture);
            }
        }
        
        public static string Orientation {
            get {
                return ResourceManager.GetString("Orientation", resourceCulture);
            }
        }
        
        public static string Origin {
            get {
                return ResourceManager.GetString("Origin", resourceCulture);
            }
        }
        
        public static string Ot {
            get {
                return ResourceManager.GetString("Ot", resourceCulture);
            }
        }
        
        public static string OUT {
            get {
                return ResourceManager.GetString("OUT", resourceCulture);
            }
        }
    }
}
