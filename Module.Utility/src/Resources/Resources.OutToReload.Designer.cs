namespace Module.Utility.Resources
{
    using System;


    public partial class Resources
    {
        public static string OutCapsOn
        {
            get
            {
                return ResourceManager.GetString("OutCapsOn", resourceCulture);
            }
        }

        public static string OverlappingTimeInterval
        {
            get
            {
                return ResourceManager.GetString("OverlappingTimeInterval", resourceCulture);
            }
        }

        public static string OvertimeHours
        {
            get
            {
                return ResourceManager.GetString("OvertimeHours", resourceCulture);
            }
        }

        public static string OvertimeHoursDInShort
        {
            get
            {
                return ResourceManager.GetString("OvertimeHoursDInShort", resourceCulture);
            }
        }

        public static string Page
        {
            get
            {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }

        public static string PairDevices
        {
            get
            {
                return ResourceManager.GetString("PairDevices", resourceCulture);
            }
        }

        public static string Parity
        {
            get
            {
                return ResourceManager.GetString("Parity", resourceCulture);
            }
        }

        public static string PassFollowingParams
        {
            get
            {
                return ResourceManager.GetString("PassFollowingParams", resourceCulture);
            }
        }

        public static string Passive
        {
            get
            {
                return ResourceManager.GetString("Passive", resourceCulture);
            }
        }

        public static string PassiveAndActive
        {
            get
            {
                return ResourceManager.GetString("PassiveAndActive", resourceCulture);
            }
        }

        public static string PasswdLoginDisabled
        {
            get
            {
                return ResourceManager.GetString("PasswdLoginDisabled", resourceCulture);
            }
        }

        public static string PasswdUnknown
        {
            get
            {
                return ResourceManager.GetString("PasswdUnknown", resourceCulture);
            }
        }

        public static string Password
        {
            get
            {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        public static string PasswordMustHaveAtLeastThreeCharacters
        {
            get
            {
                return ResourceManager.GetString("PasswordMustHaveAtLeastThreeCharacters", resourceCulture);
            }
        }

        public static string Path
        {
            get
            {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }

        public static string PathOrUrl
        {
            get
            {
                return ResourceManager.GetString("PathOrUrl", resourceCulture);
            }
        }

        public static string PDF
        {
            get
            {
                return ResourceManager.GetString("PDF", resourceCulture);
            }
        }

        public static string Pending
        {
            get
            {
                return ResourceManager.GetString("Pending", resourceCulture);
            }
        }

        public static string Photo
        {
            get
            {
                return ResourceManager.GetString("Photo", resourceCulture);
            }
        }

        public static string PlaceFingerOnScanner
        {
            get
            {
                return ResourceManager.GetString("PlaceFingerOnScanner", resourceCulture);
            }
        }

        public static string PlayBeepOnFaceDetect
        {
            get
            {
                return ResourceManager.GetString("PlayBeepOnFaceDetect", resourceCulture);
            }
        }

        public static string PlayBeepOnResults
        {
            get
            {
                return ResourceManager.GetString("PlayBeepOnResults", resourceCulture);
            }
        }

        public static string PleaseConfirmPassword
        {
            get
            {
                return ResourceManager.GetString("PleaseConfirmPassword", resourceCulture);
            }
        }

        public static string PleaseConfirmRfid
        {
            get
            {
                return ResourceManager.GetString("PleaseConfirmRfid", resourceCulture);
            }
        }

        public static string PleaseEnterDesc
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterDesc", resourceCulture);
            }
        }

        public static string PleaseEnterDuration
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterDuration", resourceCulture);
            }
        }

        public static string PleaseEnterLoginName
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterLoginName", resourceCulture);
            }
        }

        public static string PleaseEnterName
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterName", resourceCulture);
            }
        }

        public static string PleaseEnterPassword
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterPassword", resourceCulture);
            }
        }

        public static string PleaseEnterStartTime
        {
            get
            {
                return ResourceManager.GetString("PleaseEnterStartTime", resourceCulture);
            }
        }

        public static string PleaseSelect
        {
            get
            {
                return ResourceManager.GetString("PleaseSelect", resourceCulture);
            }
        }

        public static string PleaseSelectPastDate
        {
            get
            {
                return ResourceManager.GetString("PleaseSelectPastDate", resourceCulture);
            }
        }

        public static string Plug
        {
            get
            {
                return ResourceManager.GetString("Plug", resourceCulture);
            }
        }

        public static string PlugAll
        {
            get
            {
                return ResourceManager.GetString("PlugAll", resourceCulture);
            }
        }

        public static string PluginCount
        {
            get
            {
                return ResourceManager.GetString("PluginCount", resourceCulture);
            }
        }

        public static string PluginManager
        {
            get
            {
                return ResourceManager.GetString("PluginManager", resourceCulture);
            }
        }

        public static string Policies
        {
            get
            {
                return ResourceManager.GetString("Policies", resourceCulture);
            }
        }

        public static string Policy
        {
            get
            {
                return ResourceManager.GetString("Policy", resourceCulture);
            }
        }

        public static string Port
        {
            get
            {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }

        public static string PortAlreadyInUse
        {
            get
            {
                return ResourceManager.GetString("PortAlreadyInUse", resourceCulture);
            }
        }

        public static string Portrait
        {
            get
            {
                return ResourceManager.GetString("Portrait", resourceCulture);
            }
        }

        public static string PoweredBy
        {
            get
            {
                return ResourceManager.GetString("PoweredBy", resourceCulture);
            }
        }

        public static string PowerUser
        {
            get
            {
                return ResourceManager.GetString("PowerUser", resourceCulture);
            }
        }

        public static string PowerUserDesc
        {
            get
            {
                return ResourceManager.GetString("PowerUserDesc", resourceCulture);
            }
        }

        public static string PowerUsrAccount
        {
            get
            {
                return ResourceManager.GetString("PowerUsrAccount", resourceCulture);
            }
        }

        public static string PresentVerificationKey
        {
            get
            {
                return ResourceManager.GetString("PresentVerificationKey", resourceCulture);
            }
        }

        public static string PressCaptureToBegin
        {
            get
            {
                return ResourceManager.GetString("PressCaptureToBegin", resourceCulture);
            }
        }

        public static string PressCaptureToStart
        {
            get
            {
                return ResourceManager.GetString("PressCaptureToStart", resourceCulture);
            }
        }

        public static string Previous
        {
            get
            {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }

        public static string PreviousMonth
        {
            get
            {
                return ResourceManager.GetString("PreviousMonth", resourceCulture);
            }
        }

        public static string PreviousVersionDetcted
        {
            get
            {
                return ResourceManager.GetString("PreviousVersionDetcted", resourceCulture);
            }
        }

        public static string Print
        {
            get
            {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }

        public static string PrintPreview
        {
            get
            {
                return ResourceManager.GetString("PrintPreview", resourceCulture);
            }
        }

        public static string Processing
        {
            get
            {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }

        public static string Product
        {
            get
            {
                return ResourceManager.GetString("Product", resourceCulture);
            }
        }

        public static string Productive
        {
            get
            {
                return ResourceManager.GetString("Productive", resourceCulture);
            }
        }

        public static string ProductivityRpt
        {
            get
            {
                return ResourceManager.GetString("ProductivityRpt", resourceCulture);
            }
        }

        public static string ProductOwnerWebsite
        {
            get
            {
                return ResourceManager.GetString("ProductOwnerWebsite", resourceCulture);
            }
        }

        public static string ProfileImageSize
        {
            get
            {
                return ResourceManager.GetString("ProfileImageSize", resourceCulture);
            }
        }

        public static string ProgramLocation
        {
            get
            {
                return ResourceManager.GetString("ProgramLocation", resourceCulture);
            }
        }

        public static string ProvideBanner
        {
            get
            {
                return ResourceManager.GetString("ProvideBanner", resourceCulture);
            }
        }

        public static string QuickBooks
        {
            get
            {
                return ResourceManager.GetString("QuickBooks", resourceCulture);
            }
        }

        public static string Radius
        {
            get
            {
                return ResourceManager.GetString("Radius", resourceCulture);
            }
        }

        public static string RadiusMeters
        {
            get
            {
                return ResourceManager.GetString("RadiusMeters", resourceCulture);
            }
        }

        public static string Range
        {
            get
            {
                return ResourceManager.GetString("Range", resourceCulture);
            }
        }

        public static string RangeOfRecurrence
        {
            get
            {
                return ResourceManager.GetString("RangeOfRecurrence", resourceCulture);
            }
        }

        public static string ReaderisNotStarted
        {
            get
            {
                return ResourceManager.GetString("ReaderisNotStarted", resourceCulture);
            }
        }

        public static string Reading
        {
            get
            {
                return ResourceManager.GetString("Reading", resourceCulture);
            }
        }

        public static string ReadingShiftFailed
        {
            get
            {
                return ResourceManager.GetString("ReadingShiftFailed", resourceCulture);
            }
        }

        public static string ReadingUserGrpFailed
        {
            get
            {
                return ResourceManager.GetString("ReadingUserGrpFailed", resourceCulture);
            }
        }

        public static string Recipients
        {
            get
            {
                return ResourceManager.GetString("Recipients", resourceCulture);
            }
        }

        public static string RecognitionFalseAcceptanceRate
        {
            get
            {
                return ResourceManager.GetString("RecognitionFalseAcceptanceRate", resourceCulture);
            }
        }

        public static string Reevaluate
        {
            get
            {
                return ResourceManager.GetString("Reevaluate", resourceCulture);
            }
        }

        public static string ReevaluateHelp
        {
            get
            {
                return ResourceManager.GetString("ReevaluateHelp", resourceCulture);
            }
        }

        public static string Refresh
        {
            get
            {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }

        public static string RefreshFilters
        {
            get
            {
                return ResourceManager.GetString("RefreshFilters", resourceCulture);
            }
        }

        public static string Refreshing
        {
            get
            {
                return ResourceManager.GetString("Refreshing", resourceCulture);
            }
        }

        public static string RefreshingIn
        {
            get
            {
                return ResourceManager.GetString("RefreshingIn", resourceCulture);
            }
        }

        public static string RegAnotherDevice
        {
            get
            {
                return ResourceManager.GetString("RegAnotherDevice", resourceCulture);
            }
        }

        public static string Register
        {
            get
            {
                return ResourceManager.GetString("Register", resourceCulture);
            }
        }

        public static string RegisteredDate
        {
            get
            {
                return ResourceManager.GetString("RegisteredDate", resourceCulture);
            }
        }

        public static string RegisteringDevice
        {
            get
            {
                return ResourceManager.GetString("RegisteringDevice", resourceCulture);
            }
        }

        public static string RegisterScanningDevices
        {
            get
            {
                return ResourceManager.GetString("RegisterScanningDevices", resourceCulture);
            }
        }

        public static string RegScanner
        {
            get
            {
                return ResourceManager.GetString("RegScanner", resourceCulture);
            }
        }

        public static string Reload
        {
            get
            {
                return ResourceManager.GetString("Reload", resourceCulture);
            }
        }
    }
}
