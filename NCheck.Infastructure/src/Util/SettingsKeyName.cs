namespace NCheck.Infastructure
{
    /// <summary>
    /// The keys under which the settings repositories store their rows (Setting.SettingsKey). One name per
    /// setting; where a setting also has a SettingsEnum member, the key is that member's name, so both read
    /// the same row.
    /// </summary>
    public static class SettingsKeyName
    {
        /// <summary>
        /// Each value is the stored key of a row. Changing a string points the setting at a
        /// different row, and values saved earlier are no longer read.
        /// </summary>
        public const string SettingsKeyFar = "FAR";
        /// <summary>
        /// Set_FAR is an alias of SettingsKeyFar, not a second key; both names read and write the
        /// same "FAR" row.
        /// </summary>
        public const string Set_FAR = SettingsKeyFar;
        /// <summary>
        /// The enrolment FAR has its own key, so it can differ from the value stored under "FAR".
        /// </summary>
        public const string SettingsKeyEnrollmentFar = "ENROLLMENTFAR";
        public const string AutomaticallyAcceptClientsKey = "AUTOACCEPTCLIENTS";
        public const string MissingWorkEndCalculationMethodKey = "MISSINGWORKENDCALCULATIONMETHOD";
        public const string SaveEventLogImages = "SAVEEVENTLOGIMAGES";
        /// <summary>
        /// The constant name and its string differ in wording. Code and stored rows meet on the
        /// string, not the name.
        /// </summary>
        public const string Setting_SetErrorModaltiesOnOff = "SAVEERRORMODALTIES";
        public const string PermittedMinTimeDistanceForInOutKey = "INOUTINTERVAL";
        public const string SettingsKeyTaskAdminEmailAddress = "TaskAdminEmailAddress";
        public const string SettingsKeyEmailNotificationFromAddress = "EmailNotificationFromAddress";
        public const string SettingsKeyEmailNotificationCcAddress = "EmailNotificationCcAddress";
        public const string SettingsKeyEmailNotificationSubjectText = "EmailNotificationSubjectText";
        public const string SettingsKeyEmailNotificationBody = "EmailNotificationBody";
        public const string Setting_isEmailNotificationEnabled = "IsEmailNotificationEnabled";
        public const string Setting_beginWorkDayWithCheckIn = "BeginWorkDayWithCheckIn";
        public const string Setting_lastVersion = "LastVersion";
        public const string Setting_ErrorModaltiesMaxCount = "ErrorModalitiesMaxCount";
        public const string Setting_ErrorModaltiesExpireTime = "ErrorModalitiesExpireTime";
        public const string ErrorModalitiesDetailsEnable = "ErrorModalitiesDetailsEnable";
        public const string ErrorModalitiesDetailsExpireDays = "ErrorModalitiesDetailsExpireDays";
        public const string ErrorModalitiesDetailsNickNamePriority1 = "ErrorModalitiesDetailsNickNamePriority1";
        public const string EventLogImagesTimeout = "EventLogImagesTimeout";
        public const string ProfileImageSize = "ProfileImageSize";
        public const string SmtpSenderPort = "SmtpSenderPort";
        public const string SmtpServerAddress = "SmtpServerAddress";
        public const string Set_Is_Password_Configured = "IsPasswordConfigured";
        public const string Set_UseSeperate_Password_for_WebUI = "UseSeparatePasswordForWebUI";
        public const string UseEmptyAdminPaswordKey = "UseEmptyAdminPassword";
        public const string DBVersionSettingKey = "DBVersion";
        public const string DBGuidSettingKey = "DBGuid";
        public const string LogsHistoryTimeInDaysRepositoryCleanup = "LogsHistoryTimeInDaysRepositoryCleanup";
        public const string CONFIG_KEY_USE_ADMIN_PIN_AS_LOGIN_ON_EKIOSK = "UseAdminPinAsLoginOnEKiosk";
    }
}
