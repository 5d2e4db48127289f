using System;
using System.Collections.Generic;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// Per-customer settings store. Most entries are read and written in Get/Set pairs, and the
    /// setters return a success flag.
    /// </summary>
    public interface ISettingsRepository
    {
        /// <summary>
        /// Tells whether a password has been configured for the customer; paired with
        /// SetPasswordConfigured.
        /// </summary>
        bool GetPasswordConfigred(long customerId);

        bool SetPasswordConfigured(long customerId, bool isConfigured);

        /// <summary>
        /// Tells whether the web UI uses a password separate from the main one; the setter follows.
        /// </summary>
        bool GetUseSeperatePasswordForWebUi(long customerId);
        bool SetUseSeperatePasswordForWebUi(long customerId, bool value);

        /// <summary>
        /// Returns the false acceptance setting for one device code of the customer. The setting is
        /// kept per device code.
        /// </summary>
        int GetFar(long customerId, string deviceCode);

        bool SetFar(long customerId, string deviceCode, int far);

        /// <summary>
        /// Returns the false acceptance setting used during enrollment, which is stored separately
        /// from the identification value above.
        /// </summary>
        int GetEnrollmentFar(long customerId, string deviceCode);

        bool SetEnrollmentFar(long customerId, string deviceCode, int far);

        string GetTaskAdminEmailAddress(long customerId);

        bool SetTaskAdminEmailAddress(long customerId, string value);

        string GetEmailNotificationFromAddress(long customerId);

        bool SetEmailNotificationFromAddress(long customerId, string value);

        string GetEmailNotificationCcAddress(long customerId);

        bool SetEmailNotificationCcAddress(long customerId, string value);

        string GetEmailNotificationSubjectText(long customerId);

        bool SetEmailNotificationSubjectText(long customerId, string value);

        string GetEmailNotificationBody(long customerId);

        bool SetEmailNotificationBody(long customerId, string value);

        string GetSmtpServerAddress(long customerId);

        bool SetSmtpServerAddress(long customerId, string value);

        /// <summary>
        /// The SMTP port is stored and returned as a string, not a number.
        /// </summary>
        string GetSmtpServerPort(long customerId);

        bool SetSmtpServerPort(long customerId, string value);

        string GetSmtpServerLoginName(long customerId);

        bool SetSmtpServerLoginName(long customerId, string value);

        string GetSmtpServerPassword(long customerId);

        bool SetSmtpServerPassword(long customerId, string value);

        /// <summary>
        /// Adds a routine job and returns its new id through the out parameter.
        /// </summary>
        bool AddRoutineJob(RoutineJob evt, out long inertedId);

        bool RemoveRoutineJob(long id);

        /// <summary>
        /// Looks up a routine job by its RoutineWork value, not by the numeric job id.
        /// </summary>
        RoutineJob GetRoutineJob(RoutineWork id);

        /// <summary>
        /// Counts a customer's routine jobs; used with GetRoutineJobRangeByCustomerId to page
        /// through them.
        /// </summary>
        int GetRoutineJobCountByCustomerId(long customerId);

        IList<RoutineJob> GetRoutineJobRangeByCustomerId(long customerId, int startIndex, int count);

        /// <summary>
        /// Returns all of a customer's routine jobs for one kind of work, without paging.
        /// </summary>
        IList<RoutineJob> GetRoutineJobsByWork(long customerId, RoutineWork work);

        /// <summary>
        /// Tells whether the day begins at check-in; the setting is kept per customer and task.
        /// </summary>
        bool GetBeginDayWithCheckIn(long customerId, long taskId);
        bool SetBeginDayWithCheckIn(long customerId, long taskId, bool value);

        /// <summary>
        /// Stores the application version string, one value shared by all customers.
        /// </summary>
        bool SetApplicationVersion(string version);
        string GetApplicationVersion();

       

        /// <summary>
        /// Gets the error modalties max count.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        int GetErrorModaltiesMaxCount(long customerId);

        /// <summary>
        /// Returns the expiry time for error modality entries; it is written together with the
        /// maximum count through SetErrorModaltiyDetails.
        /// </summary>
        int GetErrorModaltiesExpireTime(long customerId);

        /// <summary>
        /// Writes the error modality details in one call rather than through separate setters.
        /// </summary>
        bool SetErrorModaltiyDetails(long customerId,
            ErrorModalitiesDetails errorModalitiesDetails);

        /// <summary>
        /// Tells whether event log images are saved for the customer.
        /// </summary>
        bool GetSaveEventLogImages(long customerId);
        bool SetSaveEventLogImages(long customerId, bool saveEventLogImages);

        /// <summary>
        /// Returns a per-customer flag tied to the error modality settings.
        /// </summary>
        bool GetErrorModaltiesSetKey(long customerId);

        /// <summary>
        /// Sets the event log images timeout.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="sizeIndex">Index of the size.</param>
        /// <returns></returns>
        bool SetEventLogImagesTimeout(long customerId, int sizeIndex);

        /// <summary>
        /// Gets the event log images timeout.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        int GetEventLogImagesTimeout(long customerId);
        /// <summary>
        /// Adds the external executable.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        bool AddExternalExecutable(ExternalExecutable entity, out long id);

        /// <summary>
        /// Deletes the external executable.
        /// </summary>
        /// <param name="exeId">The executable identifier.</param>
        /// <returns></returns>
        bool DeleteExternalExecutable(long exeId);

        /// <summary>
        /// Updates the external executables.
        /// </summary>
        /// <param name="clientCode">The client code.</param>
        /// <param name="lastUpdatedTime">The last updated time.</param>
        /// <returns></returns>
        bool UpdateExternalExecutables(string clientCode, DateTime lastUpdatedTime);

        /// <summary>
        /// Gets the executable range by identifier.
        /// </summary>
        /// <param name="clientCode">The client code.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        IList<ExternalExecutable> GetExecutableRangeById(string clientCode, int startIndex, int count);

        /// <summary>
        /// Gets the db settings list.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="deviceCode">The device code.</param>
        /// <param name="lastupdatedTime">The last updated time.</param>
        /// <returns></returns>
        IList<DbSetting> GetSettings(long customerId, long deviceId, string deviceCode, DateTime lastupdatedTime);

        /// <summary>
        /// Sets the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        bool SetSettings(IList<DbSetting> settings);

        /// <summary>
        /// Returns the settings that match the given key, scoped by customer, device id and device
        /// code.
        /// </summary>
        IList<NCheck.Core.Model.DbSetting> GetSettingByKeys(long customerId, long deviceId, string deviceCode, string keyValue);

        
        /// <summary>
        /// Tells whether an empty admin password is allowed for the customer.
        /// </summary>
        bool GetUseEmptyAdminPassword(long customerId);
        /// <summary>
        /// Switches the empty admin password setting; a new password record is passed in as part of
        /// the call.
        /// </summary>
        bool SetUseEmptyAdminPassword(long customerId, bool value, IdentificationRecord newPassword);

        /// <summary>
        /// Tells whether new clients are accepted without manual approval; the setter follows.
        /// </summary>
        bool GetAutomaticallyAcceptClients(long customerId);

        bool SetAutomaticallyAcceptClients(long customerId, bool value);

        /// <summary>
        /// Chooses how a missing end of work is calculated; the setter follows.
        /// </summary>
        MissingWorkedEndTimeCalculationMehtod GetMissingWorkEndCalculationMethod(long customerId);
        bool SetMissingWorkEndCalculationMethod(long customerId, MissingWorkedEndTimeCalculationMehtod value);
        /// <summary>
        /// Returns the smallest permitted time distance between an in event and an out event.
        /// </summary>
        int GetPermittedMinTimeDistanceForInOut(long customerId);

        /// <summary>
        /// Returns the database version string.
        /// </summary>
        string GetDatabaseVersion();

        /// <summary>
        /// Returns the database guid. It has the same string form as the dbGuid keys used for
        /// offline ids.
        /// </summary>
        string GetDatabaseGuid();

        void SetDatabaseGuid(string guid);


        /// <summary>
        /// Removes the stored delete logs.
        /// </summary>
        void ClearDeleteLogs();

        /// <summary>
        /// Stores a report schedule under the given schedule id and returns the resulting view.
        /// </summary>
        ReportSheduleView PutReportSchedule(String scheduleId, ReportSheduleView entity);

        /// <summary>
        /// Deletes the report schedule with the given id.
        /// </summary>
        bool DeleteReportSchedule(string scheduleId);

        /// <summary>
        /// Returns report schedules, paged by startIndex and count.
        /// </summary>
        IList<ReportSheduleView> GetReportSchedules(int startIndex, int count);

        /// <summary>
        /// Stores the profile image size for the customer as an index, not as a pixel size.
        /// </summary>
        bool SaveProfileImageSize(long customerId, int sizeIndex);

        int GetProfileImageSize(long customerId);

        /// <summary>
        /// Switches SSL for outgoing mail; the getter follows.
        /// </summary>
        bool SetEnableSslMail(long customerId, bool value);
        bool GetEnableSslMail(long customerId);


        /// <summary>
        /// Returns the time of the last sync for the named API.
        /// </summary>
        DateTime GetApiLastSyncTime(string name);

        /// <summary>
        /// Records the time of the last sync for the named API.
        /// </summary>
        void SetApiLastSyncTime(string name, DateTime dateTime);
    }
}
