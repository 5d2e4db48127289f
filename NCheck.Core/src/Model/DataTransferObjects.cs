/*
 * Declares the shared XML namespace strings and the enumerations used as status codes, options and
 * settings keys in the model's data contracts. Most enums carry DataContract with the
 * DataContractUri namespace and mark each member with EnumMember, so the data contract serializer
 * writes their values by member name under that namespace. ReportType, ScheduleImportResult and
 * ScheduleExportResult carry no serialization attributes, and StatusEnum has EnumMember on its
 * members without a DataContract on the type. Where no value is written, members count up from
 * zero in declaration order, so the order of members fixes each numeric value.
 */
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml.Serialization;

namespace NCheck.Core.Model
{
    /// <summary>
    /// Both values are plain strings, not URIs. DataContractUri is the Namespace of every
    /// DataContract enum in this file, so changing it changes the XML namespace written for all of
    /// them, and both ends of a serialized exchange must use the same value.
    /// </summary>
    public static class Namespaces
    {
        public const string ServiceContractUri = "NCheck.Core.Services";
        public const string DataContractUri = "NCheck.Core.Model";
    }

    /// <summary>
    /// With no explicit values, Small is 0, Medium 1 and Large 2, so default(ImageSize) is Small.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ImageSize
    {
        [EnumMember]
        Small,
        [EnumMember]
        Medium,
        [EnumMember]
        Large
    }

    /// <summary>
    /// NotDefined is first and so 0, which makes it the value of any field of this type that was
    /// never set; CustomCalender is 7.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum OccurenceType
    {
        [EnumMember]
        NotDefined,
        [EnumMember]
        Optional,
        [EnumMember]
        Once,
        [EnumMember]
        Hourly,
        [EnumMember]
        Daily,
        [EnumMember]
        Monthly,
        [EnumMember]
        Yearly,
        [EnumMember]
        CustomCalender
    }
    /// <summary>
    /// Values are written out of declaration order and are not all single bits. Ok,
    /// OperationFailed, Error, DuplicateRecord and EndpointNotFound through InUse are powers of
    /// two, while 5 to 7 and 9 to 11 sit between them. Joining codes with OR lands on other codes:
    /// Ok | DuplicateRecord is 1 | 8 = 9, which is DuplicateLoginName, so compare codes by
    /// equality. No member is 0, so default(ReturnCode) matches none of them.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ReturnCode
    {
        [EnumMember]
        Ok = 1,
        [EnumMember]
        OperationFailed = 2,
        [EnumMember]
        Error = 4,
        [EnumMember]
        DuplicateRecord = 8,
        [EnumMember]
        DuplicateLoginName = 9,
        [EnumMember]
        DuplicateEmployeCode = 10,
        [EnumMember]
        UserNotFound = 11,
        /// <summary>
        /// Declared after UserNotFound (11) but numbered 5, so a cast to int yields the written
        /// number, not the position.
        /// </summary>
        [EnumMember]
        ModalitiesDuplicated = 5,
        [EnumMember]
        DeviceNotFound = 6,
        [EnumMember]
        DeviceNotActivated = 7,
        [EnumMember]
        EndpointNotFound = 16,
        [EnumMember]
        BadRequest = 32,
        [EnumMember]
        TimeOut = 64,
        [EnumMember]
        CustomerNotFound = 128,
        [EnumMember]
        InvalidSession = 256,
        [EnumMember]
        InvalidGroup = 512,
        [EnumMember]
        InUse = 1024
    }

    /// <summary>
    /// NotDefined is 0 and so the default; System is 4.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum UserStatus
    {
        [EnumMember]
        NotDefined,
        [EnumMember]
        Blocked,
        [EnumMember]
        Active,
        [EnumMember]
        Deleted,
        [EnumMember]
        System
    }

    /// <summary>
    /// NotValidated is 0, so an unset status reads as not validated; CheckedIn is last at 7.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum TaskInstanceStatus
    {
        [EnumMember]
        NotValidated,
        [EnumMember]
        Valid,
        [EnumMember]
        DoesNotStartFromFirst,
        [EnumMember]
        SequenceNotFollowed,
        [EnumMember]
        SameEventRepeat,
        [EnumMember]
        SequenceNotFinished,
        [EnumMember]
        Deleted,
        [EnumMember]
        CheckedIn
    }

    /// <summary>
    /// Values are spelled out and equal what implicit numbering would give, which keeps the numbers
    /// fixed if members are reordered.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum EventLogType
    {
        [EnumMember]
        NotDefined = 0,
        [EnumMember]
        Admin = 1,
        [EnumMember]
        Self = 2,
        [EnumMember]
        Dummy = 3,
        [EnumMember]
        Login = 4,
        [EnumMember]
        Logout = 5
    }

    /// <summary>
    /// Success is 0, so a value left at its default reads as Success; the other codes run from
    /// NullImageAndTemplate at 1 to DuplicatesFound at 7.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum UserIdentificationRecordStatus
    {
        [EnumMember]
        Success,
        [EnumMember]
        NullImageAndTemplate,
        [EnumMember]
        TypeNotSupported,
        [EnumMember]
        InvalidImage,
        [EnumMember]
        InvalidTemplate,
        [EnumMember]
        OperationFailed,
        [EnumMember]
        ExtractionFailed,
        [EnumMember]
        DuplicatesFound
    }


    /// <summary>
    /// Numbered from 0 in declaration order, ending at UsernameAndPinCode = 30; for example Barcode
    /// is 15 and Template is 24. Members appended at the end keep existing numbers, while inserting
    /// one shifts every later value held anywhere as an integer.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum IdentificationType
    {
        [EnumMember]
        NotDefined,
        [EnumMember]
        Fp,
        [EnumMember]
        Face,
        [EnumMember]
        Iris,
        [EnumMember]
        PinPad,
        [EnumMember]
        Password,
        [EnumMember]
        RfidTag,
        [EnumMember]
        FaceFromImage,
        [EnumMember]
        LoginNameThenFace,
        [EnumMember]
        LoginNameThenFinger,
        [EnumMember]
        RfidThenFace,
        [EnumMember]
        RfidThenFinger,
        [EnumMember]
        WebUiAdminPassword,
        [EnumMember]
        LoginNameThenIris,
        [EnumMember]
        RfidThenIris,
        [EnumMember]
        Barcode,
        [EnumMember]
        BarcodeThenFace,
        [EnumMember]
        BarcodeThenFinger,
        [EnumMember]
        BarcodeThenIris,
        [EnumMember]
        ThirdPartyFpScanner,
        [EnumMember]
        ClientSide,
        [EnumMember]
        UserName,
        [EnumMember]
        Sound,
        [EnumMember]
        Palm,
        [EnumMember]
        Template,
        [EnumMember]
        Dip,
        [EnumMember]
        HDHomes,
        [EnumMember]
        Attendance,
        [EnumMember]
        UsernameAndPinCodeAndCard,
        [EnumMember]
        UsernameAndPassword,
        [EnumMember]
        UsernameAndPinCode
    }

    /// <summary>
    /// Standalone is 0, Networked 1 and Invalied 2; the trailing comma after the last member adds
    /// no member.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ExecutionMode
    {
        [EnumMember]
        Standalone,
        [EnumMember]
        Networked,
        [EnumMember]
        Invalied,
    }

    /// <summary>
    /// None is 0, so an unset mode means no liveness mode; Custom is 5.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum LivenessMode
    {
        [EnumMember]
        None,
        [EnumMember]
        Passive,
        [EnumMember]
        Active,
        [EnumMember]
        PassiveAndActive,
        [EnumMember]
        Simple,
        [EnumMember]
        Custom
    }

    /// <summary>
    /// Undefined is 0 and Error 1, and success and failure codes are interleaved, so a range check
    /// on the number cannot separate them.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum TaskEnrollmentStatusCode
    {
        [EnumMember]
        Undefined,
        [EnumMember]
        Error,
        [EnumMember]
        UserNotFound,
        [EnumMember]
        MultipleUsersFound,
        [EnumMember]
        DeviceNotFound,
        [EnumMember]
        UserBlocked,
        [EnumMember]
        EventNotFound,
        [EnumMember]
        FirstEventNotFound,
        [EnumMember]
        LastEventNotFound,
        [EnumMember]
        MultipleEventsFound,
        [EnumMember]
        TasksNotFound,
        [EnumMember]
        MultitpleTasksFound,
        [EnumMember]
        EnrollmentFailed,
        [EnumMember]
        EnrolledForEvent,
        [EnumMember]
        EventOrderMismatch,
        [EnumMember]
        EventNotSupportedByDevice,
        [EnumMember]
        InvalidOrderOfTimeStamps,
        [EnumMember]
        TaskIterationsOverlapping,
        [EnumMember]
        StartEndInDifferentShifts,
        [EnumMember]
        FaceTimeoutDelay,
        [EnumMember]
        LowQualityScan,
        [EnumMember]
        RestrictedTimestamp,
        [EnumMember]
        TemplateCaptureCompleted,
        [EnumMember]
        UserAlreadyCheckedIn,
        [EnumMember]
        UserAlreadyCheckedOut,
        [EnumMember]
        WaitingForPair,        
        [EnumMember]
        VerificationFailed,
        [EnumMember]
        VerificationKeyRequired,
        [EnumMember]
        PasswordLoginDisabled,
        /// <summary>
        /// Success is 29, in the middle of the list with restriction and device codes after it;
        /// test for it by equality.
        /// </summary>
        [EnumMember]
        Success,
        [EnumMember]
        LocationRestricted,
        [EnumMember]
        DeviceNotActivated,
        [EnumMember]
        UserBlockedFromDevice,
        [EnumMember]
        DuplicateRecord,
        [EnumMember]
        CheckInRestricted,
        [EnumMember]
        CheckOutRestricted
    }

    /// <summary>
    /// Its first five members share names and numbers 0 to 4 with TaskEnrollmentStatusCode, but the
    /// types are distinct and only those five line up; AuthenticationSuccess is 5.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum UserGroupRoleBasedLoginStatusCode
    {
        [EnumMember]
        Undefined,
        [EnumMember]
        Error,
        [EnumMember]
        UserNotFound,
        [EnumMember]
        MultipleUsersFound,
        [EnumMember]
        DeviceNotFound,
        [EnumMember]
        AuthenticationSuccess
    }

    /// <summary>
    /// Error is 0, so a reply left at its default reads as Error rather than Accepted.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum InitReplyStatus
    {
        [EnumMember]
        Error,
        [EnumMember]
        Accepted,
        [EnumMember]
        DeviceNotIdentified
    }

    /// <summary>
    /// Explicit values 0 to 3 keep each status number fixed regardless of member order.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum NCheckServiceStatus
    {
        [EnumMember]
        NotDefined = 0,
        [EnumMember]
        NotInstalled = 1,
        [EnumMember]
        Running = 2,
        [EnumMember]
        Stopped = 3
    }

    /// <summary>
    /// NotDefined is declared last and is 5, so default(UserGroupRole) is Common, not NotDefined; a
    /// check against NotDefined does not catch an unset role.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum UserGroupRole
    {
        [EnumMember]
        Common,
        [EnumMember]
        ClientAdmin,
        [EnumMember]
        CustomerAdmin,
        [EnumMember]
        NCheckAdmin,
        [EnumMember]
        AllCommonUsers,
        [EnumMember]
        NotDefined
    }

    /// <summary>
    /// NotDefined is 0 and the default; NotRegistered is 3.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum PeripheralStatus
    {
        [EnumMember]
        NotDefined,
        [EnumMember]
        Connected,
        [EnumMember]
        Disconnected,
        [EnumMember]
        NotRegistered
    }

    /// <summary>
    /// FromThenTo is 0 and Invalied 1, so an unset direction reads as FromThenTo.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum PairDirection
    {
        [EnumMember]
        FromThenTo,
        [EnumMember]
        Invalied
    }

    /// <summary>
    /// Success is 0, so a default value reads as Success; InvalidCode is 2 and InvalidRefrenceField
    /// 3 here.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ManageBiometricStatus
    {
        [EnumMember]
        Success,
        [EnumMember]
        UserNotFound,
        [EnumMember]
        InvalidCode,
        [EnumMember]
        InvalidRefrenceField,
        [EnumMember]
        OperationFailed,
        [EnumMember]
        SystemError
    }

    /// <summary>
    /// Success is 0 and SystemError 8. InvalidCode and InvalidRefrenceField are 6 and 7 here but 2
    /// and 3 in ManageBiometricStatus, so convert between the two by name, not by number.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ManageUserStatus
    {
        [EnumMember]
        Success,
        [EnumMember]
        UserNotFound,
        [EnumMember]
        DuplicateLoginName,
        [EnumMember]
        DuplicateEmployeeCode,
        [EnumMember]
        InvalidData,
        [EnumMember]
        OperationFailed,
        [EnumMember]
        InvalidCode,
        [EnumMember]
        InvalidRefrenceField,
        [EnumMember]
        SystemError
    }

    /// <summary>
    /// Success is 0 and SystemError 16; InvalidCode and InvalidRefrenceField are 13 and 14 here,
    /// differing again from the other Manage status enums.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ManageEventStatus
    {
        [EnumMember]
        Success,
        [EnumMember]
        UserNotFound,
        [EnumMember]
        InvalidTimeStamp,
        [EnumMember]
        InvalidEventType,
        [EnumMember]
        EmptyEventData,
        [EnumMember]
        DuplicateTimeStamp,
        [EnumMember]
        OperationFailed,
        [EnumMember]
        CheckInRestricted,
        [EnumMember]
        CheckOutRestricted,
        [EnumMember]
        CheckInCheckOutRestricted,
        [EnumMember]
        DuplicateRecord,
        [EnumMember]
        ShiftNotFound,
        [EnumMember]
        RestrictedTimestamp,
        [EnumMember]
        InvalidCode,
        [EnumMember]
        InvalidRefrenceField,
        [EnumMember]
        RecordNotFound,
        [EnumMember]
        SystemError
    }

    /// <summary>
    /// Daily 0, Weekly 1, Monthly 2, the same names and numbers as ReportExportSchedule and the
    /// first three members of ReportRange.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ScheduleTypesEnum
    {
        [EnumMember]
        Daily,
        [EnumMember]
        Weekly,
        [EnumMember]
        Monthly
    }
    /// <summary>
    /// Ignore is 0 and so the default; MarkAsMidnight is 3.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum MissingWorkedEndTimeCalculationMehtod
    {
        [EnumMember]
        Ignore,
        [EnumMember]
        UseShiftEnd,
        [EnumMember]
        TaskTimeSpan,
        [EnumMember]
        MarkAsMidnight
    }
    /// <summary>
    /// NotDefined is 0 and the default; System is 3.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum EventLogStatus
    {
        [EnumMember]
        NotDefined,
        [EnumMember]
        ErrorIdentification,
        [EnumMember]
        ReplacedByNewLog,
        [EnumMember]
        System
    }

    /// <summary>
    /// AllowfirstIn is 0, so an unset action reads as AllowfirstIn; AllowMultiple is 4.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum InOutActionEnum
    {
        [EnumMember]
        AllowfirstIn,
        [EnumMember]
        AllowfirstOut,
        [EnumMember]
        AllowLastIn,
        [EnumMember]
        AllowLastOut,
        [EnumMember]
        AllowMultiple
    }
    /// <summary>
    /// Carries no DataContract or EnumMember attributes. None is 0 and ACCESS_HISTORY_REPORT 16;
    /// member names mix casing styles, so any code parsing them by name needs the exact spelling.
    /// </summary>
    public enum ReportType
    {
        None,
        EmployeeDetail,
        LogDetailsWithLocation,
        EmployeeWorkingDetails,
        MonthlySummary,
        DailySummaryForRange,
        ProductivityDetails,
        AbsenteeDetails,
        LateCheckout,
        LateCheckin,
        UserWorkSheet,
        MY_REPORT,
        CLOCK_SYNC,
        Idenification,
        Health_Check,
        JOB_CODE,
        ACCESS_HISTORY_REPORT
    }
    /// <summary>
    /// EMail is 0 and the default; Ftp is 2.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ReportExportType
    {
        [EnumMember]
        EMail,
        [EnumMember]
        LocalFolder,
        [EnumMember]        
        Ftp
    }
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ReportExportSchedule
    {
        [EnumMember]
        Daily,
        [EnumMember]
        Weekly,
        [EnumMember]
        Monthly
    }
    /// <summary>
    /// Pdf is 0, so an unset format reads as Pdf; Csv is 1.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ReportFormat
    {
        [EnumMember]
        Pdf,
        [EnumMember]
        Csv
    }
    /// <summary>
    /// Custom is 3, after the three fixed ranges.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ReportRange
    {
        [EnumMember]
        Daily,
        [EnumMember]
        Weekly,
        [EnumMember]
        Monthly,
        [EnumMember]
        Custom
    }
    /// <summary>
    /// Fixed is 0 and the default; ShiftStart 1, ShiftEnd 2.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ReportScheduleSendType
    {
        [EnumMember]
        Fixed,
        [EnumMember]
        ShiftStart,
        [EnumMember]
        ShiftEnd
    }
    /// <summary>
    /// Has EnumMember on each member but no DataContract on the type. The trailing numeric comments
    /// record each member's implicit value, from NotDefined at 0 to
    /// AlternateWebPortGenerationFailed at 31; inserting a member shifts every later value, and
    /// those comments must then be renumbered with it.
    /// </summary>
    public enum StatusEnum
    {
        [EnumMember]
        NotDefined,
        //0
        [EnumMember]
        LicenseObtained,
        //1
        [EnumMember]
        LicenseNotObtained,
        //2
        [EnumMember]
        ConfigurationNotLoaded,
        //3
        [EnumMember]
        ConfigurationLoaded,
        //4
        [EnumMember]
        IncompatibleDb,
        //5
        [EnumMember]
        UpgradeRequired,
        //6
        [EnumMember]
        Upgrading,
        //7
        [EnumMember]
        ReenrollemntRequired,
        //8
        [EnumMember]
        Reenrolling,
        //9
        [EnumMember]
        DbPasswordError,
        //10
        [EnumMember]
        NoDatabase,
        //11
        [EnumMember]
        DbError,
        //12
        [EnumMember]
        DbConnected,
        //13
        [EnumMember]
        NetworkConfigurationFailed,
        //14
        [EnumMember]
        NetworkConfigured,
        //15
        [EnumMember]
        ServerPortAlreadyInUse,
        //16
        [EnumMember]
        WebPortAlreadyInUse,
        //17
        [EnumMember]
        ServerInvalidPortOrHostName,
        //18
        [EnumMember]
        WebInvalidPortOrHostName,
        //19
        [EnumMember]
        ServerAddressAlreadyInUse,
        //20
        [EnumMember]
        WebAddressAlreadyInUse,
        //21
        [EnumMember]
        ServerAdderssAccessDenied,
        //22
        [EnumMember]
        WebAdderssAccessDenied,
        //23
        [EnumMember]
        SverviceStartUndefinedException,
        //24
        [EnumMember]
        ServerUp,
        //25
        [EnumMember]
        Done, //26
        [EnumMember]
        UpdateFailed,
        //27
        [EnumMember]
        OtherDataSourceErrors,
        //28
        [EnumMember]
        ImportConstantsFromConfigFileFailed,
        //29
        [EnumMember]
        AlternatePortGenerationFailed,
        //30
        [EnumMember]
        AlternateWebPortGenerationFailed //31
    }

    /// <summary>
    /// Codes fall in blocks by hundreds, each member after an explicit value counting up from it:
    /// LisenseFailed to LoadConfigFailed are 0 to 2, the database codes 200 to 204, the network
    /// codes 300 to 307 and the service codes 400 to 402.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum NCheckWindowsServiceStatusEnum
    {
        [EnumMember]
        LisenseFailed,
        [EnumMember]
        InitMapperFailed,
        /// <summary>
        /// Counts up from the member before it, so it is 2.
        /// </summary>
        [EnumMember]
        LoadConfigFailed,
        /// <summary>
        /// Starts the 200 block, so DatabaseNotFound is 201 and DatabaseUndefinedException 204. C#
        /// allows duplicate enum values, so a block that grew past 99 members would share numbers
        /// with the next block without a compile error.
        /// </summary>
        [EnumMember]
        NoDatabaseConnectionString=200,
        [EnumMember]
        DatabaseNotFound,
        [EnumMember]
        DatabasePasswordInvalid,
        [EnumMember]
        DatabaseIncompatible,
        [EnumMember]
        DatabaseUndefinedException,        
        /// <summary>
        /// Starts the 300 block: PortEmpty is 301 and NetworkUndefinedException 307.
        /// </summary>
        [EnumMember]
        HttpsConfigFailed=300,
        [EnumMember]
        PortEmpty,
        [EnumMember]
        IpAddressEmpty,
        [EnumMember]
        ModeEmpty,
        [EnumMember]
        PortAlreadyInUse,
        [EnumMember]
        InvalidPortOrHostName,
        [EnumMember]
        AdderssAccessDenied,
        [EnumMember]
        NetworkUndefinedException,
        /// <summary>
        /// ServiceStopFailed is 400, ServiceStartFailed 401 and SverviceStartUndefinedException
        /// 402; the member of that name in StatusEnum is 24, so the two must be converted by name.
        /// </summary>
        [EnumMember]
        ServiceStopFailed=400,
        [EnumMember]
        ServiceStartFailed,
        [EnumMember]
        SverviceStartUndefinedException        
    }
    /// <summary>
    /// NotDefined is 0 and GUID 1.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum NCheckSetting
    {
        [EnumMember]
        NotDefined,
        [EnumMember]
        GUID
    }
    /// <summary>
    /// Carries no serialization attributes; Ok is 0, so a default result reads as Ok, and
    /// UserCancelled is 9.
    /// </summary>
    public enum ScheduleImportResult
    {
        Ok,
        InvalidElements,
        Failed,
        DoesNotStartFromMonday,
        DuplicateRosterName,
        UserNotFound,
        UserGroupNotFound,
        UserOrGroupNotSpecified,
        TaskNotFound,
        UserCancelled,
    }

    /// <summary>
    /// Ok is 0, Failed 1 and UserCancelled 2, while the same names in ScheduleImportResult are 0, 2
    /// and 9, so only Ok matches by number.
    /// </summary>
    public enum ScheduleExportResult
    {
        Ok,
        Failed,
        UserCancelled,
    }
    /// <summary>
    /// EachSecond is 0 and the default; CustomYearly is 11.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum RoutineOccurrence
    {
        [EnumMember]
        EachSecond,
        [EnumMember]
        EachMinute,
        [EnumMember]
        EachHour,
        [EnumMember]
        EachEndOfTask,
        [EnumMember]
        EachEndOfDay,
        [EnumMember]
        EachEndOfWeek,
        [EnumMember]
        EachEndOfMonth,
        [EnumMember]
        EachEndOfYear,
        [EnumMember]
        CustomeDaily,
        [EnumMember]
        CustomeWeekly,
        [EnumMember]
        CustomMonthly,
        [EnumMember]
        CustomYearly

    }
    /// <summary>
    /// The attribute applies to RoutineWork despite the blank line, since an attribute binds to the
    /// next declaration; NotificationEmail is 0.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]

    public enum RoutineWork
    {
        [EnumMember]
        NotificationEmail,
        [EnumMember]
        DailyReport,
        [EnumMember]
        WeeklyReport,
        [EnumMember]
        MonthlyReport,
        [EnumMember]
        AnnualReport
    }

    /// <summary>
    /// Current is 0, so an unset selection reads as Current; Strict is 1.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum ShiftSelectionEnum
    {
        [EnumMember]
        Current,
        [EnumMember]
        Strict
    }

    /// <summary>
    /// Numbered 0 to 46 in declaration order, for example FAR is 6 and HasSuperUser 46. Because the
    /// data contract serializer writes enum values by name, renaming any member, even only its
    /// letter case, changes the serialized form.
    /// </summary>
    [DataContract(Namespace = Namespaces.DataContractUri)]
    public enum SettingsEnum
    {
        [EnumMember]
        DEVICENEWS,
        [EnumMember]
        SHOWDEVICENEWS,
        [EnumMember]
        STARTTIMEOFDAY,
        [EnumMember]
        STARTDAYOFWEEK,
        [EnumMember]
        STARTDAYOFMONTH,
        [EnumMember]
        IDLETIMEOUT,
        [EnumMember]
        FAR,
        [EnumMember]
        LIVENESSMODE,
        [EnumMember]
        LIVENESSTHRESHOULD,
        [EnumMember]
        ENROLLMENTFAR,
        [EnumMember]
        FACETHRESHOULD,
        [EnumMember]
        FACECONFIDENCE,
        [EnumMember]
        DEVICESALWAYSON,
        [EnumMember]
        DEVICESSUTDOWNTIME,
        [EnumMember]
        DEVICESONFORPERIOD,
        [EnumMember]
        DEVICESONFROMPERIOD,
        [EnumMember]
        DEVICESONTOPERIOD,
        [EnumMember]
        DEVICEAUTOCONNECT,
        [EnumMember]
        AUTOCHECKOUTUSERS,
        [EnumMember]
        FINGERTHRESHOULD,
        [EnumMember]
        AUTOACCEPTCLIENTS,
        [EnumMember]
        MISSINGWORKENDCALCULATIONMETHOD,
        [EnumMember]
        SAVEEVENTLOGIMAGES,
        [EnumMember]
        SAVEERRORMODALTIES,
        [EnumMember]
        INOUTINTERVAL,
        [EnumMember]
        RESTRICTUSERGROUPSTOONE,
        [EnumMember]
        IRISTHRESHOULD,
        [EnumMember]
        FACETEMPLATESIZE,
        [EnumMember]
        CHECKINONLYACTION,
        [EnumMember]
        CHECKOUTONLYACTION,
        [EnumMember]
        SHIFTSELECTION,
        [EnumMember]
        NOTIFYMISSINGCHEKCOUT,
        [EnumMember]
        NOTIFYMISSINGCHEKCOUTVALUE,
        [EnumMember]
        NOTIFYLATEIN,
        [EnumMember]
        NOTIFYLATEINVALUE,
        [EnumMember]
        NOTIFYLATEOUT,
        [EnumMember]
        NOTIFYLATEOUTVALUE,
        [EnumMember]
        CALCULATEWORKEDHOURS,
        /// <summary>
        /// Names switch to mixed case from here, while values keep counting: EnableFace is 38.
        /// </summary>
        [EnumMember]
        EnableFace,
        [EnumMember]
        EnableFinger,
        [EnumMember]
        EnableIris,
        [EnumMember]
        ServiceIdLimit,
        [EnumMember]
        AttachVerifyRights,
        [EnumMember]
        ENABLE_AUTO_COMPLETE_SCHEDULES,
        [EnumMember]
        Revision,
        [EnumMember]
        AlarmsOnlySnappedIn,
        [EnumMember]
        HasSuperUser
    }

}
