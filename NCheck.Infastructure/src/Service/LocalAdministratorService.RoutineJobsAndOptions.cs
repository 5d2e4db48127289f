/*
 * Wraps settings-repository calls for routine jobs, day and week start settings, version and
 * database identity, the web API address and per-customer options, and turns each call into a
 * service result object. Most methods parse the string customer or job id with Convert.ToInt64,
 * call one _settingsRepository method and set Code to Ok only when the call returns or reports
 * true. Exceptions are caught inside each method and do not reach the caller. Most catches log
 * through the Service module logger and set Code to Error, but the version, database-identity and
 * web-URI methods handle failures differently. GetWebUri reads configuration directly instead of
 * the repository, and the two version methods read CoreVersion.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using log4net;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {

        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it stays a separate frame in
        /// stack traces; every public method in this class carries the same attribute.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue DeleteRoutineJob(string jobId)
        {
            // The result is built before the try so that both the success path and the catch fill
            // in the same object and return it.
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // A non-numeric string makes Convert.ToInt64 throw FormatException and a value
                // beyond the long range throws OverflowException; both are caught below and become
                // Error, while a null string converts to 0 and still reaches the repository.
                long jid = Convert.ToInt64(jobId);

            
                // Only a true result sets Ok; a false result leaves Code as the new object set it,
                // not Error, so only an exception produces Error here.
                if (_settingsRepository.RemoveRoutineJob(jid))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                // The error marker is logged first and the exception detail second, each through a
                // fresh Service logger lookup; every logging catch in this class follows the same
                // order.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<Core.Model.RoutineJob> GetRoutineJob(string routineWorkEnumId)
        {
            NCheckServiceReturnValue<Core.Model.RoutineJob> returnValue = new NCheckServiceReturnValue<Core.Model.RoutineJob>();

            try
            {
                // The enum id arrives as a string and is parsed to long before it is narrowed.
                long rwtId = Convert.ToInt64(routineWorkEnumId);

            
                // The long is narrowed to int and then cast to RoutineWork; an enum cast does not
                // check that the number is a defined member, so any value reaches the repository
                // unchanged.
                returnValue.ReturnValue = _settingsRepository.GetRoutineJob((RoutineWork)(int)rwtId);

                // Ok is set whatever the repository returned, including null, so callers must
                // check ReturnValue as well as Code.
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetRoutineJobCountByCustomerId(string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();

            try
            {
                // The count comes straight from the repository; a bad customer id throws before
                // the query runs and ends in Error.
                returnValue.ReturnValue = _settingsRepository.GetRoutineJobCountByCustomerId(Convert.ToInt64(customerId));
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<RoutineJob>> GetRoutineJobsByWork(string customerId, string work)
        {
            NCheckServiceReturnValue<IList<RoutineJob>> returnValue = new NCheckServiceReturnValue<IList<RoutineJob>>();
            try
            {
                // Enum.Parse accepts a case-sensitive member name or a numeric string, so "3"
                // parses even if no member has that value; null, empty or unknown names throw and
                // end in Error. The work string is parsed before the customer id, so a bad work
                // value fails first.
                var workWkt = (RoutineWork)Enum.Parse(typeof(RoutineWork), work);
                returnValue.ReturnValue = _settingsRepository.GetRoutineJobsByWork(Convert.ToInt64(customerId), workWkt);

                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public DateTime GetDayStartTime(string customerId)
        {
            try
            {
                // The lookup fixes the second and third keys to -1 and an empty string and uses
                // the enum name of STARTTIMEOFDAY as the setting key, scoped to the parsed
                // customer id.
                IList<DbSetting> settings = _settingsRepository.GetSettingByKeys(
                    Convert.ToInt64(customerId),
                    -1, string.Empty, NCheck.Core.Model.SettingsEnum.STARTTIMEOFDAY.ToString());
                // A null result and an empty list both skip the parse and fall through to the
                // fixed fallback below.
                if (settings != null && settings.Count > 0)
                {
                    // Only the first matching row is used. DateTime.Parse follows the current
                    // culture, and a value it cannot read throws FormatException, which is logged
                    // and leads to the fallback.
                    return DateTime.Parse(settings[0].SettingsValue);
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }

            // The same fallback is returned when no setting exists and after an exception, so a
            // caller cannot tell a stored value of this date from a failure.
            return new DateTime(2001, 1, 1);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public int GetWeekStartTime(string customerId)
        {
            try
            {
                // Same lookup shape as GetDayStartTime, keyed by the enum name of STARTDAYOFWEEK.
                IList<DbSetting> settings = _settingsRepository.GetSettingByKeys(
                    Convert.ToInt64(customerId),
                    -1, string.Empty, NCheck.Core.Model.SettingsEnum.STARTDAYOFWEEK.ToString());
                if (settings != null && settings.Count > 0)
                {
                    // The stored text must be a plain integer; anything else throws, is logged,
                    // and the method returns the fallback. No range check is applied to the parsed
                    // number.
                    return Int32.Parse(settings[0].SettingsValue);
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
            }

            // Fallback for both a missing setting and any exception, including a bad customer id.
            return 1;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<string> GetApplicationVersion()
        {
            NCheckServiceReturnValue<string> returnValue = new NCheckServiceReturnValue<string>();

            try
            {
                // The version comes from CoreVersion, not from the repository, so this call does
                // not depend on the database.
                returnValue.ReturnValue = CoreVersion.GetVersion().ToString();
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

 

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool IsVersionSupported(string version)
        {
            // CoreVersion is read before the try block, so an exception thrown here leaves the
            // method instead of being turned into a result.
            Version ncheckVersion = CoreVersion.GetVersion();
            Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("Database version=" + ncheckVersion.ToString());


            // The result object is created after the logging call, so neither the version read nor
            // the log line can affect it.
            NCheckServiceReturnValueBool returnValue = new NCheckServiceReturnValueBool();

            try
            {
                // The Version constructor needs at least major and minor parts: "2" throws
                // ArgumentException, null throws ArgumentNullException and "2.x" throws
                // FormatException, and all of these land in the catch below.
                Version clientVersion = new Version(version);

                //ignore revision and build, support only major and minor
                clientVersion = new Version(clientVersion.Major, clientVersion.Minor, 0, 0);
                ncheckVersion = new Version(ncheckVersion.Major, ncheckVersion.Minor, 0, 0);

                // A client version equal to or older than the server passes. For example, server
                // 2.3 against client 2.4 gives a negative CompareTo, so the result is false with
                // Code Ok.
                if (ncheckVersion.CompareTo(clientVersion) >= 0)
                {
                    returnValue.ReturnValue = true;
                    returnValue.Code = ReturnCode.Ok;
                }
                else
                {
                    returnValue.ReturnValue = false;
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                // The parse-failure path sets ReturnValue to false but leaves Code as constructed,
                // unlike the two compare branches above, which set Ok.
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogInfoMessage("Version mitmatch");
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);
                returnValue.ReturnValue = false;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueString GetDatabaseVersion(string customerId)
        {
            NCheckServiceReturnValueString returnValue = new NCheckServiceReturnValueString();
            try
            {
                // The customer id parameter is not passed to the repository; the version read
                // takes no arguments.
                returnValue.ReturnValue = _settingsRepository.GetDatabaseVersion();
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception)
            {
                // A failure is not logged and Code is not set, so the caller sees an empty string
                // with Code left at its initial value.
                returnValue.ReturnValue = string.Empty;
            }

            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueString GetDatabaseGuid(string customerId)
        {
            NCheckServiceReturnValueString returnValue = new NCheckServiceReturnValueString();
            try
            {
                // Like GetDatabaseVersion, this read takes no customer scope.
                returnValue.ReturnValue = _settingsRepository.GetDatabaseGuid();
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception)
            {
                // The failure path mirrors GetDatabaseVersion: empty value, no log entry, Code
                // untouched.
                returnValue.ReturnValue = string.Empty;
            }

            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetDatabaseGuid(string guid)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();
            try
            {
                // The GUID string is handed over unchanged; this layer does no format check on it.
                _settingsRepository.SetDatabaseGuid(guid);
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception)
            {
      
            }

            // Any exception from the repository is discarded without logging, so the only sign of
            // failure is that Code was never set to Ok.
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueString GetWebUri(string customerId)
        {
            NCheckServiceReturnValueString returnValue = new NCheckServiceReturnValueString();
            try
            {
                // The mode comes from appSettings; a missing key yields null, Enum.Parse then
                // throws, and the empty catch below returns the result with nothing set.
                ExecutionMode mode = (ExecutionMode)Enum.Parse(typeof(ExecutionMode),
                ConfigurationManager.AppSettings[NCheckConstants.NCHECK_EXECUTIONMODEKEY]);

                // In any other mode the lookup is skipped and ReturnValue stays as constructed,
                // with no error recorded.
                if (mode == ExecutionMode.Networked)
                {
                    // The as cast gives null when the section is absent or of another type; the
                    // following foreach then throws NullReferenceException, which the catch
                    // swallows.
                    ServicesSection serviceSection = ConfigurationManager.GetSection(NCheckConstants.NCHECKSERVICE_SECTION_KEY) as ServicesSection;

                    foreach (ServiceElement element in serviceSection.Services)
                    {
                        foreach (BaseAddressElement baseAddresses in element.Host.BaseAddresses)
                        {
                            // Every base address of every configured service is checked, and each
                            // match overwrites the previous one, so the last matching address in
                            // configuration order wins.
                            if (baseAddresses.BaseAddress.EndsWith(NCheckConstants.NCHECK_DEFAULT_API_END))
                            {
                                Uri uri = new Uri(baseAddresses.BaseAddress);

                                // The API path constant is appended after a slash, so a base
                                // address B becomes "B/" followed by that path constant.
                                // Uri.ToString returns the normalized form of the configured
                                // address, not the raw text.
                                returnValue.ReturnValue = string.Format("{0}/{1}", uri.ToString(), NCheckConstants.NCHECK_DEFAULT_API_PATH);

                                returnValue.Code = ReturnCode.Ok;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // Nothing in this method writes to the log, so configuration problems are silent and
            // show only as an unset Code.
            return returnValue;
        }

     
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetApplicationVersion(string version)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // A false from the repository leaves Code unset rather than Error, the same as the
                // other setters.
                if (_settingsRepository.SetApplicationVersion(version))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<ErrorModalitiesDetails> GetErrorModaltiyDetails(string customerId)
        {
            NCheckServiceReturnValue<ErrorModalitiesDetails> returnValue = new NCheckServiceReturnValue<ErrorModalitiesDetails>();

            try
            {
                // The id is parsed once and reused for all three reads, so a bad id fails before
                // any repository call.
                long id = Convert.ToInt64(customerId);
                // The three values are read by separate repository calls; if any one throws, no
                // partial details are returned and Code becomes Error.
                ErrorModalitiesDetails details = new ErrorModalitiesDetails()
                {
                    MaxCount = _settingsRepository.GetErrorModaltiesMaxCount(id),
                    ExpireTimeInDays = _settingsRepository.GetErrorModaltiesExpireTime(id),
                    SaveErrorModalities = _settingsRepository.GetErrorModaltiesSetKey(id)
                };

                returnValue.ReturnValue = details;
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetErrorModaltiyDetails(string customerId, ErrorModalitiesDetails errorModalitiesDetails)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // The details object is passed through as received; any checks on its fields are
                // left to the repository.
                if (_settingsRepository.SetErrorModaltiyDetails(Convert.ToInt64(customerId), errorModalitiesDetails))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMissingWorkEndCalculationMethod(string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();

            try
            {
                // The enum from the repository is cast to int so it fits the integer result
                // wrapper; callers must map the number back to the enum themselves.
                returnValue.ReturnValue = (int)_settingsRepository.GetMissingWorkEndCalculationMethod(Convert.ToInt64(customerId));
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetMissingWorkEndCalculationMethod(string customerId, MissingWorkedEndTimeCalculationMehtod calculationMethod)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // The calculation method arrives already typed as the enum, so no parsing is done
                // here, and an undefined numeric value would pass straight through.
                if (_settingsRepository.SetMissingWorkEndCalculationMethod(Convert.ToInt64(customerId), calculationMethod))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetSaveEventLogImages(string customerId)
        {
            NCheckServiceReturnValueBool returnValue = new NCheckServiceReturnValueBool();

            try
            {
                // The flag comes straight from the repository for the parsed customer.
                returnValue.ReturnValue = _settingsRepository.GetSaveEventLogImages(Convert.ToInt64(customerId));
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetSaveEventLogImages(string customerId, bool saveEventLogImages)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // Only a true return marks Ok; a false return leaves Code as constructed.
                if (_settingsRepository.SetSaveEventLogImages(Convert.ToInt64(customerId), saveEventLogImages))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetEventLogImagesTimeout(string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();

            try
            {
                // The timeout is returned as the repository stores it; no unit conversion is done
                // here.
                returnValue.ReturnValue = _settingsRepository.GetEventLogImagesTimeout(Convert.ToInt64(customerId));
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetEventLogImagesTimeout(string customerId, int days)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // The day count is passed without a range check, so zero or negative values reach
                // the repository unchanged.
                if (_settingsRepository.SetEventLogImagesTimeout(Convert.ToInt64(customerId), days))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }


        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetPermittedMinTimeDistanceForInOut(string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();

            try
            {
                // The minimum distance value is returned exactly as the repository reports it for
                // the parsed customer.
                returnValue.ReturnValue = _settingsRepository.GetPermittedMinTimeDistanceForInOut(Convert.ToInt64(customerId));
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SaveProfileImageSize(string customerId, int sizeIndex)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // The size index is passed through unvalidated; whether it maps to a real size
                // depends on the repository.
                if (_settingsRepository.SaveProfileImageSize(Convert.ToInt64(customerId), sizeIndex))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetProfileImageSize(string customerId)
        {
            NCheckServiceReturnValueInt returnValue = new NCheckServiceReturnValueInt();

            try
            {
                // The stored index is returned as an int, not mapped to a size here.
                returnValue.ReturnValue = _settingsRepository.GetProfileImageSize(Convert.ToInt64(customerId));
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool GetUseEmptyAdminPassword(string customerId)
        {
            NCheckServiceReturnValueBool returnValue = new NCheckServiceReturnValueBool();

            try
            {
                // The flag is read per customer; exceptions end in Error.
                returnValue.ReturnValue = _settingsRepository.GetUseEmptyAdminPassword(Convert.ToInt64(customerId));
                returnValue.Code = ReturnCode.Ok;
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue SetUseEmptyAdminPassword(string customerId, bool useEmptyPassword, IdentificationRecord newPassword)
        {
            NCheckServiceReturnValue returnValue = new NCheckServiceReturnValue();

            try
            {
                // The flag and the replacement identification record are handed to the repository
                // together in one call; this layer does not inspect or validate the record.
                if (_settingsRepository.SetUseEmptyAdminPassword(Convert.ToInt64(customerId), useEmptyPassword, newPassword))
                {
                    returnValue.Code = ReturnCode.Ok;
                }
            }
            catch (Exception e)
            {
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogError(NCheckOperationMessages.ExceptionOccurred);
                Module.Utility.Util.NLogger.GetLogger(Module.Utility.Util.ModuleName.Service).LogException(e);

                returnValue.Code = ReturnCode.Error;
            }
            return returnValue;
        }
    }
}
