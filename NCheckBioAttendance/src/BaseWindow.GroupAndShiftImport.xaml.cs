using MahApps.Metro.Controls;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Threading.Tasks;
using Module.Utility;
using Module.Utility.Data;
using NCheckBioAttendance.Util;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using System.Globalization;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using Module.Utility.Util;
using Helper = Module.Utility.Shared.Helper;
using Translation = Module.Utility.Resources.Resources;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using Module.Utility.Resources;
using System.Net.NetworkInformation;
using System.Security.Policy;

namespace NCheckBioAttendance
{
    /// <summary>
    /// Interaction logic for BaseWindow.xaml
    /// </summary>
    /// 
    public partial class BaseWindow : MetroWindow
    {
        #region private methods

        /// <summary>
        /// Creates one face template per image file and attaches to the user those the server does
        /// not flag as duplicates. Returns how many records were attached. It returns 0 when
        /// nothing was extracted, when the attach call answers with any code other than Ok or
        /// ProcessExist, or when any exception is caught.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int DetectAndAddImages(User user, List<string> fileNames)
        {
            int count = 0;
            try
            {
                List<IdentificationRecord> idList = new List<IdentificationRecord>();
                // One client serves every file, so the detection settings from ApplyParameters are
                // set once and hold for the whole batch. The device manager is off because images
                // come only from files.
                using (NBiometricClient client = new NBiometricClient { UseDeviceManager = false })
                {
                    ApplyParameters(client);
                    foreach (string str in fileNames)
                    {
                        // Each file gets its own subject. That is why Faces[0] below always refers
                        // to this file's face.
                        using (NSubject subject = new NSubject())
                        {
                            using (NFace face = new NFace())
                            {
                                face.FileName = str;
                                face.CaptureOptions = NBiometricCaptureOptions.None;
                                subject.Faces.Add(face);
                                NBiometricStatus status = client.CreateTemplate(subject);
                                // When a file yields no template, the failure is logged with the
                                // status and path and the loop moves on. One bad photo does not
                                // stop the rest of the batch.
                                if (status == NBiometricStatus.Ok)
                                {
                                    using (var faceTemplate = subject.Faces[0].Objects[0].Template)
                                    {
                                        if (faceTemplate != null)
                                        {
                                            // Only the first record of the template is stored. It
                                            // goes with a thumbnail of the detected face, so the
                                            // server gets both the matching data and a preview
                                            // image.
                                            using (var tempBuffer = faceTemplate.Records[0].Save())
                                            {
                                                var templateByte = tempBuffer.ToArray();
                                                using (var facebuffer = CoreHelper.ResizeImage(face.Image, ImageSize.Small, true))
                                                {
                                                    // The -1 ids mark records that the server has not
                                                    // stored yet.
                                                    idList.Add(new IdentificationRecord(-1, IdentificationType.Face, Helper.GetImgBytes(facebuffer), templateByte, -1)
                                                    {
                                                        UserId = user.UserId,
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    NLogger.GetLogger(ModuleName.ControlPanel).LogError(string.Format("Detecting face image failed- {0}. User {1} [{2}]", status, user.LoginName, str));
                                }
                            }
                        }
                    }
                }

                if (idList.Count > 0)
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Extracted {0} faces. User {1} ",idList.Count, user.LoginName));

                    List<IdentificationRecord> duplicatedImages = new List<IdentificationRecord>();

                    foreach (IdentificationRecord faceImg in idList)
                    {
                        // Only these modalities are checked against the server. Records of other
                        // types go straight to the attach call.
                        if (faceImg.IdType == IdentificationType.Face ||
                            faceImg.IdType == IdentificationType.Palm ||
                            faceImg.IdType == IdentificationType.Palm)
                        {
                            List<IdentificationTypeValuePair> idTypeValueList = new List<IdentificationTypeValuePair>();
                            IdentificationTypeValuePair idTypeValuePairInstance = new IdentificationTypeValuePair()
                            {
                                IdType = faceImg.IdType,
                                IdentificationValue = faceImg.IdentificationValue,
                                ImageValue = faceImg.Image
                            };
                            idTypeValueList.Add(idTypeValuePairInstance);
                            // Each record is checked on its own, with a one-item list. A hit
                            // removes only that image, not the whole batch.
                            NCheckServiceReturnValueBool returnValueBool = ServiceManager.AdministratorService.IsDuplicateModality(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture), StaticData.Device.DeviceCode, user.UserId.ToString(), idTypeValueList, false);
                            // A null reply counts as a duplicate. When the server cannot confirm
                            // that an image is unique, the image is left out.
                            if (returnValueBool == null || returnValueBool.ReturnValue)
                            {
                                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Duplicate face image detected for login name [{0}]. Ignored", user.LoginName));
                                duplicatedImages.Add(faceImg);
                            }
                        }
                    }

                    // Except compares the records themselves. The duplicates were taken from
                    // idList, so exactly those instances are removed.
                    List<IdentificationRecord> validImages = idList.Except(duplicatedImages).ToList();

                    NCheckServiceReturnValue returnValue = ServiceManager.AdministratorService.AttachIdentificationRecordsToUser(user.UserId.ToString(), validImages);
                    // ProcessExist also counts as success, so every non-duplicate image is
                    // reported as added.
                    if (returnValue.Code == ReturnCode.Ok || returnValue.Code == ReturnCode.Ok)
                    {
                        count = validImages.Count;
                    }

                    if (duplicatedImages.Count > 0)
                    {
                        NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Duplicate {0} faces. User {1} ", duplicatedImages.Count, user.LoginName));
                    }
                }
                else
                {
                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Extracted 0 faces. User {1} ", idList.Count, user.LoginName)); ;
                }
            }
            catch (Neurotec.AggregateException ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

            return count;
        }


        /// <summary>
        /// Sets the detection limits from user settings. The minimum inter-ocular distance is fixed
        /// at 70, so faces whose eyes are closer together in the photo are not detected whatever
        /// the settings say.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyParameters(NBiometricClient client)
        {
            client.FacesConfidenceThreshold = Settings.Default.FaceConfidenceThreshold;
            client.FacesMinimalInterOcularDistance = 70;
            client.FacesQualityThreshold = Settings.Default.FaceQualityThreshold;
            client.FacesTemplateSize = (NTemplateSize)Settings.Default.FaceTemplateSize;
            client.BiometricTypes = NBiometricType.Face;
        }

        /// <summary>
        /// Reads one CSV with up to three sections. User groups come first, a line holding only "#"
        /// starts group members, and a line holding only "##" starts location limits. Each marker
        /// is followed by a sub-header line that is skipped. The first line of the file is always
        /// treated as a title.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportUserGroups()
        {
            try
            {
                // This maps the group name to the id the server returned. Locations are attached
                // only to groups created earlier in this same file, so the group section must come
                // before "##".
                Dictionary<string, long> groupList = new Dictionary<string, long>();
                // The loading flag and indicator are set before the file dialog opens. The finally
                // block clears them on every path, including cancel and failure.
                loadingCallback = true;
                SetLoadingUsers(true);

                OpenFileDialog findDialog = new OpenFileDialog
                {
                    Filter = "CSV Files (.csv)|*.csv"
                };
                bool? found = findDialog.ShowDialog();
                bool loadingUserGrp = true;
                bool loadingUserList = false;
                bool loadingLocations = false;

                if (found.HasValue && found.Value)
                {
                    int success = 0;
                    int failed = 0;
                    using (System.IO.StreamReader oSr_Table = new System.IO.StreamReader(findDialog.FileName))
                    {
                        if (!oSr_Table.EndOfStream)
                        {
                            // Skip title row
                            oSr_Table.ReadLine();
                        }
                        while (oSr_Table.EndOfStream == false)
                        {
                            string sLine = oSr_Table.ReadLine();

                            // switching the importing method to user list import method according to the #
                            if (sLine.Trim().Equals("#"))
                            {
                                loadingUserGrp = false;
                                loadingLocations = false;
                                loadingUserList = true;
                                oSr_Table.ReadLine(); // skip sub header
                                continue;
                            }
                            else
                            {
                                if (sLine.Trim().Equals("##"))
                                {
                                    loadingUserGrp = false;
                                    loadingUserList = false;
                                    loadingLocations = true;
                                    oSr_Table.ReadLine(); // skip sub header
                                    continue;
                                }
                            }

                            if (!string.IsNullOrEmpty(sLine.Trim()))
                            {
                                if (loadingUserGrp)
                                {
                                    string[] userGrpRow = sLine.Split(new char[] { ',' });
                                    // Rows with fewer than two columns are skipped and not counted
                                    // as failures. Columns after the second are ignored.
                                    if (userGrpRow.Length >= 2)
                                    {
                                        UserGroup grp = new UserGroup();
                                        grp = new UserGroup();
                                        grp.CreatedDate = DateTime.Now;
                                        grp.CustomerId = Settings.Default.CustomerId;
                                        grp.Name = userGrpRow[0];
                                        grp.Description = userGrpRow[1];
                                        grp.ModifiedDate = DateTime.Now;
                                        grp.Role = UserGroupRole.Common;
                                        grp.SystemId = "-1";
                                        grp.UserGroupId = -1L;
                                        if (!string.IsNullOrEmpty(grp.Name) && !string.IsNullOrEmpty(grp.Description))
                                        {
                                            NCheckServiceReturnValueLong long1 = NCheck.Infastructure.Util.ServiceManager.AdministratorService.PutUserGroup("-1", grp);
                                            if (long1.Code == ReturnCode.Ok)
                                            {
                                                // Dictionary.Add throws if the same name comes twice
                                                // in the file. The outer catch then ends the whole
                                                // import and reports OperationFailed.
                                                groupList.Add(grp.Name, long1.ReturnValue);
                                                success++;
                                            }
                                            else
                                            {
                                                // Server rejections and rows with an empty name or
                                                // description both count as failed. The message then
                                                // adds the note that similar groups were ignored.
                                                failed++;
                                            }
                                        }
                                        else
                                        {
                                            failed++;
                                        }
                                    }
                                }
                                else
                                {
                                    if (loadingLocations)
                                    {
                                        try
                                        {
                                            // set aside the address string since it could contain commas and split mess it up
                                            // the space containing strings should be enclosed in " "
                                            var outputs = Regex.Matches(sLine, "\"([^\"]*)\"").Cast<Match>().Select(x => x.Value).FirstOrDefault();

                                            if (outputs != null)
                                            {
                                                // The quoted text is replaced by a placeholder so
                                                // the column count stays right. For example, Team,"1
                                                // Main St, City",6.9,79.8,Office becomes five
                                                // columns, and the address keeps its comma.
                                                sLine = sLine.Replace(outputs, "address");
                                                outputs = outputs.Replace("\\", "");
                                                outputs = outputs.Replace("\"", "");
                                            }

                                            // Location columns are: group name, address, latitude,
                                            // longitude, description, then an optional restricted
                                            // radius and an optional bypass flag.
                                            string[] locationRow = sLine.Split(new char[] { ',' });
                                            if (locationRow.Length >= 2)
                                            {
                                                var name = locationRow[0];
                                                // A row needs at least five columns. Shorter rows
                                                // are dropped without a log entry.
                                                if (locationRow.Length > 4)
                                                {
                                                    // fill it only if it contains all data
                                                    GeoLocation location = new GeoLocation();

                                                    location.Address = outputs ?? locationRow[1];
                                                    float lat = 0.0f;
                                                    // Values that fail to parse stay at 0 or false and
                                                    // do not reject the row. Latitude and longitude are
                                                    // parsed with the invariant culture.
                                                    float.TryParse(locationRow[2], NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
                                                    location.Lat = lat;
                                                    float lon = 0.0f;
                                                    float.TryParse(locationRow[3], NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
                                                    location.Lon = lon;
                                                    location.Description = locationRow[4];
                                                    if (locationRow.Length > 5)
                                                    {
                                                        int restrictedRadi = 0;
                                                        int.TryParse(locationRow[5], out restrictedRadi);
                                                        location.RestrictedRadius = restrictedRadi;
                                                    }
                                                    if (locationRow.Length > 6)
                                                    {
                                                        bool allowBypass = false;
                                                        bool.TryParse(locationRow[6], out allowBypass);
                                                        location.AllowBypass = allowBypass;
                                                    }

                                                    // Locations for group names that were not created in
                                                    // this file are ignored.
                                                    if (groupList.ContainsKey(name))
                                                    {
                                                        NCheck.Infastructure.Util.ServiceManager.AdministratorService.AttachLocationRestrictionsFromHistory(Settings.Default.CustomerId, groupList[name], -1L, new List<GeoLocation> { location });
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                                        }
                                    }
                                    else
                                    {
                                        if (loadingUserList)
                                        {
                                            string[] membersRow = sLine.Split(new char[] { ',' });
                                            if (membersRow.Length >= 2)
                                            {
                                                string usergrp = membersRow[0];
                                                string values = string.Empty;
                                                // The other columns are joined back with a leading
                                                // comma. For example, Team,alice,bob sends
                                                // ",alice,bob" for group Team.
                                                for (int j = 1; j < membersRow.Length; j++)
                                                {
                                                    values += string.Format(",{0}", membersRow[j]);
                                                }
                                                NCheckServiceReturnValue long1 = ServiceManager.AdministratorService.AttachUsersToUserGroupByName(usergrp, values);
                                                // Member failures are only logged. They do not
                                                // change the success and failed counts shown to the
                                                // user.
                                                if (long1 == null || long1.Code != ReturnCode.Ok)
                                                {
                                                    NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(string.Format("Import users{0} to usergroup{1} from csv had an issue", values.ToString(), usergrp));
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The summary counts only the group section.
                    var msg = string.Format(Translation.UserGrpImportMsg, success, failed);
                    if (failed > 0)
                    {
                        msg += Translation.SimillarUserGrpsIgnored;
                    }
                    OnImportCsvEnded(msg, false, true, false);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                OnImportCsvEnded(Translation.OperationFailed, false, true, false);
            }
            finally
            {
                loadingCallback = false;
                SetLoadingUsers(false);
            }
        }

        /// <summary>
        /// Import Shift list from csv
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _shiftControl_RequestShiftImport()
        {
            try
            {
                // do the import
                bool sucess = true;
                string message = Translation.SuccessfullyUpdated;

                loadingCallback = true;
                SetLoadingUsers(true);

                var openDialog = new OpenFileDialog
                {
                    Filter = "CSV Files (.csv)|*.csv"
                };

                bool? show = openDialog.ShowDialog();
                if (show.HasValue && show.Value)
                {
                    string fileName = openDialog.FileName;
                    List<NCheck.Core.Model.Task> taskList = new List<NCheck.Core.Model.Task>();
                    using (System.IO.StreamReader oSr_Table = new System.IO.StreamReader(fileName))
                    {
                        if (!oSr_Table.EndOfStream)
                        {
                            // Skip title row
                            oSr_Table.ReadLine();
                        }
                        while (oSr_Table.EndOfStream == false)
                        {
                            string sLine = oSr_Table.ReadLine();
                            if (sLine.Trim().Equals("#"))
                            {
                                break;
                            }

                            if (!string.IsNullOrEmpty(sLine.Trim()))
                            {
                                // AddTask returns false only when a row is too short. Rows that
                                // fail its range checks are logged and left out, and the import
                                // goes on.
                                if (!AddTask(sLine, ref taskList))
                                {
                                    message = Translation.ReadingShiftFailed;
                                    sucess = false;
                                    break;
                                }
                            }
                        }
                    }

                    // If no row passed validation, nothing is sent and the read-failure message is
                    // shown.
                    if (taskList == null || taskList.Count == 0)
                    {
                        message = Translation.ReadingShiftFailed;
                        sucess = false;
                    }

                    if (sucess)
                    {
                        foreach (NCheck.Core.Model.Task task in taskList)
                        {
                            NCheckServiceReturnValueLong long1 = ServiceManager.AdministratorService.PutTask(Settings.Default.CustomerId.ToString(), "-1", task);
                            if (long1.Code != ReturnCode.Ok)
                            {
                                // A return value of -2 marks a duplicate shift. The loop goes on
                                // with the next shift and keeps the duplicate message. Any other
                                // failure stops the remaining saves.
                                if(long1.ReturnValue == -2L) 
                                {
                                    message = Translation.DuplicateShift;
                                }
                                else
                                {
                                    message = Translation.OperationFailed;
                                    break;
                                }
                            }
                        }
                    }

                    OnImportCsvEnded(message, false, false, true);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                OnImportCsvEnded(Translation.OperationFailed, false, false, true);
            }
            finally
            {
                loadingCallback = false;
                SetLoadingUsers(false);
            }
        }

        /// <summary>
        /// Splits a line such as "Shift A, Group1, 1,2,3" into the key "Shift A", the group
        /// "Group1" and the day list "1,2,3". Each split is limited to two parts so the commas in
        /// the day list survive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AssignShiftUserGroupsFromCsv(string line, ref Dictionary<string, Dictionary<string, string>> taskList)
        {
            string[] splitted = line.Split(new char[] { ',' }, 2);
            if (splitted.Length < 2)
                return false;

            string[] valSplitted = splitted[1].Trim().Split(new char[] { ',' }, 2);
            string val = valSplitted[1].Trim();

            if (IsValidSequence(val))
            {

                if (!taskList.ContainsKey(splitted[0]))
                {
                    // An inner map is created the first time a key is seen. Adding the same group
                    // twice under one key throws from Dictionary.Add.
                    taskList[splitted[0]] = new Dictionary<string, string>();
                }
                taskList[splitted[0]].Add(valSplitted[0].Trim(), val);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts a comma-separated list of day numbers from 0 to 6. A non-numeric or empty item
        /// throws inside, is logged, and the method returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsValidSequence(string shedule)
        {
            try
            {
                string[] split = shedule.Split(new char[] { ',' });

                foreach (string str in split)
                {
                    int day = int.Parse(str);
                    if (day < 0 || day > 6)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }

            NLogger.GetLogger(ModuleName.ControlPanel).LogError("Shift import - Invalid attendance plan sequence. Valid range [0-6]");
            return false;
        }

        /// <summary>
        /// Builds one shift from a row of at least 17 columns. All 17 must be present even when the
        /// optional parts are turned off. Columns are: description, start, end, work time, then
        /// restricted-in flag, start and end, then restricted-out flag, start and end, then OT
        /// flag, start and end, then two flag/value pairs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddTask(string line, ref List<NCheck.Core.Model.Task> taskList)
        {
            string[] splits = line.Split(new char[] { ',' });
            if (splits.Length < 17)
                return false;

            var now = DateTime.Now;
            NCheck.Core.Model.Task task = new NCheck.Core.Model.Task();
            task.Description = splits[0];
            task.CreatedDate = now;
            task.ModifiedDate = now;
            task.StartTimeSeconds = LoadTimePart(splits[1]);
            // End times are stored as a span from the start. GetSpanBreakByDay receives both times
            // in seconds, so a span can cross midnight.
            task.SpanTimeSeconds = DateTimeUtil.GetSpanBreakByDay(task.StartTimeSeconds, LoadTimePart(splits[2]));
            task.WorkTmeInSeconds = LoadHoursWithoutAmPm(splits[3]);

            // bool.Parse accepts only true or false, in any case. Anything else throws, and the
            // caller's catch reports OperationFailed for the whole import.
            task.RestrictedIn = bool.Parse(splits[4]);
            if (task.RestrictedIn)
            {
                task.RestrictedInStartInSeconds = LoadTimePart(splits[5]);
                task.RestrictedInEndInSeconds = DateTimeUtil.GetSpanBreakByDay(task.RestrictedInStartInSeconds, LoadTimePart(splits[6]));
                // The restricted-out flag is read only when restricted-in is on. Likewise the OT
                // flag below is read only when restricted-out is on, so turning off an earlier
                // flag also turns off the later ones.
                task.RestrictedOut = bool.Parse(splits[7]);
            }
            else
            {
                task.RestrictedIn = false;
                task.RestrictedInStartInSeconds = 0L;
                task.RestrictedInEndInSeconds = 0L;
            }

            if (task.RestrictedOut)
            {
                task.RestrictedOutStartInSeconds = LoadTimePart(splits[8]);
                task.RestrictedOutEndInSeconds = DateTimeUtil.GetSpanBreakByDay(task.RestrictedOutStartInSeconds, LoadTimePart(splits[9]));
                task.EnableOT = bool.Parse(splits[10]);
            }
            else
            {
                task.RestrictedOut = false;
                task.RestrictedOutStartInSeconds = 0L;
                task.RestrictedOutEndInSeconds = 0L;
            }

            if (task.EnableOT)
            {
                task.OTStartInSeconds = LoadTimePart(splits[11]);
                task.OTEndInSeconds = DateTimeUtil.GetSpanBreakByDay(task.OTStartInSeconds, LoadTimePart(splits[12]));
            }
            else
            {
                task.EnableOT = false;
                task.OTStartInSeconds = 0L;
                task.OTEndInSeconds = 0L;
            }

            // LongField1 and LongField2 are taken from their columns only when the flag in front
            // of them is true. Otherwise they are 0.
            if (bool.Parse(splits[13]))
            {
                task.LongField1 = long.Parse(splits[14]);
            }
            else
            {
                task.LongField1 = 0L;
            }

            if (bool.Parse(splits[15]))
            {
                task.LongField2 = long.Parse(splits[16]);
            }
            else
            {
                task.LongField2 = 0L;
            }

            // Span and work time must each be more than 0 and less than 86400 seconds, which is
            // one day. A time that failed to parse gives 0, so the row is rejected here.
            if (!string.IsNullOrEmpty(task.Description)
                && task.SpanTimeSeconds > 0L && task.SpanTimeSeconds < 86400L
                && task.WorkTmeInSeconds > 0L && task.WorkTmeInSeconds < 86400L)
            {
                taskList.Add(task);
            }
            else
            {
                if (string.IsNullOrEmpty(task.Description))
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Shift import failed. Empty description");
                else if (task.SpanTimeSeconds <= 0L || task.SpanTimeSeconds >= 86400L)
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Shift import failed. Invalid span time");
                else if (task.WorkTmeInSeconds <= 0L || task.WorkTmeInSeconds >= 86400L)
                    NLogger.GetLogger(ModuleName.ControlPanel).LogError("Shift import failed. invalid worktime");
            }
            return true;
        }

        /// <summary>
        /// Converts "h:mm:ss AM" or "h:mm:ss PM" to seconds after midnight. 12 is first made 0, so
        /// 12:00:00 AM gives 0 and 12:30:00 PM gives 45000. 01:30:00 PM gives 13*3600+1800 = 48600.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private long LoadTimePart(string timeStr)
        {
            try
            {
                string[] timeParts = timeStr.Trim().Split(new char[] { ' ' });
                // Exactly one space must separate the time from AM or PM. Any other shape gives 0
                // and is not logged.
                if (timeParts != null && timeParts.Length == 2)
                {
                    int hour = 0;
                    int minute = 0;
                    int seconds = 0;
                    string[] timeStrs = timeParts[0].Split(new char[] { ':' });
                    hour = int.Parse(timeStrs[0]);
                    minute = int.Parse(timeStrs[1]);
                    seconds = int.Parse(timeStrs[2]);

                    if (hour == 12)
                    {
                        hour = 0;
                    }
                    // Any suffix other than PM is read as AM.
                    if (timeParts[1].Equals("PM", StringComparison.InvariantCultureIgnoreCase))
                    {
                        hour += 12;
                    }
                    TimeSpan span = new TimeSpan(hour, minute, seconds);
                    return (long)span.TotalSeconds;
                }

            }
            catch (Exception)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogError("Shift import failed. invalid time format");
            }

            return 0l;
        }

        /// <summary>
        /// Reads a duration as "h:mm:ss" with no AM or PM. For example, "08:30:00" gives 30600. Bad
        /// input throws here, and the import's catch handles it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private long LoadHoursWithoutAmPm(string timeStr)
        {
            int hour = 0;
            int minute = 0;
            int seconds = 0;
            string[] timeStrs = timeStr.Trim().Split(new char[] { ':' });
            hour = int.Parse(timeStrs[0]);
            minute = int.Parse(timeStrs[1]);
            seconds = int.Parse(timeStrs[2]);
            TimeSpan span = new TimeSpan(hour, minute, seconds);
            return (long)span.TotalSeconds;
        }

        /// <summary>
        /// The password is encoded before it is stored. The record id is set to the user id.
        /// Returns false on any server code other than Ok or on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Savepassword(User employee, string password)
        {
            try
            {
                var identificationRecords = new List<IdentificationRecord>
                {
                    new IdentificationRecord
                    {
                        Id = employee.UserId,
                        UserId = employee.UserId,
                        IdType = IdentificationType.Password,
                        IdentificationValue = System.Text.Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(password))
                    }
                };
                return
                    NCheck.Infastructure.Util.ServiceManager.AdministratorService.AttachIdentificationRecordsToUser(
                                employee.UserId.ToString(),
                                identificationRecords.ToList()).Code == ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// The flags are not used. Every import path ends with the same information message box.
        /// </summary>
        // Repeat of OnImportCsvEnded in BaseWindow.AboutAndAdminLogin (dispatcher-safe, refreshes the tabs): kept out of the build.
#if false
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnImportCsvEnded(string str, bool isUser, bool isGroup, bool isShift)
        {           
            MessageBox.Show(str, ApplicationConstants.ProductName,MessageBoxButton.OK,MessageBoxImage.Information);
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConnectionInformation()
        {
            ExecutionMode execMode;
            // If the setting does not parse, TryParse leaves the enum's default value, so the
            // non-SaaS text is shown.
            Enum.TryParse<ExecutionMode>(Settings.Default.ApplicationMode, out execMode);

            if (execMode == ExecutionMode.Networked)
            {
                ViewModel.ConnectionInfoString = string.Format("Standalone Server: {0}", Settings.Default.ServerIpAddress);
            }
            else
            {
                ViewModel.ConnectionInfoString = string.Format("Server: {0} Port: {1}", Settings.Default.ServerIpAddress, Settings.Default.ServerPortHttps);
            }            
        }

        /// <summary>
        /// Connection parameters changed. reconnect to the server
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reconnect()
        {
            ExecutionMode execMode = ExecutionMode.Standalone;
            Enum.TryParse<ExecutionMode>(Settings.Default.ApplicationMode, out execMode);

            int port = Settings.Default.ServerPortHttps;

            NCheck.Infastructure.Util.ServiceManager.InitializeServices(Settings.Default.ServerIpAddress, port, execMode);
            UpdateConnectionInformation();
        }

        #region main menu clicks

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                string filePath = AppDomain.CurrentDomain.BaseDirectory;
                filePath = Path.Combine(filePath, "Documentation");
                filePath = Path.Combine(filePath, "NCheckUserManual.pdf");
                startInfo.FileName = filePath;
                // The PDF opens with the program the shell links to it. A missing file or a
                // missing viewer is only logged.
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
        }

        /// <summary>
        /// Returns true only if the manual exists at Documentation/NCheckUserManual.pdf under the
        /// application folder. Any error counts as not available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HelpAvailable()
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                string filePath = AppDomain.CurrentDomain.BaseDirectory;
                filePath = Path.Combine(filePath, "Documentation");
                filePath = Path.Combine(filePath, "NCheckUserManual.pdf");
                if (File.Exists(filePath))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Admin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("start - Admin login");
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(sender.ToString());
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage(e.ToString());
                NLogger.GetLogger(ModuleName.ControlPanel).LogInfoMessage("end - Admin login");
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            // The login starts even if the logging above throws.
            AdminLogin();
        }

        #endregion       

        #endregion
    }
}
