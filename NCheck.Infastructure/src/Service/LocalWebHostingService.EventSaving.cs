/*
 * Records attendance events sent by a mobile client as URL-encoded form bodies, and answers each
 * request with an XML document whose NSmart root holds a Result element. Both methods run in the
 * same order: read and decode the body, check two sessions, load or build an EventLog, set In or
 * Out from the Action value, then hand it to eventLogRepository.PutEventLog. SaveNewEventData
 * either updates an existing log or creates one when LogId is -1. SaveEventData only updates,
 * keeping the stored date and replacing the time of day. Code is "00" for saved, shift-not-found
 * and error outcomes alike, and "CE" with a login Uri when the second session check fails.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Xml;
using NCheck.Core.Model;
using NCheck.Core.Services;
using Module.Utility;
using Module.Utility.Resources;
using Module.Utility.Util;
using Task = NCheck.Core.Model.Task;

namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService : IWebHostingService
    {
        /// <summary>
        /// The SaveNewEventData function will be used to save event details during mobile application usage
        /// </summary>
        /// <param name="input">Input stream containing all event and employee informations</param>
        /// <returns>Return xml with returned custom code in common response element</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream SaveNewEventData(Stream input)
        {
            // Receives only the finished XML text once every branch has written into doc.
            var sb = new StringBuilder();

            // The root is built before the try blocks so that the success, CE and catch paths all
            // append their Result under the same NSmart element.
            var doc = new XmlDocument();
            var qaNode = doc.CreateElement("NSmart");
            doc.AppendChild(qaNode);

            try
            {
                // The whole body is read at once; closing the reader also closes the input stream,
                // so it cannot be read again afterwards.
                var sr = new StreamReader(input);
                var inputText = sr.ReadToEnd();
                sr.Close();

                // Decodes key=value pairs joined by '&'. A key absent from the body yields null,
                // and the code below passes those nulls on unchanged.
                var inputCollections = HttpUtility.ParseQueryString(inputText);

                var userId = inputCollections["UserId"];
                var action = inputCollections["Action"];
                var logId = inputCollections["LogId"];
                var description = inputCollections["Description"];
                var time = inputCollections["Time"];
                var date = inputCollections["Date"];
                var taskId = inputCollections["TaskId"];
                var sessionId = inputCollections["SessionId"];
                var userSessionId = inputCollections["UserSessionId"];

                // userSessionId is passed as both arguments. If this check fails, the exception is
                // caught by the outer catch, so the client gets a Code 00 error text rather than
                // the CE reply.
                if (!IsSessionAuthenticated(userSessionId, userSessionId)) throw new UnauthorizedAccessException(Resources.SessionExpired);
                try
                {
                    // The second check prefixes the SessionId with "User_". A failure here leads
                    // to the CE branch at the bottom of this block.
                    if (IsSessionAuthenticated("User_" + sessionId, sessionId))
                    {
                        // Any numeric LogId other than -1 selects the update path. A non-numeric
                        // value makes Convert.ToInt64 throw FormatException, which the inner catch
                        // reports as an error.
                        if (!string.IsNullOrEmpty(logId) && Convert.ToInt64(logId) != -1)
                        {
                            // The log is loaded by id and then partly overwritten. UserId and
                            // TaskId from the request are not applied on this path.
                            var eventLog = taskRepository.GetEventLog(Convert.ToInt64(logId));
                            eventLog.Description = description;
                            // The Date and Time strings are joined with a single space and parsed
                            // as one value using the current culture, so both must be in a form
                            // that culture accepts.
                            eventLog.TimeStamp = Convert.ToDateTime(date + " " + time);
                            // Only the exact, case-sensitive "SI" maps to Events.In; any other
                            // value maps to Out. A missing Action is null, so Equals throws and
                            // the inner catch reports an error.
                            if (action.Equals("SI"))
                            {
                                eventLog.EventId = Events.In;
                            }
                            else
                            {
                                eventLog.EventId = Events.Out;
                            }
                            long number;
                            var facilityClosed = false;
                            eventLog.LogType = EventLogType.Self;
                            var evt = false;

                            // A true result means the log was stored. When it is false,
                            // facilityClosed selects the message; number and evt are filled by the
                            // call but not read here.
                            if (eventLogRepository.PutEventLog(eventLog, null, out facilityClosed, out number, out evt, true, false))
                            {
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = "Attendance Log Saved Successfully.";
                            }
                            else if (facilityClosed)
                            {
                                // The save was refused with facilityClosed set. The Code is still
                                // "00", so a client can only tell this case apart by the text.
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = Module.Utility.Resources.Resources.ShiftNotFound;
                            }
                            else
                            {
                                // Any other refused save, again with Code "00" and only a
                                // different text.
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                            }
                        }
                        else if (Convert.ToInt64(logId) == -1)
                        {
                            // Reached when LogId parses to -1. A missing LogId converts to 0
                            // instead, so neither branch runs and the reply is an empty NSmart
                            // root. A new log always gets CustomerId 1, SystemId "MobileApp",
                            // AttendantId -1, and server-local now for both dates.
                            var eventLog = new EventLog { CustomerId = 1, SystemId = "MobileApp", AttendantId = -1, ModifiedDate = DateTime.Now, CreatedDate = DateTime.Now };
                            eventLog.UserId = Convert.ToInt64(userId);
                            eventLog.Description = description;
                            eventLog.TimeStamp = Convert.ToDateTime(date + " " + time);
                            // TaskId must parse, and the task it names is loaded next. Its start
                            // offset is needed to compute TaskStart.
                            eventLog.TaskId = Convert.ToInt64(taskId);
                            var task = taskRepository.GetTask(eventLog.TaskId);
                            // TaskStart is midnight of the event's date plus the task's
                            // StartTimeSeconds. For example, 32400 seconds gives 09:00 on the same
                            // day as TimeStamp, whatever time of day was sent.
                            eventLog.TaskStart = eventLog.TimeStamp.Date.AddSeconds(task.StartTimeSeconds);
                            if (action.Equals("SI"))
                            {
                                eventLog.EventId = Events.In;
                            }
                            else
                            {
                                eventLog.EventId = Events.Out;
                            }
                            var facilityClosed = false;
                            long number;
                            eventLog.LogType = EventLogType.Self;
                            var evt = false;

                            // The same call and arguments as the update path, so the outcomes map
                            // to the same three Result texts.
                            if (eventLogRepository.PutEventLog(eventLog, null, out facilityClosed, out number, out evt, true, false))
                            {
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = "Attendance Log Saved Successfully.";
                            }
                            else if (facilityClosed)
                            {
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = Module.Utility.Resources.Resources.ShiftNotFound;
                            }
                            else
                            {
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                            }
                        }
                    }
                    else
                    {
                        // Second session check failed. Code "CE" tells the client its session
                        // expired, and the Uri element built from GetApplicationURI("Login") gives
                        // the address to sign in again.
                        var resultElement = doc.CreateElement("Result");
                        var attr1 = doc.CreateAttribute("Code");
                        attr1.InnerText = "CE";
                        resultElement.Attributes.Append(attr1);
                        qaNode.AppendChild(resultElement);
                        resultElement.InnerText = Module.Utility.Resources.Resources.SessionExpired;

                        var uri = doc.CreateElement("Uri");
                        uri.InnerText = GetApplicationURI("Login");
                        qaNode.AppendChild(uri);
                    }
                }
                catch (Exception e)
                {
                    // Catches failures after the first session check, such as parse errors, a null
                    // task or repository exceptions. These are logged with the "MobileApp-1"
                    // label.
                    var resultElement = doc.CreateElement("Result");
                    var attr1 = doc.CreateAttribute("Code");
                    attr1.InnerText = "00";
                    resultElement.Attributes.Append(attr1);
                    qaNode.AppendChild(resultElement);
                    resultElement.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError("SaveNewEventData : MobileApp-1 ", e);
                }
            }
            catch (Exception e)
            {
                // Catches failures in reading or decoding the body and the
                // UnauthorizedAccessException from the first session check. These are logged with
                // the "MobileApp-3" label.
                var resultElement = doc.CreateElement("Result");
                var attr1 = doc.CreateAttribute("Code");
                attr1.InnerText = "00";
                resultElement.Attributes.Append(attr1);
                qaNode.AppendChild(resultElement);
                resultElement.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError("SaveEventData : MobileApp-3 ", e);
            }

            // The XmlWriter is disposed before sb.Append so its buffered output is flushed into
            // sw. Appending sw uses its ToString, which is the complete text.
            using (var sw = new StringWriter())
            {
                // Indented output only changes whitespace between elements, not the Result or Uri
                // contents.
                var settings = new XmlWriterSettings { Indent = true };
                using (var writer = XmlWriter.Create(sw, settings))
                {
                    doc.WriteTo(writer);
                }
                sb.Append(sw);
            }
            // Current is null when the method runs outside a WCF web request, for example when it
            // is called directly; the content type is then left unset.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            // PrepareResponse turns the XML text into the Stream returned to the caller.
            return PrepareResponse(sb.ToString());
        }

        /// <summary>
        ///     The SaveEventData function will be used to update event details during mobile application usage
        /// </summary>
        /// <param name="input">Input stream containing all event and employee informations</param>
        /// <returns>Return xml with returned custom code in common response element</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream SaveEventData(Stream input)
        {
            var sb = new StringBuilder();

            var doc = new XmlDocument();
            var qaNode = doc.CreateElement("NSmart");
            doc.AppendChild(qaNode);

            try
            {
                var sr = new StreamReader(input);
                var inputText = sr.ReadToEnd();
                sr.Close();

                var inputCollections = HttpUtility.ParseQueryString(inputText);

                // Action is stored as eventId. Unlike SaveNewEventData, neither UserId nor Date is
                // read, because this method never creates a log.
                var eventId = inputCollections["Action"];
                var eventLogId = inputCollections["LogId"];
                var description = inputCollections["Description"];
                var time = inputCollections["Time"];
                var userSessionId = inputCollections["UserSessionId"];
                var sessionId = inputCollections["SessionId"];
                var taskId = inputCollections["TaskId"];
                // The same two-step session check as SaveNewEventData, with the same outcome when
                // the first check fails.
                if (!IsSessionAuthenticated(userSessionId, userSessionId)) throw new UnauthorizedAccessException(Resources.SessionExpired);
                try
                {
                    if (IsSessionAuthenticated("User_" + sessionId, sessionId))
                    {
                        // This is the only branch. An empty, missing or -1 LogId skips it, so no
                        // Result is appended and the reply is an empty NSmart root.
                        if (!string.IsNullOrEmpty(eventLogId) && Convert.ToInt64(eventLogId) != -1)
                        {
                            var eventLog = taskRepository.GetEventLog(Convert.ToInt64(eventLogId));
                            eventLog.Description = description;
                            // Only the time of day is taken from the parsed value. The date that
                            // DateTime.Parse attaches to a bare time is discarded by the next
                            // line.
                            var serverTimeStamp = DateTime.Parse(time);
                            // The stored date is kept and its time replaced. For example, a log at
                            // 08:55 on its day with Time "09:10" becomes 09:10 on that same day.
                            eventLog.TimeStamp = (eventLog.TimeStamp.Date + serverTimeStamp.TimeOfDay);

                            if (eventId.Equals("SI"))
                            {
                                eventLog.EventId = Events.In;
                            }
                            else
                            {
                                eventLog.EventId = Events.Out;
                            }
                            // TaskId is overwritten on every update. A missing value makes
                            // Int64.Parse throw ArgumentNullException, which the inner catch turns
                            // into an error Result.
                            eventLog.TaskId = Int64.Parse(taskId);
                            long number;
                            var facilityClosed = false;
                            eventLog.LogType = EventLogType.Self;
                            var evt = false;

                            // The outcomes map to Result texts exactly as in SaveNewEventData, all
                            // with Code "00".
                            if (eventLogRepository.PutEventLog(eventLog, null, out facilityClosed, out number, out evt, true, false))
                            {
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = "Attendance Log Saved Successfully.";
                            }
                            else if (facilityClosed)
                            {
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = Module.Utility.Resources.Resources.ShiftNotFound;
                            }
                            else
                            {
                                var resultElement = doc.CreateElement("Result");
                                var attr1 = doc.CreateAttribute("Code");
                                attr1.InnerText = "00";
                                resultElement.Attributes.Append(attr1);
                                qaNode.AppendChild(resultElement);
                                resultElement.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                            }
                        }
                    }
                    else
                    {
                        // The CE reply, with a login Uri, matches the one SaveNewEventData sends
                        // when the second check fails.
                        var resultElement = doc.CreateElement("Result");
                        var attr1 = doc.CreateAttribute("Code");
                        attr1.InnerText = "CE";
                        resultElement.Attributes.Append(attr1);
                        qaNode.AppendChild(resultElement);
                        resultElement.InnerText = Module.Utility.Resources.Resources.SessionExpired;

                        var uri = doc.CreateElement("Uri");
                        uri.InnerText = GetApplicationURI("Login");
                        qaNode.AppendChild(uri);
                    }
                }
                catch (Exception e)
                {
                    // The log labels used here are the same strings as in SaveNewEventData, so a
                    // log entry's label alone does not show which of the two methods raised it.
                    var resultElement = doc.CreateElement("Result");
                    var attr1 = doc.CreateAttribute("Code");
                    attr1.InnerText = "00";
                    resultElement.Attributes.Append(attr1);
                    qaNode.AppendChild(resultElement);
                    resultElement.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                    NLogger.GetLogger(ModuleName.Service).LogError("SaveNewEventData : MobileApp-1 ", e);
                }
            }
            catch (Exception e)
            {
                // Reached on body read or decode failures, or when the first session check throws.
                var resultElement = doc.CreateElement("Result");
                var attr1 = doc.CreateAttribute("Code");
                attr1.InnerText = "00";
                resultElement.Attributes.Append(attr1);
                qaNode.AppendChild(resultElement);
                resultElement.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError("SaveEventData : MobileApp-3 ", e);
            }

            // Serialization and content-type handling match SaveNewEventData, so both endpoints
            // return the same XML layout.
            using (var sw = new StringWriter())
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (var writer = XmlWriter.Create(sw, settings))
                {
                    doc.WriteTo(writer);
                }
                sb.Append(sw);
            }
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            return PrepareResponse(sb.ToString());
        }
    }
}
