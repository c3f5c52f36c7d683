/*
 * Loads report files written by TestFiles and checks that each section arrives parsed. Store
 * names, phones and captions are looked up in the store, multi-line values are read, and
 * MemorizeReport writes a file that loads back with the new filters, grouping, sort order and
 * title.
 */
using System.Collections.Generic;
using System.IO;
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
            // PreQuery2 is kept under index 2 of PreQueries.
            Assert.Equal("DELETE FROM #Sales", report.Summary.PreQueries[2]);
            Assert.Equal("Monthly sales", Assert.Single(report.TitleRows).Text);
            Filter filter = Assert.Single(report.Filters);
            Assert.Equal("Sales.Date", filter.FieldName);
            Assert.Equal(FilterOperator.reportfilteropBetween, filter.FilterOperator);
            // Filter limits keep the placeholder text as written, unresolved.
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
            // Angle-bracket store placeholders are replaced even with spaces inside. Titles
            // starting with "!" are captions looked up in the store.
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(
                "Begin TitleRow",
                "   Text = \"< Store name >\"",
                "End TitleRow",
                "Begin TitleRow",
                "   Text = \"Call <store phone> today\"",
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

            Assert.Equal(new[] { "Harbour Hardware", "Call 023 9200 1234 today" }, report.TitleRows.Select(t => t.Text));
            // Item.CustomNumber2 falls back to its bare column name when no caption is found.
            Assert.Equal(new[] { "Colour", "Pack Size", "CustomNumber2" }, report.Columns.Select(c => c.Title));
        }

        [Fact]
        public void MemorizeReport_WritesAReportThatLoadsWithTheNewState()
        {
            // Loading SalesReport first makes it the file MemorizeReport copies its columns from.
            ReportBuilder.GetReportDefinition(TestFiles.WriteReport(TestFiles.SalesReport), TestFiles.ConnectionString);
            string memorized = Path.GetTempFileName();
            Filter[] filters =
            {
                new Filter { FieldName = "Sales.Status", FilterOperator = FilterOperator.reportfilteropEqual, FilterLoLimit = "1",
                    FilterConnector = FilterConnectorEnum.reportfilterbooleanconOR, FilterNegated = true },
                new Filter { FieldName = "Sales.Qty", FilterOperator = FilterOperator.reportfilteropBetween, FilterLoLimit = "1", FilterHiLimit = "10" },
            };

            // The group columns, sort pairs and title replace the loaded report's values.
            ReportBuilder.MemorizeReport(memorized, filters, new[] { "Sales.Status" },
                new[] { new KeyValuePair<string, string>("Name", "ASC"), new KeyValuePair<string, string>("Qty", "DESC") }, "Open sales");
            ReportDefinition report = ReportBuilder.GetReportDefinition(memorized, TestFiles.ConnectionString);

            // Each line break in the written file must be CRLF.
            Assert.DoesNotMatch("[^\r]\n", File.ReadAllText(memorized));
            Assert.Equal(new[] { "Sales.Status", "Sales.Qty" }, report.Filters.Select(f => f.FieldName));
            Filter status = report.Filters[0], qty = report.Filters[1];
            Assert.Equal((FilterOperator.reportfilteropEqual, "1", null, FilterConnectorEnum.reportfilterbooleanconOR, true),
                (status.FilterOperator, status.FilterLoLimit, status.FilterHiLimit, status.FilterConnector, status.FilterNegated));
            // The second filter sets no connector or negation, so it reads back as AND and not
            // negated.
            Assert.Equal((FilterOperator.reportfilteropBetween, "1", "10", FilterConnectorEnum.reportfilterbooleanconAND, false),
                (qty.FilterOperator, qty.FilterLoLimit, qty.FilterHiLimit, qty.FilterConnector, qty.FilterNegated));
            Assert.Equal("Sales.Status", report.Summary.GroupByColumns);
            // Each sort pair is written as name, space, direction, and the pairs are joined by
            // commas with no spaces.
            Assert.Equal("Name ASC,Qty DESC", report.Summary.SortOrder);
            Assert.Equal("Open sales", report.Summary.ReportTitle);
            // The five columns come from the loaded SalesReport, because the test passes none.
            Assert.Equal(5, report.Columns.Count);
        }

        [Fact]
        public void GetReportDefinition_KeepsALastValueThatSpansSeveralLines()
        {
            // Values written between <BEGIN> and <END> lines span several lines.
            ReportDefinition report = ReportBuilder.GetReportDefinition(TestFiles.WriteReport(
                "Begin ReportSummary",
                "   ReportTitle = \"T\"",
                "   TablesQueried = <BEGIN>",
                "      FROM Item",
                "      LEFT JOIN Department ON Item.DepartmentID = Department.ID",
                "   <END>",
                "End ReportSummary",
                "Begin Column",
                "   FieldName = \"Item.ItemType\"",
                "   Formula = <BEGIN>",
                "      CASE Item.ItemType WHEN 0 THEN 'Standard' ELSE 'Other' END",
                "   <END>",
                "End Column",
                "Begin Column",
                "   FieldName = \"Item.Price\"",
                "End Column"), TestFiles.ConnectionString);

            // The first line loses its indentation, while later lines keep theirs. The lines are
            // joined with \n, not the file's CRLF.
            Assert.Equal("FROM Item\n      LEFT JOIN Department ON Item.DepartmentID = Department.ID", report.Summary.TablesQueried);
            Assert.Equal("CASE Item.ItemType WHEN 0 THEN 'Standard' ELSE 'Other' END", report.Columns[0].Formula);
            // The column after the multi-line Formula is still read, so <END> closes the value and
            // not the section.
            Assert.Equal("Item.Price", report.Columns[1].FieldName);
        }
    }
}
