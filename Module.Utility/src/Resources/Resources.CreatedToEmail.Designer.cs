namespace Module.Utility.Resources {
    public partial class Resources {

		public static string CreatedDate {
            get {
                return ResourceManager.GetString(StringTable.Get(16312), resourceCulture);
            }
        }
        
        public static string CreateNewPair {
            get {
                return ResourceManager.GetString(StringTable.Get(16338), resourceCulture);
            }
        }
        
        public static string CreateNewRoster {
            get {
                return ResourceManager.GetString(StringTable.Get(16368), resourceCulture);
            }
        }
        
        public static string CreatingDbAt {
            get {
                return ResourceManager.GetString(StringTable.Get(16402), resourceCulture);
            }
        }

		public static string CSV {
            get {
                return ResourceManager.GetString(StringTable.Get(16430), resourceCulture);
            }
        }

		public static string Current {
            get {
                return ResourceManager.GetString(StringTable.Get(16440), resourceCulture);
            }
        }

		public static string CurrentEvent {
            get {
                return ResourceManager.GetString(StringTable.Get(16458), resourceCulture);
            }
        }

		public static string CurrentPassword {
            get {
                return ResourceManager.GetString(StringTable.Get(16486), resourceCulture);
            }
        }

		public static string CurSchedules {
            get {
                return ResourceManager.GetString(StringTable.Get(16520), resourceCulture);
            }
        }

		public static string Custom {
            get {
                return ResourceManager.GetString(StringTable.Get(16548), resourceCulture);
            }
        }
        
        public static string Customer_do_not_exists {
            get {
                return ResourceManager.GetString(StringTable.Get(16564), resourceCulture);
            }
        }
        
        public static string CustomTime {
            get {
                return ResourceManager.GetString(StringTable.Get(16612), resourceCulture);
            }
        }
        
        public static string Daily {
            get {
                return ResourceManager.GetString(StringTable.Get(16636), resourceCulture);
            }
        }
        
        public static string DailySummaryForRange {
            get {
                return ResourceManager.GetString(StringTable.Get(16650), resourceCulture);
            }
        }
        
        public static string DashboardUnderscore {
            get {
                return ResourceManager.GetString(StringTable.Get(16694), resourceCulture);
            }
        }
        
        public static string Database {
            get {
                return ResourceManager.GetString(StringTable.Get(16736), resourceCulture);
            }
        }
        
        public static string DatabaseFilePassword {
            get {
                return ResourceManager.GetString(StringTable.Get(16756), resourceCulture);
            }
        }
        
        public static string DataBits {
            get {
                return ResourceManager.GetString(StringTable.Get(16800), resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString(StringTable.Get(3264), resourceCulture);
            }
        }
        
        public static string DateFilter {
            get {
                return ResourceManager.GetString(StringTable.Get(16820), resourceCulture);
            }
        }
        
        public static string DateRange {
            get {
                return ResourceManager.GetString(StringTable.Get(16844), resourceCulture);
            }
        }
        
        public static string Day {
            get {
                return ResourceManager.GetString(StringTable.Get(16866), resourceCulture);
            }
        }
        
        public static string DayBeginTime {
            get {
                return ResourceManager.GetString(StringTable.Get(16876), resourceCulture);
            }
        }
        
        public static string Days {
            get {
                return ResourceManager.GetString(StringTable.Get(16904), resourceCulture);
            }
        }
        
        public static string DayStarttime {
            get {
                return ResourceManager.GetString(StringTable.Get(16916), resourceCulture);
            }
        }
        
        public static string DbAlreadyConnected {
            get {
                return ResourceManager.GetString(StringTable.Get(16944), resourceCulture);
            }
        }
        
        public static string DbAlreadyExists {
            get {
                return ResourceManager.GetString(StringTable.Get(16984), resourceCulture);
            }
        }
        
        public static string DbCreationFailed {
            get {
                return ResourceManager.GetString(StringTable.Get(17018), resourceCulture);
            }
        }
        
        public static string DbImportInProgress {
            get {
                return ResourceManager.GetString(StringTable.Get(17054), resourceCulture);
            }
        }
        
        public static string DbPassChanged {
            get {
                return ResourceManager.GetString(StringTable.Get(17094), resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString(StringTable.Get(17124), resourceCulture);
            }
        }
        
        public static string DefaultLowQuality {
            get {
                return ResourceManager.GetString(StringTable.Get(17142), resourceCulture);
            }
        }
        
        public static string DefaultShiftEditDesc {
            get {
                return ResourceManager.GetString(StringTable.Get(17180), resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString(StringTable.Get(17224), resourceCulture);
            }
        }
        
        public static string DeleteConfrim {
            get {
                return ResourceManager.GetString(StringTable.Get(17240), resourceCulture);
            }
        }
        
        public static string Deleted {
            get {
                return ResourceManager.GetString(StringTable.Get(17270), resourceCulture);
            }
        }
        
        public static string DeleteDeviceMessage {
            get {
                return ResourceManager.GetString(StringTable.Get(17288), resourceCulture);
            }
        }
        
        public static string DeleteEventLog {
            get {
                return ResourceManager.GetString(StringTable.Get(17330), resourceCulture);
            }
        }
        
        public static string DeleteNoUnderscore {
            get {
                return ResourceManager.GetString(StringTable.Get(17362), resourceCulture);
            }
        }
        
        public static string DeleteRoster {
            get {
                return ResourceManager.GetString(StringTable.Get(17402), resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString(StringTable.Get(17430), resourceCulture);
            }
        }
        
        public static string Device {
            get {
                return ResourceManager.GetString(StringTable.Get(17456), resourceCulture);
            }
        }

		public static string DeviceAlreadyIn {
            get {
                return ResourceManager.GetString(StringTable.Get(17472), resourceCulture);
            }
        }
        
        public static string DeviceAttachedToDevGrpsError {
            get {
                return ResourceManager.GetString(StringTable.Get(17506), resourceCulture);
            }
        }
        
        public static string DeviceCode {
            get {
                return ResourceManager.GetString(StringTable.Get(17566), resourceCulture);
            }
        }
        
        public static string DeviceConfiguration {
            get {
                return ResourceManager.GetString(StringTable.Get(17590), resourceCulture);
            }
        }
        
        public static string DeviceDisabled {
            get {
                return ResourceManager.GetString(StringTable.Get(17632), resourceCulture);
            }
        }
        
        public static string DeviceError {
            get {
                return ResourceManager.GetString(StringTable.Get(17664), resourceCulture);
            }
        }
        
        public static string DeviceGroups {
            get {
                return ResourceManager.GetString(StringTable.Get(17690), resourceCulture);
            }
        }
        
        public static string DeviceInUse {
            get {
                return ResourceManager.GetString(StringTable.Get(17718), resourceCulture);
            }
        }
        
        public static string DeviceNotEnabled {
            get {
                return ResourceManager.GetString(StringTable.Get(17744), resourceCulture);
            }
        }
        
        public static string DeviceRegSuccess {
            get {
                return ResourceManager.GetString(StringTable.Get(17780), resourceCulture);
            }
        }
        
        public static string Devices {
            get {
                return ResourceManager.GetString(StringTable.Get(17816), resourceCulture);
            }
        }

		public static string Direction {
            get {
                return ResourceManager.GetString(StringTable.Get(17834), resourceCulture);
            }
        }

		public static string DisablePowerUser {
            get {
                return ResourceManager.GetString(StringTable.Get(17856), resourceCulture);
            }
        }
        
        public static string Disconnected {
            get {
                return ResourceManager.GetString(StringTable.Get(17892), resourceCulture);
            }
        }
        
        public static string DisplayCustomerBannerInClint {
            get {
                return ResourceManager.GetString(StringTable.Get(17920), resourceCulture);
            }
        }
        
        public static string Displaying {
            get {
                return ResourceManager.GetString(StringTable.Get(17980), resourceCulture);
            }
        }
        
        public static string DisplayServerMessages {
            get {
                return ResourceManager.GetString(StringTable.Get(18004), resourceCulture);
            }
        }
        
        public static string DisplaySettings {
            get {
                return ResourceManager.GetString(StringTable.Get(18050), resourceCulture);
            }
        }
        
        public static string DisplayUserList {
            get {
                return ResourceManager.GetString(StringTable.Get(18084), resourceCulture);
            }
        }
        
        public static string DoesNotStartFromFirst {
            get {
                return ResourceManager.GetString(StringTable.Get(18118), resourceCulture);
            }
        }
        
        public static string DongleActivation {
            get {
                return ResourceManager.GetString(StringTable.Get(18164), resourceCulture);
            }
        }
        
        public static string DongleLicensingSucceeded {
            get {
                return ResourceManager.GetString(StringTable.Get(18200), resourceCulture);
            }
        }
        
        public static string DongleLicensingSucceededAndFoundCount {
            get {
                return ResourceManager.GetString(StringTable.Get(18252), resourceCulture);
            }
        }
        
        public static string DoYouWantTo {
            get {
                return ResourceManager.GetString(StringTable.Get(18330), resourceCulture);
            }
        }
        
        public static string DoYouWantToDeleteEmployee {
            get {
                return ResourceManager.GetString(StringTable.Get(18356), resourceCulture);
            }
        }
        
        public static string DoYouWantToDeleteShift {
            get {
                return ResourceManager.GetString(StringTable.Get(18410), resourceCulture);
            }
        }
        
        public static string DoYouWantToDeleteTheUserGroup {
            get {
                return ResourceManager.GetString(StringTable.Get(18458), resourceCulture);
            }
        }
        
        public static string DuplicateBarcode {
            get {
                return ResourceManager.GetString(StringTable.Get(18520), resourceCulture);
            }
        }
        
        public static string DuplicateEmpCode {
            get {
                return ResourceManager.GetString(StringTable.Get(18556), resourceCulture);
            }
        }
        
        public static string DuplicateLoginName {
            get {
                return ResourceManager.GetString(StringTable.Get(18592), resourceCulture);
            }
        }
        
        public static string DuplicateRfid {
            get {
                return ResourceManager.GetString(StringTable.Get(18632), resourceCulture);
            }
        }
        
        public static string DuplicateRosterName {
            get {
                return ResourceManager.GetString(StringTable.Get(18662), resourceCulture);
            }
        }
        
        public static string DuplicateShift {
            get {
                return ResourceManager.GetString(StringTable.Get(18704), resourceCulture);
            }
        }
        
        public static string DuplicateValueExists {
            get {
                return ResourceManager.GetString(StringTable.Get(18736), resourceCulture);
            }
        }
        
        public static string EarlyArrival {
            get {
                return ResourceManager.GetString(StringTable.Get(18780), resourceCulture);
            }
        }
        
        public static string EarlyDeparture {
            get {
                return ResourceManager.GetString(StringTable.Get(18808), resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString(StringTable.Get(18840), resourceCulture);
            }
        }
        
        public static string EditNoUnderscore {
            get {
                return ResourceManager.GetString(StringTable.Get(18852), resourceCulture);
            }
        }
        
        public static string EditRoster {
            get {
                return ResourceManager.GetString(StringTable.Get(18888), resourceCulture);
            }
        }
        
        public static string Efficiency {
            get {
                return ResourceManager.GetString(StringTable.Get(18912), resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString(StringTable.Get(18936), resourceCulture);
            }
        }
        
        public static string EmailAddressNotInCorrectFormat {
            get {
                return ResourceManager.GetString(StringTable.Get(18950), resourceCulture);
            }
        }
        
        public static string EmailfromAddress {
            get {
                return ResourceManager.GetString(StringTable.Get(19014), resourceCulture);
            }
        }
    }
}
