/*
 * Keeps the online status of listed users in step with the server and imports users from a CSV
 * file. UpdateAccordingToEventLog starts a background poll. UpdateUserCallback fetches status rows
 * from the offline or administrator service, passing the stored time _lastUserStatusUpdatedTime.
 * OnUpdateUserEnded applies those rows to ViewModel.UserList on the UI thread and advances that
 * stored time. ImportUsers reads a user section that creates or updates each user with photo,
 * barcode, RFID, password and face images. It then reads an optional section after a '#' line that
 * attaches location restrictions to users imported earlier in the same file. The flags
 * updatingCallback and _exportInProgress are checked on entry to skip a new run while one is
 * marked in progress.
 */
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Module.Utility.Data;
using Module.Utility.Resources;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Util;
using NCheck.Infastructure.Util;
using Neurotec.Images;
using Neurotec.IO;
using NCheckBioAttendance.GUI.Controls;
using NCheckBioAttendance.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Media;
using System.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.RightsManagement;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NCheckBioAttendance
{
    /// <summary>
    /// Interaction logic for BaseWindow.xaml
    /// </summary>
    public partial class BaseWindow : MetroWindow
    {
        #region BiometricFunctions

        /// <summary>
        /// Starts a status poll only when the server reports a time newer than the last applied
        /// status time, and only after users have been loaded at least once; _lastUserLoadedTime
        /// still at DateTime.MinValue means never. Example: with a stored time of 09:00:00, a
        /// server time of 09:00:00 returns at once, while 09:00:02 starts a poll.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateAccordingToEventLog(DateTime serverUpdatedTime)
        {
            if (serverUpdatedTime <= _lastUserStatusUpdatedTime || _lastUserLoadedTime == DateTime.MinValue) return;
            // updatingCallback is raised inside UpdateUserCallback, not here, so this check only
            // skips calls that arrive after a poll has already begun running.
            if (updatingCallback) return;
            // The task is not awaited, so any failure shows up only in the log written by
            // UpdateUserCallback.
            System.Threading.Tasks.Task.Factory.StartNew(UpdateUserCallback);
        }

        /// <summary>
        /// Runs on the thread-pool task and hands a non-empty result list to OnUpdateUserEnded. Any
        /// exception is logged under ControlPanel and swallowed; this includes a failed service
        /// call and a null response, since reading ReturnValue on null throws. The finally block
        /// always clears updatingCallback so later polls can start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateUserCallback()
        {
            try
            {
                updatingCallback = true;
                IList<ActiveUserView> userList = null;
                // Offline mode always passes the group argument "5". Online mode passes the device
                // user group id when one is set and falls back to the same "5" otherwise. Both
                // pass the current _lastUserStatusUpdatedTime, the value OnUpdateUserEnded
                // advances.
                if (_offlineMode)
                {
                    userList = ServiceManager.OfflineService.GetUsersOnlineStatus(Properties.Settings.Default.CustomerId.ToString(),
                          @"5",
                             -1,
                             -1,
                             "TimeStamp",
                             _lastUserStatusUpdatedTime,
                             false,
                             false).ReturnValue;
                }
                else
                {
                    userList = ServiceManager.AdministratorService.GetUsersOnlineStatus(Properties.Settings.Default.CustomerId.ToString(),
                               Util.StaticData.DeviceUserGroup != null ? Util.StaticData.DeviceUserGroup.UserGroupId.ToString() : @"5",
                                  -1,
                                  -1,
                                  "TimeStamp",
                                  _lastUserStatusUpdatedTime,
                                  false,
                                  false).ReturnValue;
                }

                // A null or empty list skips OnUpdateUserEnded, so the stored status time stays
                // where it was and the next poll passes the same value.
                if (userList != null && userList.Count > 0)
                {
                    OnUpdateUserEnded(userList);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
            }
            finally
            {
                updatingCallback = false;
            }
        }

        /// <summary>
        /// Applies one status batch and advances the stored status time. When called from the
        /// polling task, CheckAccess is false, so the method re-invokes itself synchronously
        /// through the Dispatcher with the same list. Every read and write of ViewModel.UserList
        /// and the console therefore happens on the UI thread, and the polling task waits until it
        /// finishes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUpdateUserEnded(IList<ActiveUserView> userList)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action<IList<ActiveUserView>>(OnUpdateUserEnded), userList);
                return;
            }
            // Returning here leaves _lastUserStatusUpdatedTime untouched, so the next poll passes
            // the same time again.
            if (ViewModel == null) return;
            // Rows whose UserId has no match in UserList change nothing on screen, but they still
            // count toward the new stored time below. RefreshTimeSheet sits inside the loop, so it
            // runs once per row rather than once per batch.
            foreach (var logEvent in userList)
            {
                var user = ViewModel.UserList.FirstOrDefault(u => u.UserId == logEvent.UserId);
                if (user != null)
                {
                    user.IsOnline = logEvent.IsOnline;
                    user.LastLogTime = logEvent.LastLogTime;
                }
                if (_console != null) _console.RefreshTimeSheet();
            }
            // The newest ModifiedDate in the batch becomes the stored time. If it equals the
            // current value, the stored time is pushed one second ahead so the next poll passes a
            // later time. Example: stored 10:00:00 and newest row 10:00:00 gives 10:00:01, while a
            // newest row of 10:00:05 gives 10:00:05.
            var orderedUserList = userList.OrderByDescending(r => r.ModifiedDate);
            var lastUser = orderedUserList.FirstOrDefault();
            if (lastUser != null)
            {
                if (_lastUserStatusUpdatedTime == lastUser.ModifiedDate)
                {
                    _lastUserStatusUpdatedTime = _lastUserStatusUpdatedTime.AddSeconds(1);
                }
                else
                {
                    _lastUserStatusUpdatedTime = lastUser.ModifiedDate;
                }
            }
        }

        /// <summary>
        /// Runs a whole CSV import and always ends in the finally block below. _exportInProgress is
        /// tested and then set before anything else, so a call made while an import is running
        /// returns at once without touching the loading state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportUsers()
        {
            if (_exportInProgress) return;
            _exportInProgress = true;

            _exportLogName = String.Format("ClientUserImport{0}", DateTime.Now.ToShortDateString());
            try
            {
                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(String.Format("------------Starting user import------------------"));

                // isFirstLine stays true through the user section. The '#' line turns it off and
                // turns on isPostCoordinate for every later line, so the user section must come
                // first and the loop never returns to it.
                var isFirstLine = true;
                var isPostCoordinate = false;
                // dictUsers maps login name to user id for each user created or updated
                // successfully in this file, and the location section can only target those names.
                // The two id lists record which users already had their old restrictions removed
                // during this run, so that clearing happens once per user rather than once per
                // location line.
                var dictUsers = new Dictionary<string, long>();
                var restrictLocationIdList = new List<long>();
                var restrictPostIdList = new List<long>();

                // Both loading markers are raised before the dialog opens. The finally block
                // lowers them again, including when the dialog is cancelled or an exception
                // escapes.
                loadingCallback = true;
                SetLoadingUsers(true);

                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "CSV Files (.csv)|*.csv";

                // The dialog is shown through the Dispatcher so it runs on the UI thread, owned by
                // this window. ShowDialog returns a nullable bool, and only true, meaning a file
                // was chosen, starts reading. On cancel, nothing is reported through
                // OnImportCsvEnded.
                if (Dispatcher.Invoke(() => openFileDialog.ShowDialog(this)) == true)
                {
                    // Counters for the final summary. allusercount counts rows that have first,
                    // last and login names, and allExist counts rows whose first PutUser call hit
                    // a duplicate. The counters starting with old track outcomes for existing
                    // users; the others track new users.
                    int allusercount = 0, allExist = 0, skippedUsers = 0, neweEnrollFail = 0, neweEnrollPerfect = 0, oldEnrollFail = 0, oldEnrollPerfect = 0, oldSkippedUsers = 0;
                    using (StreamReader sr = new StreamReader(openFileDialog.FileName))
                    {
                        /* 
                         * First Name, 0
                         * Last Name, 1
                         * Login Name, 2
                         * String field 1, 3
                         * Email address,4
                         * Creation date, 5
                         * Password,6
                         * Barcode, 7
                         * RFID , 8
                         * Picture path, 9
                         * FacePictureFolder, 10
                         * */
                        //remove _header
                        if (!sr.EndOfStream)
                            sr.ReadLine();
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            // A line holding only '#', with surrounding spaces ignored, separates
                            // the user section from the location section.
                            if (line.Trim().Equals("#"))
                            {
                                isFirstLine = false;
                                isPostCoordinate = true;
                            }
                            if (isFirstLine)
                            {
                                var lineSplit = line.Split(',');
                                // A row with fewer than five comma-separated fields leaves the
                                // whole read loop, not just this row. The summary is still
                                // reported for the rows read so far, and any location section
                                // after this row is never read.
                                if (lineSplit.Length < 5) break;//min we need
                                var user = new User();

                                // These defaults apply before the CSV fields are copied;
                                // CreatedDate is overwritten below once the optional creation date
                                // is parsed.
                                user.CustomerId = Properties.Settings.Default.CustomerId;
                                user.Status = UserStatus.Active;
                                user.CreatedDate = DateTime.Now;

                                user.FirstName = lineSplit[0];//0
                                user.LastName = lineSplit[1];//1
                                user.LoginName = lineSplit[2];//2
                                user.StringField1 = lineSplit[3];//3
                                user.EmailAddress = lineSplit[4];//4
                                // A missing sixth field keeps the current time. If the field is
                                // present but cannot be parsed, TryParse sets creationDate to
                                // DateTime.MinValue, and the next line replaces that with the
                                // current time; a value such as 'n/a' therefore yields now rather
                                // than year 1. The created and modified dates both take the
                                // result.
                                var creationDate = DateTime.Now;
                                if (lineSplit.Length > 5) DateTime.TryParse(lineSplit[5], out creationDate);
                                if (creationDate == DateTime.MinValue) creationDate = DateTime.Now;
                                user.CreatedDate = creationDate;
                                user.ModifiedDate = creationDate;
                                // An empty or missing password column marks the user with
                                // DisablePassword. A non-empty password is stored later through
                                // Savepassword, once the user id is known.
                                var _password = String.Empty;
                                if (lineSplit.Length > 6) _password = lineSplit[6];
                                if (string.IsNullOrEmpty(_password))
                                {
                                    //user password access disabled
                                    user.DisablePassword = true;
                                }
                                // Optional columns past the fifth default to empty strings, so a
                                // five-field row imports a user with no photo, barcode, RFID or
                                // face images.
                                var barcode = String.Empty;
                                if (lineSplit.Length > 7) barcode = lineSplit[7];
                                var rfid = String.Empty;
                                if (lineSplit.Length > 8) rfid = lineSplit[8];
                                var imagePath = String.Empty;
                                if (lineSplit.Length > 9) imagePath = lineSplit[9];
                                var faceImageFolder = String.Empty;
                                if (lineSplit.Length > 10) faceImageFolder = lineSplit[10];
                                var imageAdded = false;
                                byte[] UserPhoto = null;

                                // The picture is loaded from the given path and re-encoded as
                                // JPEG. The buffer is then copied into a byte array of exactly
                                // LongSize bytes through a MemoryStream that wraps that array. A
                                // load or encode failure is logged and leaves UserPhoto null; the
                                // row still carries on with the import.
                                if (!String.IsNullOrEmpty(imagePath))
                                {
                                    try
                                    {
                                        using (NImage image = NImage.FromFile(imagePath))
                                        {
                                            var buffer = image.Save(NImageFormat.Jpeg);

                                            if (buffer != null)
                                            {
                                                UserPhoto = new byte[buffer.LongSize];
                                                MemoryStream ms = new MemoryStream(UserPhoto);
                                                buffer.WriteTo(ms);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                            String.Format("Import user photo failed: login name [{0}] path [{1}]", user.LoginName, imagePath));
                                    }

                                    user.Photo = UserPhoto;
                                    imageAdded = true;
                                }

                                var isExist = false;
                                // A row missing its first, last or login name is logged and
                                // otherwise ignored. It is not counted in any total of the
                                // summary.
                                if (!String.IsNullOrEmpty(user.FirstName) && !String.IsNullOrEmpty(user.LastName) && !String.IsNullOrEmpty(user.LoginName))
                                {
                                    allusercount++;
                                    NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                           String.Format("Tyring to Import user: login name [{0}]", user.LoginName));
                                    // The user is first tried as a new user with id "-1". A
                                    // DuplicateRecord answer switches to update mode: the existing
                                    // user is looked up by login name and its id copied in. Its
                                    // stored photo is kept when the row gave no picture path, and
                                    // PutUser is called again with the real id. Example: a row for
                                    // an existing login with an empty picture column updates names
                                    // and email but keeps the old photo.
                                    var result = ServiceManager.AdministratorService.PutUser(@"-1", user);

                                    if (result.Code == ReturnCode.DuplicateRecord)
                                    {
                                        allExist++;
                                        NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(String.Format("Login name already exist: [{0}]. Tyring to update", user.LoginName));
                                        var usrRslt = ServiceManager.AdministratorService.GetUserByUserName(user.LoginName, "-1", "False");
                                        // If the lookup fails, isExist stays false and result
                                        // keeps the DuplicateRecord code. The row is then
                                        // counted as a skipped new user, even though allExist has
                                        // already been incremented.
                                        if (usrRslt != null && usrRslt.Code == ReturnCode.Ok && usrRslt.ReturnValue != null)
                                        {
                                            isExist = true;
                                            user.UserId = usrRslt.ReturnValue.UserId;
                                            if (imageAdded == false)
                                            {
                                                user.Photo = usrRslt.ReturnValue.Photo;
                                            }
                                            result = ServiceManager.AdministratorService.PutUser(user.UserId.ToString(), user);
                                        }
                                    }
                                    // From here on, isExist tells an update apart from a new user,
                                    // both for the counters and for the log text.
                                    if (result.Code == ReturnCode.Ok)
                                    {
                                        if (isExist)
                                        {
                                            oldEnrollPerfect++;
                                            NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                          String.Format("Updated user with login name: [{0}]", user.LoginName));
                                        }
                                        else
                                        {
                                            neweEnrollPerfect++;
                                            NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                              String.Format("Imported user with login name: [{0}]", user.LoginName));
                                        }
                                        // result.ReturnValue carries the user id for both the
                                        // create and the update path. It is stored in dictUsers so
                                        // the location section can find this user by login name.
                                        user.UserId = result.ReturnValue;
                                        dictUsers[user.LoginName] = result.ReturnValue;

                                        //Assign data
                                        var idts = new List<IdentificationRecord>();

                                        //check barcode
                                        if (!String.IsNullOrEmpty(barcode.Trim()))
                                        {
                                            // The barcode is trimmed, passed through
                                            // Helper.GetEncodedPassword and UTF-8 encoded, and
                                            // that same form is used for the uniqueness check and
                                            // the stored IdentificationValue. A null response or
                                            // any code other than Ok is treated as a duplicate: it
                                            // is logged and the barcode is not attached, while the
                                            // rest of the row still imports.
                                            var iU = ServiceManager.AdministratorService.IsUniqueBarcode(
                                                Properties.Settings.Default.CustomerId.ToString(), user.UserId.ToString(), Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(barcode.Trim())));
                                            if (iU == null || iU.Code != ReturnCode.Ok)
                                                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                                String.Format("Duplicate barcode:[{0}] for login name [{1}]", barcode.Trim(), user.LoginName));
                                            else
                                                idts.Add(new IdentificationRecord() { Id = -1, UserId = user.UserId, IdType = IdentificationType.Barcode, IdentificationValue = Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(barcode.Trim())) });
                                        }
                                        else if (isExist)
                                        {
                                            // Reached only for an existing user whose barcode
                                            // column is empty. The barcode identification type is
                                            // detached, so a barcode removed from the file is also
                                            // removed from the user. For a new user, an empty
                                            // column simply adds nothing.
                                            ServiceManager.AdministratorService.DetachIdentificationTypeFromUser(user.UserId.ToString(), (int)IdentificationType.Barcode);
                                            NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                                String.Format("Barcode not specified for login name [{0}]. Barcode access will be disabled ", user.LoginName));
                                        }

                                        // check RFID
                                        if (!String.IsNullOrEmpty(rfid.Trim()))
                                        {
                                            // RFID follows the same steps as the barcode, using
                                            // IsUniqueRfid and the RfidTag type, including the
                                            // detach for an existing user with an empty column.
                                            var rfidU = ServiceManager.AdministratorService.IsUniqueRfid(
                                                Properties.Settings.Default.CustomerId.ToString(), user.UserId.ToString(), Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(rfid.Trim())));
                                            if (rfidU == null || rfidU.Code != ReturnCode.Ok)
                                                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                                String.Format("Duplicate rfid:[{0}] for login name [{1}]", rfid.Trim(), user.LoginName));
                                            else
                                                idts.Add(new IdentificationRecord() { Id = -1, UserId = user.UserId, IdType = IdentificationType.RfidTag, IdentificationValue = Encoding.UTF8.GetBytes(Helper.GetEncodedPassword(rfid.Trim())) });
                                        }
                                        else if (isExist)
                                        {
                                            ServiceManager.AdministratorService.DetachIdentificationTypeFromUser(user.UserId.ToString(), (int)IdentificationType.RfidTag);
                                            NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                                String.Format("RFID not specified for login name [{0}]. RFID access will be disabled ", user.LoginName));
                                        }

                                        // attach identification
                                        if (idts.Count > 0)
                                        {
                                            // Barcode and RFID records gathered above are attached
                                            // in one call. A failure is logged with its return
                                            // code and does not stop the password or face steps.
                                            var updatResult = ServiceManager.AdministratorService.AttachIdentificationRecordsToUser(user.UserId.ToString(), idts);
                                            if (updatResult.Code != ReturnCode.Ok)
                                                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                               String.Format("Barcode / Rfid assignment failed:[{0}] login name [{1}]", updatResult.Code.ToString(), user.LoginName));
                                        }

                                        if (!String.IsNullOrEmpty(_password))
                                        {
                                            // Savepassword receives the user with its id already
                                            // set. For an existing user without a password, the
                                            // password type is detached instead, to match the
                                            // DisablePassword flag set earlier.
                                            Savepassword(user, _password);
                                        }
                                        else
                                        {
                                            if (isExist)
                                            {
                                                ServiceManager.AdministratorService.DetachIdentificationTypeFromUser(user.UserId.ToString(), (int)IdentificationType.Password);
                                                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                                    String.Format("Password not specified for login name [{0}]. Password access will be disabled ", user.LoginName));
                                            }
                                        }

                                        // Face images are optional. Without a folder, the row is
                                        // logged and is not counted as a face failure.
                                        if (String.IsNullOrEmpty(faceImageFolder))
                                        {
                                            NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                                            String.Format("Face images not specified for login name :[{0}]", user.LoginName));
                                        }
                                        else
                                        {

                                            // For an existing user, the current records are
                                            // fetched before any new face is added, so preRecords
                                            // holds only the old templates. If that fetch fails,
                                            // the list stays empty and no old faces are removed
                                            // later.
                                            IList<IdentificationRecord> preRecords = new List<IdentificationRecord>();

                                            if (isExist)
                                            {
                                                var faceRslt = ServiceManager.AdministratorService.GetAttachedIdentificationRecordsToUser(user.UserId.ToString(), false);
                                                if (faceRslt != null && faceRslt.Code == ReturnCode.Ok)
                                                {
                                                    preRecords = faceRslt.ReturnValue;
                                                }
                                                else
                                                {
                                                    NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                                            String.Format("Retriving current face templates failed for login name:[{0}] ", user.LoginName));
                                                }
                                            }

                                            if (Directory.Exists(faceImageFolder))
                                            {
                                                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                                   String.Format("serching for faces for login name:[{0}]", user.LoginName));
                                                // The extension match ignores case, so files
                                                // ending in .JPG or .PNG are included.
                                                var imgList = Directory.GetFiles(faceImageFolder, "*.*", SearchOption.AllDirectories).Where(s => s.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) || s.EndsWith(".png", StringComparison.OrdinalIgnoreCase));

                                                // DetectAndAddImages receives every .jpg, .jpeg and
                                                // .png under the folder and its subfolders. A return
                                                // of 0 is treated as a failed enrollment and
                                                // counted, and the old face records are left in
                                                // place. Old face records are removed only for an
                                                // existing user after a non-zero return, so a failed
                                                // re-enrollment keeps the previous faces.
                                                if (DetectAndAddImages(user, imgList.ToList()) == 0)
                                                {
                                                    NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                                   String.Format("Adding new faces failed for login name:[{0}]", user.LoginName));
                                                    if (isExist)
                                                        oldEnrollFail++;// count failed with data update
                                                    else
                                                        neweEnrollFail++;//count new and failed to enroll
                                                }
                                                else if (isExist && preRecords != null)
                                                {
                                                    NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                                   String.Format("New faces added. Removing old face templates for login name:[{0}]", user.LoginName));
                                                    var removeList = new List<long>();
                                                    // Only the face records fetched earlier are detached;
                                                    // barcode, RFID, password and other records are kept.
                                                    foreach (var rec in preRecords)
                                                    {
                                                        if (rec.IdType != IdentificationType.Face && rec.IdType != IdentificationType.FaceFromImage)
                                                            continue;
                                                        removeList.Add(rec.Id);
                                                    }
                                                    //remove
                                                    var removeResult = ServiceManager.AdministratorService.DetachIdentificationRecordsFromUser(user.UserId.ToString(),
                                                        removeList);
                                                }
                                            }
                                            else
                                            {
                                                // A folder path that does not exist counts as a face
                                                // enrollment failure, the same as a folder that
                                                // yielded no faces.
                                                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                                  String.Format("Invalid face images path for login name:[{0}] path [{1}]", user.LoginName, faceImageFolder));

                                                if (isExist)
                                                    oldEnrollFail++;// count failed with data update
                                                else
                                                    neweEnrollFail++;//count new and failed to enroll
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the create or update call returned a code
                                        // other than Ok; isExist picks which skip counter grows.
                                        if (isExist)
                                            oldSkippedUsers++;
                                        else
                                            skippedUsers++;
                                        NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                            String.Format("Import user failed: login name [{0}]. Error code [{1}]", user.LoginName, result.Code));
                                    }
                                }
                                else
                                {
                                    NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                            String.Format("Import user failed: Incomplete first name, last name or login name"));
                                }
                            }
                            else if (isPostCoordinate)
                            {
                                //handle locations
                                try
                                {
                                    // The first double-quoted part is taken as the address, and
                                    // its text in the line is replaced with the word address so
                                    // that commas inside it do not split fields. Example:
                                    // jdoe,"12, Main St",1.5,2.5,Office becomes
                                    // jdoe,"address",1.5,2.5,Office. That splits into five fields,
                                    // with the address kept as 12, Main St.
                                    var address = Regex.Matches(line, "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).FirstOrDefault();

                                    if (address != null)
                                    {
                                        line = line.Replace(address, "address");

                                        address = address.Replace(@"\", "");
                                        address = address.Replace("\"", "");

                                    }

                                    // After the replacement, the columns are login name, address,
                                    // latitude, longitude and description, followed by an optional
                                    // radius and an optional bypass flag.
                                    var lineSplit = line.Split(',');
                                    //check first line
                                    if (lineSplit != null && dictUsers.ContainsKey(lineSplit[0].Trim()))
                                    {
                                        // remove restricted first
                                        if (!restrictPostIdList.Contains(dictUsers[lineSplit[0].Trim()]))
                                        {
                                            restrictPostIdList.Add(dictUsers[lineSplit[0].Trim()]);
                                            NLogger.GetLogger(ModuleName.ClientUserImportExport).LogInfoMessage(
                                          String.Format("removing location restriction for login name [{0}]", lineSplit[0].Trim()));
                                            ServiceManager.AdministratorService.RemoveRestrictedLocations(Properties.Settings.Default.CustomerId.ToString(), -1, dictUsers[lineSplit[0].Trim()], -1);

                                        }
                                    }
                                    // Latitude and longitude are parsed with the invariant
                                    // culture, so a dot is the decimal separator whatever the
                                    // machine locale, and an unparsable value becomes 0. The
                                    // radius uses the current culture, and the bypass flag accepts
                                    // true or false in any letter case. A missing or unparsable
                                    // radius or flag gives 0 or false.
                                    if (lineSplit.Length > 4)
                                    {
                                        var probeLocation = new GeoLocation();
                                        var userName = lineSplit[0];
                                        probeLocation.Address = address;
                                        float lat = 0;
                                        float.TryParse(lineSplit[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lat);
                                        probeLocation.Lat = lat;
                                        float lon = 0;
                                        float.TryParse(lineSplit[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lon);
                                        probeLocation.Lon = lon;
                                        probeLocation.Description = lineSplit[4];
                                        if (lineSplit.Length > 5)
                                        {
                                            int r = 0;
                                            int.TryParse(lineSplit[5], out r);
                                            probeLocation.RestrictedRadius = r;
                                        }
                                        if (lineSplit.Length > 6)
                                        {
                                            bool pl = false;
                                            bool.TryParse(lineSplit[6], out pl);
                                            probeLocation.AllowBypass = pl;
                                        }

                                        // Each location line attaches one GeoLocation, so several
                                        // lines for the same login name add several restrictions
                                        // after that user's single clear.
                                        if (dictUsers.ContainsKey(userName))
                                        {
                                            if (!restrictLocationIdList.Contains(dictUsers[userName]))
                                            {
                                                ServiceManager.AdministratorService.RemoveRestrictedLocations(Properties.Settings.Default.CustomerId.ToString(), -1, dictUsers[userName], -1);
                                                restrictLocationIdList.Add(dictUsers[userName]);
                                            }
                                            ServiceManager.AdministratorService.AttachLocationRestrictionsFromHistory(Properties.Settings.Default.CustomerId, -1, dictUsers[userName], new List<GeoLocation>() { probeLocation });
                                        }
                                        else
                                        {
                                            NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                       String.Format("Importing location restriction for unknown login name [{0}]", userName));
                                        }
                                    }
                                    else
                                    {
                                        NLogger.GetLogger(ModuleName.ClientUserImportExport).LogError(
                                      String.Format("Importing location restriction failed.  [{0}]", "User name, lat, lon and description mandatory"));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure in a location line is logged and the loop moves on
                                    // to the next line. Exceptions in the user section, apart from
                                    // the photo load, are not caught per row and end the import
                                    // through the outer handlers.
                                    NLogger.GetLogger(ModuleName.ClientUserImportExport).LogException(ex);
                                }
                            }


                        } //end while
                    }

                    // New users are all valid rows minus duplicates. Example: with 10 valid rows,
                    // 3 already existing, 1 new row rejected and 2 new face failures, this yields
                    // 7 new users and one combined note, skipped 1 and face enrollment failed for
                    // 2. It then reports 3 existing users.
                    var readingStatus = String.Format("Found {0} new users ", allusercount - allExist);
                    if (skippedUsers > 0 && neweEnrollFail > 0)
                        readingStatus += String.Format(" (skipped {0} due to errors, Face enrollment failed for {1} )", skippedUsers, neweEnrollFail);
                    else
                    {
                        if (skippedUsers > 0)
                            readingStatus += String.Format(" (skipped {0} due to errors)", skippedUsers);
                        if (neweEnrollFail > 0)
                            readingStatus += String.Format(" (Face enrollment failed for {0})", neweEnrollFail);
                    }

                    readingStatus += String.Format(". Found {0} existing users", allExist);

                    // Existing users get the same treatment: one combined note when both counters
                    // are above zero, otherwise a separate note for whichever is non-zero.
                    if (oldSkippedUsers > 0 && oldEnrollFail > 0)
                        readingStatus += String.Format(" (skipped {0} due to errors, Face enrollment failed for {1} )", oldSkippedUsers, oldEnrollFail);
                    else
                    {
                        if (oldSkippedUsers > 0)
                            readingStatus += String.Format(" (skipped {0} due to errors)", oldSkippedUsers);
                        if (oldEnrollFail > 0)
                            readingStatus += String.Format(" (Face enrollment failed for {0})", oldEnrollFail);
                    }

                    readingStatus += ". Please check log file for more details.";
                    // Success and failure are both reported through OnImportCsvEnded with the same
                    // three flags; only the message differs.
                    OnImportCsvEnded(readingStatus, true, false, false);
                }
            }
            catch (IOException ioe)
            {
                // An IOException, such as a file held open by another program, ends the import the
                // same way as any other exception. It is logged, and the generic OperationFailed
                // text is reported instead of counts.
                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogException(ioe);
                OnImportCsvEnded(Module.Utility.Resources.Resources.OperationFailed, true, false, false);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.ClientUserImportExport).LogException(ex);
                OnImportCsvEnded(Module.Utility.Resources.Resources.OperationFailed, true, false, false);
            }
            finally
            {
                // Runs whether the import finished, failed or the dialog was cancelled. It clears
                // both flags and the loading state, then notifies the user management control if
                // one exists.
                _exportInProgress = false;
                loadingCallback = false;
                SetLoadingUsers(false);
                if (_manageUsersControl != null)
                    _manageUsersControl.OnUserImportDone();
            }

        }

        #endregion

    }
}
