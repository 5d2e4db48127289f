namespace Module.Utility.Resources {
    public partial class Resources {
        public static string ReloadFilters {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31928), resourceCulture);
            }
        }
        public static string Remote {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31958), resourceCulture);
            }
        }
        public static string Remove {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31974), resourceCulture);
            }
        }
        public static string RemoveNoUnderscore {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(31990), resourceCulture);
            }
        }
        public static string RemoveText {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32030), resourceCulture);
            }
        }
        public static string RepeatedForever {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32054), resourceCulture);
            }
        }
        public static string RepeatedRoster {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32088), resourceCulture);
            }
        }
        public static string RepeatedUntil {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32120), resourceCulture);
            }
        }
        public static string RepeatUntil {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32150), resourceCulture);
            }
        }
        public static string Report {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32176), resourceCulture);
            }
        }
        public static string Reports {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32192), resourceCulture);
            }
        }
        public static string Reset {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32210), resourceCulture);
            }
        }
        public static string ResetToDefault {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32224), resourceCulture);
            }
        }
        public static string Restart {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32256), resourceCulture);
            }
        }
        public static string RestartApp {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32274), resourceCulture);
            }
        }
        public static string RestartApplication {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32298), resourceCulture);
            }
        }
        public static string RestrictedIn {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32338), resourceCulture);
            }
        }
        public static string RestrictedInDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32366), resourceCulture);
            }
        }
        public static string RestrictedOt {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32402), resourceCulture);
            }
        }
        public static string RestrictedOtDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32430), resourceCulture);
            }
        }
        public static string RestrictedOut {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32466), resourceCulture);
            }
        }
        public static string RestrictedOutDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32496), resourceCulture);
            }
        }
        public static string RestrictUsersFrmMultipleGrps {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32534), resourceCulture);
            }
        }
        public static string RestrictUsersFrmMultipleGrpsDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32594), resourceCulture);
            }
        }
        public static string RetrivingTaskList {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32662), resourceCulture);
            }
        }
        public static string RetrivingUserGroups {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32700), resourceCulture);
            }
        }
        public static string Retry {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32742), resourceCulture);
            }
        }
        public static string RFID {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32756), resourceCulture);
            }
        }
        public static string RfidScanner {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32768), resourceCulture);
            }
        }
        public static string RFIDTag {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32794), resourceCulture);
            }
        }
        public static string RfidValidateFailed {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32812), resourceCulture);
            }
        }
        public static string Roming {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32852), resourceCulture);
            }
        }
        public static string RomingDesc {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32868), resourceCulture);
            }
        }
        public static string RosterLoadError {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32892), resourceCulture);
            }
        }
        public static string Rosters {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32926), resourceCulture);
            }
        }
        public static string RosterShouldStartFromMonday {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(32944), resourceCulture);
            }
        }
        public static string RotateBy {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33002), resourceCulture);
            }
        }
        public static string Sat {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33022), resourceCulture);
            }
        }
        public static string Saturday {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33032), resourceCulture);
            }
        }
        public static string Save {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33052), resourceCulture);
            }
        }
        public static string SaveChanges {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33064), resourceCulture);
            }
        }
        public static string SaveErrorModalities {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33090), resourceCulture);
            }
        }
        public static string SaveLicense {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33132), resourceCulture);
            }
        }
        public static string SaveLicFailed {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33158), resourceCulture);
            }
        }
        public static string SavePath {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33188), resourceCulture);
            }
        }
        public static string SaveSettingsFailed {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33208), resourceCulture);
            }
        }
        public static string Scan {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33248), resourceCulture);
            }
        }
        public static string ScanDevices {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33260), resourceCulture);
            }
        }
        public static string ScanFinger {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33286), resourceCulture);
            }
        }
        public static string Scanner {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33310), resourceCulture);
            }
        }
        public static string ScheduleReportExport {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33328), resourceCulture);
            }
        }
        public static string Search {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33372), resourceCulture);
            }
        }
        public static string Select {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33388), resourceCulture);
            }
        }
        public static string SelectComPort {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33404), resourceCulture);
            }
        }
        public static string SelectDeviceName {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33434), resourceCulture);
            }
        }
        public static string SelectDeviceType {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33470), resourceCulture);
            }
        }
        public static string Selected {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33506), resourceCulture);
            }
        }
        public static string SelectedAddressBlocked {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33526), resourceCulture);
            }
        }
        public static string Selectedrange {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33574), resourceCulture);
            }
        }
        public static string SelectedVerionCantImport {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33604), resourceCulture);
            }
        }
        public static string SelectedWebAddressBlocked {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33656), resourceCulture);
            }
        }
        public static string SelectEvenLog {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33710), resourceCulture);
            }
        }
        public static string SelectFromHistory {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33740), resourceCulture);
            }
        }
        public static string SelectLocFromHistory {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33778), resourceCulture);
            }
        }
        public static string SelectMailSendingTime {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33822), resourceCulture);
            }
        }
        public static string SelectScheduleToDelete {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33868), resourceCulture);
            }
        }
        public static string SelectShift {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33916), resourceCulture);
            }
        }
        public static string SelectTheExec {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33942), resourceCulture);
            }
        }
        public static string SelectUser {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33972), resourceCulture);
            }
        }
        public static string sEmptyTable {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(33996), resourceCulture);
            }
        }
        public static string SendAt {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34022), resourceCulture);
            }
        }
        public static string SendTestEmail {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34038), resourceCulture);
            }
        }
        public static string SequenceNotFinished {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34068), resourceCulture);
            }
        }
        public static string SerialAlreadyExist {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34110), resourceCulture);
            }
        }
        public static string SerialNumberFiles {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34150), resourceCulture);
            }
        }
        public static string SerialNumbers {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34188), resourceCulture);
            }
        }
        public static string SerialOrLicenseActivation {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34218), resourceCulture);
            }
        }
        public static string SerialScanners {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34272), resourceCulture);
            }
        }
        public static string Server {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34304), resourceCulture);
            }
        }
        public static string ServerAlreadyRunning {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34320), resourceCulture);
            }
        }
        public static string ServerConfiguerForStandalone {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34364), resourceCulture);
            }
        }
        public static string ServerConfigureForNetworked {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34424), resourceCulture);
            }
        }
        public static string ServerConnected {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34482), resourceCulture);
            }
        }
        public static string ServerIpOrPortInvalid {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34516), resourceCulture);
            }
        }
        public static string ServerLocation {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString(jI1cakWxtxXubreTOUN.NsCaRkW2cUhRWWkeqsV.TOlC7fKkHF(34562), resourceCulture);
            }
        }
    }
}
