using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

// ReportBuilder keeps the last file it loaded for MemorizeReport, and ReportDefinition its
// connection string, in statics: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELDADEX.Reports.Core.Tests
{
    internal static class TestFiles
    {
        /// <summary>
        /// A store database made once from stubs/SqlClient/store.sql. ReportDefinition.ConnectionString
        /// and the selectors' loaded tables are static, so every test that builds a definition
        /// hands it this same one.
        /// </summary>
        public static readonly string ConnectionString = MakeStore();

        private static string MakeStore()
        {
            string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store.sql"));
                command.ExecuteNonQuery();
            }
            return connectionString;
        }

        /// <summary>
        /// A report with one section of each kind, and columns for a CASE formula, a SUM, a
        /// formula without aggregate, a whole number and a date.
        /// </summary>
        public static readonly string[] SalesReport =
        {
            "Begin ReportSummary",
            "   ReportType = reporttypeSales",
            "   ReportTitle = \"Sales by Status\"",
            "   PreQuery2 = \"DELETE FROM #Sales\"",
            "   TablesQueried = \"FROM Sales\"",
            "End ReportSummary",
            "Begin TitleRow",
            "   Text = \"Monthly sales\"",
            "End TitleRow",
            "Begin Filter",
            "   FieldName = \"Sales.Date\"",
            "   FilterOp = reportfilteropBetween",
            "   FilterLoLim = \"<lastmonthstart>\"",
            "   FilterHiLim = \"<lastmonthend>\"",
            "End Filter",
            "Begin Column",
            "   FieldName = \"Sales.Status\"",
            "   Title = \"Status\"",
            "   DataType = vbInteger",
            "   Formula = \"CASE Sales.Status WHEN 1 THEN 'Open' WHEN 2 THEN 'Not Paid' ELSE 'Closed' END\"",
            "End Column",
            "Begin Column",
            "   FieldName = \"Sales.Price\"",
            "   Title = \"Price\"",
            "   Formula = \"SUM(Sales.Price)\"",
            "End Column",
            "Begin Column",
            "   FieldName = \"Sales.Net\"",
            "   Title = \"Net\"",
            "   Formula = \"Price - Discount\"",
            "End Column",
            "Begin Column",
            "   FieldName = \"Sales.Qty\"",
            "   DataType = vbInteger",
            "End Column",
            "Begin Column",
            "   FieldName = \"Sales.Date\"",
            "   DataType = vbDate",
            "End Column",
        };

        /// <summary>
        /// Writes a report file with CRLF line breaks, as report files have, and returns its path.
        /// </summary>
        public static string WriteReport(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
            return path;
        }
    }
}
