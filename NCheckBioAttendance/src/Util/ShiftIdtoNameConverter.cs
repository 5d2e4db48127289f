/*
 * Converts a task id to its shift description for WPF bindings by looking it up in
 * StaticData.TaskList, and converts text back into an enum value of the target type.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using NCheck.Core.Model.Custom;

namespace NCheckBioAttendance.Util
{
    internal class ShiftIdtoNameConverter : IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var taskId = value as long?;

            TaskWithGroups task = StaticData.TaskList.Find(x => x.TaskId == taskId);

            // An id with no matching task shows as the id plus a marker, so 42 becomes "42
            // (Deleted shift)"; a value that is not a boxed long gives a null id.
            return task != null ? task.Description : $"{taskId} ({"Deleted shift"})";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.Parse(targetType, value.ToString(), true);
        }
    }
}
