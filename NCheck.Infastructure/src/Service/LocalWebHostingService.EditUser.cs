/*
 * Handles user editing for a web-hosted service. EditUser reads a URL-encoded request body and
 * checks the session. It then updates an existing user or creates a new one, adds or removes a
 * template identification record, and optionally attaches logged unidentified images to the new
 * user. Each public path builds an XmlDocument, records its outcome in a Result element,
 * serializes the document with indentation, sets the text/xml content type when a
 * WebOperationContext exists, and hands the text to PrepareResponse. The private helpers read from
 * the user and event-log repositories and call HostProxy for duplicate checks, attachment and user
 * updates.
 */
namespace NCheck.Infastructure.Service
{
    #region using...

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;
    using System.Text;
    using System.Web;
    using System.Xml;

    using Module.Utility.Resources;
    using Module.Utility.Util;

    using Neurotec.Biometrics;
    using Neurotec.Images;
    using Neurotec.IO;

    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheck.Core.Services;
    using NCheck.Core.Util;

    using NCheck.Infastructure.Interfaces.Repositories;
    using NCheck.Infastructure.Proxies;

    #endregion

    /// <summary>
    /// Class which contains the methods used in the implementation of IWebHostingService
    /// </summary>
#pragma warning disable SA1201 // Elements must appear in the correct order
    public partial class LocalWebHostingService : IWebHostingService
#pragma warning restore SA1201 // Elements must appear in the correct order
    {
        #region Constants and Fields

        // The repository fields are declared once, in LocalWebHostingService.cs.

        #endregion

        #region Web Private Functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Stream fetchModalities(XmlDocument doc, XmlElement root, string userId)
        {
            // The serialized document passes through sw into response before PrepareResponse. Both
            // builders start empty, so the final text is exactly the XML output.
            StringBuilder response = new StringBuilder();

            // Result is appended to the caller's root before anything else. It stays empty on
            // success and only gets text in the catch block.
            XmlElement error = doc.CreateElement("Result");
            root.AppendChild(error);

            StringBuilder sw = new StringBuilder();
            try
            {
                // Convert.ToInt64 returns 0 for a null userId and throws FormatException for
                // non-numeric text. The catch below handles that exception, so only Result and the
                // error text are added.
                IList<IdentificationRecord> records = this.userRepository.GetIdentificationRecords(Convert.ToInt64(userId), IdentificationType.NotDefined, true);

                // The count is formatted with the current culture. For a small count, such as 3,
                // this gives plain digits.
                XmlElement totalRecords = doc.CreateElement("TotalRecords");
                totalRecords.InnerText = records.Count.ToString(CultureInfo.CurrentCulture);
                root.AppendChild(totalRecords);

                // ModalityCollection acts as a header. Its two ModalityMetaData entries name the
                // columns Id and Image in that order. Every Modality row below has two
                // ModalityMetaData children in the same order.
                XmlElement modalCollection = doc.CreateElement("ModalityCollection");
                root.AppendChild(modalCollection);

                XmlElement modalMetaData = doc.CreateElement("ModalityMetaData");
                XmlAttribute returnCodeAttribute = doc.CreateAttribute("name");
                returnCodeAttribute.InnerText = Resources.Id;
                modalMetaData.Attributes.Append(returnCodeAttribute);
                modalCollection.AppendChild(modalMetaData);

                XmlElement modalMetaData1 = doc.CreateElement("ModalityMetaData");
                XmlAttribute returnCodeAttribute1 = doc.CreateAttribute("name");
                returnCodeAttribute1.InnerText = Resources.Image;
                modalMetaData1.Attributes.Append(returnCodeAttribute1);
                modalCollection.AppendChild(modalMetaData1);

                XmlElement modals = doc.CreateElement("Modalities");
                root.AppendChild(modals);
                foreach (IdentificationRecord item in records)
                {
                    XmlElement modal = doc.CreateElement("Modality");
                    modals.AppendChild(modal);
                    XmlElement modalId = doc.CreateElement("ModalityMetaData");
                    modal.AppendChild(modalId);
                    modalId.InnerText = item.Id.ToString();

                    XmlElement modalImage = doc.CreateElement("ModalityMetaData");
                    modal.AppendChild(modalImage);
                    // The Image column holds a relative link keyed by the record id. For example,
                    // id 42 gives "GetImage.aspx?ID=42".
                    modalImage.InnerText = string.Format("GetImage.aspx?ID={0}", item.Id);
                }
            }
            catch (Exception ex1)
            {
                // Elements appended before the exception stay in the document. A partially built
                // modality list can therefore be returned next to the error text.
                error.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError("Error fetching user enrolled modalities.");
                NLogger.GetLogger(ModuleName.Service).LogException(ex1);
            }

            // The whole document is written, not just root. The inner using disposes the
            // XmlWriter, which flushes it before the StringWriter contents are appended.
            using (var stringWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings)) { doc.WriteTo(writer); }

                sw.Append(stringWriter);
            }

            // WebOperationContext.Current is null when the method runs outside a WCF web
            // operation. Without this check, setting the content type would throw.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            response = response.Append(sw);

            return PrepareResponse(response.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Stream EditUser(Stream input)
        {
            StringBuilder c = new StringBuilder();

            XmlDocument doc = new XmlDocument();

            // Data is the document root. Every outcome below appends exactly one Result under it,
            // and the session-expired outcome also appends RequestTime.
            XmlElement data = doc.CreateElement("Data");
            doc.AppendChild(data);

            try
            {
                // The body is read as text and parsed as a query string. For example,
                // "FIRSTNAME=Ann&ID=-1&mycookie=abc" gives FIRSTNAME "Ann" and ID "-1". Values are
                // URL-decoded, and missing keys come back as null.
                StreamReader sr = new StreamReader(input);
                string sContent = sr.ReadToEnd();
                sr.Close();

                NameValueCollection valueCollection = HttpUtility.ParseQueryString(sContent);
                string firstName = valueCollection["FIRSTNAME"];
                string lastName = valueCollection["LASTNAME"];
                string loginname = valueCollection["LOGINNAME"];
                string email = valueCollection["EMAILADDRESS"];
                string empCode = valueCollection["EMPCODE"];
                string id = valueCollection["ID"];
                // TEMPLATE defaults to an empty string, so the later template.Trim() calls cannot
                // throw on a missing key. The other fields may still be null.
                string template = valueCollection["TEMPLATE"] ?? string.Empty;
                string images = valueCollection["IMAGES"];
                string passwordEnabled = valueCollection["PASSWORDENABLED"];
                string mycookie = valueCollection["mycookie"];

                try
                {
                    // The session is checked with the key "Login" plus the cookie value. A failed
                    // check skips all user changes and returns the session-expired reply.
                    if (IsSessionAuthenticated("Login" + mycookie, mycookie))
                    {
                        // This parse sits inside the inner try, so a non-numeric ID ends in the
                        // generic error reply. A missing ID parses to 0, which takes the update
                        // path.
                        long gId = Convert.ToInt64(id);
                        bool duplicateLogin = false;
                        bool duplicateEmpCode = false;
                        bool res = true;
                        // bool.TryParse sets res to false when it fails, so the fallback restores
                        // true. Only a parseable "false" disables the password, in any letter
                        // case. For example, "False" gives DisablePassword true, while "yes" or a
                        // missing value gives false.
                        if (!bool.TryParse(passwordEnabled, out res))
                        {
                            res = true;
                        }
                        User u = new User();

                        // The customer id is fixed at 1. The create path reuses u.CustomerId to
                        // look up the customer's attached tasks.
                        u.CustomerId = 1;
                        u.UserId = gId;
                        u.FirstName = firstName;
                        u.LastName = lastName;
                        u.EmailAddress = email;
                        u.StringField1 = empCode;
                        u.LoginName = loginname;
                        u.Status = UserStatus.Active;
                        u.ModifiedDate = DateTime.Now;
                        u.DisablePassword = !res;

                        // An ID of -1 selects creation. Any other value, including 0 from a
                        // missing ID, updates that user.
                        if (gId != -1)
                        {
                            // On this path any false return gives the generic error text, whatever
                            // duplicateLogin holds.
                            if (this.userRepository.UpdateUser(u, out duplicateLogin, false))
                            {
                                // A template is stored only when the password stays enabled and
                                // the trimmed template is non-empty. When the password is
                                // disabled, existing template records are removed. When it is
                                // enabled but no template is sent, records are left as they are.
                                if (res && !string.IsNullOrEmpty(template.Trim()))
                                {
                                    List<IdentificationRecord> modalities = new List<IdentificationRecord>();
                                    // The new record carries Id -1 and the UTF-8 bytes of the
                                    // trimmed template after GetScapedString.
                                    modalities.Add(new IdentificationRecord() { Id = -1, UserId = u.UserId, IdType = IdentificationType.Template, IdentificationValue = Encoding.UTF8.GetBytes(GetScapedString(template.Trim())) });
                                    this.userRepository.AddIdentificationRecords(modalities);
                                }
                                else if (!res)
                                {
                                    this.RemoveModality(gId);
                                }

                                // Success is marked by the text NCHECKOKAY. Error replies also
                                // carry code "0", so callers can only tell the two apart by the
                                // text. Code "1" is used only for an expired session.
                                XmlElement result = doc.CreateElement("Result");
                                XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                                returnCodeAttribute.InnerText = "0";
                                result.Attributes.Append(returnCodeAttribute);
                                data.AppendChild(result);
                                result.InnerText = "NCHECKOKAY";
                            }
                            else
                            {
                                XmlElement result = doc.CreateElement("Result");
                                XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                                returnCodeAttribute.InnerText = "0";
                                result.Attributes.Append(returnCodeAttribute);
                                data.AppendChild(result);
                                result.InnerText = Resources.ErrorOccurred;
                            }
                        }
                        else
                        {
                            // CreatedDate is set only when a user is created. Updates change only
                            // ModifiedDate.
                            u.CreatedDate = DateTime.Now;
                            int totalNotAttachedImages = 0;
                            // AddUser writes the new user id into gId, replacing -1. That id is
                            // used for the group attachments, the template record and the image
                            // attachment that follow.
                            if (this.userRepository.AddUser(u, out gId, out duplicateLogin, out duplicateEmpCode))
                            {
                                // First() throws when the customer has no attached tasks or the
                                // task has no non-admin groups. The inner catch then returns the
                                // generic error, but the user added above remains.
                                TaskWithGroups dashboardTask = this.customerRepository.GetAttachedTasks(u.CustomerId).First();
                                UserGroup nonAdminUserGroup = this.taskRepository.GetAllAttachedNonAdminUserGroups(dashboardTask.TaskId).First();
                                UserGroupWithTasks guardUserGroup = this.userGroupRepository.GetUserGroupByRole(UserGroupRole.Common);
                                // The user joins the first task's non-admin group and then the
                                // Common-role group. The second attach is skipped when both are
                                // the same group. Because && short-circuits, a failed first attach
                                // means the second is never tried.
                                if (this.userGroupRepository.AttachUsers(nonAdminUserGroup.UserGroupId, new long[] { gId }, false)
                                    && (guardUserGroup.UserGroupId == nonAdminUserGroup.UserGroupId || this.userGroupRepository.AttachUsers(guardUserGroup.UserGroupId, new long[] { gId }, false)))
                                {
                                    if (res && !string.IsNullOrEmpty(template.Trim()))
                                    {
                                        List<IdentificationRecord> modalities = new List<IdentificationRecord>();
                                        modalities.Add(new IdentificationRecord() { Id = -1, UserId = gId, IdType = IdentificationType.Template, IdentificationValue = Encoding.UTF8.GetBytes(GetScapedString(template.Trim())) });
                                        this.userRepository.AddIdentificationRecords(modalities);
                                    }
                                    else if (!res)
                                    {
                                        this.RemoveModality(gId);
                                    }

                                    if (!string.IsNullOrEmpty(images))
                                    {
                                        // IMAGES is a comma-separated list of error-modality log
                                        // ids. The count of images left unattached is written to
                                        // totalNotAttachedImages but is not included in the reply.
                                        this.AttachUnidentifiedImageAsModality(gId, images, ref totalNotAttachedImages);
                                    }

                                    XmlElement result = doc.CreateElement("Result");
                                    XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                                    returnCodeAttribute.InnerText = "0";
                                    result.Attributes.Append(returnCodeAttribute);
                                    data.AppendChild(result);
                                    result.InnerText = "NCHECKOKAY";
                                }
                                else
                                {
                                    XmlElement result = doc.CreateElement("Result");
                                    XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                                    returnCodeAttribute.InnerText = "0";
                                    result.Attributes.Append(returnCodeAttribute);
                                    data.AppendChild(result);
                                    result.InnerText = Resources.ErrorOccurred;
                                }
                            }
                            else if (duplicateLogin)
                            {
                                // duplicateLogin is tested before duplicateEmpCode, so when both
                                // are set the duplicate-login message is returned.
                                XmlElement result = doc.CreateElement("Result");
                                XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                                returnCodeAttribute.InnerText = "0";
                                result.Attributes.Append(returnCodeAttribute);
                                data.AppendChild(result);
                                result.InnerText = Resources.DuplicateLoginName;
                            }
                            else if (duplicateEmpCode)
                            {
                                XmlElement result = doc.CreateElement("Result");
                                XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                                returnCodeAttribute.InnerText = "0";
                                result.Attributes.Append(returnCodeAttribute);
                                data.AppendChild(result);
                                result.InnerText = Resources.DuplicateEmpCode;
                            }
                            else
                            {
                                XmlElement result = doc.CreateElement("Result");
                                XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                                returnCodeAttribute.InnerText = "0";
                                result.Attributes.Append(returnCodeAttribute);
                                data.AppendChild(result);
                                result.InnerText = Resources.ErrorOccurred;
                            }
                        }
                    }
                    else
                    {
                        XmlElement result = doc.CreateElement("Result");
                        XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                        // Code "1" with the SessionExpired text is the only reply that differs
                        // from code "0". The RequestTime element alongside it comes from
                        // GetRequestTime("Login").
                        returnCodeAttribute.InnerText = "1";
                        result.Attributes.Append(returnCodeAttribute);
                        data.AppendChild(result);
                        result.InnerText = Resources.SessionExpired;

                        XmlElement Rtime1 = doc.CreateElement("RequestTime");
                        Rtime1.InnerText = this.GetRequestTime("Login");
                        data.AppendChild(Rtime1);
                    }
                }
                catch (Exception ex)
                {
                    // The inner catch covers everything after the body is parsed, from the session
                    // check onward. The outer catch below covers reading and parsing the body.
                    // Both produce the same Result and differ only in the logged message.
                    XmlElement result = doc.CreateElement("Result");
                    XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                    returnCodeAttribute.InnerText = "0";
                    result.Attributes.Append(returnCodeAttribute);
                    data.AppendChild(result);
                    result.InnerText = Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError("Error in EditUser", ex);
                }
            }
            catch (Exception ex1)
            {
                XmlElement result = doc.CreateElement("Result");
                XmlAttribute returnCodeAttribute = doc.CreateAttribute("code");
                returnCodeAttribute.InnerText = "0";
                result.Attributes.Append(returnCodeAttribute);
                data.AppendChild(result);
                result.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError("Error in saving Edit User data", ex1);
            }

            // Serialization and content-type handling match fetchModalities. The disposed
            // XmlWriter is flushed before its text is copied into c.
            using (var stringWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings)) { doc.WriteTo(writer); }

                c.Append(stringWriter);
            }

            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            return PrepareResponse(c.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveModality(long userId)
        {
            // Only Template-type records are fetched. When the result is null or empty, no removal
            // call is made.
            IList<IdentificationRecord> templateRecord = this.userRepository.GetIdentificationRecords(userId, IdentificationType.Template, false);
            if (templateRecord != null && templateRecord.Count > 0)
            {
                // Records are removed by their ids in a single call. For example, template records
                // 7 and 9 give the list [7, 9].
                List<long> records = templateRecord.Select(x => x.Id).ToList();
                this.userRepository.RemoveIdentificationRecords(records);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AttachUnidentifiedImageAsModality(long userId, string errorModalId, ref int totalNotAttachedImages)
        {
            try
            {
                // Splitting keeps empty entries. For example, "5,,6" yields an empty string,
                // Convert.ToInt64 then throws FormatException, and the catch returns false before
                // anything is attached.
                string[] errorModalIds = errorModalId.Split(new char[] { ',' });

                List<IdentificationRecord> imageRecords = new List<IdentificationRecord>();

                List<IdentificationRecord> notAttachedImageRecords = new List<IdentificationRecord>();

                foreach (var item in errorModalIds)
                {
                    // Each id is looked up in the error-modality log, and ids with no entry are
                    // skipped. Each found entry becomes a record with Id -1 and UnidentifiedId
                    // pointing back to the log entry.
                    ErrorModality errModal = this.eventLogRepository.GetErrorModalitiesLog(Convert.ToInt64(item));
                    if (errModal != null)
                    {
                        IdentificationRecord record = new IdentificationRecord()
                        {
                            IdType = errModal.Type,
                            IdentificationValue = errModal.Data,
                            Image = errModal.ImageData,
                            UnidentifiedId = errModal.ErrorModalityId,
                            UserId = userId,
                            Id = -1
                        };
                        imageRecords.Add(record);
                    }
                }

                foreach (var item in imageRecords)
                {
                    // Only NotDefined and Fp records are checked for duplicates. Records of any
                    // other type go straight to attachment.
                    if (item.IdType == IdentificationType.NotDefined || item.IdType == IdentificationType.Fp)
                    {
                        List<IdentificationTypeValuePair> bioData = new List<IdentificationTypeValuePair>();
                        IdentificationTypeValuePair pair = new IdentificationTypeValuePair()
                        {
                            IdType = item.IdType,
                            IdentificationValue = item.IdentificationValue,
                            ImageValue = item.Image
                        };

                        bioData.Add(pair);
                        AdministratorHostProxy proxy = HostProxy;
                        long id = 1;
                        NCheckServiceReturnValueBool match = proxy.IsDuplicateModality(id.ToString(CultureInfo.InvariantCulture), AllConstants.UNATTACHED_USER_ID, userId.ToString(), bioData, false);

                        // A null reply is treated the same as a match, so the image is withheld
                        // from attachment either way.
                        if (match == null || match.ReturnValue == true)
                        {
                            notAttachedImageRecords.Add(item);
                        }
                    }
                }

                // The withheld items are the same object references taken from imageRecords, so
                // Except drops exactly those before attaching the rest.
                NCheckServiceReturnValue value = HostProxy.AttachIdentificationRecordsToUser(userId.ToString(), imageRecords.Except(notAttachedImageRecords).ToList());
                // Ok and UserNotFound both count as attached. Any other return code gives false.
                bool isAttached = value.Code == ReturnCode.Ok || value.Code == ReturnCode.UserNotFound;

                // The count is written only when it is non-zero. Otherwise the caller's value is
                // kept, which is 0 from EditUser.
                if (notAttachedImageRecords.Count > 0)
                {
                    totalNotAttachedImages = notAttachedImageRecords.Count;
                }

                return isAttached;
            }
            catch (Exception)
            {
            }

            // Reached only after an exception, because the try block returns on every normal path.
            // Any exception gives false and leaves totalNotAttachedImages as it was.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdatePhotoAsUser(long userId, string identifiedImageId)
        {
            try
            {
                // A non-numeric identifiedImageId throws here and the method returns false.
                ErrorModality errModal = this.eventLogRepository.GetErrorModalitiesLog(Convert.ToInt64(identifiedImageId));
                // A missing log entry still returns true, with no change made to the user.
                if (errModal != null)
                {
                    // The stored user's Photo is replaced with the logged image bytes and its
                    // ModifiedDate is stamped. The whole user is then sent through
                    // HostProxy.PutUser under the invariant-culture id.
                    User user = this.userRepository.GetUser(userId, false);
                    user.Photo = errModal.ImageData;
                    user.ModifiedDate = DateTime.Now;
                    HostProxy.PutUser(userId.ToString(CultureInfo.InvariantCulture), user);
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private byte[] ResizeImage(byte[] imageData)
        {
            // A null input returns null without touching the image library.
            if (imageData == null)
            {
                return null;
            }

            using (NImage image = NImage.FromMemory(imageData))
            {
                if (image != null)
                {
                    // The decoded image is resized by CoreHelper to ImageSize.Medium and saved as
                    // JPEG. Both NImage instances are disposed when their using blocks end.
                    using (NImage resizedImage = CoreHelper.ResizeImage(image, ImageSize.Medium, true))
                    {
                        NBuffer buffer = resizedImage.Save(NImageFormat.Jpeg);
                        if (buffer != null)
                        {
                            // The array is sized to the buffer's LongSize, and a MemoryStream over
                            // that fixed array receives the buffer's bytes. The array therefore
                            // holds exactly the JPEG data.
                            byte[] data = new byte[buffer.LongSize];
                            MemoryStream stream = new MemoryStream(data);
                            buffer.WriteTo(stream);

                            return data;
                        }
                    }
                }
            }

            // Reached when the decoded image or the saved buffer is null, so callers get null
            // instead of empty data.
            return null;
        }

        #endregion
    }
}
