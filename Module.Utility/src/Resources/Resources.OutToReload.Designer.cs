namespace Module.Utility.Resources
{
    using System;


    public partial class Resources
    {
        public static string OutCapsOn
        {
            get
            {
                return ResourceManager.GetString("OutCapsOn", HcVJ1CyYGs);
            }
        }

        public static string OverlappingTimeInterval
        {
            get
            {
                return ResourceManager.GetString("OverlappingTimeInterval", HcVJ1CyYGs);
            }
        }

        public static string OvertimeHours
        {
            get
            {
                return ResourceManager.GetString("OvertimeHours", HcVJ1CyYGs);
            }
        }

        public static string OvertimeHoursDInShort
        {
            get
            {
                return ResourceManager.GetString("OvertimeHoursDInShort", HcVJ1CyYGs);
            }
        }

        public static string Page
        {
            get
            {
                return ResourceManager.GetString("Page", HcVJ1CyYGs);
            }
        }

        public static string PairDevices
        {
            get
            {
                return ResourceManager.GetString("PairDevices", HcVJ1CyYGs);
            }
        }

        public static string Parity
        {
            get
            {
                return ResourceManager.GetString("Parity", HcVJ1CyYGs);
            }
        }

        public static string PassFollowingParams
        {
            get
            {
                return ResourceManager.GetString("PassFollowingParams", HcVJ1CyYGs);
            }
        }

        public static string Passive
        {
            get
            {
                return ResourceManager.GetString("Passive", HcVJ1CyYGs);
            }
        }

        public static string PassiveAndActive
        {
            get
            {
                return ResourceManager.GetString("PassiveAndActive", HcVJ1CyYGs);
            }
        }

        public static string PasswdLoginDisabled
        {
            get
            {
                return ResourceManager.GetString("PasswdLoginDisabled", HcVJ1CyYGs);
            }
        }

        public static string PasswdUnknown
        {
            get
            {
                return ResourceManager.GetString("PasswdUnknown", HcVJ1CyYGs);
            }
        }

        public static string Password
        {
            get
            {
                return ResourceManager.GetString("Password", HcVJ1CyYGs);
            }
        }

        public static string PasswordMustHaveAtLeastThreeCharacters
        {
            get
            {
                return ResourceManager.GetString("PasswordMustHaveAtLeastThreeCharacters", HcVJ1CyYGs);
            }
        }

        public static string Path
        {
            get
            {
                return ResourceManager.GetString("Path", HcVJ1CyYGs);
            }
        }

        public static string PathOrUrl
        {
            get
            {
                return ResourceManager.GetString("PathOrUrl", HcVJ1CyYGs);
            }
        }

        public static string PDF
        {
            get
            {
                return ResourceManager.GetString("PDF", HcVJ1CyYGs);
            }
        }

        public static string Pending
        {
            get
            {
                return ResourceManager.GetString("Pending", HcVJ1CyYGs);
            }
        }

        public static string Photo
        {
            get
            {
                return ResourceManager.GetString("Photo", HcVJ1CyYGs);
            }
        }

        public static string PlaceFingerOnScanner
        {
            get
            {
                return ResourceManager.GetString("PlaceFingerOnScanner", HcVJ1CyYGs);
            }
        }

        public static string PlayBeepOnFaceDetect
        {
            get
            {
                return ResourceManager.GetString("PlayBeepOnFaceDetect", HcVJ1CyYGs);
            }
        }

        public static string PlayBeepOnResults
        {
            get
            {
                return ResourceManager.GetString("PlayBeepOnResults", HcVJ1CyYGs);
            }
        }

        public static string PleaseConfirmPassword
        {
            get
            {
                return ResourceManager.GetString("PleaseConfirmPassword", HcVJ1CyYGs);
            }
        }

        public static string PleaseConfirmRfid
        {
            get
            {
                return ResourceManager.GetString("PleaseConfirmRfid", HcVJ1CyYGs);
            }
        }

        public static string PleaseEnterDesc
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterDesc", HcVJ1CyYGs);
            }
        }

        public static string PleaseEnterDuration
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterDuration", HcVJ1CyYGs);
            }
        }

        public static string PleaseEnterLoginName
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterLoginName", HcVJ1CyYGs);
            }
        }

        public static string PleaseEnterName
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterName", HcVJ1CyYGs);
            }
        }

        public static string PleaseEnterPassword
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterPassword", HcVJ1CyYGs);
            }
        }

        public static string PleaseEnterStartTime
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterStartTime", HcVJ1CyYGs);
            }
        }

        public static string PleaseSelect
        {
            get
            {
                return ResourceManager.GetString("PleaseSelect", HcVJ1CyYGs);
            }
        }

        public static string PleaseSelectPastDate
        {
            get
            {
                return ResourceManager.GetString("PleaseSelectPastDate", HcVJ1CyYGs);
            }
        }

        public static string Plug
        {
            get
            {
                return ResourceManager.GetString("Plug", HcVJ1CyYGs);
            }
        }

        public static string PlugAll
        {
            get
            {
                return ResourceManager.GetString("PlugAll", HcVJ1CyYGs);
            }
        }

        public static string PluginCount
        {
            get
            {
                return ResourceManager.GetString("PluginCount", HcVJ1CyYGs);
            }
        }

        public static string PluginManager
        {
            get
            {
                return ResourceManager.GetString("PluginManager", HcVJ1CyYGs);
            }
        }

        public static string Policies
        {
            get
            {
                return ResourceManager.GetString("Policies", HcVJ1CyYGs);
            }
        }

        public static string Policy
        {
            get
            {
                return ResourceManager.GetString("Policy", HcVJ1CyYGs);
            }
        }

        public static string Port
        {
            get
            {
                return ResourceManager.GetString("Port", HcVJ1CyYGs);
            }
        }

        public static string PortAlreadyInUse
        {
            get
            {
                return ResourceManager.GetString("PortAlreadyInUse", HcVJ1CyYGs);
            }
        }

        public static string Portrait
        {
            get
            {
                return ResourceManager.GetString("Portrait", HcVJ1CyYGs);
            }
        }

        public static string PoweredBy
        {
            get
            {
                return ResourceManager.GetString("PoweredBy", HcVJ1CyYGs);
            }
        }

        public static string PowerUser
        {
            get
            {
                return ResourceManager.GetString("PowerUser", HcVJ1CyYGs);
            }
        }

        public static string PowerUserDesc
        {
            get
            {
                return ResourceManager.GetString("PowerUserDesc", HcVJ1CyYGs);
            }
        }

        public static string PowerUsrAccount
        {
            get
            {
                return ResourceManager.GetString("PowerUsrAccount", HcVJ1CyYGs);
            }
        }

        public static string PresentVerificationKey
        {
            get
            {
                return ResourceManager.GetString("PresentVerificationKey", HcVJ1CyYGs);
            }
        }

        public static string PressCaptureToBegin
        {
            get
            {
                return ResourceManager.GetString("PressCaptureToBegin", HcVJ1CyYGs);
            }
        }

        public static string PressCaptureToStart
        {
            get
            {
                return ResourceManager.GetString("PressCaptureToStart", HcVJ1CyYGs);
            }
        }

        public static string Previous
        {
            get
            {
                return ResourceManager.GetString("Previous", HcVJ1CyYGs);
            }
        }

        public static string PreviousMonth
        {
            get
            {
                return ResourceManager.GetString("PreviousMonth", HcVJ1CyYGs);
            }
        }

        public static string PreviousVersionDetcted
        {
            get
            {
                return ResourceManager.GetString("PreviousVersionDetcted", HcVJ1CyYGs);
            }
        }

        public static string Print
        {
            get
            {
                return ResourceManager.GetString("Print", HcVJ1CyYGs);
            }
        }

        public static string PrintPreview
        {
            get
            {
                return ResourceManager.GetString("PrintPreview", HcVJ1CyYGs);
            }
        }

        public static string Processing
        {
            get
            {
                return ResourceManager.GetString("Processing", HcVJ1CyYGs);
            }
        }

        public static string Product
        {
            get
            {
                return ResourceManager.GetString("Product", HcVJ1CyYGs);
            }
        }

        public static string Productive
        {
            get
            {
                return ResourceManager.GetString("Productive", HcVJ1CyYGs);
            }
        }

        public static string ProductivityRpt
        {
            get
            {
                return ResourceManager.GetString("ProductivityRpt", HcVJ1CyYGs);
            }
        }

        public static string ProductOwnerWebsite
        {
            get
            {
                return ResourceManager.GetString("ProductOwnerWebsite", HcVJ1CyYGs);
            }
        }

        public static string ProfileImageSize
        {
            get
            {
                return ResourceManager.GetString("ProfileImageSize", HcVJ1CyYGs);
            }
        }

        public static string ProgramLocation
        {
            get
            {
                return ResourceManager.GetString("ProgramLocation", HcVJ1CyYGs);
            }
        }

        public static string ProvideBanner
        {
            get
            {
                return ResourceManager.GetString("ProvideBanner", HcVJ1CyYGs);
            }
        }

        public static string QuickBooks
        {
            get
            {
                return ResourceManager.GetString("QuickBooks", HcVJ1CyYGs);
            }
        }

        public static string Radius
        {
            get
            {
                return ResourceManager.GetString("Radius", HcVJ1CyYGs);
            }
        }

        public static string RadiusMeters
        {
            get
            {
                return ResourceManager.GetString("RadiusMeters", HcVJ1CyYGs);
            }
        }

        public static string Range
        {
            get
            {
                return ResourceManager.GetString("Range", HcVJ1CyYGs);
            }
        }

        public static string RangeOfRecurrence
        {
            get
            {
                return ResourceManager.GetString("RangeOfRecurrence", HcVJ1CyYGs);
            }
        }

        public static string ReaderisNotStarted
        {
            get
            {
                return ResourceManager.GetString("ReaderisNotStarted", HcVJ1CyYGs);
            }
        }

        public static string Reading
        {
            get
            {
                return ResourceManager.GetString("Reading", HcVJ1CyYGs);
            }
        }

        public static string ReadingShiftFailed
        {
            get
            {
                return ResourceManager.GetString("ReadingShiftFailed", HcVJ1CyYGs);
            }
        }

        public static string ReadingUserGrpFailed
        {
            get
            {
                return ResourceManager.GetString("ReadingUserGrpFailed", HcVJ1CyYGs);
            }
        }

        public static string Recipients
        {
            get
            {
                return ResourceManager.GetString("Recipients", HcVJ1CyYGs);
            }
        }

        public static string RecognitionFalseAcceptanceRate
        {
            get
            {
                return ResourceManager.GetString("RecognitionFalseAcceptanceRate", HcVJ1CyYGs);
            }
        }

        public static string Reevaluate
        {
            get
            {
                return ResourceManager.GetString("Reevaluate", HcVJ1CyYGs);
            }
        }

        public static string ReevaluateHelp
        {
            get
            {
                return ResourceManager.GetString("ReevaluateHelp", HcVJ1CyYGs);
            }
        }

        public static string Refresh
        {
            get
            {
                return ResourceManager.GetString("Refresh", HcVJ1CyYGs);
            }
        }

        public static string RefreshFilters
        {
            get
            {
                return ResourceManager.GetString("RefreshFilters", HcVJ1CyYGs);
            }
        }

        public static string Refreshing
        {
            get
            {
                return ResourceManager.GetString("Refreshing", HcVJ1CyYGs);
            }
        }

        public static string RefreshingIn
        {
            get
            {
                return ResourceManager.GetString("RefreshingIn", HcVJ1CyYGs);
            }
        }

        public static string RegAnotherDevice
        {
            get
            {
                return ResourceManager.GetString("RegAnotherDevice", HcVJ1CyYGs);
            }
        }

        public static string Register
        {
            get
            {
                return ResourceManager.GetString("Register", HcVJ1CyYGs);
            }
        }

        public static string RegisteredDate
        {
            get
            {
                return ResourceManager.GetString("RegisteredDate", HcVJ1CyYGs);
            }
        }

        public static string RegisteringDevice
        {
            get
            {
                return ResourceManager.GetString("RegisteringDevice", HcVJ1CyYGs);
            }
        }

        public static string RegisterScanningDevices
        {
            get
            {
                return ResourceManager.GetString("RegisterScanningDevices", HcVJ1CyYGs);
            }
        }

        public static string RegScanner
        {
            get
            {
                return ResourceManager.GetString("RegScanner", HcVJ1CyYGs);
            }
        }

        public static string Reload
        {
            get
            {
                return ResourceManager.GetString("Reload", HcVJ1CyYGs);
            }
        }
    }
}
