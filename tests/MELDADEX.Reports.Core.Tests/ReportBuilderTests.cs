using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MELDADEX.Reports.Core.Tests
{
    public class ReportBuilderTests
    {
        [Fact]
        public void GetReportDefinition_ReadsEverySection()
        {
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(TestFiles.SalesReport), TestFiles.ConnectionString);

            Assert.Equal("Sales by Status", report.Summary.ReportTitle);
            Assert.Equal(ReportType.reporttypeSales, report.Summary.ReportType);
            Assert.Equal("DELETE FROM #Sales", report.Summary.PreQueries[2]);
            Assert.Equal("Monthly sales", Assert.Single(report.TitleRows).Text);
            Filter filter = Assert.Single(report.Filters);
            Assert.Equal("Sales.Date", filter.FieldName);
            Assert.Equal(FilterOperator.reportfilteropBetween, filter.FilterOperator);
            Assert.Equal("<lastmonthstart>", filter.FilterLoLimit);
            Assert.Equal("<lastmonthend>", filter.FilterHiLimit);
            Assert.Equal(5, report.Columns.Count);
            Assert.Equal(new Dictionary<string, string> { { "1", "Open" }, { "2", "Not Paid" }, { "NOT IN (1,2)", "Closed" } },
                report.Columns[0].ExtractedFormula);
            Assert.True(report.HasGroupColumns);
        }

        [Fact]
        public void GetReportDefinition_ReadsStoreValuesAndCaptionsFromTheStore()
        {
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(
                "Begin TitleRow",
                "   Text = \"< Store name >\"",
                "End TitleRow",
                "Begin Column",
                "   FieldName = \"Item.CustomText1\"",
                "   Title = \"!CaptionItemCustomText1\"",
                "End Column",
                "Begin Column",
                "   FieldName = \"Supplier.CustomNumber3\"",
                "   Title = \"!CaptionSupplierCustomNumber3\"",
                "End Column",
                "Begin Column",
                "   FieldName = \"Item.CustomNumber2\"",
                "   Title = \"!CaptionItemCustomNumber2\"",
                "End Column"), TestFiles.ConnectionString);

            Assert.Equal("Harbour Hardware", Assert.Single(report.TitleRows).Text);
            Assert.Equal(new[] { "Colour", "Pack Size", "CustomNumber2" }, report.Columns.Select(c => c.Title));
        }
    }
}
