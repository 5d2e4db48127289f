using System;
using System.Collections.Generic;
using System.ServiceModel;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Core.Model.AdditionalModels;
using Module.Data.Common;
using Module.Utility.Util;
using NCheck.Core.Util;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using Module.ServiceUtil.Service;
using System.Runtime.CompilerServices;
using NCheck.Core.Repository.RepositoryExtensionFactory;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region IAdministratorService Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetMonthlyAttendanceReportForUser(Convert.ToInt64(customerId), 
                    Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId), 
                    endAdjusted, startAjusted, startIndex, count);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetAttendanceReportForUser");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetMonthlyAttendanceReportRowCountForUser(Convert.ToInt64(customerId),
                    Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId),
                    endAdjusted, startAjusted);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetMonthlyAttendanceReportRowCountForUser");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetMonthlyAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetMonthlyAttendanceReportForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetAttendanceReportForAllUsers");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetMonthlyAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetMonthlyAttendanceReportRowCountForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetMonthlyAttendanceReportRowCountForAllUsers");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                NLogger.GetLogger(ModuleName.Cloud).LogInfoMessage(String.Format("GetCustomAttendanceReportForUser  start: {0} end:  {1}", start, end));
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetCustomAttendanceReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId),
                    Convert.ToInt64(userId), Convert.ToInt64(userGroupId), endAdjusted, startAjusted);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetAttendanceReportForUser");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForUser(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetCustomAttendanceReportRowCountForUser(Convert.ToInt64(customerId),
                    Convert.ToInt64(taskId), Convert.ToInt64(userId), Convert.ToInt64(userGroupId),
                    endAdjusted, startAjusted);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetMonthlyAttendanceReportRowCountForUser");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserWorkingDetailsView>> GetCustomAttendanceReportForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<UserWorkingDetailsView>> response = new NCheckServiceReturnValue<IList<UserWorkingDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetCustomAttendanceReportForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetAttendanceReportForAllUsers");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueInt GetCustomAttendanceReportRowCountForAllUsers(string customerId, string userGroupId, string taskId, DateTime start, DateTime end)
        {
            NCheckServiceReturnValueInt response = new NCheckServiceReturnValueInt();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);

                response.ReturnValue = ERRSMWTkIT.GetCustomAttendanceReportRowCountForAllUsers(Convert.ToInt64(customerId), Convert.ToInt64(userGroupId),
                    Convert.ToInt64(taskId), endAdjusted, startAjusted);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetMonthlyAttendanceReportRowCountForAllUsers");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<UserProductivityDetailsView>> GetProductivityReport(string customerId, string taskId, string userId, string userGroupId, DateTime start, DateTime end, int startIndex, int count, long earlyArrivalMax, long lateDepartureMax, bool isFlexibleHour, int averageBy)
        {
            NCheckServiceReturnValue<IList<UserProductivityDetailsView>> response = new NCheckServiceReturnValue<IList<UserProductivityDetailsView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                response.ReturnValue = ERRSMWTkIT.GetProductivityReportForUser(Convert.ToInt64(customerId), Convert.ToInt64(taskId),
                    Convert.ToInt64(userId), Convert.ToInt64(userGroupId), earlyArrivalMax, lateDepartureMax, endAdjusted, startAjusted, isFlexibleHour, startIndex, count, averageBy);

                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetProductivityReport");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ReportAbsenteeView>> GetAbsenteeReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ReportAbsenteeView>> response = new NCheckServiceReturnValue<IList<ReportAbsenteeView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                response.ReturnValue = ERRSMWTkIT.GetAbsenteeReport(Convert.ToInt64(customerId), Convert.ToInt64(userId),
                    Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);
                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetAbsenceReport");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ReportLateCheckoutView>> GetLateCheckoutReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ReportLateCheckoutView>> response = new NCheckServiceReturnValue<IList<ReportLateCheckoutView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                response.ReturnValue = ERRSMWTkIT.GetLateCheckoutReport(Convert.ToInt64(customerId), Convert.ToInt64(userId),
                    Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);
                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetLateCheckoutReport");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<ReportLateCheckinView>> GetLateCheckinReport(string customerId, string userId, string userGroupId, string taskId, DateTime start, DateTime end, int startIndex, int count)
        {
            NCheckServiceReturnValue<IList<ReportLateCheckinView>> response = new NCheckServiceReturnValue<IList<ReportLateCheckinView>>();
            DateTime startAjusted;
            DateTime endAdjusted;
            try
            {
                DateTime dayStartTime = GetDayStartTime(customerId);
                DateTimeUtil.GetAjustedDatesRangeOnDayBegin(start, end, dayStartTime, out endAdjusted, out startAjusted);
                response.ReturnValue = ERRSMWTkIT.GetLateCheckinReport(Convert.ToInt64(customerId), Convert.ToInt64(userId),
                    Convert.ToInt64(userGroupId), Convert.ToInt64(taskId), endAdjusted, startAjusted, startIndex, count);
                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetLateCheckinReport");
                NLogger.GetLogger(ModuleName.Cloud).LogException(ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<InitReply> InitSession(InitRequest request)
        {
            NCheckServiceReturnValue<InitReply> response = new NCheckServiceReturnValue<InitReply>();
            response.ReturnValue = new InitReply();
            response.ReturnValue.SessionId = "0";
            response.ReturnValue.Status = InitReplyStatus.InvalidRequest;
            try
            {
                long customerId = Convert.ToInt64(request.CustomerId);
                Customer customer = sgkS1dwwlf.GetCustomer(customerId);
                if (customer != null)
                {
                    Device device = JZFSdxjWvh.GetDevice(Convert.ToInt64(request.DeviceId));
                    if (device.Status == DeviceStatus.Enabled)
                    {
                        var session = Nr1SWpibGg.GetSessionByClientId(Convert.ToInt64(request.DeviceId));
                        bool sessionStatus = false;
                        long sessionId;
                        if (session == null)
                        {
                            session = new Session();
                            session.CustomerId = Convert.ToInt64(request.CustomerId);
                            session.DeviceId = device.DeviceId;
                            session.StartTime = DateTime.Now;
                            session.TimeStamp = DateTime.Now;
                            if (Nr1SWpibGg.AddSession(session, out sessionId))
                            {
                                session.SessionId = sessionId;
                                sessionStatus = true;
                            }
                        }
                        else
                        {
                            sessionId = session.SessionId;
                            session.StartTime = DateTime.Now;
                            session.TimeStamp = DateTime.Now;
                            if (Nr1SWpibGg.SetActivatedStatus(session.SessionId, true))
                            {
                                sessionStatus = true;
                            }
                        }
                        //update device with connected status                       
                        if (sessionStatus)
                        {
                            JZFSdxjWvh.SetDeviceConnected(Convert.ToInt64(request.DeviceId), true);

                            response.ReturnValue.SessionId = sessionId.ToString();
                            response.ReturnValue.Status = InitReplyStatus.success;
                            response.ReturnValue.HeartBeatInterval = SessionHandler.HeartBeatIntervalInMilliseconds;
                            response.Code = ReturnCode.Success;
                            //add session
                            SessionHandler.AddSession(session);
                        }
                    }
                }
                else
                {
                    response.Code = ReturnCode.LoginFailed;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("InitSession", ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> PerformHeartBeat(StatusRequest request)
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                long sessionId = Convert.ToInt64(request.SessionId);

                Session session = null;
                session = SessionHandler.GetAndRemoveSession(sessionId); //remove session
                if (session != null)
                {
                    session.TimeStamp = DateTime.Now;
                    session.IsActive = true;
                    //update the database with session
                    response.ReturnValue = Nr1SWpibGg.UpdateSession(session, request);
                    response.Code = ReturnCode.Success;
                }
                else
                {
                    response.ReturnValue = new StatusReply();
                    response.Code = ReturnCode.SessionNotAvailable;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("PerformHeartBeat", ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetUserStats()
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                response.ReturnValue = Nr1SWpibGg.GetUserStats();
                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetUserStats", ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetDeviceStats()
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                response.ReturnValue = Nr1SWpibGg.GetDeviceStats();
                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetDeviceStats", ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<StatusReply> GetPeripheralStats()
        {
            NCheckServiceReturnValue<StatusReply> response = new NCheckServiceReturnValue<StatusReply>();
            try
            {
                response.ReturnValue = Nr1SWpibGg.GetPeripheralStats();
                response.Code = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Cloud).LogError("GetPeripheralStats", ex);
                response.Code = ReturnCode.Failure;
            }
            return response;
        }
        #endregion
    }
}
