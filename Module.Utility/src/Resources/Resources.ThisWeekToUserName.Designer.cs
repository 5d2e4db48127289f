namespace Module.Utility.Resources {
    using System;
    
    
    public partial class Resources {
        
        public static string ThisWeek {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37162), HcVJ1CyYGs);
            }
        }
        
        public static string Three {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37182), HcVJ1CyYGs);
            }
        }
        
        public static string Threshold {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37196), HcVJ1CyYGs);
            }
        }
        
        public static string Thu {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37218), HcVJ1CyYGs);
            }
        }
        
        public static string Thursday {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37228), HcVJ1CyYGs);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37248), HcVJ1CyYGs);
            }
        }
        
        public static string TimeAttendanceRecord {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37260), HcVJ1CyYGs);
            }
        }
        
        public static string TimeIsRestrictedForUser {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37304), HcVJ1CyYGs);
            }
        }
        
        public static string TimeOutOccurredTryAgain {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37354), HcVJ1CyYGs);
            }
        }
        
        public static string TimeRestricted {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37404), HcVJ1CyYGs);
            }
        }
        
        public static string Tip {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37436), HcVJ1CyYGs);
            }
        }
        
        public static string TiralModeEnabled {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37446), HcVJ1CyYGs);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37482), HcVJ1CyYGs);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37496), HcVJ1CyYGs);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37504), HcVJ1CyYGs);
            }
        }
        
        public static string TotalCapsOn {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37518), HcVJ1CyYGs);
            }
        }
        
        public static string TotalRecords {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37544), HcVJ1CyYGs);
            }
        }
        
        public static string ToUpper {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37572), HcVJ1CyYGs);
            }
        }
        
        public static string Trial {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37590), HcVJ1CyYGs);
            }
        }
        
        public static string TrialActivated {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37604), HcVJ1CyYGs);
            }
        }
        
        public static string TrialActivation {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37636), HcVJ1CyYGs);
            }
        }
        
        public static string TrialActivationFailed {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37670), HcVJ1CyYGs);
            }
        }
        
        public static string TryingToConnect {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37716), HcVJ1CyYGs);
            }
        }
        
        public static string TryingToIdentify {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37750), HcVJ1CyYGs);
            }
        }
        
        public static string Tue {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37786), HcVJ1CyYGs);
            }
        }
        
        public static string Tuesday {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37796), HcVJ1CyYGs);
            }
        }
        
        public static string TurnDown {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37814), HcVJ1CyYGs);
            }
        }
        
        public static string TurnHere {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37834), HcVJ1CyYGs);
            }
        }
        
        public static string TurnLeft {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37854), HcVJ1CyYGs);
            }
        }
        
        public static string TurnRight {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37874), HcVJ1CyYGs);
            }
        }
        
        public static string TurnToCenter {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37896), HcVJ1CyYGs);
            }
        }
        
        public static string TurnUp {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37924), HcVJ1CyYGs);
            }
        }
        
        public static string Two {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37940), HcVJ1CyYGs);
            }
        }
        
        public static string txtExit {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37950), HcVJ1CyYGs);
            }
        }
        
        public static string txtLogin {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37968), HcVJ1CyYGs);
            }
        }
        
        public static string txtRfidScanner {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37988), HcVJ1CyYGs);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38020), HcVJ1CyYGs);
            }
        }
        
        public static string TypeScanToChange {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38032), HcVJ1CyYGs);
            }
        }
        
        public static string TypeScanToConfirm {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38068), HcVJ1CyYGs);
            }
        }
        
        public static string TypeShift {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38106), HcVJ1CyYGs);
            }
        }
        
        public static string TypeToChange {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38128), HcVJ1CyYGs);
            }
        }
        
        public static string TypeToConfirm {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38156), HcVJ1CyYGs);
            }
        }
        
        public static string TypeToCreate {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38186), HcVJ1CyYGs);
            }
        }
        
        public static string TypeUserOrGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38214), HcVJ1CyYGs);
            }
        }
        
        public static string uConnected {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38248), HcVJ1CyYGs);
            }
        }
        
        public static string uDisconnected {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38272), HcVJ1CyYGs);
            }
        }
        
        public static string uIN {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38302), HcVJ1CyYGs);
            }
        }
        
        public static string UnableDetectDongle {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38312), HcVJ1CyYGs);
            }
        }
        
        public static string UnableToAddShift {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38352), HcVJ1CyYGs);
            }
        }
        
        public static string UnableToAddUserGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38388), HcVJ1CyYGs);
            }
        }
        
        public static string UnableToUpdateShift {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38432), HcVJ1CyYGs);
            }
        }
        
        public static string UnableToUpdateUserGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38474), HcVJ1CyYGs);
            }
        }
        
        public static string UnidentifiedImagesWillApear {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38524), HcVJ1CyYGs);
            }
        }
        
        public static string UnidentifiedImagesWillAppear {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38582), HcVJ1CyYGs);
            }
        }
        
        public static string uNo {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38642), HcVJ1CyYGs);
            }
        }
        
        public static string Unplug {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38652), HcVJ1CyYGs);
            }
        }
        
        public static string UnplugAll {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38668), HcVJ1CyYGs);
            }
        }
        
        public static string Unproductive {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38690), HcVJ1CyYGs);
            }
        }
        
        public static string uOut {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38718), HcVJ1CyYGs);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38730), HcVJ1CyYGs);
            }
        }
        
        public static string UsbScanners {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38746), HcVJ1CyYGs);
            }
        }
        
        public static string UseEmptyPasswd {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38772), HcVJ1CyYGs);
            }
        }
        
        public static string UseFlexHours {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38804), HcVJ1CyYGs);
            }
        }
        
        public static string UseHttpForWeb {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38832), HcVJ1CyYGs);
            }
        }
        
        public static string UseIfErrorTimeToTime {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38862), HcVJ1CyYGs);
            }
        }
        
        public static string UseMonthlyOtRate {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38906), HcVJ1CyYGs);
            }
        }
        
        public static string User {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38942), HcVJ1CyYGs);
            }
        }
        
        public static string User_name {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38954), HcVJ1CyYGs);
            }
        }
        
        public static string UserAlreadyIn {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38976), HcVJ1CyYGs);
            }
        }
        
        public static string UserAlreadyOut {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39006), HcVJ1CyYGs);
            }
        }
        
        public static string UserAttendance {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39038), HcVJ1CyYGs);
            }
        }
        
        public static string UserBlocked {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39070), HcVJ1CyYGs);
            }
        }
        
        public static string UserCannotBeDeleted {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39096), HcVJ1CyYGs);
            }
        }
        
        public static string UserCannotBeDeletedPleaseBlockUser {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39138), HcVJ1CyYGs);
            }
        }
        
        public static string UserGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39210), HcVJ1CyYGs);
            }
        }
        
        public static string UserGroupMagt {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39232), HcVJ1CyYGs);
            }
        }
        
        public static string UserGroupsUnderscore {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39262), HcVJ1CyYGs);
            }
        }
        
        public static string UserGroupUsers {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39306), HcVJ1CyYGs);
            }
        }
        
        public static string UserGrpImportMsg {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39338), HcVJ1CyYGs);
            }
        }
        
        public static string UserGrpRequired {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39374), HcVJ1CyYGs);
            }
        }
        
        public static string UserId {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(7540), HcVJ1CyYGs);
            }
        }
        
        public static string UserImportText {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39408), HcVJ1CyYGs);
            }
        }
        
        public static string UserImportTip {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39440), HcVJ1CyYGs);
            }
        }
        
        public static string UserName {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39470), HcVJ1CyYGs);
            }
        }
        
        public static string UserNameAlreadyExisits {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39490), HcVJ1CyYGs);
            }
        }
    }
}
