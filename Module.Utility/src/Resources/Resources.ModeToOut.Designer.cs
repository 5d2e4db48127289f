namespace Module.Utility.Resources {
    public partial class Resources {
        
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", HcVJ1CyYGs);
            }
        }
        
        public static string Moderate {
            get {
                return ResourceManager.GetString("Moderate", HcVJ1CyYGs);
            }
        }
        
        public static string ModerateFaceConfidence {
            get {
                return ResourceManager.GetString("ModerateFaceConfidence", HcVJ1CyYGs);
            }
        }
        
        public static string Mon {
            get {
                return ResourceManager.GetString("Mon", HcVJ1CyYGs);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", HcVJ1CyYGs);
            }
        }
        
        public static string Month {
            get {
                return ResourceManager.GetString("Month", HcVJ1CyYGs);
            }
        }
        
        public static string Monthly {
            get {
                return ResourceManager.GetString("Monthly", HcVJ1CyYGs);
            }
        }
        
        public static string MonthlyRptStartDay {
            get {
                return ResourceManager.GetString("MonthlyRptStartDay", HcVJ1CyYGs);
            }
        }
        
        public static string MonthlySummary {
            get {
                return ResourceManager.GetString("MonthlySummary", HcVJ1CyYGs);
            }
        }
        
        public static string Months {
            get {
                return ResourceManager.GetString("Months", HcVJ1CyYGs);
            }
        }
        
        public static string MonthStartDateSelection {
            get {
                return ResourceManager.GetString("MonthStartDateSelection", HcVJ1CyYGs);
            }
        }
        
        public static string MSAccessDb {
            get {
                return ResourceManager.GetString("MSAccessDb", HcVJ1CyYGs);
            }
        }
        
        public static string MulitpleUsersFound {
            get {
                return ResourceManager.GetString("MulitpleUsersFound", HcVJ1CyYGs);
            }
        }
        
        public static string MustGreaterThanZero {
            get {
                return ResourceManager.GetString("MustGreaterThanZero", HcVJ1CyYGs);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", HcVJ1CyYGs);
            }
        }
        
        public static string NCheckAdminAccount {
            get {
                return ResourceManager.GetString("NCheckAdminAccount", HcVJ1CyYGs);
            }
        }
        
        public static string NCheckBioAttendance {
            get {
                return ResourceManager.GetString("NCheckBioAttendance", HcVJ1CyYGs);
            }
        }
        
        public static string NCheckBioServer {
            get {
                return ResourceManager.GetString("NCheckBioServer", HcVJ1CyYGs);
            }
        }
        
        public static string NCheckClientruninfullscreenonKoiskmode {
            get {
                return ResourceManager.GetString("NCheckClientruninfullscreenonKoiskmode", HcVJ1CyYGs);
            }
        }
        
        public static string NCheckServer {
            get {
                return ResourceManager.GetString("NCheckServer", HcVJ1CyYGs);
            }
        }
        
        public static string NCheckServerSettings {
            get {
                return ResourceManager.GetString("NCheckServerSettings", HcVJ1CyYGs);
            }
        }
        
        public static string NeedUsers {
            get {
                return ResourceManager.GetString("NeedUsers", HcVJ1CyYGs);
            }
        }
        
        public static string NetVersions {
            get {
                return ResourceManager.GetString("NetVersions", HcVJ1CyYGs);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", HcVJ1CyYGs);
            }
        }
        
        public static string NewDbCreationFailed {
            get {
                return ResourceManager.GetString("NewDbCreationFailed", HcVJ1CyYGs);
            }
        }
        
        public static string NewDbName {
            get {
                return ResourceManager.GetString("NewDbName", HcVJ1CyYGs);
            }
        }
        
        public static string NewPassCantBeEmpty {
            get {
                return ResourceManager.GetString("NewPassCantBeEmpty", HcVJ1CyYGs);
            }
        }
        
        public static string NewPassword {
            get {
                return ResourceManager.GetString("NewPassword", HcVJ1CyYGs);
            }
        }
        
        public static string News {
            get {
                return ResourceManager.GetString("News", HcVJ1CyYGs);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", HcVJ1CyYGs);
            }
        }
        
        public static string NextMonth {
            get {
                return ResourceManager.GetString("NextMonth", HcVJ1CyYGs);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", HcVJ1CyYGs);
            }
        }
        
        public static string NoCameraDetected {
            get {
                return ResourceManager.GetString("NoCameraDetected", HcVJ1CyYGs);
            }
        }
        
        public static string NoEndDate {
            get {
                return ResourceManager.GetString("NoEndDate", HcVJ1CyYGs);
            }
        }
        
        public static string NoFpScanner {
            get {
                return ResourceManager.GetString("NoFpScanner", HcVJ1CyYGs);
            }
        }
        
        public static string NoLicInActFolder {
            get {
                return ResourceManager.GetString("NoLicInActFolder", HcVJ1CyYGs);
            }
        }
        
        public static string NoLicInFolder {
            get {
                return ResourceManager.GetString("NoLicInFolder", HcVJ1CyYGs);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", HcVJ1CyYGs);
            }
        }
        
        public static string NonTiralModeEnabled {
            get {
                return ResourceManager.GetString("NonTiralModeEnabled", HcVJ1CyYGs);
            }
        }
        
        public static string NoSchedules {
            get {
                return ResourceManager.GetString("NoSchedules", HcVJ1CyYGs);
            }
        }
        
        public static string NoSession {
            get {
                return ResourceManager.GetString("NoSession", HcVJ1CyYGs);
            }
        }
        
        public static string NoShiftForUser {
            get {
                return ResourceManager.GetString("NoShiftForUser", HcVJ1CyYGs);
            }
        }
        
        public static string NoShiftForUsers {
            get {
                return ResourceManager.GetString("NoShiftForUsers", HcVJ1CyYGs);
            }
        }
        
        public static string NOT_CHECKED_IN {
            get {
                return ResourceManager.GetString("NOT_CHECKED_IN", HcVJ1CyYGs);
            }
        }
        
        public static string NOT_CHECKED_OUT {
            get {
                return ResourceManager.GetString("NOT_CHECKED_OUT", HcVJ1CyYGs);
            }
        }
        
        public static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", HcVJ1CyYGs);
            }
        }
        
        public static string NoTaskList {
            get {
                return ResourceManager.GetString("NoTaskList", HcVJ1CyYGs);
            }
        }
        
        public static string NotDetected {
            get {
                return ResourceManager.GetString("NotDetected", HcVJ1CyYGs);
            }
        }
        
        public static string NotificationContent {
            get {
                return ResourceManager.GetString("NotificationContent", HcVJ1CyYGs);
            }
        }
        
        public static string NotificationRecipients {
            get {
                return ResourceManager.GetString("NotificationRecipients", HcVJ1CyYGs);
            }
        }
        
        public static string Notifications {
            get {
                return ResourceManager.GetString("Notifications", HcVJ1CyYGs);
            }
        }
        
        public static string NotificationSendingTime {
            get {
                return ResourceManager.GetString("NotificationSendingTime", HcVJ1CyYGs);
            }
        }
        
        public static string NotifyLateCheckout {
            get {
                return ResourceManager.GetString("NotifyLateCheckout", HcVJ1CyYGs);
            }
        }
        
        public static string NotifyNotCheckedOut {
            get {
                return ResourceManager.GetString("NotifyNotCheckedOut", HcVJ1CyYGs);
            }
        }
        
        public static string NotInCorrectFormat {
            get {
                return ResourceManager.GetString("NotInCorrectFormat", HcVJ1CyYGs);
            }
        }
        
        public static string NotInteger {
            get {
                return ResourceManager.GetString("NotInteger", HcVJ1CyYGs);
            }
        }
        
        public static string NoTips {
            get {
                return ResourceManager.GetString("NoTips", HcVJ1CyYGs);
            }
        }
        
        public static string NotValidValue {
            get {
                return ResourceManager.GetString("NotValidValue", HcVJ1CyYGs);
            }
        }
        
        public static string NoUnidentifiedImages {
            get {
                return ResourceManager.GetString("NoUnidentifiedImages", HcVJ1CyYGs);
            }
        }
        
        public static string NoUserGroups {
            get {
                return ResourceManager.GetString("NoUserGroups", HcVJ1CyYGs);
            }
        }
        
        public static string NoUserGroupsInShift {
            get {
                return ResourceManager.GetString("NoUserGroupsInShift", HcVJ1CyYGs);
            }
        }
        
        public static string NUsersAssignedToShift {
            get {
                return ResourceManager.GetString("NUsersAssignedToShift", HcVJ1CyYGs);
            }
        }
        
        public static string NUsersSelected {
            get {
                return ResourceManager.GetString("NUsersSelected", HcVJ1CyYGs);
            }
        }
        
        public static string ObtainingLicense {
            get {
                return ResourceManager.GetString("ObtainingLicense", HcVJ1CyYGs);
            }
        }
        
        public static string ObtainLicenseFailed {
            get {
                return ResourceManager.GetString("ObtainLicenseFailed", HcVJ1CyYGs);
            }
        }
        
        public static string Of {
            get {
                return ResourceManager.GetString("Of", HcVJ1CyYGs);
            }
        }
        
        public static string OfflineOperation {
            get {
                return ResourceManager.GetString("OfflineOperation", HcVJ1CyYGs);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", HcVJ1CyYGs);
            }
        }
        
        public static string OldServer {
            get {
                return ResourceManager.GetString("OldServer", HcVJ1CyYGs);
            }
        }
        
        public static string OldVersionDetected {
            get {
                return ResourceManager.GetString("OldVersionDetected", HcVJ1CyYGs);
            }
        }
        
        public static string One {
            get {
                return ResourceManager.GetString("One", HcVJ1CyYGs);
            }
        }
        
        public static string OneUserSelected {
            get {
                return ResourceManager.GetString("OneUserSelected", HcVJ1CyYGs);
            }
        }
        
        public static string OnlineActivationInProgress {
            get {
                return ResourceManager.GetString("OnlineActivationInProgress", HcVJ1CyYGs);
            }
        }
        
        public static string OnlyEnabledEventsForClient {
            get {
                return ResourceManager.GetString("OnlyEnabledEventsForClient", HcVJ1CyYGs);
            }
        }
        
        public static string OnShiftEnd {
            get {
                return ResourceManager.GetString("OnShiftEnd", HcVJ1CyYGs);
            }
        }
        
        public static string OnShiftStart {
            get {
                return ResourceManager.GetString("OnShiftStart", HcVJ1CyYGs);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", HcVJ1CyYGs);
            }
        }
        
        public static string OpenDb {
            get {
                return ResourceManager.GetString("OpenDb", HcVJ1CyYGs);
            }
        }
        
        public static string Openexisting {
            get {
                return ResourceManager.GetString("Openexisting", HcVJ1CyYGs);
            }
        }
        
        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", HcVJ1CyYGs);
            }
        }
        
        public static string OptionalSettings {
            get {
                return ResourceManager.GetString("OptionalSettings", HcVJ1CyYGs);
            }
        }
        
        public static string Orientation {
            get {
                return ResourceManager.GetString("Orientation", HcVJ1CyYGs);
            }
        }
        
        public static string Origin {
            get {
                return ResourceManager.GetString("Origin", HcVJ1CyYGs);
            }
        }
        
        public static string Ot {
            get {
                return ResourceManager.GetString("Ot", HcVJ1CyYGs);
            }
        }
        
        public static string OUT {
            get {
                return ResourceManager.GetString("OUT", HcVJ1CyYGs);
            }
        }
    }
}
