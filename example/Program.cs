/*
 * Builds a report definition from the file and connection string in the first two arguments and
 * prints its title, title rows, column names and filters. It then memorizes the loaded report's
 * filters to the third argument's path. Any other argument count prints the usage line and returns
 * exit code 1 without loading anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELDADEX.Reports.Core.Example
{
    /// <summary>
    /// Loads a report file, prints what the viewer would show of it and memorizes its state.
    /// Usage: REPORTFILE CONNECTIONSTRING OUTFILE
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: REPORTFILE CONNECTIONSTRING OUTFILE");
                return 1;
            }
            ReportDefinition report = ReportBuilder.GetReportDefinition(args[0], args[1]);

            Console.WriteLine("Title: " + report.Summary.ReportTitle);
            foreach (TitleRow row in report.TitleRows)
            {
                Console.WriteLine("Row: " + row.Text);
            }
            // Each column is given the aliases of the columns printed before it, so a repeated
            // alias is shown with a number appended (ColumnTests expects Price2 when Price and
            // Price1 are taken).
            List<string> aliasesUsed = new List<string>();
            foreach (Column column in report.Columns)
            {
                Console.WriteLine("Column: " + column.GetFieldNameDisplayable(aliasesUsed.ToArray()));
                aliasesUsed.Add(column.FieldNameAlias);
            }
            foreach (Filter filter in report.Filters)
            {
                // This is null when no column has the filter's field name; it goes to
                // ExtractFieldValue as it is.
                Column column = report.Columns.FirstOrDefault(c => c.FieldName == filter.FieldName);
                Console.WriteLine("Filter: {0} {1} {2}", filter.FieldName, filter.FilterOperator, report.ExtractFieldValue(column, filter.FilterLoLimit));
            }

            // The two nulls stand in the group-by columns and sort-order arguments.
            ReportBuilder.MemorizeReport(args[2], report.Filters, null, null);
            Console.WriteLine("Memorized: " + args[2]);
            return 0;
        }
    }
}
