/*
 * Checks which table and column a report column's values can be picked from. When the column has a
 * drill-down field, that field decides. Otherwise the column's own field name decides.
 */
using System;
using Xunit;

namespace MELDADEX.Reports.Core.Tests
{
    public class FillableColumnValuesHolderTests
    {
        /// <summary>
        /// "departmentcode" has no dot and is lowercase yet still maps to Department and Code.
        /// srcSales.Category maps through its drill-down field.
        /// </summary>
        [Theory]
        [InlineData("Department.Name", null, "Department", "Name")]
        [InlineData("departmentcode", null, "Department", "Code")]
        [InlineData("srcSales.Category", "Category.Name", "Category", "Name")]
        public void GetFillableTableAndColumnName_FindsThePickableColumn(string fieldName, string drillDownFieldName, string table, string column)
        {
            Column reportColumn = new Column { FieldName = fieldName, DrillDownFieldName = drillDownFieldName };

            Assert.Equal(Tuple.Create(table, column), FillableColumnValuesHolder.GetFillableTableAndColumnName(reportColumn));
        }

        /// <summary>
        /// Item.SubDescription1 gives null even though it has a drill-down field.
        /// </summary>
        [Theory]
        [InlineData("Sales.Total", null)]
        [InlineData("Item.SubDescription1", "Item.ItemLookupCode")]
        public void GetFillableTableAndColumnName_GivesNullForOtherColumns(string fieldName, string drillDownFieldName)
        {
            Column reportColumn = new Column { FieldName = fieldName, DrillDownFieldName = drillDownFieldName };

            Assert.Null(FillableColumnValuesHolder.GetFillableTableAndColumnName(reportColumn));
        }
    }
}
