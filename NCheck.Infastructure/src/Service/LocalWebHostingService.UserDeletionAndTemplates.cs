/*
 * Handles four form-posted user maintenance requests: deleting a user, assigning templates,
 * assigning a photo and detaching identification records. Each public method reads the request
 * body as URL-encoded name/value pairs and checks the session with IsSessionAuthenticated. Only
 * when that check passes does it call the repository, helper or host proxy that does the work.
 * Each one reports the outcome as a Results XML element holding an Error element, whose code
 * attribute and text carry the status. The XML is then serialized with indentation, the response
 * content type is set when a web operation context exists, and the string is passed to
 * PrepareResponse.
 */
namespace NCheck.Infastructure.Service
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;
    using System.IO;
    using System.Web;
    using System.Text;
    using System.Xml;
    using System.Runtime.CompilerServices;
    using NCheck.Core.Services;
    using Module.Utility.Util;
    using NCheck.Infastructure.Interfaces.Repositories;
    using Module.Utility.Resources;
    
    public partial class LocalWebHostingService : IWebHostingService
    {
        #region PUBLIC METHODS

        /// <summary>
        /// Deletes the user
        /// </summary>
        /// <param name="input"> </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream DeleteUser(Stream input)
        {
            // The whole reply is built in this document and only written out after the try/catch,
            // so an exception still produces a well-formed Results element instead of escaping the
            // method.
            var output = new StringBuilder();
            var doc = new XmlDocument();
            var resultsElement = doc.CreateElement("Results");
            doc.AppendChild(resultsElement);

            try
            {
                // The body is read in full and the reader closed before parsing; failures here,
                // such as an unreadable stream, land in the catch below.
                var input_reader = new StreamReader(input);
                var xml_result = input_reader.ReadToEnd();
                input_reader.Close();

                // The body is treated as a query string, for example "user_id=42&sessid=abc" gives
                // user_id "42" and sessid "abc"; a missing key comes back as null.
                var nameValue = HttpUtility.ParseQueryString(xml_result);
                var user_id = nameValue["user_id"];
                var sessid = nameValue["sessid"];

                // The first argument is a label built from the session id, and the second is the
                // id itself; an unauthenticated session takes the else branch and no user data is
                // touched.
                if (IsSessionAuthenticated("Session: " + sessid, sessid))
                {
                    // Convert.ToInt64 turns a null user_id (key absent) into 0, so that case
                    // passes the -1 check below. A non-numeric value throws FormatException, which
                    // goes to the catch and yields ErrorOccurred.
                    var user_id_num = Convert.ToInt64(user_id);

                    // A user_id of -1 appends nothing, so the reply is an empty Results element
                    // with no Error child.
                    if (user_id_num != -1)
                    {
                        // Deletion is refused while the task repository reports any task instances
                        // for this user under the fixed first argument 1L. The user id is
                        // converted again here from the same string, which gives the same value as
                        // user_id_num.
                        if (taskRepository.GetTaskInstanceCountForUser(1L,
                                                                                Convert.ToInt64(user_id)) > 0)
                        {
                            var error = doc.CreateElement("Error");
                            var att = doc.CreateAttribute("code");
                            // The code attribute is ERROR_CODE_SUCCESS on this refusal too, so
                            // callers tell this outcome apart only by the element text.
                            att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                            error.Attributes.Append(att);

                            resultsElement.AppendChild(error);
                            error.InnerText = Resources.UserCannotBeDeletedPleaseBlockUser;
                        }
                        else
                        {
                            // The id is logged before RemoveUser runs, so the log entry exists
                            // even if removal then fails or throws.
                            NLogger.GetLogger(ModuleName.Service)
                                .LogInfoMessage(NCheckConstants.USER_ID_LABEL + user_id_num);

                            // RemoveUser's boolean picks the reply text: SUCCESS_MESSAGE on true,
                            // ErrorOccurred on false, both under the same code attribute.
                            if (userRepository.RemoveUser(user_id_num))
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);
                                resultsElement.AppendChild(error);
                                error.InnerText = NCheckConstants.SUCCESS_MESSAGE;
                            }
                            else
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);
                                resultsElement.AppendChild(error);
                                error.InnerText = Resources.ErrorOccurred;
                            }
                        }
                    }
                }
                else
                {
                    // On an unauthenticated session the reply carries ERROR_CODE_SESSION_EXPIRED,
                    // the only code value other than ERROR_CODE_SUCCESS that this method emits.
                    var error = doc.CreateElement("Error");
                    var att = doc.CreateAttribute("code");
                    att.InnerText = NCheckConstants.ERROR_CODE_SESSION_EXPIRED;
                    error.Attributes.Append(att);
                    resultsElement.AppendChild(error);
                    error.InnerText = Resources.SessionExpired;

                    // A sessid element follows the Error element, filled from
                    // GetCurrentSessionID("session"), so the caller receives a session id
                    // alongside the expiry notice.
                    var session = doc.CreateElement("sessid");
                    session.InnerText = GetCurrentSessionID("session");
                    resultsElement.AppendChild(session);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while reading, parsing, converting or calling the
                // repositories ends here. Error elements appended before the throw stay, so in
                // principle Results could hold more than one Error.
                var error = doc.CreateElement("Error");
                var att = doc.CreateAttribute("code");
                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                error.Attributes.Append(att);
                resultsElement.AppendChild(error);
                error.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckConstants.GENERIC_ERROR_MESSAGE, ex);
            }

            // The XmlWriter must be disposed before the StringWriter is read; disposal flushes its
            // buffered output, and reading earlier could yield a truncated document.
            using (var sw = new StringWriter())
            {
                var settings = new XmlWriterSettings {  Indent = true };
                using (var xw = XmlWriter.Create(sw, settings))
                {
                    // Write xml data
                    doc.WriteTo(xw);
                }

                // Appending the StringWriter appends its ToString() result, which is the full
                // serialized XML.
                output.Append(sw);
            }
            // WebOperationContext.Current is null when the method runs outside a WCF web
            // operation, so the content type is set only when there is a response to set it on.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = NCheckConstants.XML_CONTENT_TYPE;
            }
            // The serialized XML string, whatever branch produced it, goes through PrepareResponse
            // to become the returned stream.
            return PrepareResponse(output.ToString());
        }

        /// <summary>
        /// Assigns the new template to a user
        /// </summary>
        /// <param name="input"> </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream AssignNewTemplates(Stream input)
        {
            var output = new StringBuilder();
            var doc = new XmlDocument();
            var resultsElement = doc.CreateElement("Results");
            doc.AppendChild(resultsElement);

            // The outer try covers reading and parsing the body. The inner try covers session
            // checks and template assignment, so each stage logs under its own message constant.
            try
            {
                var input_reader = new StreamReader(input);
                var xml_result = input_reader.ReadToEnd();
                input_reader.Close();

                var nameValue = HttpUtility.ParseQueryString(xml_result);
                var user_id = nameValue["user_id"];
                // templates is passed on as raw text; this method does not check its format, only
                // that it is non-empty.
                var templates = nameValue["templates"];
                var sessid = nameValue["sessid"];

                try
                {
                    if (IsSessionAuthenticated("Session: " + sessid, sessid))
                    {
                        var user_id_num = Convert.ToInt64(user_id);

                        // When user_id is -1 or templates is null or empty, nothing is assigned,
                        // yet the reply still reports SUCCESS_MESSAGE from the else branch.
                        if (user_id_num != -1 && !string.IsNullOrEmpty(templates))
                        {
                            // The counter i is passed by reference and read after the call: if it
                            // is still 0 the reply is SUCCESS_MESSAGE, otherwise
                            // AlreadyAssignedTemplatesRemovedEditMode.
                            var i = 0;
                            if (AttachUnidentifiedImageAsModality(user_id_num, templates, ref i))
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);

                                resultsElement.AppendChild(error);
                                // For example, if the call returns true and leaves i at 2, the
                                // reply text is AlreadyAssignedTemplatesRemovedEditMode with the
                                // code attribute still ERROR_CODE_SUCCESS.
                                error.InnerText = i == 0 ? NCheckConstants.SUCCESS_MESSAGE : Resources.AlreadyAssignedTemplatesRemovedEditMode;
                            }
                            else
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);
                                resultsElement.AppendChild(error);
                                error.InnerText = Resources.ErrorOccurred;
                            }
                        }
                        else
                        {
                            // This no-op reply is shaped exactly like a real success, so callers
                            // cannot tell from the XML whether anything was assigned.
                            var error = doc.CreateElement("Error");
                            var att = doc.CreateAttribute("code");
                            att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                            error.Attributes.Append(att);
                            resultsElement.AppendChild(error);
                            error.InnerText = NCheckConstants.SUCCESS_MESSAGE;
                        }
                    }
                    else
                    {
                        var error = doc.CreateElement("Error");
                        var att = doc.CreateAttribute("code");
                        att.InnerText = NCheckConstants.ERROR_CODE_SESSION_EXPIRED;
                        error.Attributes.Append(att);
                        resultsElement.AppendChild(error);
                        error.InnerText = Resources.SessionExpired;

                        var session = doc.CreateElement("sessid");
                        session.InnerText = GetCurrentSessionID("session");
                        resultsElement.AppendChild(session);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the session check, the id conversion or the assignment are
                    // logged with ASSIGN_NEW_TEMPLATE_ERROR_MESSAGE rather than the generic
                    // message.
                    var error = doc.CreateElement("Error");
                    var att = doc.CreateAttribute("code");
                    att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                    error.Attributes.Append(att);
                    resultsElement.AppendChild(error);
                    error.InnerText = Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError(NCheckConstants.ASSIGN_NEW_TEMPLATE_ERROR_MESSAGE, ex);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner try, in practice reading the stream or parsing
                // the body, reach this handler and are logged with GENERIC_ERROR_MESSAGE.
                var error = doc.CreateElement("Error");
                var att = doc.CreateAttribute("code");
                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                error.Attributes.Append(att);
                resultsElement.AppendChild(error);
                error.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckConstants.GENERIC_ERROR_MESSAGE, ex);
            }

            // Serialization, content type and PrepareResponse follow the same order as in
            // DeleteUser, and the XmlWriter is disposed before the StringWriter is read.
            using (var sw = new StringWriter())
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (var xw = XmlWriter.Create(sw, settings))
                {
                    // Write xml data
                    doc.WriteTo(xw);
                }

                output.Append(sw);
            }

            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = NCheckConstants.XML_CONTENT_TYPE;
            }
            return PrepareResponse(output.ToString());
        }

        /// <summary>
        /// Assigns the photo
        /// </summary>
        /// <param name="input"> </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream AssignPhoto(Stream input)
        {
            var output = new StringBuilder();
            var doc = new XmlDocument();
            var resultsElement = doc.CreateElement("Results");
            doc.AppendChild(resultsElement);

            try
            {
                var input_reader = new StreamReader(input);
                var xml_result = input_reader.ReadToEnd();
                input_reader.Close();

                var nameValue = HttpUtility.ParseQueryString(xml_result);
                var user_id = nameValue["user_id"];
                // The photo arrives under the key photo_rec and is passed to UpdatePhotoAsUser as
                // the raw decoded string.
                var photo = nameValue["photo_rec"];
                var sessid = nameValue["sessid"];

                try
                {
                    if (IsSessionAuthenticated("Session: " + sessid, sessid))
                    {
                        var user_id_num = Convert.ToInt64(user_id);

                        // A user_id of -1 or an empty photo skips the update but still answers
                        // SUCCESS_MESSAGE.
                        if (user_id_num != -1 && !string.IsNullOrEmpty(photo))
                        {
                            // The boolean from UpdatePhotoAsUser alone picks between
                            // SUCCESS_MESSAGE and ErrorOccurred; both replies keep code
                            // ERROR_CODE_SUCCESS.
                            if (UpdatePhotoAsUser(user_id_num, photo))
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);
                                resultsElement.AppendChild(error);
                                error.InnerText = NCheckConstants.SUCCESS_MESSAGE;
                            }
                            else
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);
                                resultsElement.AppendChild(error);
                                error.InnerText = Resources.ErrorOccurred;
                            }
                        }
                        else
                        {
                            var error = doc.CreateElement("Error");
                            var att = doc.CreateAttribute("code");
                            att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                            error.Attributes.Append(att);
                            resultsElement.AppendChild(error);
                            error.InnerText = NCheckConstants.SUCCESS_MESSAGE;
                        }
                    }
                    else
                    {
                        // Same expiry reply as the other methods: ERROR_CODE_SESSION_EXPIRED plus
                        // a sessid element taken from GetCurrentSessionID.
                        var error = doc.CreateElement("Error");
                        var att = doc.CreateAttribute("code");
                        att.InnerText = NCheckConstants.ERROR_CODE_SESSION_EXPIRED;
                        error.Attributes.Append(att);
                        resultsElement.AppendChild(error);
                        error.InnerText = Resources.SessionExpired;

                        var session = doc.CreateElement("sessid");
                        session.InnerText = GetCurrentSessionID("session");
                        resultsElement.AppendChild(session);
                    }
                }
                catch (Exception ex)
                {
                    // Failures inside the authenticated part are logged with
                    // ASSIGN_PHOTO_REC_ERROR_MESSAGE; the caller sees only ErrorOccurred.
                    var error = doc.CreateElement("Error");
                    var att = doc.CreateAttribute("code");
                    att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                    error.Attributes.Append(att);
                    resultsElement.AppendChild(error);
                    error.InnerText = Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError(NCheckConstants.ASSIGN_PHOTO_REC_ERROR_MESSAGE, ex);
                }
            }
            catch (Exception ex)
            {
                var error = doc.CreateElement("Error");
                var att = doc.CreateAttribute("code");
                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                error.Attributes.Append(att);
                resultsElement.AppendChild(error);
                error.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckConstants.GENERIC_ERROR_MESSAGE, ex);
            }

            using (var sw = new StringWriter())
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (var xw = XmlWriter.Create(sw, settings))
                {

                    // Write xml data
                    doc.WriteTo(xw);
                }

                output.Append(sw);
            }

            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = NCheckConstants.XML_CONTENT_TYPE;
            }
            return PrepareResponse(output.ToString());
        }

        /// <summary>
        /// Detaches the faces
        /// </summary>
        /// <param name="input"> </param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream DetachFaces(Stream input)
        {
            var output = new StringBuilder();
            var doc = new XmlDocument();
            var resultsElement = doc.CreateElement("Results");
            doc.AppendChild(resultsElement);

            try
            {
                var input_reader = new StreamReader(input);
                var xml_result = input_reader.ReadToEnd();
                input_reader.Close();

                var nameValue = HttpUtility.ParseQueryString(xml_result);
                var user_id = nameValue["user_id"];
                // The comma-separated record ids are read from the templates key, the same key
                // AssignNewTemplates uses.
                var records = nameValue["templates"];
                var sessid = nameValue["sessid"];

                try
                {
                    if (IsSessionAuthenticated("Session: " + sessid, sessid))
                    {
                        // The parsed number is used only for the -1 test and to reject non-numeric
                        // ids by throwing; the helper below receives the original user_id string.
                        var user_id_num = Convert.ToInt64(user_id);

                        if (user_id_num != -1 && !string.IsNullOrEmpty(records))
                        {
                            // The helper returns false, rather than throwing, when any record id
                            // fails to parse or the proxy call throws, so that case reads
                            // ErrorOccurred instead of reaching the catch.
                            if (DetachIdentificationRecordsFromUser(user_id, records))
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);
                                resultsElement.AppendChild(error);
                                error.InnerText = NCheckConstants.SUCCESS_MESSAGE;
                            }
                            else
                            {
                                var error = doc.CreateElement("Error");
                                var att = doc.CreateAttribute("code");
                                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                                error.Attributes.Append(att);
                                resultsElement.AppendChild(error);
                                error.InnerText = Resources.ErrorOccurred;
                            }
                        }
                        else
                        {
                            // A user_id of -1 or an empty records string detaches nothing but
                            // still answers SUCCESS_MESSAGE.
                            var error = doc.CreateElement("Error");
                            var att = doc.CreateAttribute("code");
                            att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                            error.Attributes.Append(att);
                            resultsElement.AppendChild(error);
                            error.InnerText = NCheckConstants.SUCCESS_MESSAGE;
                        }
                    }
                    else
                    {
                        var error = doc.CreateElement("Error");
                        var att = doc.CreateAttribute("code");
                        att.InnerText = NCheckConstants.ERROR_CODE_SESSION_EXPIRED;
                        error.Attributes.Append(att);
                        resultsElement.AppendChild(error);
                        error.InnerText = Resources.SessionExpired;

                        var session = doc.CreateElement("sessid");
                        session.InnerText = GetCurrentSessionID("session");
                        resultsElement.AppendChild(session);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions here are logged with DETACH_FACES_ERROR_MESSAGE; exceptions
                    // inside the helper never get this far because it swallows them.
                    var error = doc.CreateElement("Error");
                    var att = doc.CreateAttribute("code");
                    att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                    error.Attributes.Append(att);
                    resultsElement.AppendChild(error);
                    error.InnerText = Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError(NCheckConstants.DETACH_FACES_ERROR_MESSAGE, ex);
                }
            }
            catch (Exception ex)
            {
                var error = doc.CreateElement("Error");
                var att = doc.CreateAttribute("code");
                att.InnerText = NCheckConstants.ERROR_CODE_SUCCESS;
                error.Attributes.Append(att);
                resultsElement.AppendChild(error);
                error.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError(NCheckConstants.GENERIC_ERROR_MESSAGE, ex);
            }

            using (var sw = new StringWriter())
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (var xw = XmlWriter.Create(sw, settings))
                {

                    // Write xml data
                    doc.WriteTo(xw);
                }

                output.Append(sw);
            }
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = NCheckConstants.XML_CONTENT_TYPE;
            }
            return PrepareResponse(output.ToString());
        }

        #endregion
        #region PRIVATE METHODS
        
        /// <summary>
        /// Detach Identification Record from Users.
        /// </summary>
        /// <param name="user_id">User</param>
        /// <param name="recordsString">Array of identification records</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DetachIdentificationRecordsFromUser(string user_id, string recordsString)
        {
            try
            {
                // For example "12,34" splits into "12" and "34". "12,,34" yields an empty entry,
                // and Convert.ToInt64 throws on it, so the whole call returns false.
                var user_records = recordsString.Split(',');
                var recordList = new System.Collections.Generic.List<long>();

                // Every id is converted before the proxy is called, so one bad entry means no
                // records are sent, never a partial detach. Surrounding spaces such as "12, 34"
                // are accepted by the default integer parsing.
                foreach (var id in user_records)
                {
                    recordList.Add(Convert.ToInt64(id));
                }
                // The user id goes to HostProxy as the unparsed string, while the record ids go as
                // a list of longs in the order they appeared in the input.
                HostProxy.DetachIdentificationRecordsFromUser(user_id, recordList);

                return true;
            }
            catch (Exception)
            {
            }
            // Reached only after an exception was caught and discarded without logging, so callers
            // learn only that the detach did not complete.
            return false;
        }

        #endregion
    }
}
