namespace Module.Utility.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Този клас е генериран автоматично от "StronglyTypedResourceBuilder"
    // клас чрез инструмент като ResGen или Visual Studio.
    // За да добавите или премахнете член, редактирайте .ResX файла след което отново стартирайте ResGen
    // с опция /str или презаредете своя VS проект.
    public partial class Resources {
        
        public static string Exporting {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Exporting", HcVJ1CyYGs);
            }
        }
        
        public static string ExternalExecutables {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ExternalExecutables", HcVJ1CyYGs);
            }
        }
        
        public static string Face {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Face", HcVJ1CyYGs);
            }
        }
        
        public static string FaceConfidenceThreshold {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FaceConfidenceThreshold", HcVJ1CyYGs);
            }
        }
        
        public static string FaceImages {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FaceImages", HcVJ1CyYGs);
            }
        }
        
        public static string FaceLivenessCheck {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FaceLivenessCheck", HcVJ1CyYGs);
            }
        }
        
        public static string FaceQualityThreshold {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FaceQualityThreshold", HcVJ1CyYGs);
            }
        }
        
        public static string FaceTemplateSize {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FaceTemplateSize", HcVJ1CyYGs);
            }
        }
        
        public static string FailedToChangeAttendancePlan {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FailedToChangeAttendancePlan", HcVJ1CyYGs);
            }
        }
        
        public static string FailedToDeleteUserGroup {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FailedToDeleteUserGroup", HcVJ1CyYGs);
            }
        }
        
        public static string FailedToStartServer {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FailedToStartServer", HcVJ1CyYGs);
            }
        }
        
        public static string FileSuccessfullySaved {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FileSuccessfullySaved", HcVJ1CyYGs);
            }
        }
        
        public static string FillMissingIn {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FillMissingIn", HcVJ1CyYGs);
            }
        }
        
        public static string FillMissingOut {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FillMissingOut", HcVJ1CyYGs);
            }
        }
        
        public static string Filter {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Filter", HcVJ1CyYGs);
            }
        }
        
        public static string FingerPrint {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FingerPrint", HcVJ1CyYGs);
            }
        }
        
        public static string FingerQualityThreshold {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FingerQualityThreshold", HcVJ1CyYGs);
            }
        }
        
        public static string FirstName {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FirstName", HcVJ1CyYGs);
            }
        }
        
        public static string FixedTime {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FixedTime", HcVJ1CyYGs);
            }
        }
        
        public static string Folder {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Folder", HcVJ1CyYGs);
            }
        }
        
        public static string FoundLicInsideActivationFolder {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FoundLicInsideActivationFolder", HcVJ1CyYGs);
            }
        }
        
        public static string FoundLicInsideFolder {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FoundLicInsideFolder", HcVJ1CyYGs);
            }
        }
        
        public static string Four {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Four", HcVJ1CyYGs);
            }
        }
        
        public static string FpStartedTooltip {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FpStartedTooltip", HcVJ1CyYGs);
            }
        }
        
        public static string Fri {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Fri", HcVJ1CyYGs);
            }
        }
        
        public static string Friday {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Friday", HcVJ1CyYGs);
            }
        }
        
        public static string From {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("From", HcVJ1CyYGs);
            }
        }
        
        public static string FromCamera {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FromCamera", HcVJ1CyYGs);
            }
        }
        
        public static string FromMustSmallerThanTo {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FromMustSmallerThanTo", HcVJ1CyYGs);
            }
        }
        
        public static string FTP {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("FTP", HcVJ1CyYGs);
            }
        }
        
        public static string GeneralUnderscore {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("GeneralUnderscore", HcVJ1CyYGs);
            }
        }
        
        public static string GenerateDiagnostics {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("GenerateDiagnostics", HcVJ1CyYGs);
            }
        }
        
        public static string Group {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Group", HcVJ1CyYGs);
            }
        }
        
        public static string GroupBy {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("GroupBy", HcVJ1CyYGs);
            }
        }
        
        public static string Groups {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Groups", HcVJ1CyYGs);
            }
        }
        
        public static string Help {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Help", HcVJ1CyYGs);
            }
        }
        
        public static string HIDScanners {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("HIDScanners", HcVJ1CyYGs);
            }
        }
        
        public static string HidSubscribeWarn {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("HidSubscribeWarn", HcVJ1CyYGs);
            }
        }
        
        public static string High {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("High", HcVJ1CyYGs);
            }
        }
        
        public static string Home {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Home", HcVJ1CyYGs);
            }
        }
        
        public static string Host {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Host", HcVJ1CyYGs);
            }
        }
        
        public static string HoursPerMonth {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("HoursPerMonth", HcVJ1CyYGs);
            }
        }
        
        public static string HoursPerWeek {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("HoursPerWeek", HcVJ1CyYGs);
            }
        }
        
        public static string Id {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Id", HcVJ1CyYGs);
            }
        }
        
        public static string Ignore {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Ignore", HcVJ1CyYGs);
            }
        }
        
        public static string IgnoreFromCalc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("IgnoreFromCalc", HcVJ1CyYGs);
            }
        }
        
        public static string Image {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Image", HcVJ1CyYGs);
            }
        }
        
        public static string Import {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Import", HcVJ1CyYGs);
            }
        }
        
        public static string ImportDone {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ImportDone", HcVJ1CyYGs);
            }
        }
        
        public static string ImportFailure {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ImportFailure", HcVJ1CyYGs);
            }
        }
        
        public static string ImportingData {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ImportingData", HcVJ1CyYGs);
            }
        }
        
        public static string IN {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("IN", HcVJ1CyYGs);
            }
        }
        
        public static string InCapsOn {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InCapsOn", HcVJ1CyYGs);
            }
        }
        
        public static string IncompatibleDb {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("IncompatibleDb", HcVJ1CyYGs);
            }
        }
        
        public static string Information {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Information", HcVJ1CyYGs);
            }
        }
        
        public static string InitOfflineOperation {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InitOfflineOperation", HcVJ1CyYGs);
            }
        }
        
        public static string InOutFromCurrentShift {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InOutFromCurrentShift", HcVJ1CyYGs);
            }
        }
        
        public static string InOutInterval {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InOutInterval", HcVJ1CyYGs);
            }
        }
        
        public static string InOutTimeOut {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InOutTimeOut", HcVJ1CyYGs);
            }
        }
        
        public static string InsertDongle {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InsertDongle", HcVJ1CyYGs);
            }
        }
        
        public static string IntegrateThirdPartyScanner {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("IntegrateThirdPartyScanner", HcVJ1CyYGs);
            }
        }
        
        public static string Interval {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Interval", HcVJ1CyYGs);
            }
        }
        
        public static string InTime {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InTime", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidCredentials {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidCredentials", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidDatabaseFilePassword {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidDatabaseFilePassword", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidDate {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidDate", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidDevice {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidDevice", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidDeviceId {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidDeviceId", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidEvent {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidEvent", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidExec {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidExec", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidLoginName {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidLoginName", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidOtInterval {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidOtInterval", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidPassword {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidPassword", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidPort {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidPort", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidResolution {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidResolution", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidRestrictedInInterval {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidRestrictedInInterval", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidRestrictedInOutInterval {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidRestrictedInOutInterval", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidRptParams {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidRptParams", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidServerIP {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidServerIP", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidTime {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidTime", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidTimeForShift {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidTimeForShift", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidUserGroupName {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidUserGroupName", HcVJ1CyYGs);
            }
        }
        
        public static string InvalidUserNamePass {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvalidUserNamePass", HcVJ1CyYGs);
            }
        }
        
        public static string InvallidHttpsPort {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("InvallidHttpsPort", HcVJ1CyYGs);
            }
        }
        
        public static string IP {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("IP", HcVJ1CyYGs);
            }
        }
    }
}
