using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Module.Utility.Shared;
using Module.Utility.Util;
using NCheck.Core.Model;
using Xunit;

namespace NCheck.Tests
{
    // CSV export of report rows (004 CsvExport), as the report panel calls it: ExportToBytes; and the
    // grid export to an Excel workbook (ExcelExporter).
    public class UtilityCsvExportTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the thread's
        /// cultures before they are switched; Dispose puts them back.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;

        static UtilityCsvExportTests()
        {
            // CsvExport formats cells through the report converters, which implement WPF's
            // IValueConverter. Mono has no WPF: when PresentationFramework cannot be found, a tiny
            // assembly holding just the two converter interfaces is made here so the types load.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                new AssemblyName(args.Name).Name == "PresentationFramework" ? ConverterInterfaces() : null;
        }

        public UtilityCsvExportTests()
        {
            // Expected strings such as "03/05/2026" and "75.00 %" are invariant-culture forms;
            // under another culture dates and decimals would render differently.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
        }

        private static Assembly converterInterfaces;

        /// <summary>
        /// Built once and cached, so every resolve returns the same assembly and each interface
        /// name stands for one type only.
        /// </summary>
        private static Assembly ConverterInterfaces()
        {
            if (converterInterfaces == null)
            {
                var name = new AssemblyName("PresentationFramework") { Version = new Version(4, 0, 0, 0) };
                AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                ModuleBuilder module = assembly.DefineDynamicModule("PresentationFramework");
                const MethodAttributes abstractMethod = MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot;
                const TypeAttributes publicInterface = TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract;

                // Types are matched by full name, so the namespace and the Convert/ConvertBack
                // signatures follow WPF's IValueConverter: value, target type, parameter, culture.
                TypeBuilder single = module.DefineType("System.Windows.Data.IValueConverter", publicInterface);
                single.DefineMethod("Convert", abstractMethod, typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
                single.DefineMethod("ConvertBack", abstractMethod, typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
                single.CreateType();

                TypeBuilder multi = module.DefineType("System.Windows.Data.IMultiValueConverter", publicInterface);
                multi.DefineMethod("Convert", abstractMethod, typeof(object), new[] { typeof(object[]), typeof(Type), typeof(object), typeof(CultureInfo) });
                // The multi converter's ConvertBack is the reverse shape: it takes Type[] and
                // returns object[].
                multi.DefineMethod("ConvertBack", abstractMethod, typeof(object[]), new[] { typeof(object), typeof(Type[]), typeof(object), typeof(CultureInfo) });
                multi.CreateType();

                converterInterfaces = assembly;
            }

            return converterInterfaces;
        }

        private static string[] Lines(byte[] csv)
        {
            // Splits on '\n' and trims '\r', so either line ending works; blank lines, including a
            // trailing one, are dropped, so the count is header plus data rows.
            return Encoding.UTF8.GetString(csv).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
        }

        [Fact]
        public void ProductivityRowsGetLabelsAndFormattedValues()
        {
            var rows = new List<ReportProductivityDetail>
            {
                new ReportProductivityDetail
                {
                    Name = "Doe, John", EmployeeCode = "E1", StartDate = new DateTime(2026, 3, 5),
                    WorkedHours = new TimeSpan(1, 2, 5, 7), Efficiency = 75f
                }
            };

            string[] lines = Lines(new CsvExport<ReportProductivityDetail>(rows).ExportToBytes());

            Assert.Equal(2, lines.Length);
            string[] header = lines[0].Split(',');
            // Labels: the resource the code names, else the resource keyed by the property name,
            // else the property name itself.
            Assert.Equal("Name", header[0]);
            Assert.Contains("Worked Hours (hh:mm)", header);
            Assert.Contains("BreakHours", header);
            // Swapping the quoted name for a bare one removes its inner comma, so the data row
            // must split into exactly as many fields as the header.
            Assert.Equal(header.Length, lines[1].Replace("\"Doe, John\"", "Doe").Split(',').Length);
            // A value with a comma is quoted; days fold into hours; efficiency is a percentage.
            Assert.StartsWith("\"Doe, John\",0,E1,", lines[1]);
            Assert.Contains(",03/05/2026,", lines[1]);
            // One day, 2 h, 5 m, 7 s gives 24 + 2 = 26 hours.
            Assert.Contains(",26h 05m 07s,", lines[1]);
            // 75f becomes two decimals with a space before the percent sign.
            Assert.Contains(",75.00 %,", lines[1]);
        }

        [Fact]
        public void MonthlySummaryIsOneRowPerEmployeeWithWorkBeforeOvertime()
        {
            var day = new DateTime(2026, 3, 5);
            var rows = new List<ReportMonthlySummary>
            {
                new ReportMonthlySummary { Name = "Ann", EmployeeCode = "E1", StartDate = day, Hours = TimeSpan.FromHours(1), IsWorkDetails = false },
                new ReportMonthlySummary { Name = "Ann", EmployeeCode = "E1", StartDate = day, Hours = TimeSpan.FromHours(8), IsWorkDetails = true },
                new ReportMonthlySummary { Name = "Bob", EmployeeCode = "E2", StartDate = day, Hours = TimeSpan.FromHours(7), IsWorkDetails = true },
                new ReportMonthlySummary { Name = "Bob", EmployeeCode = "E2", StartDate = day, Hours = TimeSpan.Zero, IsWorkDetails = false }
            };

            string[] lines = Lines(new CsvExport<ReportMonthlySummary>(rows).ExportToBytes());

            // Four input rows collapse to a header plus one row per employee.
            Assert.Equal(3, lines.Length);
            // Each day adds a Work and an Ot column, headed by the day as "Mar 5"; every line ends
            // with a comma.
            Assert.EndsWith(",Mar 5Work,Mar 5Ot,", lines[0]);
            // Rows with IsWorkDetails true fill Work and false fill Ot, so Ann's 8 h lands before
            // her 1 h though it comes second in the input.
            Assert.Equal("Ann,E1,08h 00m 00s,01h 00m 00s,", lines[1]);
            // A zero overtime row still prints as 00h 00m 00s rather than an empty cell.
            Assert.Equal("Bob,E2,07h 00m 00s,00h 00m 00s,", lines[2]);
        }

        [Fact]
        public void DailySummaryKeepsNamesakesApartAndQuotesTheirName()
        {
            var day = new DateTime(2026, 3, 5);
            var rows = new List<ReportDailySummary>
            {
                new ReportDailySummary { Name = "Doe, John", EmployeeCode = "E1", StartDate = day, Hours = TimeSpan.FromHours(8), IsWorkDetails = true },
                new ReportDailySummary { Name = "Doe, John", EmployeeCode = "E2", StartDate = day, Hours = TimeSpan.FromHours(6), IsWorkDetails = true }
            };

            string[] lines = Lines(new CsvExport<ReportDailySummary>(rows).ExportToBytes());

            // Same name but different EmployeeCode stays two rows, so rows are not merged by name
            // alone.
            Assert.Equal(3, lines.Length);
            Assert.Equal("\"Doe, John\",E1,08h 00m 00s,", lines[1]);
            Assert.Equal("\"Doe, John\",E2,06h 00m 00s,", lines[2]);
        }

        [Fact]
        public void LateCheckOutRowsSkipTheSameColumnsAsTheirHeader()
        {
            var rows = new List<ReportLateCheckoutView>
            {
                new ReportLateCheckoutView
                {
                    FullName = "Ann", EmployeeCode = "E1", ShiftName = "Morning", InstanceDate = new DateTime(2026, 3, 5),
                    ShiftEndTime = new DateTime(2026, 3, 5, 17, 0, 0), CheckOutTime = null, LateHours = TimeSpan.FromMinutes(20)
                }
            };

            string[] lines = Lines(new CsvExport<ReportLateCheckoutView>(rows).ExportToBytes());

            Assert.Equal(2, lines.Length);
            // Any column left out of the header must be left out of every row too, or the fields
            // shift.
            Assert.Equal(lines[0].Split(',').Length, lines[1].Split(',').Length);
            // ShiftName is one of the skipped columns.
            Assert.DoesNotContain("Morning", lines[1]);
            Assert.Contains("03/05/2026 17:00", lines[1]);
            Assert.Contains(",00h 20m 00s", lines[1]);
        }

        [Fact]
        public void ExcelExportIsAWellFormedWorkbookWithEscapedCells()
        {
            // Two rows including the header row, and two columns; grid row 1 is the first row
            // below the header.
            var exporter = new ExcelExporter(2, 2);
            exporter.SetHeaderColumn(0, "Name");
            exporter.SetHeaderColumn(1, "In & Out");
            exporter.SetGridCell(1, 0, "Ann");
            exporter.SetGridCell(1, 1, "<late>");
            string file = Path.GetTempFileName();
            try
            {
                exporter.ExportData(file, ExcelExporter.ExportFormat.ExcelFormat);

                // SpreadsheetML namespace; Row and Cell elements are looked up inside it.
                XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
                // Loading throws if "&" or "<" were written unescaped, so a successful load
                // already checks the escaping; cell values compare after unescaping.
                var rows = XDocument.Load(file).Descendants(ss + "Row").ToList();
                Assert.Equal(2, rows.Count);
                Assert.Equal(new[] { "Name", "In & Out" }, rows[0].Elements(ss + "Cell").Select(c => c.Value));
                Assert.Equal(new[] { "Ann", "<late>" }, rows[1].Elements(ss + "Cell").Select(c => c.Value));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
