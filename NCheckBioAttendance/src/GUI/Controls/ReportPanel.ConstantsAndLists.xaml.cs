using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using Microsoft.Win32;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Module.Utility.Shared;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure;
using NCheckBioAttendance.Properties;
using NCheckBioAttendance.Util;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Xceed.Wpf.Toolkit.Primitives;
using Color = MigraDocCore.DocumentObjectModel.Color;
using Size = System.Drawing.Size;

namespace NCheckBioAttendance.GUI.Controls
{
    /// <summary>
    /// Interaction logic for ReportPanel.xaml
    /// </summary>
    public partial class ReportPanel : UserControl, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {
        #region constant

        /// <summary>
        /// Bound through the PageNumber property name, so renaming either the CLR property or this
        /// string breaks XAML bindings that use it.
        /// </summary>
        public static DependencyProperty PageNumberProperty = DependencyProperty.Register("PageNumber", typeof(string), typeof(ReportPanel), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// MigraDoc colours for table borders and alternating row shading, shared as static values
        /// by the PDF table builders.
        /// </summary>
        public static Color TableBorder = new Color(81, 125, 192);
        public static Color TableBlue = new Color(235, 240, 249);
        public static Color TableGray = new Color(242, 242, 242);

        #endregion constant


        #region ComboBox Create

        /// <summary>
        /// Adds only Attendance-role groups to the existing list without clearing it, so calling it
        /// twice duplicates entries.
        /// </summary>
        void CreateAttendanceGroupList(List<UserGroupWithTasks> groupList)
        {
            var grpList = groupList.Where(x => x.Role == UserGroupRole.Common).ToList();
            grpList.ForEach(item => AttendanceGroupList.Add(item));
        }

        void CreateTaskList(List<TaskWithGroups> taskList)
        {
            taskList.ForEach(item => TaskList.Add(item));
        }

        void CreateUserList(List<User> userList)
        {
            userList.ForEach(item => UserList.Add(item));
        }

        /// <summary>
        /// Clears and refills the three combo box sources so a reload never leaves duplicate
        /// entries. Any failure is swallowed, which can leave the lists partly filled.
        /// </summary>
        // Nothing calls CreateComboBoxItems, which fills the lists through data-access adaptors the solution does not have; LoadData (ReportPanel.xaml.cs) fills them through the service: kept out of the build.
#if false
        void CreateComboBoxItems()
        {
            try
            {
                // The null-conditional calls skip clearing when a list is null, but the Add calls
                // below would still throw and fall into the empty catch.
                AttendanceGroupList?.Clear();
                TaskList?.Clear();
                UserList?.Clear();

                // Each adaptor is disposed after its query, so a fresh Instance is taken for every
                // block.
                using (var taskBusinessAdaptor = TaskBusinessAdaptor.Instance)
                {
                    List<TaskWithGroups> taskList = taskBusinessAdaptor.SelectTasksWithGroups();
                    taskList.ForEach(item => TaskList.Add(item));
                }

                using (var userBusinessAdaptor = UserBusinessAdaptor.Instance)
                {
                    List<User> userList = userBusinessAdaptor.SelectListForAdmin();
                    userList.ForEach(item => UserList.Add(item));
                }

                using (var userGroupBusinessAdaptor = UserGroupBusinessAdaptor.Instance)
                {
                    List<UserGroupWithTasks> groupList = userGroupBusinessAdaptor.SelectGroupWithTasksList();
                    // Only groups with the Attendance role are offered; groups with other roles
                    // never appear in the group picker.
                    var grpList = groupList.Where(x => x.Role == UserGroupRole.Common).ToList();
                    grpList.ForEach(item => AttendanceGroupList.Add(item));
                }
            }
            catch (Exception exp)
            {
            }
        }
#endif

        #endregion ComboBox Create
    }
}
