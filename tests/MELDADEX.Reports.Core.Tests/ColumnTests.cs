using Xunit;

namespace MELDADEX.Reports.Core.Tests
{
    public class ColumnTests
    {
        [Fact]
        public void GetFieldNameDisplayable_SuffixesAnAliasAlreadyUsed()
        {
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(TestFiles.SalesReport), TestFiles.ConnectionString);

            Assert.Equal("SUM(Sales.Price) AS [Price2]", report.Columns[1].GetFieldNameDisplayable("Price", "Price1"));
        }

        [Fact]
        public void HasAggregateFunction_MatchesWholeWordsOnly()
        {
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(TestFiles.SalesReport), TestFiles.ConnectionString);

            Assert.True(report.Columns[1].HasAggregateFunction);
            Assert.False(report.Columns[2].HasAggregateFunction);
        }
    }
}
