using System;
using System.Collections.Generic;
using System.IO;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;

namespace NCheck.Infastructure.Service
{
    /// <summary>
    /// The identification state of LocalAdministratorService (last verified users, card checks and
    /// registrations) and small helpers its other parts share: licences, device login, report row counts.
    /// </summary>
    public partial class LocalAdministratorService : IAdministratorService
    {
        private readonly object _identificationLock = new object();
        /// <summary>
        /// Keyed by user id. An entry for the same user is replaced, never added twice.
        /// </summary>
        private Dictionary<long, LastVerifiedEvent> _lastVerifiedUsers = new Dictionary<long, LastVerifiedEvent>();
        /// <summary>
        /// SelfEnroll writes an entry here when a card scan is rejected as a duplicate. It holds
        /// the time and device of that rejection.
        /// </summary>
        private Dictionary<long, UserInOutCheckData> _lastCardChecks = new Dictionary<long, UserInOutCheckData>();
        private Dictionary<long, LastRegistration> _lastFingerPrintRegistration = new Dictionary<long, LastRegistration>();
        private bool _saveDbg;
        private string _logImagesPath = string.Empty;

        private class LastVerifiedEvent
        {
            public DateTime TimeStamp { get; set; }
            public long DeviceId { get; set; }
        }

        private class UserInOutCheckData
        {
            public DateTime CheckTime { get; set; }
            public long DeviceId { get; set; }
        }

        private class LastRegistration
        {
            public DateTime DateRegistered { get; set; }
            public long DeviceId { get; set; }
            public DateTime GetLastMeasurmentTime() { return DateRegistered; }
        }

        /// <summary>
        /// For ("31.2", "121.5", "4") this gives "31.2; 121.5 h: 4". That differs from the
        /// "lat,lon" form SelfEnroll returns.
        /// </summary>
        private string MakeLatLon(string locLat, string locLon, string locAlt)
        {
            return string.Format("{0}; {1} h: {2}", locLat, locLon, locAlt);
        }

        /// <summary>
        /// File.Exists returns false for null, empty or inaccessible paths instead of throwing.
        /// </summary>
        private bool IsValid(string exePath)
        {
            return File.Exists(exePath);
        }

        /// <summary>
        /// The vendor licences the matching needs, taken for the same linking type the matcher starts with.
        /// </summary>
        private void InitNLicenses()
        {
            try
            {
                // The argument is 1 when Dip identification is enabled, otherwise 0. A failure is
                // only logged, so the service goes on without the licences.
                LicenseUtil.ObtainServerLicenses(ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Dip) ? 1 : 0);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Device login: the server licence must be active, then the login and password must match.
        /// </summary>
        private bool Verify(string loginName, byte[] password, IdentificationType idType, ref Dictionary<User, int> matches, out bool licenseError)
        {
            // Any nonzero result from IsServerActivated counts as not activated. In that case
            // matches is left untouched and no password check runs.
            licenseError = LicenseUtil.IsServerActivated(ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Dip) ? 1 : 0) != 0;
            if (licenseError)
            {
                return false;
            }
            bool passwdLoginDenied;
            // The denied flag is dropped, so callers only get the match result.
            return MatchPassword(loginName, password, idType, ref matches, out passwdLoginDenied);
        }

        private void SendDeviceActivationMessage(long deviceId)
        {
            NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("Device {0} is waiting for acceptance", deviceId));
        }

        /// <summary>
        /// A record can be attached when no other user holds the same identification value.
        /// </summary>
        public NCheckServiceReturnValueBool CanAttachIdentificationRecord(string customerId, string userId, string idRecordId, string identificationValue, string identificationType, string image)
        {
            var result = new NCheckServiceReturnValueBool();
            try
            {
                // Enum.Parse is case-sensitive here and throws on an unknown name, which ends as
                // OperationFailed. identificationValue must be valid Base64 for the same reason.
                var idType = (IdentificationType)Enum.Parse(typeof(IdentificationType), identificationType);
                User holder = _userRepository.GetUserByIdentificationValue(idType, Convert.FromBase64String(identificationValue));
                // userId is only parsed when another holder exists, so a non-numeric userId fails
                // only in that case.
                result.ReturnValue = holder == null || holder.UserId == Convert.ToInt64(userId);
                result.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("CanAttachIdentificationRecord");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                result.Code = ReturnCode.OperationFailed;
            }
            return result;
        }

        /// <summary>
        /// The whole report is fetched with arguments 0 and int.MaxValue and its rows are counted.
        /// A null list counts as 0, and the report's Code is passed through. The two methods below
        /// work the same way.
        /// </summary>
        public NCheckServiceReturnValueInt GetAbsenteeReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            var rows = GetAbsenteeReport(customerId, userId, userGroupId, taskId, start, end, 0, int.MaxValue);
            return new NCheckServiceReturnValueInt { Code = rows.Code, ReturnValue = rows.ReturnValue == null ? 0 : rows.ReturnValue.Count };
        }

        public NCheckServiceReturnValueInt GetLateCheckinReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            var rows = GetLateCheckinReport(customerId, userId, userGroupId, taskId, start, end, 0, int.MaxValue);
            return new NCheckServiceReturnValueInt { Code = rows.Code, ReturnValue = rows.ReturnValue == null ? 0 : rows.ReturnValue.Count };
        }

        public NCheckServiceReturnValueInt GetLateCheckoutReportRowCount(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            var rows = GetLateCheckoutReport(customerId, userId, userGroupId, taskId, start, end, 0, int.MaxValue);
            return new NCheckServiceReturnValueInt { Code = rows.Code, ReturnValue = rows.ReturnValue == null ? 0 : rows.ReturnValue.Count };
        }
    }
}
