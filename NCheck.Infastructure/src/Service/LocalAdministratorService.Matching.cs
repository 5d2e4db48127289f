/*
 * Matches identification samples against stored users and keeps the shared template matcher ready,
 * with a test-mail helper alongside. MatchSync is the main entry: fingerprint, face and iris
 * samples become an NTemplate through the Copy*Record helpers and go to IdentifyUser. Password,
 * PIN pad, RFID tag, barcode and undefined samples are looked up through the user repository
 * instead, and those matches get the placeholder score -1. InitMatcher creates or empties the
 * shared Matcher and sets up licences, and ClearMatcher only empties it. MatchTemplates and
 * GetTemplateScore compare two raw templates through that Matcher. CollectErrorModality writes
 * each record of a sample into a per-customer error-modality log capped by a setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Util;
using ServiceUtil;
using StructureMap;
using ModuleName = Module.Utility.Util.ModuleName;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Resources;
using Neurotec.Biometrics;
using Module.Utility.Util;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.ServiceModel.Web;
using System.Web;
using System.Net.Mail;
using System.Net;

namespace NCheck.Infastructure.Service
{
    public partial class LocalAdministratorService : IAdministratorService
    {
        #region Public Methods

        /// <summary>
        /// Hands the session id to SessionHandler.HandleSession; nothing is checked or returned
        /// here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleSession(long sessionId)
        {
            SessionHandler.HandleSession(sessionId);
        }

        /// <summary>
        /// Builds an SMTP client from the arguments and sends one test message to prove the mail
        /// settings work. The result is Ok with ReturnValue true only after Send returns. It is
        /// Error if any step outside the client setup throws, for example when customerId is not a
        /// number. ReturnValue is false when the sender or receiver ends up empty. If the client
        /// cannot be built, it is logged and the method still runs, but it sends nothing and sets
        /// neither Code nor ReturnValue.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValueBool SendTestEmail(string customerId, string smtpAddress, string smtpPort, string smtpLoginName, string smtpPassword, string fromAddress,
            string toAddress, bool enableSsl)
        {
            NCheckServiceReturnValueBool result = new NCheckServiceReturnValueBool();
            try
            {
                // Convert.ToInt64 throws on text that is not a number; the outer catch turns that
                // into ReturnCode.Error before any SMTP work starts.
                long licCustomerId = Convert.ToInt64(customerId);
                System.Net.Mail.SmtpClient smtpClient = null;
                // ServicePointManager.ServerCertificateValidationCallback is process-wide, so this
                // assignment affects every later TLS connection in the process, not just this
                // mail. The delegate accepts a server certificate only when the SslPolicyErrors
                // value is None.
                ServicePointManager.ServerCertificateValidationCallback = delegate(object s,
                    System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                    System.Security.Cryptography.X509Certificates.X509Chain chain,
                    System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };
                // Client construction has its own catch so that an invalid host or port leaves
                // smtpClient null instead of ending the method. An example is smtpPort "abc",
                // where Convert.ToInt32 throws. The null client is what the later check at the
                // send step relies on.
                try
                {
                    smtpClient = new System.Net.Mail.SmtpClient(smtpAddress, Convert.ToInt32(smtpPort));
                    smtpClient.UseDefaultCredentials = false;
                    // Normalize gives login name and password Unicode form C before they become a
                    // NetworkCredential, so visually equal strings with different code points
                    // reach the server identically.
                    smtpClient.Credentials = new NetworkCredential(smtpLoginName.Normalize(), smtpPassword.Normalize());
                    smtpClient.EnableSsl = enableSsl;
                    smtpClient.SendCompleted += OnSendCompleted;
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError($"LocalAdministratorService.SendTestEmail.SmtpClientError", ex);
                }

                EmailMessage email = new EmailMessage();
                email.From = fromAddress;
                // The receiver falls back to the sender when toAddress is null or empty, so a test
                // with no receiver mails the configured sender itself.
                email.To = string.IsNullOrEmpty(toAddress) ? fromAddress : toAddress;
                email.Subject = "Test Mail";

                // Only an empty From or To stops the send here, with ReturnValue false and the
                // Code left as created.
                if (email.From == string.Empty || email.To == string.Empty)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("[SendTestEmail]=>[Sender/Receiver is empty]");
                    result.ReturnValue = false;
                    return result;
                }

                // CC address and body come from the customer's stored notification settings, so
                // the test mail looks like a real notification from that customer.
                email.CustomerId = licCustomerId;
                email.Cc = _settingsRepository.GetEmailNotificationCcAddress(licCustomerId);
                email.Message = _settingsRepository.GetEmailNotificationBody(licCustomerId);

                StringBuilder messageAdd = new StringBuilder();
                messageAdd.Append("This is a test of email notification");
                messageAdd.Append(string.Format("<br/><small>You may find additional information at <a href=\"{0}\">Torravia</a> </small>", "https://www.vendor.example/"));
                // The fixed test sentence and an HTML line with a link are appended after the
                // stored body rather than replacing it.
                email.Message += messageAdd.ToString();
                if (smtpClient != null)
                {
                    MailMessage message = new MailMessage(email.From, email.To) { Subject = email.Subject, Priority = MailPriority.High, Body = email.Message };
                    // A CC recipient is added only when the stored CC address is not string.Empty.
                    if (email.Cc != string.Empty) message.CC.Add(new MailAddress(email.Cc));
                    // Send is synchronous; Ok and true are set only after it returns, and an SMTP
                    // failure jumps to the outer catch with ReturnCode.Error.
                    smtpClient.Send(message);
                    result.Code = ReturnCode.Ok;
                    result.ReturnValue = true;
                }

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError($"LocalAdministratorService.SendTestEmail.Error", ex);
                result.Code = ReturnCode.Error;
            }
            return result;
        }

        /// <summary>
        /// Handler attached to the client's SendCompleted event. When the event carries an error,
        /// it logs the UserState and the error message. Any exception thrown while building or
        /// writing that log line is caught and logged in turn, so the handler itself never throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSendCompleted(object sender, AsyncCompletedEventArgs args)
        {
            try
            {
                if (args.Error != null)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError(String.Format("[SendTestEmail] [SendCompleted] [Error] [UserState {0}] [Error: {1}]", args.UserState,
                        args.Error.Message));
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError($"[SendTestEmail] [SendCompleted] [Error]", ex);
            }

        }

        /// <summary>
        /// Prepares the shared Matcher for a fresh load. An existing matcher is emptied of all
        /// templates, and a missing one is created as a new TemplateMatcher. InitNLicenses runs
        /// afterwards in both cases. The reply always carries SessionId "-1" and status Accepted,
        /// even when a step fails. Failures only show up in the log, so callers cannot detect them
        /// from the return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<InitReply> InitMatcher()
        {
            NCheckServiceReturnValue<InitReply> retVal = new NCheckServiceReturnValue<InitReply>();
            retVal.ReturnValue = new InitReply();
            retVal.ReturnValue.SessionId = "-1";
            retVal.ReturnValue.Status = InitReplyStatus.Accepted;
            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("[InitMatcher operation]");
            DateTime now = DateTime.Now;
            try
            {
                if (Matcher != null)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("[InitMatcher operation] - RemoveAllMatcherTemplates");
                    // A failure while removing templates is logged and swallowed here, so
                    // InitNLicenses still runs even when the old contents could not be cleared.
                    try
                    {
                        Matcher.RemoveAllMatcherTemplates();
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                }
                else
                {
                    Matcher = new TemplateMatcher();
                }

                InitNLicenses();

                // The elapsed time is measured from the start of the method, so it includes both
                // clearing the matcher and licence setup.
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage(string.Format("[InitMatcher operation] - InitMatcher operation completed successfully in {0} ms", (DateTime.Now - now).TotalMilliseconds));
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("[InitMatcher operation] - Error in initializing template matcher");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Empties the shared Matcher without recreating it or touching licences, and does nothing
        /// when Matcher is null. Like InitMatcher, it returns SessionId "-1" with status Accepted
        /// whatever happens. Its outer log text repeats the InitMatcher wording, so log entries
        /// from the two operations read the same.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<InitReply> ClearMatcher()
        {
            NCheckServiceReturnValue<InitReply> retVal = new NCheckServiceReturnValue<InitReply>();
            retVal.ReturnValue = new InitReply();
            retVal.ReturnValue.SessionId = "-1";
            retVal.ReturnValue.Status = InitReplyStatus.Accepted;
            NLogger.GetLogger(ModuleName.Service).LogInfoMessage("[ClearMatcher operation]");
            DateTime now = DateTime.Now;
            try
            {
                if (Matcher != null)
                {
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("[ClearMatcher operation] - RemoveAllMatcherTemplates");
                    try
                    {
                        Matcher.RemoveAllMatcherTemplates();
                    }
                    catch (Exception ex)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("[InitMatcher operation] - Error in initializing template matcher");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Compares two serialized templates of the same modality and returns the matcher score in
        /// ReturnValue. Both byte arrays go through the same Copy*Record helper for the given
        /// idType. Only Iris, Fp and Face are handled. Any other type throws
        /// NotImplementedException, which the catch turns into ReturnCode.Error, so no score is
        /// produced.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NCheckServiceReturnValueInt MatchTemplates(IdentificationType idType, byte[] templateBytes, byte[] referenceBytes)
        {
            NCheckServiceReturnValueInt retVal = new NCheckServiceReturnValueInt();
            try
            {
                NTemplate idLicNTemplate = null;
                NTemplate referenceNTemplate = null;

                switch (idType)
                {
                    case IdentificationType.Iris:
                        CopyIrisRecord(templateBytes, ref idLicNTemplate);
                        CopyIrisRecord(referenceBytes, ref referenceNTemplate);
                        break;

                    case IdentificationType.Fp:
                        CopyFingerRecord(templateBytes, ref idLicNTemplate);
                        CopyFingerRecord(referenceBytes, ref referenceNTemplate);
                        break;

                    case IdentificationType.Face:
                        CopyFaceRecord(templateBytes, ref idLicNTemplate);
                        CopyFaceRecord(referenceBytes, ref referenceNTemplate);
                        break;

                    default:
                        throw new NotImplementedException(string.Format("NCheck.Service.NCheckService.VerifyIdentification: idData.IdType not implemented ({0})", idType));
                }
                // When GetTemplateScore swallows an ApplicationException it returns 0, so the code
                // is still Ok here and the caller sees a score of 0 rather than an error.
                retVal.ReturnValue = GetTemplateScore(idLicNTemplate, referenceNTemplate);
                retVal.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("[NCheck.Service.NCheckService.VerifyIdentification] error in matching identification data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }

            return retVal;
        }

        /// <summary>
        /// Serializes both templates with Save and passes the two byte arrays to
        /// Matcher.GetMatchingScore. The using blocks dispose the buffers that Save returns. Only
        /// ApplicationException is caught and yields score 0. Any other exception, such as a null
        /// template or a null Matcher, propagates to the caller, and MatchTemplates turns that into
        /// ReturnCode.Error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetTemplateScore(NTemplate template, NTemplate referenceTemplate)
        {
            int score = 0;
            try
            {
                using (var templateBytes = template.Save())
                using (var candidateBytes = referenceTemplate.Save())
                {
                    score = Matcher.GetMatchingScore(templateBytes.ToArray(), candidateBytes.ToArray());
                }
            }
            catch (ApplicationException ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("[GetTemplateScore] Error matching templates");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return score;
        }

        /// <summary>
        /// Identifies or verifies one sample and returns the matching users in ReturnValue. Each
        /// matching user's score ends up in duplicateScores when the caller passes a non-null list.
        /// The out parameters start as role Common, passwdLoginDisabled false and isDuplicateUser
        /// false. The switch either fills matches directly for non-biometric types, or builds
        /// verifyNTemplate for biometric types, which IdentifyUser then fills. Any exception yields
        /// ReturnCode.Error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckServiceReturnValue<IList<User>> MatchSync(long customerId, string deviceCode, User knownUserData,
            IdentificationTypeValuePair idData, out bool passwdLoginDisabled, out UserGroupRole role, out bool isDuplicateUser,
            ref List<int> duplicateScores, bool errorModaltiyAdd = true, bool isEnrollment = false, long userId = -1)
        {
            role = UserGroupRole.Common;
            passwdLoginDisabled = false;
            isDuplicateUser = false;
            NCheckServiceReturnValue<IList<User>> retVal = new NCheckServiceReturnValue<IList<User>>();
            try
            {
                NTemplate verifyNTemplate = null;
                Dictionary<User, int> matches = new Dictionary<User, int>();
                // Biometric cases only build verifyNTemplate and leave matches empty. Password,
                // PIN pad, RFID tag, barcode and NotDefined cases fill matches right away, and
                // those matches always carry the score -1.
                switch (idData.IdType)
                {
                    case IdentificationType.Iris:
                        CopyIrisRecord(idData.IdentificationValue, ref verifyNTemplate);
                        break;
                    // FaceFromImage is the only case that builds its template from ImageValue
                    // rather than IdentificationValue.
                    case IdentificationType.FaceFromImage:
                        addFaceToTemplate(idData.ImageValue, ref verifyNTemplate);
                        break;
                    case IdentificationType.Face:
                        CopyFaceRecord(idData.IdentificationValue, ref verifyNTemplate);
                        break;

                    case IdentificationType.Fp:
                        CopyFingerRecord(idData.IdentificationValue, ref verifyNTemplate);
                        break;

                    // Password and PinPad differ only in the role reported. Password sets
                    // ClientAdmin and PinPad sets Common. The role is set whether or not
                    // MatchPassword found a match, and passwdLoginDisabled reports whether the
                    // matched login has password login switched off.
                    case IdentificationType.Password:
                        MatchPassword(knownUserData.LoginName, idData.IdentificationValue, idData.IdType, ref matches, out passwdLoginDisabled);
                        role = UserGroupRole.ClientAdmin;
                        if (passwdLoginDisabled)
                        {
                            break;
                        }
                        break;

                    case IdentificationType.PinPad:
                        MatchPassword(knownUserData.LoginName, idData.IdentificationValue, idData.IdType, ref matches, out passwdLoginDisabled);
                        role = UserGroupRole.Common;
                        if (passwdLoginDisabled)
                        {
                            break;
                        }
                        break;

                    case IdentificationType.NotDefined:
                    case IdentificationType.RfidTag:
                    case IdentificationType.Barcode:
                        VerifyIdentityData(idData.IdType, idData.IdentificationValue, ref matches);
                        break;
                    // Any other identification type throws, and the catch below reports
                    // ReturnCode.Error.
                    default:
                        throw new NotImplementedException($"NCheck.Service.NCheckService.MatchSync: idData.IdType not implemented ({idData.IdType})");
                }
                retVal.Code = ReturnCode.Ok;
                // Only a biometric template triggers IdentifyUser, which adds matches, may flag a
                // duplicate user and can set ReturnCode.Error through duplicateVerifyError.
                // Non-biometric cases keep the Ok code they got just above.
                if (verifyNTemplate != null)
                {
                    bool duplicateVerifyError = false;
                    IdentifyUser(verifyNTemplate, customerId, deviceCode, ref matches, isEnrollment, userId, out isDuplicateUser, out duplicateVerifyError);
                    if (duplicateVerifyError)
                    {
                        retVal.Code = ReturnCode.Error;
                    }
                }
                // Keys and Values of one Dictionary enumerate in the same order, so
                // duplicateScores[i] is the score of ReturnValue[i]. Both a password match and a
                // barcode match give -1 at their index.
                retVal.ReturnValue = matches.Keys.ToList();
                // duplicateScores is replaced only when the caller passed a non-null list, so
                // passing null turns score reporting off.
                if (duplicateScores != null)
                {
                    duplicateScores = matches.Values.ToList();
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("[NCheck.Service.NCheckService.VerifyIdentification] error in matching identification data");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                retVal.Code = ReturnCode.Error;
            }
            return retVal;
        }

        /// <summary>
        /// Looks up a single user by an identification value such as an RFID tag or barcode. On a
        /// hit it adds a copy holding only the listed profile fields to matches with score -1 and
        /// returns true. It returns false when no user owns the value, leaving matches unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool VerifyIdentityData(IdentificationType idType, byte[] idData, ref Dictionary<User, int> matches)
        {
            User userResult = _userRepository.GetUserByIdentificationValue(idType, idData);
            if (userResult == null)
            {
                return false;
            }
            // The copy holds names, ids, dates, status, photo, the five long and five string
            // fields, and the password-disable flag. Only these fields travel back to the caller.
            User regUser = new User();
            regUser.FirstName = userResult.FirstName;
            regUser.LastName = userResult.LastName;
            regUser.LoginName = userResult.LoginName;
            regUser.UserId = userResult.UserId;
            regUser.CreatedDate = userResult.CreatedDate;
            regUser.CustomerId = userResult.CustomerId;
            regUser.EmailAddress = userResult.EmailAddress;
            regUser.LongField1 = userResult.LongField1;
            regUser.LongField2 = userResult.LongField2;
            regUser.LongField3 = userResult.LongField3;
            regUser.LongField4 = userResult.LongField4;
            regUser.LongField5 = userResult.LongField5;
            regUser.DisablePassword = userResult.DisablePassword;
            regUser.ModifiedDate = userResult.ModifiedDate;
            regUser.Photo = userResult.Photo;
            regUser.Status = userResult.Status;
            regUser.StringField1 = userResult.StringField1;
            regUser.StringField2 = userResult.StringField2;
            regUser.StringField3 = userResult.StringField3;
            regUser.StringField4 = userResult.StringField4;
            regUser.StringField5 = userResult.StringField5;
            matches.Add(regUser, -1);
            return true;
        }

        /// <summary>
        /// Stores each record of a failed sample in the customer's error-modality log, together
        /// with the sample image. Face, Fp and Iris are handled by three branches with the same
        /// structure, and any other type stores nothing. Every exception is logged and swallowed,
        /// so callers never see a failure from this method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectErrorModality(IdentificationTypeValuePair idData, long customerId)
        {
            try
            {
                NTemplate verifyNTemplate = new NTemplate(idData.IdentificationValue);
                // Each branch checks whether the outer template has a part for that modality. When
                // it does, the bytes are parsed again as that modality's own template type, and
                // its records are iterated and saved one by one.
                switch (idData.IdType)
                {
                    case IdentificationType.Face:
                        {
                            if (verifyNTemplate.Faces == null)
                            {
                                verifyNTemplate.Faces = new NLTemplate();
                                foreach (var record in verifyNTemplate.Faces.Records)
                                {
                                    ErrorModality errorModality = new ErrorModality();
                                    errorModality.ImageData = idData.ImageValue;
                                    errorModality.ErrorModalityId = -1;
                                    errorModality.CustomerId = customerId;
                                    errorModality.TimeStamp = DateTime.Now;
                                    errorModality.Type = idData.IdType;
                                    errorModality.Data = record.Save().ToArray();
                                    long id;
                                    // The count and the cap are read again for every record, so a
                                    // sample with several records trims and inserts one record at
                                    // a time.
                                    int locCount = _eventLoggingRepository.GetErrorModalityCountByCustomerId(customerId);
                                    int maxCount = _settingsRepository.GetErrorModaltiesMaxCount(customerId);
                                    // Log entries are trimmed before the insert so that the count
                                    // stays at maxCount afterwards. With maxCount 10 and locCount
                                    // 10, one entry is removed and one added, leaving 10. With
                                    // locCount 12, the loop removes 12 - 10 + 1 = 3, leaving 9,
                                    // and the insert brings it back to 10. Below the cap, nothing
                                    // is removed.
                                    if (locCount == maxCount)
                                    {
                                        // Each removal asks the repository again for the id it
                                        // reports as first for this customer, so every pass
                                        // removes a different entry.
                                        long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                        _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                    }
                                    else if (locCount > maxCount)
                                    {
                                        for (int i = 0; i < locCount - maxCount + 1; ++i)
                                        {
                                            long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                            _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                        }
                                    }
                                    // ErrorModalityId is set to -1 before the insert; the
                                    // repository's assigned id is returned through id and not used
                                    // further.
                                    _eventLoggingRepository.AddErrorModalitiesLog(errorModality, out id);
                                }
                            }
                            else
                            {
                                // The sample bytes are parsed again as a face template so that its
                                // individual records can be saved one by one.
                                var template = new NLTemplate(idData.IdentificationValue);
                                foreach (var record in template.Records)
                                {
                                    ErrorModality errorModality = new ErrorModality();
                                    errorModality.ImageData = idData.ImageValue;
                                    errorModality.ErrorModalityId = -1;
                                    errorModality.CustomerId = customerId;
                                    errorModality.TimeStamp = DateTime.Now;
                                    errorModality.Type = idData.IdType;
                                    errorModality.Data = record.Save().ToArray();
                                    long id;
                                    int locCount = _eventLoggingRepository.GetErrorModalityCountByCustomerId(customerId);
                                    int maxCount = _settingsRepository.GetErrorModaltiesMaxCount(customerId);
                                    if (locCount == maxCount)
                                    {
                                        long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                        _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                    }
                                    else if (locCount > maxCount)
                                    {
                                        for (int i = 0; i < locCount - maxCount + 1; ++i)
                                        {
                                            long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                            _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                        }
                                    }
                                    _eventLoggingRepository.AddErrorModalitiesLog(errorModality, out id);
                                }
                                // Dispose is called explicitly, not through using, so an exception
                                // inside the loop skips it and goes straight to the outer catch.
                                template.Dispose();
                            }
                            break;
                        }
                    // Fingerprint branch; same record-by-record insert and cap trimming as the
                    // face branch, using finger templates.
                    case IdentificationType.Fp:
                        {
                            if (verifyNTemplate.Fingers == null)
                            {
                                verifyNTemplate.Fingers = new NFTemplate();
                                foreach (var record in verifyNTemplate.Fingers.Records)
                                {
                                    ErrorModality errorModality = new ErrorModality()
                                    {
                                        ImageData = idData.ImageValue,
                                        ErrorModalityId = -1,
                                        CustomerId = customerId,
                                        TimeStamp = DateTime.Now,
                                        Type = idData.IdType,
                                        Data = record.Save().ToArray()
                                    };
                                    long id;
                                    int locCount = _eventLoggingRepository.GetErrorModalityCountByCustomerId(customerId);
                                    int maxCount = _settingsRepository.GetErrorModaltiesMaxCount(customerId);
                                    if (locCount == maxCount)
                                    {
                                        long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                        _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                    }
                                    else if (locCount > maxCount)
                                    {
                                        for (int i = 0; i < locCount - maxCount + 1; ++i)
                                        {
                                            long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                            _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                        }
                                    }
                                    _eventLoggingRepository.AddErrorModalitiesLog(errorModality, out id);
                                }
                            }
                            else
                            {
                                // The sample bytes are parsed again as a finger template so that
                                // each finger record is stored as its own error-modality entry.
                                var template = new NFTemplate(idData.IdentificationValue);
                                foreach (var record in template.Records)
                                {
                                    ErrorModality errorModality = new ErrorModality()
                                    {
                                        ImageData = idData.ImageValue,
                                        ErrorModalityId = -1,
                                        CustomerId = customerId,
                                        TimeStamp = DateTime.Now,
                                        Type = idData.IdType,
                                        Data = record.Save().ToArray()
                                    };
                                    long id;
                                    int locCount = _eventLoggingRepository.GetErrorModalityCountByCustomerId(customerId);
                                    int maxCount = _settingsRepository.GetErrorModaltiesMaxCount(customerId);
                                    if (locCount == maxCount)
                                    {
                                        long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                        _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                    }
                                    else if (locCount > maxCount)
                                    {
                                        for (int i = 0; i < locCount - maxCount + 1; ++i)
                                        {
                                            long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                            _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                        }
                                    }
                                    _eventLoggingRepository.AddErrorModalitiesLog(errorModality, out id);
                                }
                                template.Dispose();
                            }
                            break;
                        }
                    // Iris branch; same record-by-record insert and cap trimming as the face
                    // branch, using iris templates.
                    case IdentificationType.Iris:
                        {
                            if (verifyNTemplate.Irises == null)
                            {
                                verifyNTemplate.Irises = new NETemplate();
                                foreach (var record in verifyNTemplate.Irises.Records)
                                {
                                    ErrorModality errorModality = new ErrorModality();
                                    errorModality.ImageData = idData.ImageValue;
                                    errorModality.ErrorModalityId = -1;
                                    errorModality.CustomerId = customerId;
                                    errorModality.TimeStamp = DateTime.Now;
                                    errorModality.Type = idData.IdType;
                                    errorModality.Data = record.Save().ToArray();
                                    long id;
                                    int locCount = _eventLoggingRepository.GetErrorModalityCountByCustomerId(customerId);
                                    int maxCount = _settingsRepository.GetErrorModaltiesMaxCount(customerId);
                                    if (locCount == maxCount)
                                    {
                                        long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                        _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                    }
                                    else if (locCount > maxCount)
                                    {
                                        for (int i = 0; i < locCount - maxCount + 1; ++i)
                                        {
                                            long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                            _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                        }
                                    }
                                    _eventLoggingRepository.AddErrorModalitiesLog(errorModality, out id);
                                }
                            }
                            else
                            {
                                // The sample bytes are parsed again as an iris template; each iris
                                // record becomes one log entry carrying the same ImageValue.
                                var template = new NETemplate(idData.IdentificationValue);
                                foreach (var record in template.Records)
                                {
                                    ErrorModality errorModality = new ErrorModality();
                                    errorModality.ImageData = idData.ImageValue;
                                    errorModality.ErrorModalityId = -1;
                                    errorModality.CustomerId = customerId;
                                    errorModality.TimeStamp = DateTime.Now;
                                    errorModality.Type = idData.IdType;
                                    errorModality.Data = record.Save().ToArray();
                                    long id;
                                    int locCount = _eventLoggingRepository.GetErrorModalityCountByCustomerId(customerId);
                                    int maxCount = _settingsRepository.GetErrorModaltiesMaxCount(customerId);
                                    if (locCount == maxCount)
                                    {
                                        long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                        _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                    }
                                    else if (locCount > maxCount)
                                    {
                                        for (int i = 0; i < locCount - maxCount + 1; ++i)
                                        {
                                            long firstItemId = _eventLoggingRepository.GetFirstErrorModalitiesLogIdByCustomer(customerId);
                                            _eventLoggingRepository.RemoveErrorModalitiesLog(new List<long> { firstItemId });
                                        }
                                    }
                                    _eventLoggingRepository.AddErrorModalitiesLog(errorModality, out id);
                                }
                                template.Dispose();
                            }
                            break;
                        }
                }
                // The outer template is disposed only on the normal path; when an exception is
                // thrown it is skipped in favour of the catch.
                verifyNTemplate.Dispose();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("[NCheck.Service.NCheckService.CollectErrorModality] error in proccessing error modality");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }

        /// <summary>
        /// Checks a password or PIN for the login name, which is trimmed before the lookup. On
        /// success it adds a template-free copy of the user with score -1 and returns true. An
        /// unknown login returns false without touching passwdLoginDenied. The checks run in this
        /// order: the admin bypass, then the disabled flag, then the stored records.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool MatchPassword(string login, byte[] pass, IdentificationType pwType, ref Dictionary<User, int> matches, out bool passwdLoginDenied)
        {
            passwdLoginDenied = false;

            User userRes = _userRepository.GetUserByUserName(login.Trim());
            if (userRes != null)
            {
                // The user with id 1 matches without any password check when the customer-1
                // setting allows an empty admin password. This runs before the DisablePassword
                // test, so that flag does not block this user.
                if (userRes.UserId == 1 && _settingsRepository.GetUseEmptyAdminPassword(1) == true)
                {
                    matches.Add(copyUserWithoutTemplate(userRes), -1);
                    return true;
                }
                // A user with DisablePassword true is refused before any comparison, and
                // passwdLoginDenied lets MatchSync report why.
                if (userRes.DisablePassword == true)
                {
                    passwdLoginDenied = true;
                    return false;
                }
                IList<IdentificationRecord> idRecordsFromDB = _userRepository.GetIdentificationRecords(userRes.UserId, false, pwType);
                // With no stored records for this password type, only an empty or null input
                // counts as a match; any non-empty input fails.
                if (idRecordsFromDB == null)
                {
                    if (pass == null || pass.Length == 0)
                    {
                        matches.Add(copyUserWithoutTemplate(userRes), -1);
                        return true;
                    }
                    return false;
                }
                foreach (var item in idRecordsFromDB)
                {
                    // A record matches either when it is null and the input is empty, or when its
                    // bytes equal the input byte for byte. The first matching record adds the user
                    // once and ends the search.
                    if ((item == null && (pass == null || pass.Length == 0)) || (item != null && pass.SequenceEqual(item.IdentificationValue)))
                    {
                        matches.Add(copyUserWithoutTemplate(userRes), -1);
                        return true;
                    }
                }

            }
            // Reached for an unknown login or when no stored record matched; matches is left as it
            // was.
            return false;
        }
        #endregion Public Methods
    }
}
