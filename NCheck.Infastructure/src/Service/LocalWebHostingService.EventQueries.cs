/*
 * Two web endpoints read a URL-encoded form body, check the session for the request's URLLastPart,
 * and answer with an indented XML document whose root element is "Root". GetEvents loads the event
 * logs in one day's range for a user and task and writes each one as an "event" element.
 * DeleteEventData removes a single event log by id. Both pass the "cat" field to SetCategory
 * before the session check. A failed session check adds a status-text element with expired="1" and
 * a status element, and a caught exception adds status-text with expired="0" and a logged error.
 * Both hand the serialized text to PrepareResponse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;
using NCheck.Core.Util;
using Task = NCheck.Core.Model.Task;

namespace NCheck.Infastructure.Service
{
  public partial class LocalWebHostingService : IWebHostingService
  {
    /// <summary>
    /// Has two catch layers: the outer one covers reading and parsing the body, and the inner one
    /// covers the session check, query and XML building. Both layers write the same error element,
    /// so the client cannot tell which stage failed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Stream GetEvents(Stream input)
    {
      StringBuilder sb = new StringBuilder();
      XmlDocument xmlDoc = new XmlDocument();
      XmlElement root = xmlDoc.CreateElement("Root");
      xmlDoc.AppendChild(root);

      try
      {
        var sr = new StreamReader(input);
        var myStr = sr.ReadToEnd();
        sr.Close();
        // Fields missing from the body come back as null rather than throwing.
        var queryCol = HttpUtility.ParseQueryString(myStr);
        string id = queryCol["tb_ajaxControls_tb_users_hfSelectesUser_ClientState"];
        string year = queryCol["year"];
        string month = queryCol["month"];
        string day = queryCol["day"];
        // Convert.ToInt32 turns a missing field into 0, but non-numeric text throws
        // FormatException, which reaches the outer catch.
        int numevents = Convert.ToInt32(queryCol["numevents"]);
        int cate = Convert.ToInt32(queryCol["cate"]);
        // Convert.ToBoolean accepts "true" or "false" in any case and gives false for a missing
        // field; other text throws. isBySeq, by contrast, is true only for the exact lowercase
        // string "true".
        bool isUserId = Convert.ToBoolean(queryCol["isUserId"]);
        bool isBySeq = queryCol["isBySeq"] == "true";
        string URLLastPart = queryCol["URLLastPart"];
        string taskIdString = queryCol["tb_ajaxControls_tb_tasks_hfSelectesTask_ClientState"];
        string USMKategorija = queryCol["cat"];
        SetCategory(USMKategorija);
        System.Globalization.CultureInfo cult = GetUserPreferredCulture();
        if (cult == null)
        {
          cult = GetUserPreferredCulture();
        }
        // A missing or zero taskIdint becomes -1 before it is passed to the query.
        long taskId = Convert.ToInt64(queryCol["taskIdint"]);
        if (taskId == 0)
        {
          taskId = -1;
        }
        // Only cate == 2 turns uiOrder on; any other value, including a missing cate read as 0,
        // leaves it off.
        bool uiOrder = (cate == 2) ? true : false;
        // Setting the thread culture also affects later ToString calls that take no format
        // provider, such as the event count.
        Thread.CurrentThread.CurrentCulture = cult;
        try
        {
          // The session key is the literal prefix plus URLLastPart, so a missing URLLastPart
          // checks the key "SessionLogInUser" alone.
          if (!IsSessionAuthenticated("SessionLogInUser" + URLLastPart, URLLastPart))
          {
            XmlElement statusText = xmlDoc.CreateElement("status-text");
            XmlAttribute expired = xmlDoc.CreateAttribute("expired");
            expired.InnerText = "1";
            statusText.Attributes.Append(expired);
            root.AppendChild(statusText);
            statusText.InnerText = Module.Utility.Resources.Resources.SessionExpired;
            XmlElement status = xmlDoc.CreateElement("status");
            status.InnerText = GetSessionStausString("USMKategorija");
            root.AppendChild(status);
          }
          else
          {
            // firstTaskId is an instance field, cached here from the first task returned by
            // GetRangeById(0, 1). If that call returns no tasks, taskList[0] throws and the inner
            // catch reports ErrorOccurred.
            if (firstTaskId == -1)
            {
              List<Core.Model.Task> taskList = taskRepository.GetRangeById(0, 1).ToList();
              this.firstTaskId = taskList[0].TaskId;
            }
            // An impossible date such as month 13 or day 31 in April throws here and is reported
            // through the inner catch.
            DateTime date = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            DateTime startTime = date;
            DateTime stopTime = GetDayStartTime(1.ToString());
            DateTime rangeStart = new DateTime();
            DateTime rangeStop = new DateTime();
            // The range passed to the query is the adjusted pair rangeStart and rangeStop, not the
            // raw day.
            DateTimeUtil.GetAjustedDatesRangeOnDayBegin(date, startTime, stopTime, out rangeStart, out rangeStop);
            long userId = -1;
            // When isUserId is false, id is treated as a user name and resolved through the
            // repository, except that "-1" keeps userId at -1. When isUserId is true, id must
            // parse as a long.
            if (!isUserId)
            {
              if (id != "-1")
                userId = userRepository.GetUserByUserName(id).UserId;
            }
            else
              userId = Convert.ToInt64(id);
            // numevents is passed through unchanged, so a missing value arrives as 0.
            var eventLogs = taskRepository.GetRawEventLogViewRange(1, numevents, userId, taskId, uiOrder, isBySeq, rangeStart, rangeStop, stopTime, -1, -1).ToList();

            XmlElement numEventsXML = xmlDoc.CreateElement("numEvents");
            // Reports how many rows the query actually returned, which can differ from the
            // requested numevents.
            numEventsXML.InnerText = eventLogs.Count.ToString();
            root.AppendChild(numEventsXML);

            XmlElement dayStartTimeXML = xmlDoc.CreateElement("day_start_time");
            if (firstTaskId == -1)
            {
              List<Core.Model.Task> taskList = taskRepository.GetRangeById(0, 1).ToList();
              this.firstTaskId = taskList[0].TaskId;
            }
            TimeSpan ts = GetDayStartTime(firstTaskId.ToString()).TimeOfDay;
            // The time is written without zero padding; a start time of 06:05:00 gives "(6-5-0)".
            dayStartTimeXML.InnerText = String.Format("({0}-{1}-{2})", ts.Hours, ts.Minutes, Math.Floor((decimal)(ts.Seconds)));
            root.AppendChild(dayStartTimeXML);
            XmlElement events = xmlDoc.CreateElement("events");
            root.AppendChild(events);
            // Each event gets its child elements in a fixed order: CheckId, UserName, TimeStamp,
            // TaskDescription, CheckType, CheckStatus, UserId, Description and TaskId.
            foreach (var ev in eventLogs)
            {
              XmlElement evnt = xmlDoc.CreateElement("event");
              events.AppendChild(evnt);
              XmlElement eventLogId = xmlDoc.CreateElement("CheckId");
              eventLogId.InnerText = ev.EventLogId.ToString();
              evnt.AppendChild(eventLogId);
              XmlElement userIdXML = xmlDoc.CreateElement("UserName");
              userIdXML.InnerText = ev.UserName;
              evnt.AppendChild(userIdXML);
              XmlElement timeStampXML = xmlDoc.CreateElement("TimeStamp");
              timeStampXML.InnerText = ev.TimeStamp.ToString(cult);
              evnt.AppendChild(timeStampXML);


              XmlElement TaskInstanceXML = xmlDoc.CreateElement("TaskDescription");
              // GetTask runs once per event row. An unknown task or a null description produces an
              // empty TaskDescription element instead of an error.
              Core.Model.Task task = taskRepository.GetTask(ev.TaskId);
              if (task != null && task.Description != null)
              {
                TaskInstanceXML.InnerText = task.Description;
              }
              else
              {
                TaskInstanceXML.InnerText = "";
              }
              evnt.AppendChild(TaskInstanceXML);


              XmlElement eventTypeIdXML = xmlDoc.CreateElement("CheckType");
              // Only Events.In is shown as CheckIn; every other EventId value is labelled
              // CheckOut.
              eventTypeIdXML.InnerText = (ev.EventId == Events.In) ? Module.Utility.Resources.Resources.CheckIn : Module.Utility.Resources.Resources.CheckOut;
              evnt.AppendChild(eventTypeIdXML);
              XmlElement statusXML = xmlDoc.CreateElement("CheckStatus");
              statusXML.InnerText = GetTaskInstanceStatus(ev.TaskInstanceStatus);
              evnt.AppendChild(statusXML);

              // The element named UserId holds the numeric user id, formatted with the user's
              // culture.
              XmlElement LogDescriptionXML = xmlDoc.CreateElement("UserId");
              LogDescriptionXML.InnerText = ev.UserId.ToString(cult);
              evnt.AppendChild(LogDescriptionXML);

              XmlElement descriptionXML = xmlDoc.CreateElement("Description");
              descriptionXML.InnerText = ev.Description;
              evnt.AppendChild(descriptionXML);

              XmlElement taskIdXML = xmlDoc.CreateElement("TaskId");
              taskIdXML.InnerText = ev.TaskId.ToString();
              evnt.AppendChild(taskIdXML);
            }
          }
        }
        catch (Exception exc)
        {
          XmlElement statusText = xmlDoc.CreateElement("status-text");
          XmlAttribute expired = xmlDoc.CreateAttribute("expired");
          expired.InnerText = "0";
          statusText.Attributes.Append(expired);
          root.AppendChild(statusText);
          statusText.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
          // This path logs the exception first and then a separate error line.
          NLogger.GetLogger(ModuleName.Service).LogException(exc);
          NLogger.GetLogger(ModuleName.Service).LogError("Error on Default.aspx GetEvents");
        }
      }
      catch (Exception ex)
      {
        XmlElement statusText = xmlDoc.CreateElement("status-text");
        XmlAttribute expired = xmlDoc.CreateAttribute("expired");
        expired.InnerText = "0";
        statusText.Attributes.Append(expired);
        root.AppendChild(statusText);
        statusText.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
        NLogger.GetLogger(ModuleName.Service).LogException(ex);
        NLogger.GetLogger(ModuleName.Service).LogError("Error on Default.aspx GetEvents");
      }
      // The XmlWriter is disposed before sw is appended, so its buffered output has been flushed
      // into the StringWriter; sb.Append(sw) then appends the writer's text.
      using (StringWriter sw = new StringWriter())
      {
        XmlWriterSettings settings = new XmlWriterSettings
        {
          Indent = true
        };

        // Create the XmlWriter object and write some content. 
        using (XmlWriter writer = XmlWriter.Create(sw, settings))
        {
          xmlDoc.WriteTo(writer);
        }
        sb.Append(sw);
      }
      return PrepareResponse(sb.ToString());
    }

    /// <summary>
    /// Turns a TaskInstanceStatus into a localized label. SequenceNotFollowed and SameEventRepeat
    /// both map to the Error text, CheckedIn reuses the CheckIn label, and any value not listed
    /// gives an empty string.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
        

        private string GetTaskInstanceStatus(Core.Model.TaskInstanceStatus TaskInstanceStatus)
    {
      switch (TaskInstanceStatus)
      {
        case Core.Model.TaskInstanceStatus.Valid:
          return Module.Utility.Resources.Resources.Valid;
        case Core.Model.TaskInstanceStatus.DoesNotStartFromFirst:
          return Module.Utility.Resources.Resources.DoesNotStartFromFirst;
        case Core.Model.TaskInstanceStatus.SequenceNotFollowed:
          return Module.Utility.Resources.Resources.Error;
        case Core.Model.TaskInstanceStatus.SameEventRepeat:
          return Module.Utility.Resources.Resources.Error;
        case Core.Model.TaskInstanceStatus.SequenceNotFinished:
          return Module.Utility.Resources.Resources.SequenceNotFinished;
        case Core.Model.TaskInstanceStatus.Deleted:
          return Module.Utility.Resources.Resources.Deleted;
        case Core.Model.TaskInstanceStatus.CheckedIn:
          return Module.Utility.Resources.Resources.CheckIn;
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Parses and error-handles the request like GetEvents, but the only data change is a single
    /// RemoveEventLog call. Its response carries only a status-text element, plus a status element
    /// when the session has expired.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
        

        
    public Stream DeleteEventData(Stream input)
    {
      StringBuilder sb = new StringBuilder();
      XmlDocument xmlDoc = new XmlDocument();
      XmlElement root = xmlDoc.CreateElement("Root");
      xmlDoc.AppendChild(root);

      try
      {
        var sr = new StreamReader(input);
        var myStr = sr.ReadToEnd();
        sr.Close();
        var queryCol = HttpUtility.ParseQueryString(myStr);
        string eventLogId = queryCol["eventLogId"];
        string thisURLLastPart = queryCol["URLLastPart"];
        string USMKategorija = queryCol["cat"];
        SetCategory(USMKategorija);

        try
        {
          if (IsSessionAuthenticated("SessionLogInUser" + thisURLLastPart, thisURLLastPart))
          {
            // A null, empty or "-1" eventLogId skips the deletion, yet the success message below
            // is still returned. Non-numeric text throws FormatException inside the inner try.
            if (!string.IsNullOrEmpty(eventLogId) && Convert.ToInt64(eventLogId) != -1)
            {
              long currentCheckId = -1;
              // The currentCheckId returned through the out parameter is not used afterwards.
              eventLogRepository.RemoveEventLog(Convert.ToInt64(eventLogId),
                                                     out currentCheckId);
            }
            XmlElement statusText = xmlDoc.CreateElement("status-text");
            XmlAttribute expired = xmlDoc.CreateAttribute("expired");
            expired.InnerText = "0";
            statusText.Attributes.Append(expired);
            root.AppendChild(statusText);
            // The success text is a fixed English string, while the other messages come from the
            // localized resources.
            statusText.InnerText = "Successfully deleted";
          }
          else
          {
            XmlElement statusText = xmlDoc.CreateElement("status-text");
            XmlAttribute expired = xmlDoc.CreateAttribute("expired");
            expired.InnerText = "1";
            statusText.Attributes.Append(expired);
            root.AppendChild(statusText);
            statusText.InnerText = Module.Utility.Resources.Resources.SessionExpired;

            XmlElement status = xmlDoc.CreateElement("status");
            status.InnerText = GetSessionStausString("USMKategorija");
            root.AppendChild(status);
          }
        }
        catch (Exception exc)
        {
          XmlElement statusText = xmlDoc.CreateElement("status-text");
          XmlAttribute expired = xmlDoc.CreateAttribute("expired");
          expired.InnerText = "0";
          statusText.Attributes.Append(expired);
          root.AppendChild(statusText);
          statusText.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
          // Unlike GetEvents, this logs the message and the exception in a single LogError call.
          NLogger.GetLogger(ModuleName.Service).LogError("Error on Default.aspx DeleteEventData", exc);
        }
      }
      catch (Exception ex)
      {
        XmlElement statusText = xmlDoc.CreateElement("status-text");
        XmlAttribute expired = xmlDoc.CreateAttribute("expired");
        expired.InnerText = "0";
        statusText.Attributes.Append(expired);
        root.AppendChild(statusText);
        statusText.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
        NLogger.GetLogger(ModuleName.Service).LogError("Error on Default.aspx DeleteEventData", ex);
      }
      using (StringWriter sw = new StringWriter())
      {
        XmlWriterSettings settings = new XmlWriterSettings
        {
          Indent = true
        };

        // Create the XmlWriter object and write some content. 
        using (XmlWriter writer = XmlWriter.Create(sw, settings))
        {
          xmlDoc.WriteTo(writer);
        }
        sb.Append(sw);
      }
      // WebOperationContext.Current is null outside a WCF web call, so the XML content type is set
      // only when a live response exists.
      if (WebOperationContext.Current != null)
      {
        WebOperationContext.Current.OutgoingResponse.ContentType =
            "text/xml; charset=utf-8";
      }
      return PrepareResponse(sb.ToString());
    }
  }
}
