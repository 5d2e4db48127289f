namespace Module.Utility.Resources {
    using System;
    
    
    public partial class Resources {
        
        public static string ThisWeek {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37162), resourceCulture);
            }
        }
        
        public static string Three {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37182), resourceCulture);
            }
        }
        
        public static string Threshold {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37196), resourceCulture);
            }
        }
        
        public static string Thu {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37218), resourceCulture);
            }
        }
        
        public static string Thursday {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37228), resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37248), resourceCulture);
            }
        }
        
        public static string TimeAttendanceRecord {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37260), resourceCulture);
            }
        }
        
        public static string TimeIsRestrictedForUser {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37304), resourceCulture);
            }
        }
        
        public static string TimeOutOccurredTryAgain {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37354), resourceCulture);
            }
        }
        
        public static string TimeRestricted {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37404), resourceCulture);
            }
        }
        
        public static string Tip {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37436), resourceCulture);
            }
        }
        
        public static string TiralModeEnabled {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37446), resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37482), resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37496), resourceCulture);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37504), resourceCulture);
            }
        }
        
        public static string TotalCapsOn {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37518), resourceCulture);
            }
        }
        
        public static string TotalRecords {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37544), resourceCulture);
            }
        }
        
        public static string ToUpper {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37572), resourceCulture);
            }
        }
        
        public static string Trial {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37590), resourceCulture);
            }
        }
        
        public static string TrialActivated {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37604), resourceCulture);
            }
        }
        
        public static string TrialActivation {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37636), resourceCulture);
            }
        }
        
        public static string TrialActivationFailed {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37670), resourceCulture);
            }
        }
        
        public static string TryingToConnect {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37716), resourceCulture);
            }
        }
        
        public static string TryingToIdentify {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37750), resourceCulture);
            }
        }
        
        public static string Tue {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37786), resourceCulture);
            }
        }
        
        public static string Tuesday {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37796), resourceCulture);
            }
        }
        
        public static string TurnDown {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37814), resourceCulture);
            }
        }
        
        public static string TurnHere {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37834), resourceCulture);
            }
        }
        
        public static string TurnLeft {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37854), resourceCulture);
            }
        }
        
        public static string TurnRight {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37874), resourceCulture);
            }
        }
        
        public static string TurnToCenter {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37896), resourceCulture);
            }
        }
        
        public static string TurnUp {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37924), resourceCulture);
            }
        }
        
        public static string Two {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37940), resourceCulture);
            }
        }
        
        public static string txtExit {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37950), resourceCulture);
            }
        }
        
        public static string txtLogin {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37968), resourceCulture);
            }
        }
        
        public static string txtRfidScanner {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(37988), resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38020), resourceCulture);
            }
        }
        
        public static string TypeScanToChange {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38032), resourceCulture);
            }
        }
        
        public static string TypeScanToConfirm {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38068), resourceCulture);
            }
        }
        
        public static string TypeShift {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38106), resourceCulture);
            }
        }
        
        public static string TypeToChange {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38128), resourceCulture);
            }
        }
        
        public static string TypeToConfirm {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38156), resourceCulture);
            }
        }
        
        public static string TypeToCreate {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38186), resourceCulture);
            }
        }
        
        public static string TypeUserOrGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38214), resourceCulture);
            }
        }
        
        public static string uConnected {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38248), resourceCulture);
            }
        }
        
        public static string uDisconnected {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38272), resourceCulture);
            }
        }
        
        public static string uIN {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38302), resourceCulture);
            }
        }
        
        public static string UnableDetectDongle {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38312), resourceCulture);
            }
        }
        
        public static string UnableToAddShift {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38352), resourceCulture);
            }
        }
        
        public static string UnableToAddUserGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38388), resourceCulture);
            }
        }
        
        public static string UnableToUpdateShift {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38432), resourceCulture);
            }
        }
        
        public static string UnableToUpdateUserGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38474), resourceCulture);
            }
        }
        
        public static string UnidentifiedImagesWillApear {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38524), resourceCulture);
            }
        }
        
        public static string UnidentifiedImagesWillAppear {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38582), resourceCulture);
            }
        }
        
        public static string uNo {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38642), resourceCulture);
            }
        }
        
        public static string Unplug {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38652), resourceCulture);
            }
        }
        
        public static string UnplugAll {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38668), resourceCulture);
            }
        }
        
        public static string Unproductive {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38690), resourceCulture);
            }
        }
        
        public static string uOut {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38718), resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38730), resourceCulture);
            }
        }
        
        public static string UsbScanners {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38746), resourceCulture);
            }
        }
        
        public static string UseEmptyPasswd {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38772), resourceCulture);
            }
        }
        
        public static string UseFlexHours {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38804), resourceCulture);
            }
        }
        
        public static string UseHttpForWeb {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38832), resourceCulture);
            }
        }
        
        public static string UseIfErrorTimeToTime {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38862), resourceCulture);
            }
        }
        
        public static string UseMonthlyOtRate {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38906), resourceCulture);
            }
        }
        
        public static string User {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38942), resourceCulture);
            }
        }
        
        public static string User_name {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38954), resourceCulture);
            }
        }
        
        public static string UserAlreadyIn {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(38976), resourceCulture);
            }
        }
        
        public static string UserAlreadyOut {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39006), resourceCulture);
            }
        }
        
        public static string UserAttendance {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39038), resourceCulture);
            }
        }
        
        public static string UserBlocked {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39070), resourceCulture);
            }
        }
        
        public static string UserCannotBeDeleted {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39096), resourceCulture);
            }
        }
        
        public static string UserCannotBeDeletedPleaseBlockUser {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39138), resourceCulture);
            }
        }
        
        public static string UserGroup {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39210), resourceCulture);
            }
        }
        
        public static string UserGroupMagt {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39232), resourceCulture);
            }
        }
        
        public static string UserGroupsUnderscore {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39262), resourceCulture);
            }
        }
        
        public static string UserGroupUsers {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39306), resourceCulture);
            }
        }
        
        public static string UserGrpImportMsg {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39338), resourceCulture);
            }
        }
        
        public static string UserGrpRequired {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39374), resourceCulture);
            }
        }
        
        public static string UserId {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(7540), resourceCulture);
            }
        }
        
        public static string UserImportText {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39408), resourceCulture);
            }
        }
        
        public static string UserImportTip {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39440), resourceCulture);
            }
        }
        
        public static string UserName {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39470), resourceCulture);
            }
        }
        
        public static string UserNameAlreadyExisits {
            get {
                return ResourceManager.GetString(StringDecryptor.Get(39490), resourceCulture);
            }
        }
    }
}
