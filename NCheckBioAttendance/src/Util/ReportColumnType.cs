/*
 * Declares three kinds of report column value: string, floating point and date-time.
 */
namespace NCheckBioAttendance.Util
{
    using System.Windows;
    using System.Windows.Threading;


    public enum ReportColumnType { StringType, FloatingPoint, DateTimeType }
}
