namespace Module.Utility.Resources {
    public partial class Resources {
        public static string ReloadFilters {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31928), HcVJ1CyYGs);
            }
        }
        public static string Remote {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31958), HcVJ1CyYGs);
            }
        }
        public static string Remove {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31974), HcVJ1CyYGs);
            }
        }
        public static string RemoveNoUnderscore {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31990), HcVJ1CyYGs);
            }
        }
        public static string RemoveText {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32030), HcVJ1CyYGs);
            }
        }
        public static string RepeatedForever {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32054), HcVJ1CyYGs);
            }
        }
        public static string RepeatedRoster {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32088), HcVJ1CyYGs);
            }
        }
        public static string RepeatedUntil {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32120), HcVJ1CyYGs);
            }
        }
        public static string RepeatUntil {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32150), HcVJ1CyYGs);
            }
        }
        public static string Report {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32176), HcVJ1CyYGs);
            }
        }
        public static string Reports {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32192), HcVJ1CyYGs);
            }
        }
        public static string Reset {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32210), HcVJ1CyYGs);
            }
        }
        public static string ResetToDefault {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32224), HcVJ1CyYGs);
            }
        }
        public static string Restart {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32256), HcVJ1CyYGs);
            }
        }
        public static string RestartApp {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32274), HcVJ1CyYGs);
            }
        }
        public static string RestartApplication {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32298), HcVJ1CyYGs);
            }
        }
        public static string RestrictedIn {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32338), HcVJ1CyYGs);
            }
        }
        public static string RestrictedInDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32366), HcVJ1CyYGs);
            }
        }
        public static string RestrictedOt {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32402), HcVJ1CyYGs);
            }
        }
        public static string RestrictedOtDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32430), HcVJ1CyYGs);
            }
        }
        public static string RestrictedOut {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32466), HcVJ1CyYGs);
            }
        }
        public static string RestrictedOutDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32496), HcVJ1CyYGs);
            }
        }
        public static string RestrictUsersFrmMultipleGrps {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32534), HcVJ1CyYGs);
            }
        }
        public static string RestrictUsersFrmMultipleGrpsDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32594), HcVJ1CyYGs);
            }
        }
        public static string RetrivingTaskList {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32662), HcVJ1CyYGs);
            }
        }
        public static string RetrivingUserGroups {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32700), HcVJ1CyYGs);
            }
        }
        public static string Retry {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32742), HcVJ1CyYGs);
            }
        }
        public static string RFID {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32756), HcVJ1CyYGs);
            }
        }
        public static string RfidScanner {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32768), HcVJ1CyYGs);
            }
        }
        public static string RFIDTag {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32794), HcVJ1CyYGs);
            }
        }
        public static string RfidValidateFailed {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32812), HcVJ1CyYGs);
            }
        }
        public static string Roming {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32852), HcVJ1CyYGs);
            }
        }
        public static string RomingDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32868), HcVJ1CyYGs);
            }
        }
        public static string RosterLoadError {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32892), HcVJ1CyYGs);
            }
        }
        public static string Rosters {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32926), HcVJ1CyYGs);
            }
        }
        public static string RosterShouldStartFromMonday {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32944), HcVJ1CyYGs);
            }
        }
        public static string RotateBy {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33002), HcVJ1CyYGs);
            }
        }
        public static string Sat {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33022), HcVJ1CyYGs);
            }
        }
        public static string Saturday {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33032), HcVJ1CyYGs);
            }
        }
        public static string Save {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33052), HcVJ1CyYGs);
            }
        }
        public static string SaveChanges {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33064), HcVJ1CyYGs);
            }
        }
        public static string SaveErrorModalities {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33090), HcVJ1CyYGs);
            }
        }
        public static string SaveLicense {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33132), HcVJ1CyYGs);
            }
        }
        public static string SaveLicFailed {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33158), HcVJ1CyYGs);
            }
        }
        public static string SavePath {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33188), HcVJ1CyYGs);
            }
        }
        public static string SaveSettingsFailed {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33208), HcVJ1CyYGs);
            }
        }
        public static string Scan {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33248), HcVJ1CyYGs);
            }
        }
        public static string ScanDevices {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33260), HcVJ1CyYGs);
            }
        }
        public static string ScanFinger {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33286), HcVJ1CyYGs);
            }
        }
        public static string Scanner {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33310), HcVJ1CyYGs);
            }
        }
        public static string ScheduleReportExport {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33328), HcVJ1CyYGs);
            }
        }
        public static string Search {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33372), HcVJ1CyYGs);
            }
        }
        public static string Select {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33388), HcVJ1CyYGs);
            }
        }
        public static string SelectComPort {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33404), HcVJ1CyYGs);
            }
        }
        public static string SelectDeviceName {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33434), HcVJ1CyYGs);
            }
        }
        public static string SelectDeviceType {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33470), HcVJ1CyYGs);
            }
        }
        public static string Selected {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33506), HcVJ1CyYGs);
            }
        }
        public static string SelectedAddressBlocked {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33526), HcVJ1CyYGs);
            }
        }
        public static string Selectedrange {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33574), HcVJ1CyYGs);
            }
        }
        public static string SelectedVerionCantImport {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33604), HcVJ1CyYGs);
            }
        }
        public static string SelectedWebAddressBlocked {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33656), HcVJ1CyYGs);
            }
        }
        public static string SelectEvenLog {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33710), HcVJ1CyYGs);
            }
        }
        public static string SelectFromHistory {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33740), HcVJ1CyYGs);
            }
        }
        public static string SelectLocFromHistory {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33778), HcVJ1CyYGs);
            }
        }
        public static string SelectMailSendingTime {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33822), HcVJ1CyYGs);
            }
        }
        public static string SelectScheduleToDelete {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33868), HcVJ1CyYGs);
            }
        }
        public static string SelectShift {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33916), HcVJ1CyYGs);
            }
        }
        public static string SelectTheExec {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33942), HcVJ1CyYGs);
            }
        }
        public static string SelectUser {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33972), HcVJ1CyYGs);
            }
        }
        public static string sEmptyTable {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33996), HcVJ1CyYGs);
            }
        }
        public static string SendAt {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34022), HcVJ1CyYGs);
            }
        }
        public static string SendTestEmail {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34038), HcVJ1CyYGs);
            }
        }
        public static string SequenceNotFinished {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34068), HcVJ1CyYGs);
            }
        }
        public static string SerialAlreadyExist {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34110), HcVJ1CyYGs);
            }
        }
        public static string SerialNumberFiles {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34150), HcVJ1CyYGs);
            }
        }
        public static string SerialNumbers {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34188), HcVJ1CyYGs);
            }
        }
        public static string SerialOrLicenseActivation {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34218), HcVJ1CyYGs);
            }
        }
        public static string SerialScanners {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34272), HcVJ1CyYGs);
            }
        }
        public static string Server {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34304), HcVJ1CyYGs);
            }
        }
        public static string ServerAlreadyRunning {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34320), HcVJ1CyYGs);
            }
        }
        public static string ServerConfiguerForStandalone {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34364), HcVJ1CyYGs);
            }
        }
        public static string ServerConfigureForNetworked {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34424), HcVJ1CyYGs);
            }
        }
        public static string ServerConnected {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34482), HcVJ1CyYGs);
            }
        }
        public static string ServerIpOrPortInvalid {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34516), HcVJ1CyYGs);
            }
        }
        public static string ServerLocation {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34562), HcVJ1CyYGs);
            }
        }
    }
}
