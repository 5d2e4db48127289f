/*
 * Builds the rows of a user-details report, either for one user or for all users attached to a set
 * of user groups. GetReportData restarts from the first page through LoadDataFromServer, which
 * fetches users from the administrator service and maps each one into a ReportUserDetail.
 * GetRecodeCount and GetTotalPages share recordCount: the count is fetched from the service when
 * first needed and reused after that. A UserId of -1 means all users of the chosen groups, and a
 * UserGroupId of -1 means all groups whose role is Common.
 */
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Drawing.Printing;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;

namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// return user details
    /// </summary>
    class ReportUserDetailHandler : ReportHandler
    {
        /// <summary>
        /// Rows handed to the report. Each load appends to this list, unless the load is asked to
        /// clear it first.
        /// </summary>
        private List<ReportUserDetail> _reportData;

        public List<ReportUserDetail> ReportData
        {
            get { return _reportData; }
            set { _reportData = value; }
        }

        /// <summary>
        /// Total user count cached by GetTotalPages. Zero means not yet fetched, so a real count of
        /// zero is fetched again on every GetRecodeCount call.
        /// </summary>
        private int recordCount;

        /// <summary>
        /// user details detailss
        /// </summary>
        public ReportUserDetailHandler(ReportType reportType, long userid, long userGroupId, int pageSize)
        {
            this.ReportData = new List<ReportUserDetail>();
            this.ReportType = reportType;
            this.UserId = userid;
            this.UserGroupId = userGroupId;
            this.PageSize = pageSize;
            this.CurrentPageIndex = 0;
            this.DataSourceNeme = "DataSetUserDetails";
        }


        /// <summary>
        /// get user details
        /// </summary>
        public override object GetReportData()
        {
             
            // The boolean result is ignored. On failure the returned list is empty or partial,
            // because the load cleared it before the error.
            LoadDataFromServer(true);
            return ReportData;
        }

        public override int GetRecodeCount()
        {
            if (recordCount == 0)
            {
                GetTotalPages();
            }
            return recordCount;
        }

        /// <summary>
        /// Load data from server
        /// </summary>
        public override bool LoadDataFromServer(bool deleteCurrentData = false)
        {
            try
            {
                if (deleteCurrentData)
                {
                    this.ReportData.Clear();
                    this.CurrentPageIndex = 0;
                    this.isAllDataLoaded = false;
                }
                // -1 selects the group query; any other id loads only that user.
                if (this.UserId == -1)
                {
                    
                    List<NCheck.Core.Model.User> users = (List<NCheck.Core.Model.User>)new List<NCheck.Core.Model.User>();
                    // Group ids start as every Common-role group. A specific UserGroupId replaces
                    // them with that single id.
                    List<string> Usergroups = StaticData.UserGroups.Where(x => x.Role == NCheck.Core.Model.UserGroupRole.Common).Select(x => x.UserGroupId.ToString()).ToList();
                    if (this.UserGroupId !=-1)
                    {
                        Usergroups.Clear();
                        Usergroups.Add(UserGroupId.ToString());
                    }

                    // Ids are joined with commas, so 3, 7 and 9 become "3,7,9". With no ids,
                    // Aggregate throws InvalidOperationException, and the catch turns that into a
                    // false return.
                    IList<ActiveUserView> Userlist = ServiceManager.AdministratorService.GetAttachedUsersToUserGroups(Settings.Default.CustomerId.ToString(), Usergroups.Aggregate((i, j) => i + "," + j), -1, -1, "Name", DateTime.MinValue, false, false).ReturnValue;
                    if (Userlist == null || Userlist.Count == 0)
                    {
                        this.isAllDataLoaded = true;
                        return false;
                    }
                    // Each ActiveUserView is added as a User, so the mapping loop below reads only
                    // User members.
                    Userlist.ToList().ForEach(users.Add);
                    foreach (NCheck.Core.Model.User user in users)
                    {
                        ReportUserDetail rud = new ReportUserDetail();
                        rud.Name = user.FirstName+" "+user.LastName;
                        // The "00" format pads to at least two digits: 7 becomes "07" and 123
                        // stays "123".
                        rud.UserId = user.UserId.ToString("00");
                        rud.EmployeeCode = user.StringField1;
                        rud.Status = user.Status.ToString();
                        rud.Email = user.EmailAddress;
                        rud.CreatedDate = user.CreatedDate;
                        this.ReportData.Add(rud);

                    }
                    // The whole list arrives in one call, so each successful load moves the page
                    // index by exactly one.
                    this.CurrentPageIndex += 1;
                    return true;
                }
                else
                {
                   
                    var response = ServiceManager.AdministratorService.GetUser(UserId.ToString(CultureInfo.InvariantCulture));// no use of pagging
                    if (response != null)
                    {
                        ReportUserDetail rud = new ReportUserDetail();
                        rud.Name = response.ReturnValue.FirstName + " " + response.ReturnValue.LastName;
                        rud.UserId = response.ReturnValue.UserId.ToString("00");
                        rud.EmployeeCode = response.ReturnValue.StringField1;
                        rud.Status = response.ReturnValue.Status.ToString();
                        rud.Email = response.ReturnValue.EmailAddress;
                        rud.CreatedDate = response.ReturnValue.CreatedDate;
                        this.ReportData.Add(rud);
                        // A found user still gives false. The flag set to true here is what tells
                        // this result apart from the catch path, which leaves the flag unchanged.
                        isAllDataLoaded =true;
                        return false;
                    }
                    else
                    {
                        this.isAllDataLoaded = true;
                        return false;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any error, including a null ReturnValue, ends here with false. Rows added before
                // the error stay in the list.
                return false;
            }
        }

       /// <summary>
       /// get total page
       /// </summary>
        public override int GetTotalPages()
        {
            try
            {
                // The count covers the groups LoadDataFromServer lists: every UserGroup-role group,
                // or the one UserGroupId given; a single user counts as 1. An error or an empty
                // group list gives 0 pages.
                var deepusergroups = StaticData.UserGroups.Where(x => x.Role == NCheck.Core.Model.UserGroupRole.Common).Select(x => x.UserGroupId.ToString()).ToList();
                if (this.UserGroupId != -1)
                {
                    deepusergroups.Clear();
                    deepusergroups.Add(UserGroupId.ToString());
                }
                // Pages round up: 45 users with PageSize 20 give 2.25, so 3 pages.
                this.recordCount = this.UserId != -1 ? 1 : ServiceManager.AdministratorService.GetAttachedUsersCountToUserGroups(Settings.Default.CustomerId.ToString(), deepusergroups.Aggregate((i, j) => i + "," + j), "False").ReturnValue;
                return (int)Math.Ceiling((double)recordCount / (double)PageSize);
            }
            catch (Exception ex)
            {
                // recordCount keeps its earlier value, so while it is still 0, the next
                // GetRecodeCount call tries the service again.
                return 0;
            }

        }

    }
}
