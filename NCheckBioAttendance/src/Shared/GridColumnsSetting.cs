/*
 * Builds column definitions for grids and reports. Each static method fills three parallel lists
 * (field names to bind, captions taken from the resource class, and value types), then assigns
 * them to a new DataMember; some layouts also name a date column. The lists are matched by
 * position, so the i-th name, caption and type describe one column. The user and active-user
 * layouts also append customer-specific fields that the administrator service returns for the
 * configured customer id. GetCustomReportCoulmns builds columns from a brace-delimited description
 * string, which is the form ReportManager supplies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Resources = Module.Utility.Resources.Resources;
using NCheckBioAttendance.Models;
using NCheck.Infastructure.Util;
using NCheckBioAttendance.Properties;
using Settings = NCheckBioAttendance.Properties.Settings;
using NCheck.Core.Model;

namespace NCheckBioAttendance.Shared
{
    public class GridColumnsSetting
    {
        /// <summary>
        /// Six fixed columns come first, followed by one column for each custom field in the order
        /// the service returns them. For example, two custom fields give eight entries in each
        /// list.
        /// </summary>
        public static DataMember GetUserListColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            // Each column adds exactly one entry to each of the three lists. Adding to only one
            // list would shift the caption or type of every later column.
            columnBindingAttributes.Add("Name");
            headers.Add(Resources.Name);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("LoginName");
            headers.Add(Resources.LoginName);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("IsOnline");
            // IsOnline is typed bool and is captioned with the Available resource rather than a
            // matching name.
            headers.Add(Resources.Available);
            valueTypes.Add(typeof(bool));

            columnBindingAttributes.Add("Status");
            headers.Add(Resources.Status);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("CreatedDate");
            headers.Add(Resources.CreatedDate);
            valueTypes.Add(typeof(DateTime));

            columnBindingAttributes.Add("EmailAddress");
            headers.Add(Resources.Email);
            valueTypes.Add(typeof(string));

            // The customer id is formatted with the invariant culture, so the text sent to the
            // service does not depend on the machine's locale. ToList materialises the result
            // once, so Any and the loop below work on the same list. A null ReturnValue makes
            // ToList throw ArgumentNullException.
            var customUserFields =
                ServiceManager.AdministratorService
                    .GetCustomFieldsFromCustomerToUser(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture))
                    .ReturnValue.ToList();

            // With no custom fields, only the six fixed columns are returned.
            if (customUserFields.Any())
            {
                foreach (var dictionary in customUserFields)
                {
                    // A value type outside the listed cases is typed as string, so the type list
                    // stays the same length as the field name and caption lists.
                    switch (dictionary.ValueType)
                    {
                        case "String":
                            valueTypes.Add(typeof(string));
                            break;
                        case "DateTime":
                            valueTypes.Add(typeof(DateTime));
                            break;
                        case "Int64":
                            valueTypes.Add(typeof(Int64));
                            break;
                        // "Integer" and "Int64" both map to a 64-bit column, so either spelling
                        // from the service gives the same type.
                        case "Integer":
                            valueTypes.Add(typeof(Int64));
                            break;
                        default:
                            valueTypes.Add(typeof(string));
                            break;
                    }
                    // The name and caption are added in the same iteration as the type, so each
                    // custom field grows every list by one.
                    columnBindingAttributes.Add(dictionary.FieldName);
                    headers.Add(dictionary.DisplayText);
                }
            }

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }

        /// <summary>
        /// Status is typed with the DeviceStatus enum rather than string, so the grid is given the
        /// enum type for that column.
        /// </summary>
        public static DataMember GetDeviceListColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("Description");
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));
            
            columnBindingAttributes.Add("Status");
            headers.Add(Resources.Status);
            valueTypes.Add(typeof(DeviceStatus));


            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }

        /// <summary>
        /// A single-column layout, bound to Name.
        /// </summary>
        public static DataMember GetPolicyListColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("Name");
            headers.Add(Resources.Name);
            valueTypes.Add(typeof (string));

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }

        public static DataMember GetPeripheralListColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("PeripheralId");
            headers.Add(Resources.Id);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Code");
            headers.Add(Resources.DeviceCode);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Name");
            // The Name field is shown under the Description caption, and Capability below it under
            // the Type caption.
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Capability");
            headers.Add(Resources.Type);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Status");
            headers.Add(Resources.Status);
            // Status uses the PeripheralStatus enum type, as the device layout does with
            // DeviceStatus.
            valueTypes.Add(typeof(PeripheralStatus));

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }
        /// <summary>
        /// Two string columns, LocationCode and Description, with no date column set.
        /// </summary>
        public static DataMember GetLocationListColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("LocationCode");
            headers.Add(Resources.LocationCode);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Description");
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }
        /// <summary>
        /// The task layout, like the event layout after it, has an Id column typed string and a
        /// Description column.
        /// </summary>
        public static DataMember GetTaskListColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("TaskId");
            headers.Add(Resources.Id);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Description");
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }
        public static DataMember GetEventListColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("EventId");
            headers.Add(Resources.EventId);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Description");
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }
        /// <summary>
        /// Employee name, event text and time stamp, with the time stamp also named as the date
        /// column.
        /// </summary>
        public static DataMember GetEventLogColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("Name");
            // The bound Name field is captioned with the Employee resource.
            headers.Add(Resources.Employee);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("EventDescription");
            headers.Add(Resources.Event);
            valueTypes.Add(typeof(string));


            columnBindingAttributes.Add("TimeStamp");
            headers.Add(Resources.Time);
            valueTypes.Add(typeof(DateTime));


            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            // DateColumn must name one of the fields bound above. Here it is TimeStamp, which is
            // typed DateTime. Layouts that do not set it leave DataMember's own default in place.
            dataMember.DateColumn = "TimeStamp";
            return dataMember;
        }
        public static DataMember GetErrorLogColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("From");
            // The caption is two resource words joined by a space. For example, if Start is
            // "Start" and Date is "Date", the header reads "Start Date".
            headers.Add(string.Format("{0} {1}", Resources.Start, Resources.Date));
            valueTypes.Add(typeof(DateTime));
            columnBindingAttributes.Add("To");
            headers.Add(string.Format("{0} {1}", Resources.End,Resources.Date));
            valueTypes.Add(typeof(DateTime));
            columnBindingAttributes.Add("Name");
            headers.Add(string.Format("{0} {1}", Resources.Employee, Resources.Name));
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("TaskDescription");
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Status");
            headers.Add(Resources.Status);
            // Status is typed with the TaskInstanceStatus enum.
            valueTypes.Add(typeof(TaskInstanceStatus));


            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            // From, the first column and a DateTime, is named as this layout's date column.
            dataMember.DateColumn = "From";
            return dataMember;
        }
        /// <summary>
        /// Four columns: a string Id, Name, Description and a DateTime CreatedDate.
        /// </summary>
        public static DataMember GetUserGroupColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("UserGroupId");
            headers.Add(Resources.Id);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Name");
            headers.Add(Resources.Name);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("Description");
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("CreatedDate");
            headers.Add(Resources.CreatedDate);
            valueTypes.Add(typeof(DateTime));

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }


        public static DataMember? GetReportColumns(long reportId)
        {
            return null;

        }
        public static DataMember GetEventLogGroupColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("EventLogId");
            headers.Add(Resources.Id);
            // Unlike the Id columns of the task and user-group layouts, this Id is typed Int64.
            valueTypes.Add(typeof(Int64));

            columnBindingAttributes.Add("TimeStamp");
            headers.Add(Resources.Time);
            valueTypes.Add(typeof(DateTime));

            columnBindingAttributes.Add("Description");
            headers.Add(Resources.Description);
            valueTypes.Add(typeof(string));

            columnBindingAttributes.Add("CreatedDate");
            headers.Add(Resources.CreatedDate);
            valueTypes.Add(typeof(DateTime));


            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            return dataMember;
        }
        /// <summary>
        /// Four fixed columns followed by the customer's custom user fields, fetched in the same
        /// way as in GetUserListColumns.
        /// </summary>
        public static DataMember GetActiveUsersColumns()
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();

            columnBindingAttributes.Add("Name");
            headers.Add(Resources.Name);
            valueTypes.Add(typeof(string));

            // The bound name is used exactly as written and has to match the property name on the
            // rows being displayed.
            columnBindingAttributes.Add("LastEventDescrition");
            headers.Add(Resources.CurrentEvent);
            valueTypes.Add(typeof(string));


            // LastLogTime is typed DateTime and shown under the generic Time caption.
            columnBindingAttributes.Add("LastLogTime");
            headers.Add(Resources.Time);
            valueTypes.Add(typeof(DateTime));

            columnBindingAttributes.Add("EmailAddress");
            headers.Add(Resources.Email);
            valueTypes.Add(typeof(string));

            var customUserFields =
                ServiceManager.AdministratorService
                    .GetCustomFieldsFromCustomerToUser(Settings.Default.CustomerId.ToString(CultureInfo.InvariantCulture))
                    .ReturnValue.ToList();

            if (customUserFields.Any())
            {
                foreach (var dictionary in customUserFields)
                {
                    // Matching is exact and case-sensitive. Besides the string, date and integer
                    // names, this switch also accepts a lowercase "double".
                    switch (dictionary.ValueType)
                    {
                        case "String":
                            valueTypes.Add(typeof(string));
                            break;
                        case "DateTime":
                            valueTypes.Add(typeof(DateTime));
                            break;
                        case "Int64":
                            valueTypes.Add(typeof(Int64));
                            break;
                        case "Integer":
                            valueTypes.Add(typeof(Int64));
                            break;
                        case "double":
                            valueTypes.Add(typeof(double));
                            break;
                    }
                    columnBindingAttributes.Add(dictionary.FieldName);
                    headers.Add(dictionary.DisplayText);
                }
            }

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;

            return dataMember;
        }

        /// <summary>
        /// Parses a column list of the form {Field-Caption-Type},{Field-Caption-Type} into the
        /// three parallel lists. The date column is taken from the caller.
        /// </summary>
        public static DataMember GetCustomReportCoulmns(string columns, string sortColumn, string dateColumn)
        {
            DataMember dataMember = new DataMember();
            List<string> columnBindingAttributes = new List<string>();
            List<string> headers = new List<string>();
            List<Type> valueTypes = new List<Type>();
            // Trim removes the trailing space that the report strings carry. Splitting on both
            // braces with RemoveEmptyEntries leaves the triples and the commas between them as
            // entries. For example, "{Name-Name-String},{StringField1-Employee Code-String}" gives
            // "Name-Name-String", "," and "StringField1-Employee Code-String".
            var cols = columns.Trim().Split(new[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var col in cols)
            {
                // "StringField1-Employee Code-String" splits into StringField1, "Employee Code"
                // and String; a lone "," splits into one part.
                var values = col.Trim().Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                // Only exactly three parts make a column, so the comma entries are dropped here. A
                // field or caption containing '-' splits into more parts, and that column is
                // skipped.
                if (values.Length == 3)
                {
                    columnBindingAttributes.Add(values[0]);
                    headers.Add(values[1]);
                    // The field and caption are already added at this point. An unknown type name
                    // is typed as string, so the type list stays aligned with them.
                    switch (values[2])
                    {
                        case "String":
                            valueTypes.Add(typeof(string));
                            break;
                        case "DateTime":
                            valueTypes.Add(typeof(DateTime));
                            break;
                        // TimeSpan is accepted by this switch only. In GetUserListColumns the same
                        // type name would fall to the string default.
                        case "TimeSpan":
                            valueTypes.Add(typeof(TimeSpan));
                            break;
                        case "Int64":
                            valueTypes.Add(typeof(Int64));
                            break;
                        case "Integer":
                            valueTypes.Add(typeof(Int64));
                            break;
                        case "double":
                            valueTypes.Add(typeof(double));
                            break;
                        default:
                            valueTypes.Add(typeof(string));
                            break;
                    }
                }
            }

            dataMember.ColumnBindingAttributes = columnBindingAttributes;
            dataMember.Headers = headers;
            dataMember.ValueTypes = valueTypes;
            // The value is stored as given, including the empty string that report 1 passes.
            dataMember.DateColumn = dateColumn;
            return dataMember;
        }
    }
}
