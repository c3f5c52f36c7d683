/*
 * Checks three Column behaviours on SalesReport's columns and on a hand-made column: how an alias
 * is numbered when it is already taken, how aggregate functions are spotted, and how a CASE
 * formula is split into value/result pairs.
 */
using System.Collections.Generic;
using Xunit;

namespace MELDADEX.Reports.Core.Tests
{
    public class ColumnTests
    {
        [Fact]
        public void GetFieldNameDisplayable_SuffixesAnAliasAlreadyUsed()
        {
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(TestFiles.SalesReport), TestFiles.ConnectionString);

            // Columns[1] is titled Price; with "Price" and "Price1" both used, its alias becomes
            // [Price2].
            Assert.Equal("SUM(Sales.Price) AS [Price2]", report.Columns[1].GetFieldNameDisplayable("Price", "Price1"));
        }

        [Fact]
        public void HasAggregateFunction_MatchesWholeWordsOnly()
        {
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(TestFiles.SalesReport), TestFiles.ConnectionString);

            Assert.True(report.Columns[1].HasAggregateFunction);
            // Columns[2] has the formula "Price - Discount", which holds COUNT only inside the
            // word Discount.
            Assert.False(report.Columns[2].HasAggregateFunction);
        }

        [Fact]
        public void Formula_ReadsCaseResultsThatAreNumbersOrColumns()
        {
            Column column = new Column { FieldName = "Sales.Status", Formula = "CASE Sales.Status WHEN 1 THEN 10 WHEN 2 THEN Sales.Code ELSE 'Other' END" };

            // THEN results keep numbers and column names as written and lose the quotes around
            // strings. The ELSE result is keyed by NOT IN over the WHEN values.
            Assert.Equal(new Dictionary<string, string> { { "1", "10" }, { "2", "Sales.Code" }, { "NOT IN (1,2)", "Other" } }, column.ExtractedFormula);
        }
    }
}
