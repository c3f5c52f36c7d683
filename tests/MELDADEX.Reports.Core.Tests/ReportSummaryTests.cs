/*
 * Checks which name GetPrimaryTable gives for the first table in a FROM clause.
 */
using Xunit;

namespace MELDADEX.Reports.Core.Tests
{
    public class ReportSummaryTests
    {
        /// <summary>
        /// An alias after AS or right after the table name wins, and brackets are dropped. JOIN,
        /// INNER JOIN and a WITH hint are not taken as aliases.
        /// </summary>
        [Theory]
        [InlineData("FROM Sales AS s", "s")]
        [InlineData("FROM [Sales] s LEFT JOIN Customer c ON s.CustomerID = c.ID", "s")]
        [InlineData("FROM Sales INNER JOIN Customer ON Sales.CustomerID = Customer.ID", "Sales")]
        [InlineData("FROM Sales WITH (NOLOCK)", "Sales")]
        [InlineData("FROM Sales JOIN Customer ON Sales.CustomerID = Customer.ID", "Sales")]
        public void GetPrimaryTable_GivesTheAliasElseTheTable(string tablesQueried, string primaryTable)
        {
            ReportSummary summary = new ReportSummary { TablesQueried = tablesQueried };

            Assert.Equal(primaryTable, summary.GetPrimaryTable());
        }
    }
}
