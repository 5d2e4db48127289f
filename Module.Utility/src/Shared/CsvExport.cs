/*
 * Turns a list of report objects into CSV text or bytes by reading each public property through
 * reflection. Export writes an optional header row of localized labels and then one line per
 * object; a chain of checks on the report type and property type picks the converter that formats
 * each value. ExportToBytes sends monthly and daily summaries through a pivot layout with one row
 * per employee and one column per date and kind of hours. Every other type gets the UTF-8 bytes of
 * Export. The converter fields are created in the constructor and shared by all export calls on
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;  // CultureInfo.

using Module.Utility.Converters;

using NCheck.Core.Model;

namespace Module.Utility.Shared
{
    /// <summary>
    /// Generic over the report row type; the output layout depends on which report class T is,
    /// because that is compared with typeof at run time in both the header and row loops.
    /// </summary>
    public class CsvExport<T> where T : class
    {
        /// <summary>
        /// Read at export time rather than copied, so changes to this list after construction show
        /// up in later exports; a null list makes the row loop throw.
        /// </summary>
        public List<T> Objects;

        /// <summary>
        /// Each converter is created once per exporter and reused for every value it formats.
        /// </summary>
        private TimespanToToTimeRangeConverter m_TimespanToToTimeRangeConverter;
        private DateTimeToShortStringConverter m_DateTimeToShortStringConverter;
        private CheckOutTimeToStringConverter m_CheckOutTimeToStringConverter;
        private CheckInTimeToStringConverter m_CheckInTimeToStringConverter;
        private EfficiencyToStringConverter m_EfficiencyToStringConverter;


        /// <summary>
        /// Builds all converters up front so the format helpers never see a null converter field.
        /// </summary>
        public CsvExport(List<T> objects)
        {
            m_TimespanToToTimeRangeConverter = new TimespanToToTimeRangeConverter();
            m_DateTimeToShortStringConverter = new DateTimeToShortStringConverter();
            m_CheckOutTimeToStringConverter = new CheckOutTimeToStringConverter();
            m_CheckInTimeToStringConverter = new CheckInTimeToStringConverter();
            m_EfficiencyToStringConverter = new EfficiencyToStringConverter();

            // Keeps the caller's list reference; the list is not copied.
            Objects = objects;
        }

        /// <summary>
        /// Export to a string.
        /// </summary>
        /// <returns></returns>
        public string Export()
        {
            // Convenience overload that always includes the localized header line.
            return Export(true);
        }

        /// <summary>
        /// Export as CSV.
        /// </summary>
        /// <param name="includeHeaderLine">Determines if we should include a header line with the name of each property as the first line.</param>
        /// <returns>All objects as CSV</returns>
        public string Export(bool includeHeaderLine)
        {
            // The header line and all data lines go into one builder, and each line ends with
            // Environment.NewLine from AppendLine.
            StringBuilder sb = new StringBuilder();

            // Header and row loops walk this same list in the same order, so column N of the
            // header always labels value N of each row, as long as both loops skip the same
            // properties.
            IList<System.Reflection.PropertyInfo> propInfos = typeof(T).GetProperties();
            // When false, the result holds only data lines, and an empty Objects list yields an
            // empty string.
            if (includeHeaderLine) //Include header line in result i.e. the name of all fields on the first line
            {
                foreach (System.Reflection.PropertyInfo pi in propInfos)
                {
                    // The ID property is never exported, neither as a header nor as a value.
                    if (pi.Name.Equals("ID") == false)
                    {
                        // These type-specific skips must stay identical to the ones in the row
                        // loop below; if one list changes without the other, every later column is
                        // shifted under the wrong header.
                        if ((typeof(T) == typeof(ReportAbsenteeView)) && (pi.Name.Equals("ShiftStartDisplay")))
                            continue;

                        if ((typeof(T) == typeof(ReportAbsenteeView)) && (pi.Name.Equals("ReportStartDay")))
                           continue;

                        if ((typeof(T) == typeof(ReportAbsenteeView)) && (pi.Name.Equals("ShiftName")))
                            continue;

                        if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.Name.Equals("ShiftStartDisplay")))
                            continue;

                        if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.Name.Equals("ReportStartDay")))
                            continue;

                        if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.Name.Equals("ShiftName")))
                            continue;

                        // Worksheet detail rows leave out the two hour columns whose names end in
                        // D, matching the skips in the row loop.
                        if ((typeof(T) == typeof(ReportUserWorkSheetDetail)) && (pi.Name.Equals("WorkedHrsD")))
                            continue;
                        if ((typeof(T) == typeof(ReportUserWorkSheetDetail)) && (pi.Name.Equals("OverTimeHrsD")))
                            continue;

                        // Looks up a localized label keyed by the raw property name; it is used
                        // only when none of the explicit name mappings below match, and an empty
                        // or missing entry falls back to the property name itself.
                        string resource = Resources.Resources.ResourceManager.GetString(pi.Name);
                        // Explicit mappings win over the name-keyed lookup, and several property
                        // names share one label, e.g. ShiftStart and NewStartTime both print the
                        // ShiftStart text.
                        if (pi.Name.Equals("UserCode"))
                        {
                            sb.Append(Resources.Resources.EmployeeID).Append(",");
                        }
                        else if (pi.Name.Equals("Direction"))
                        {
                            sb.Append(Resources.Resources.Direction).Append(",");
                        }
                        else if (pi.Name.Equals("Time"))
                        {
                            sb.Append(Resources.Resources.Time).Append(",");
                        }
                        else if (pi.Name.Equals("ShiftStart"))
                        {
                            sb.Append(Resources.Resources.ShiftStart).Append(",");
                        }
                        else if (pi.Name.Equals("ShiftIn"))
                        {
                            sb.Append(Resources.Resources.CheckIn).Append(",");
                        }
                        else if (pi.Name.Equals("Name"))
                        {
                            sb.Append(Resources.Resources.Name).Append(",");
                        }
                        else if (pi.Name.Equals("ShiftName"))
                        {
                            sb.Append(Resources.Resources.Shift).Append(",");
                        }
                        else if (pi.Name.Equals("ShiftDate"))
                        {
                            // The Shift and Date labels are joined with no separator between them.
                            sb.Append(Resources.Resources.Shift + Resources.Resources.Date).Append(",");
                        }
                        else if (pi.Name.Equals("DeviceName"))
                        {
                            sb.Append(Resources.Resources.Device).Append(",");
                        }
                        else if (pi.Name.Equals("NewStartTime"))
                        {
                            sb.Append(Resources.Resources.ShiftStart).Append(",");
                        }
                        else if (pi.Name.Equals("WorkedHrsD"))
                        {
                            sb.Append(Resources.Resources.WorkedHoursDInShort).Append(",");
                        }
                        else if (pi.Name.Equals("OverTimeHrs"))
                        {
                            sb.Append(Resources.Resources.OvertimeHours).Append(",");
                        }
                        else if (pi.Name.Equals("OverTimeHrsD"))
                        {
                            sb.Append(Resources.Resources.OvertimeHoursDInShort).Append(",");
                        }
                        else if (pi.Name.Equals("BreakHrs"))
                        {
                            sb.Append(Resources.Resources.BreakHrs).Append(",");
                        }
                        else if (pi.Name.Equals("LateArrival"))
                        {
                            sb.Append(Resources.Resources.LateArrival).Append(",");
                        }
                        else if (pi.Name.Equals("LateDeparture"))
                        {
                            sb.Append(Resources.Resources.LateDeptarture).Append(",");
                        }
                        else if (pi.Name.Equals("Unproductive"))
                        {
                            sb.Append(Resources.Resources.Unproductive).Append(",");
                        }
                        else if (pi.Name.Equals("Productive"))
                        {
                            sb.Append(Resources.Resources.Productive).Append(",");
                        }
                        else if (pi.Name.Equals("EarlyArrival"))
                        {
                            sb.Append(Resources.Resources.EarlyArrival).Append(",");
                        }
                        else if (pi.Name.Equals("EarlyDeparture"))
                        {
                            sb.Append(Resources.Resources.EarlyDeparture).Append(",");
                        }
                        else if (pi.Name.Equals("StartDate"))
                        {
                            sb.Append(Resources.Resources.Date).Append(",");
                        }
                        else if (pi.Name.Equals("EndTimeShift"))
                        {
                            sb.Append(Resources.Resources.ShiftEnd).Append(",");
                        }
                        else if (!string.IsNullOrEmpty(resource))
                        {
                            // Header labels are written as they are, without the quoting that
                            // GetDataToString applies to values.
                            sb.Append(resource).Append(",");
                        }
                        else
                        {
                            // Fallback: the bare property name becomes the column heading.
                            sb.Append(pi.Name).Append(",");
                        }
                    }  
                }
                // Drops the trailing comma left by the last label before ending the line; this
                // needs at least one exported property, since removing from an empty builder
                // throws.
                sb.Remove(sb.Length - 1, 1).AppendLine();
            }

            // One output line per object, in list order.
            foreach (T obj in Objects)
            {
                foreach (System.Reflection.PropertyInfo pi in propInfos)
                {
                    // Same ID exclusion as the header loop, keeping values aligned with their
                    // labels.
                    if (pi.Name.Equals("ID") == false)
                    {
                        if ((typeof(T) == typeof(ReportAbsenteeView)) && (pi.Name.Equals("ShiftStartDisplay")))
                            continue;

                        if ((typeof(T) == typeof(ReportAbsenteeView)) && (pi.Name.Equals("ReportStartDay")))
                            continue;

                        if ((typeof(T) == typeof(ReportAbsenteeView)) && (pi.Name.Equals("ShiftName")))
                            continue;

                        if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.Name.Equals("ShiftStartDisplay")))
                            continue;

                        if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.Name.Equals("ReportStartDay")))
                            continue;

                        if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.Name.Equals("ShiftName")))
                            continue;

                        if ((typeof(T) == typeof(ReportUserWorkSheetDetail)) && (pi.Name.Equals("WorkedHrsD")))
                            continue;
                        if ((typeof(T) == typeof(ReportUserWorkSheetDetail)) && (pi.Name.Equals("OverTimeHrsD")))
                            continue;

                        // The first branch whose report type and declared property type both match
                        // decides the formatter. Only properties declared exactly as TimeSpan,
                        // DateTime or float match here, so a nullable TimeSpan falls through to
                        // GetDataToString.
                        if ((typeof(T) == typeof(ReportMonthlySummary)) && (pi.PropertyType.Equals(typeof(TimeSpan))))
                        {
                            sb.Append(GetTimeRangeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportDailySummary)) && (pi.PropertyType.Equals(typeof(TimeSpan))))
                        {
                            sb.Append(GetTimeRangeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportWorkingDetail)) && (pi.PropertyType.Equals(typeof(TimeSpan))))
                        {
                            sb.Append(GetTimeRangeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportWorkingDetail)) && (pi.PropertyType.Equals(typeof(DateTime))))
                        {
                            // Working-detail dates go through the short-date converter instead of
                            // the fixed yyyy-MM-dd format in GetDataToString.
                            sb.Append(GetDateTimeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.PropertyType.Equals(typeof(TimeSpan))))
                        {
                            sb.Append(GetTimeRangeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportLateCheckoutView)) && (pi.PropertyType.Equals(typeof(DateTime))))
                        {
                            // On late check-out reports, every DateTime property is formatted by
                            // the check-out converter.
                            sb.Append(ShowCheckOut(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportLateCheckinView)) && (pi.PropertyType.Equals(typeof(TimeSpan))))
                        {
                            sb.Append(GetTimeRangeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportLateCheckinView)) && (pi.PropertyType.Equals(typeof(DateTime))))
                        {
                            // On late check-in reports, every DateTime property is formatted by
                            // the check-in converter.
                            sb.Append(ShowCheckIn(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportProductivityDetail)) && (pi.PropertyType.Equals(typeof(TimeSpan))))
                        {
                            sb.Append(GetTimeRangeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportProductivityDetail)) && (pi.PropertyType.Equals(typeof(DateTime))))
                        {
                            sb.Append(GetDateTimeToString(pi.GetValue(obj, null))).Append(",");
                        }
                        else if ((typeof(T) == typeof(ReportProductivityDetail)) && (pi.PropertyType.Equals(typeof(float))))
                        {
                            // Float properties of productivity rows are treated as efficiency
                            // values and formatted by the efficiency converter.
                            sb.Append(ShowEfficient(pi.GetValue(obj, null))).Append(",");
                        }
                        else
                        {
                            // Every type or property not matched above uses the generic formatter,
                            // which also handles CSV quoting.
                            sb.Append(GetDataToString(pi.GetValue(obj, null))).Append(",");
                        }

                    }
                }
                // Same trailing-comma removal as the header, applied once per row.
                sb.Remove(sb.Length - 1, 1).AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Passes the raw float through the efficiency converter using the current culture; a null
        /// result becomes an empty cell.
        /// </summary>
        private string ShowEfficient(object data)
        {
            object value = m_EfficiencyToStringConverter.Convert(data, typeof(string), null, CultureInfo.CurrentCulture);
            if (value != null)
                return value.ToString();
            return string.Empty;
        }

        /// <summary>
        /// Same pattern as ShowEfficient, but uses the check-in converter for DateTime values.
        /// </summary>
        private string ShowCheckIn(object data)
        {
            object value = m_CheckInTimeToStringConverter.Convert(data, typeof(string), null, CultureInfo.CurrentCulture);
            if (value != null)
                return value.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Same pattern, using the check-out converter.
        /// </summary>
        private string ShowCheckOut(object data)
        {
            object value = m_CheckOutTimeToStringConverter.Convert(data, typeof(string), null, CultureInfo.CurrentCulture);
            if (value != null)
                return value.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Same pattern, using the short-date converter.
        /// </summary>
        private string GetDateTimeToString(object data)
        {
            object value = m_DateTimeToShortStringConverter.Convert(data, typeof(string), null, CultureInfo.CurrentCulture);
            if (value != null)
                return value.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Unboxes to TimeSpan before converting; callers pass it only properties declared as
        /// TimeSpan, so the value is never null here.
        /// </summary>
        private string GetTimeRangeToString(object data)
        {
            TimeSpan timeSpan = (TimeSpan)data;            
            object value = m_TimespanToToTimeRangeConverter.Convert(timeSpan, typeof(string), null, CultureInfo.CurrentCulture);
            if (value != null)
                return value.ToString();

            return string.Empty;
        }


        /// <summary>
        /// Fixed hour-minute-second text for TimeSpan values reached through GetDataToString;
        /// anything that is not a TimeSpan gives an empty string.
        /// </summary>
        private string GetTimeRangeToString1(object obj)
        {
            try
            {
                if (obj is TimeSpan)
                {
                    TimeSpan timeValue = (TimeSpan)obj;
                    // Whole days are folded into the hour count, so 1 day 2 h 5 m 9 s gives 26
                    // hours and prints "26h 05m 09s"; D2 pads each part to at least two digits,
                    // and the hour part can grow past two digits for long spans.
                    return string.Format("{0}h {1}m {2}s", (timeValue.Days * 24 + timeValue.Hours).ToString("D2"), timeValue.Minutes.ToString("D2"), timeValue.Seconds.ToString("D2"));
                }
            }
            catch (Exception ex) { }
            return "";
        }

        private string ShowDateTime(object obj)
        {
            try
            {
                if (obj is DateTime)
                {
                    DateTime dateObj = (DateTime)obj;
                    return dateObj.ToShortDateString().ToString(CultureInfo.CurrentCulture);
                }               
            }
            catch (Exception ex) { }
            return "";
        }

        /// <summary>
        /// Writes the full Export output, header included, and replaces any existing file at path;
        /// it never uses the pivot layout that ExportToBytes chooses for summary reports.
        /// </summary>
        public void ExportToFile(string path)
        {
            System.IO.File.WriteAllText(path, Export());
        }

        /// <summary>
        /// Picks the byte layout by report type; only the two summary types get the pivoted
        /// per-employee format.
        /// </summary>
        public byte[] ExportToBytes()
        {
            //Only show Work and Ot
            if (typeof(T) == typeof(ReportMonthlySummary))
            {
                // Monthly summaries are pivoted so each employee becomes one row.
                return ShowSelectedReportOutput();
            }

            if (typeof(T) == typeof(ReportDailySummary))
            {
                // Daily summaries use the same pivot as the monthly report, over the daily summary
                // type.
                return ShowSelectedReportOutput2();
            }

            // All other types get the flat export with a header, encoded as UTF-8 without a byte
            // order mark.
            return Encoding.UTF8.GetBytes(Export());
        }

        /// <summary>
        /// Builds a pivot table from the daily summaries: one row per Name and EmployeeCode pair,
        /// then one hours cell per record of that employee. Any exception inside returns null
        /// instead of bytes.
        /// </summary>
        private byte[] ShowSelectedReportOutput2()
        {
            try
            {
                // Creeate header.
                List<string> headers = new List<string>();
                // Maps each employee group key to that employee's list of cells; the lists are
                // filled in the loop and joined only after the header is written.
                Dictionary<object, List<string>> rows = new Dictionary<object, List<string>>();

                // The cast succeeds because this method is reached only when T is
                // ReportDailySummary.
                var groupNames = (Objects as List<ReportDailySummary>).GroupBy(x => new { x.Name, x.EmployeeCode });

                // The first two header columns match the name and code cells added at the start of
                // every row.
                headers.Add(Resources.Resources.UserName);
                headers.Add(Resources.Resources.EmployeeID);
                // Date headers are taken only from the first employee group, so the header assumes
                // every later group has the same dates and kinds in the same order.
                bool isFirst = true;
                foreach (var sheet in groupNames)
                {
                    // Sorts by date, and within a date puts work records (IsWorkDetails true)
                    // before overtime ones, so each date yields its Work column first and then its
                    // Ot column.
                    var columns = sheet.OrderBy(x => x.StartDate).ThenByDescending(x => x.IsWorkDetails);
                    List<string> items = new List<string>();
                    // Rows are keyed by employee name and code; grouping by both above keeps these
                    // keys unique, so Add does not collide.
                    rows.Add(sheet.Key, items);
                    // The name goes through GetDataToString so a name holding a comma or quote
                    // gets quoted, while the employee code on the next line is added as it is.
                    items.Add(GetDataToString(columns.First().Name));
                    items.Add(columns.First().EmployeeCode);
                    foreach (var column in columns)
                    {
                        // Each record adds exactly one cell, its Hours value formatted as hours,
                        // minutes and seconds.
                        items.Add(GetTimeRangeToString(column.Hours));
                        if (isFirst)
                        {
                            if (column.IsWorkDetails)
                            {
                                // Header text is the current culture's abbreviated month, a space,
                                // the day number, then the Work label with no space between them.
                                string header = string.Format("{0} {1}{2}", column.StartDate.ToString("MMM"), column.StartDate.Day, Resources.Resources.Work);
                                headers.Add(header);
                            }
                            else
                            {
                                // Same date prefix, followed by the overtime label.
                                string header = string.Format("{0} {1}{2}", column.StartDate.ToString("MMM"), column.StartDate.Day, Resources.Resources.Ot);
                                headers.Add(header);
                            }
                        }
                    }
                    // Adding the line break as a final item makes the later String.Join end each
                    // row's text with a newline.
                    items.Add("\r\n");
                    isFirst = false;
                }
                
                // The header ends its line the same way the rows do.
                headers.Add("\r\n");
                List<byte> bytes = new List<byte>();
                // Header cells are joined with commas, and none of them are quoted.
                string csvHeader = String.Join(",", headers);
                bytes.AddRange(Encoding.UTF8.GetBytes(csvHeader));

                // Create rows.
               
                foreach(var row in rows)
                {
                    // Rows come out in the dictionary's enumeration order and are encoded one
                    // after another into the same byte list.
                    string r =  String.Join(",", row.Value);
                    bytes.AddRange(Encoding.UTF8.GetBytes(r));
                }

                // Neither the header nor the rows get a UTF-8 byte order mark.
                return bytes.ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, including a null Objects list reaching GroupBy, gives null, so
                // callers of ExportToBytes must handle a null result.
                return null;
            }
        }

        /// <summary>
        /// Monthly version of the pivot above; the flow is the same except that the list is cast to
        /// the monthly summary type.
        /// </summary>
        private byte[] ShowSelectedReportOutput()
        {
            try
            {
                // Creeate header.
                List<string> headers = new List<string>();
                Dictionary<object, List<string>> rows = new Dictionary<object, List<string>>();

                // The cast succeeds because this method runs only when T is ReportMonthlySummary.
                var groupNames = (Objects as List<ReportMonthlySummary>).GroupBy(x => new { x.Name, x.EmployeeCode });

                headers.Add(Resources.Resources.UserName);
                headers.Add(Resources.Resources.EmployeeID);
                bool isFirst = true;
                foreach(var sheet in groupNames)
                {
                    // Work records come before overtime records within each date, so each date's
                    // header pair appears in the order Work, then Ot.
                    var columns = sheet.OrderBy(x => x.StartDate).ThenByDescending(x => x.IsWorkDetails);
                    List<string> items = new List<string>();
                    rows.Add(sheet.Key, items);
                    items.Add(GetDataToString(columns.First().Name));
                    items.Add(columns.First().EmployeeCode);
                    foreach(var column in columns)
                    {
                        items.Add(GetTimeRangeToString(column.Hours));
                        if (isFirst)
                        {
                            if (column.IsWorkDetails)
                            {
                                string header = string.Format("{0} {1}{2}", column.StartDate.ToString("MMM"), column.StartDate.Day, Resources.Resources.Work);
                                headers.Add(header);
                            }
                            else
                            {
                                string header = string.Format("{0} {1}{2}", column.StartDate.ToString("MMM"), column.StartDate.Day, Resources.Resources.Ot);
                                headers.Add(header);
                            }
                        }
                    }
                    // Ends the employee's row so the next row's bytes begin on a new line.
                    items.Add("\r\n");
                    isFirst = false;
                }

                headers.Add("\r\n");
                List<byte> bytes = new List<byte>();
                string csvHeader = String.Join(",", headers);
                bytes.AddRange(Encoding.UTF8.GetBytes(csvHeader));

                // Create rows.

                foreach (var row in rows)
                {
                    string r = String.Join(",", row.Value);
                    bytes.AddRange(Encoding.UTF8.GetBytes(r));
                }

                return bytes.ToArray();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Typed overload with the same days-to-hours folding as GetTimeRangeToString1, e.g.
        /// 0:03:07 prints "00h 03m 07s".
        /// </summary>
        private string GetTimeRangeToString(TimeSpan timeValue)
        {
            return string.Format("{0}h {1}m {2}s", (timeValue.Days * 24 + timeValue.Hours).ToString("D2"), timeValue.Minutes.ToString("D2"), timeValue.Seconds.ToString("D2"));
        }

        private string GetDataToString(Object obj)
        {
            if (obj == null)
                return "";

            if (obj is System.Nullable && ((System.Data.SqlTypes.INullable)obj).IsNull)
                return ""; //Do not add null as value, else empty string.

            // Dates use an ISO-like layout that does not depend on culture.
            if (obj is DateTime)
            {
                // A value at exactly midnight is printed as a date alone, and any other time of
                // day adds hours, minutes and seconds in 24-hour form.
                if (((DateTime)obj).TimeOfDay.TotalSeconds == 0)
                    return ((DateTime)obj).ToString("yyyy-MM-dd");
                else
                    return ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // TimeSpan values use the fixed hours-minutes-seconds text rather than
            // TimeSpan.ToString.
            if (obj is TimeSpan)
            {
                return GetTimeRangeToString1(obj);
            }

            // The result of ToString depends on the value's own type and may follow the current
            // culture, e.g. for decimal separators.
            string ret = obj.ToString();

            // Replace escape sign 
            if (ret.Contains(",") || ret.Contains("\""))
                ret = "\"" + ret.Replace("\"", "\"\"") + "\"";
            // A value holding a comma or quote is wrapped in quotes with inner quotes doubled, so
            // a"b becomes "a""b".
            return ret;
        }
    }
}
