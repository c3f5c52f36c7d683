/*
 * Checks how ExtractFieldValue turns filter text into a value for a column: a CASE label, an
 * integer, a placeholder date or null for empty text.
 */
using System;
using Xunit;

namespace MELDADEX.Reports.Core.Tests
{
    public class ReportDefinitionTests
    {
        [Fact]
        public void ExtractFieldValue_ResolvesLabelsNumbersPlaceholdersAndEmptyFields()
        {
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(TestFiles.SalesReport), TestFiles.ConnectionString);
            Column status = report.Columns[0], qty = report.Columns[3], date = report.Columns[4];
            // LastMonthEnd is the day before this month's first day, matched here without regard
            // to case.
            DateTime monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            Assert.Equal("Not Paid", report.ExtractFieldValue(status, "2"));
            Assert.Equal(42, report.ExtractFieldValue(qty, "42"));
            Assert.Equal(monthStart.AddDays(-1), report.ExtractFieldValue(date, "<LastMonthEnd>"));
            Assert.Null(report.ExtractFieldValue(date, ""));
        }
    }
}
