namespace Module.Utility.Resources {
    public partial class Resources {

		public static string CreatedDate {
            get {
                return ResourceManager.GetString(StringTable.Get(16312), HcVJ1CyYGs);
            }
        }
        
        public static string CreateNewPair {
            get {
                return ResourceManager.GetString(StringTable.Get(16338), HcVJ1CyYGs);
            }
        }
        
        public static string CreateNewRoster {
            get {
                return ResourceManager.GetString(StringTable.Get(16368), HcVJ1CyYGs);
            }
        }
        
        public static string CreatingDbAt {
            get {
                return ResourceManager.GetString(StringTable.Get(16402), HcVJ1CyYGs);
            }
        }

		public static string CSV {
            get {
                return ResourceManager.GetString(StringTable.Get(16430), HcVJ1CyYGs);
            }
        }

		public static string Current {
            get {
                return ResourceManager.GetString(StringTable.Get(16440), HcVJ1CyYGs);
            }
        }

		public static string CurrentEvent {
            get {
                return ResourceManager.GetString(StringTable.Get(16458), HcVJ1CyYGs);
            }
        }

		public static string CurrentPassword {
            get {
                return ResourceManager.GetString(StringTable.Get(16486), HcVJ1CyYGs);
            }
        }

		public static string CurSchedules {
            get {
                return ResourceManager.GetString(StringTable.Get(16520), HcVJ1CyYGs);
            }
        }

		public static string Custom {
            get {
                return ResourceManager.GetString(StringTable.Get(16548), HcVJ1CyYGs);
            }
        }
        
        public static string Customer_do_not_exists {
            get {
                return ResourceManager.GetString(StringTable.Get(16564), HcVJ1CyYGs);
            }
        }
        
        public static string CustomTime {
            get {
                return ResourceManager.GetString(StringTable.Get(16612), HcVJ1CyYGs);
            }
        }
        
        public static string Daily {
            get {
                return ResourceManager.GetString(StringTable.Get(16636), HcVJ1CyYGs);
            }
        }
        
        public static string DailySummaryForRange {
            get {
                return ResourceManager.GetString(StringTable.Get(16650), HcVJ1CyYGs);
            }
        }
        
        public static string DashboardUnderscore {
            get {
                return ResourceManager.GetString(StringTable.Get(16694), HcVJ1CyYGs);
            }
        }
        
        public static string Database {
            get {
                return ResourceManager.GetString(StringTable.Get(16736), HcVJ1CyYGs);
            }
        }
        
        public static string DatabaseFilePassword {
            get {
                return ResourceManager.GetString(StringTable.Get(16756), HcVJ1CyYGs);
            }
        }
        
        public static string DataBits {
            get {
                return ResourceManager.GetString(StringTable.Get(16800), HcVJ1CyYGs);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString(StringTable.Get(3264), HcVJ1CyYGs);
            }
        }
        
        public static string DateFilter {
            get {
                return ResourceManager.GetString(StringTable.Get(16820), HcVJ1CyYGs);
            }
        }
        
        public static string DateRange {
            get {
                return ResourceManager.GetString(StringTable.Get(16844), HcVJ1CyYGs);
            }
        }
        
        public static string Day {
            get {
                return ResourceManager.GetString(StringTable.Get(16866), HcVJ1CyYGs);
            }
        }
        
        public static string DayBeginTime {
            get {
                return ResourceManager.GetString(StringTable.Get(16876), HcVJ1CyYGs);
            }
        }
        
        public static string Days {
            get {
                return ResourceManager.GetString(StringTable.Get(16904), HcVJ1CyYGs);
            }
        }
        
        public static string DayStarttime {
            get {
                return ResourceManager.GetString(StringTable.Get(16916), HcVJ1CyYGs);
            }
        }
        
        public static string DbAlreadyConnected {
            get {
                return ResourceManager.GetString(StringTable.Get(16944), HcVJ1CyYGs);
            }
        }
        
        public static string DbAlreadyExists {
            get {
                return ResourceManager.GetString(StringTable.Get(16984), HcVJ1CyYGs);
            }
        }
        
        public static string DbCreationFailed {
            get {
                return ResourceManager.GetString(StringTable.Get(17018), HcVJ1CyYGs);
            }
        }
        
        public static string DbImportInProgress {
            get {
                return ResourceManager.GetString(StringTable.Get(17054), HcVJ1CyYGs);
            }
        }
        
        public static string DbPassChanged {
            get {
                return ResourceManager.GetString(StringTable.Get(17094), HcVJ1CyYGs);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString(StringTable.Get(17124), HcVJ1CyYGs);
            }
        }
        
        public static string DefaultLowQuality {
            get {
                return ResourceManager.GetString(StringTable.Get(17142), HcVJ1CyYGs);
            }
        }
        
        public static string DefaultShiftEditDesc {
            get {
                return ResourceManager.GetString(StringTable.Get(17180), HcVJ1CyYGs);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString(StringTable.Get(17224), HcVJ1CyYGs);
            }
        }
        
        public static string DeleteConfrim {
            get {
                return ResourceManager.GetString(StringTable.Get(17240), HcVJ1CyYGs);
            }
        }
        
        public static string Deleted {
            get {
                return ResourceManager.GetString(StringTable.Get(17270), HcVJ1CyYGs);
            }
        }
        
        public static string DeleteDeviceMessage {
            get {
                return ResourceManager.GetString(StringTable.Get(17288), HcVJ1CyYGs);
            }
        }
        
        public static string DeleteEventLog {
            get {
                return ResourceManager.GetString(StringTable.Get(17330), HcVJ1CyYGs);
            }
        }
        
        public static string DeleteNoUnderscore {
            get {
                return ResourceManager.GetString(StringTable.Get(17362), HcVJ1CyYGs);
            }
        }
        
        public static string DeleteRoster {
            get {
                return ResourceManager.GetString(StringTable.Get(17402), HcVJ1CyYGs);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString(StringTable.Get(17430), HcVJ1CyYGs);
            }
        }
        
        public static string Device {
            get {
                return ResourceManager.GetString(StringTable.Get(17456), HcVJ1CyYGs);
            }
        }

		public static string DeviceAlreadyIn {
            get {
                return ResourceManager.GetString(StringTable.Get(17472), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceAttachedToDevGrpsError {
            get {
                return ResourceManager.GetString(StringTable.Get(17506), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceCode {
            get {
                return ResourceManager.GetString(StringTable.Get(17566), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceConfiguration {
            get {
                return ResourceManager.GetString(StringTable.Get(17590), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceDisabled {
            get {
                return ResourceManager.GetString(StringTable.Get(17632), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceError {
            get {
                return ResourceManager.GetString(StringTable.Get(17664), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceGroups {
            get {
                return ResourceManager.GetString(StringTable.Get(17690), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceInUse {
            get {
                return ResourceManager.GetString(StringTable.Get(17718), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceNotEnabled {
            get {
                return ResourceManager.GetString(StringTable.Get(17744), HcVJ1CyYGs);
            }
        }
        
        public static string DeviceRegSuccess {
            get {
                return ResourceManager.GetString(StringTable.Get(17780), HcVJ1CyYGs);
            }
        }
        
        public static string Devices {
            get {
                return ResourceManager.GetString(StringTable.Get(17816), HcVJ1CyYGs);
            }
        }

		public static string Direction {
            get {
                return ResourceManager.GetString(StringTable.Get(17834), HcVJ1CyYGs);
            }
        }

		public static string DisablePowerUser {
            get {
                return ResourceManager.GetString(StringTable.Get(17856), HcVJ1CyYGs);
            }
        }
        
        public static string Disconnected {
            get {
                return ResourceManager.GetString(StringTable.Get(17892), HcVJ1CyYGs);
            }
        }
        
        public static string DisplayCustomerBannerInClint {
            get {
                return ResourceManager.GetString(StringTable.Get(17920), HcVJ1CyYGs);
            }
        }
        
        public static string Displaying {
            get {
                return ResourceManager.GetString(StringTable.Get(17980), HcVJ1CyYGs);
            }
        }
        
        public static string DisplayServerMessages {
            get {
                return ResourceManager.GetString(StringTable.Get(18004), HcVJ1CyYGs);
            }
        }
        
        public static string DisplaySettings {
            get {
                return ResourceManager.GetString(StringTable.Get(18050), HcVJ1CyYGs);
            }
        }
        
        public static string DisplayUserList {
            get {
                return ResourceManager.GetString(StringTable.Get(18084), HcVJ1CyYGs);
            }
        }
        
        public static string DoesNotStartFromFirst {
            get {
                return ResourceManager.GetString(StringTable.Get(18118), HcVJ1CyYGs);
            }
        }
        
        public static string DongleActivation {
            get {
                return ResourceManager.GetString(StringTable.Get(18164), HcVJ1CyYGs);
            }
        }
        
        public static string DongleLicensingSucceeded {
            get {
                return ResourceManager.GetString(StringTable.Get(18200), HcVJ1CyYGs);
            }
        }
        
        public static string DongleLicensingSucceededAndFoundCount {
            get {
                return ResourceManager.GetString(StringTable.Get(18252), HcVJ1CyYGs);
            }
        }
        
        public static string DoYouWantTo {
            get {
                return ResourceManager.GetString(StringTable.Get(18330), HcVJ1CyYGs);
            }
        }
        
        public static string DoYouWantToDeleteEmployee {
            get {
                return ResourceManager.GetString(StringTable.Get(18356), HcVJ1CyYGs);
            }
        }
        
        public static string DoYouWantToDeleteShift {
            get {
                return ResourceManager.GetString(StringTable.Get(18410), HcVJ1CyYGs);
            }
        }
        
        public static string DoYouWantToDeleteTheUserGroup {
            get {
                return ResourceManager.GetString(StringTable.Get(18458), HcVJ1CyYGs);
            }
        }
        
        public static string DuplicateBarcode {
            get {
                return ResourceManager.GetString(StringTable.Get(18520), HcVJ1CyYGs);
            }
        }
        
        public static string DuplicateEmpCode {
            get {
                return ResourceManager.GetString(StringTable.Get(18556), HcVJ1CyYGs);
            }
        }
        
        public static string DuplicateLoginName {
            get {
                return ResourceManager.GetString(StringTable.Get(18592), HcVJ1CyYGs);
            }
        }
        
        public static string DuplicateRfid {
            get {
                return ResourceManager.GetString(StringTable.Get(18632), HcVJ1CyYGs);
            }
        }
        
        public static string DuplicateRosterName {
            get {
                return ResourceManager.GetString(StringTable.Get(18662), HcVJ1CyYGs);
            }
        }
        
        public static string DuplicateShift {
            get {
                return ResourceManager.GetString(StringTable.Get(18704), HcVJ1CyYGs);
            }
        }
        
        public static string DuplicateValueExists {
            get {
                return ResourceManager.GetString(StringTable.Get(18736), HcVJ1CyYGs);
            }
        }
        
        public static string EarlyArrival {
            get {
                return ResourceManager.GetString(StringTable.Get(18780), HcVJ1CyYGs);
            }
        }
        
        public static string EarlyDeparture {
            get {
                return ResourceManager.GetString(StringTable.Get(18808), HcVJ1CyYGs);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString(StringTable.Get(18840), HcVJ1CyYGs);
            }
        }
        
        public static string EditNoUnderscore {
            get {
                return ResourceManager.GetString(StringTable.Get(18852), HcVJ1CyYGs);
            }
        }
        
        public static string EditRoster {
            get {
                return ResourceManager.GetString(StringTable.Get(18888), HcVJ1CyYGs);
            }
        }
        
        public static string Efficiency {
            get {
                return ResourceManager.GetString(StringTable.Get(18912), HcVJ1CyYGs);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString(StringTable.Get(18936), HcVJ1CyYGs);
            }
        }
        
        public static string EmailAddressNotInCorrectFormat {
            get {
                return ResourceManager.GetString(StringTable.Get(18950), HcVJ1CyYGs);
            }
        }
        
        public static string EmailfromAddress {
            get {
                return ResourceManager.GetString(StringTable.Get(19014), HcVJ1CyYGs);
            }
        }
    }
}
