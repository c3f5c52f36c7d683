/*
 * Decides whether a report column has a predefined list of values and, if so, returns its table
 * and column names, or null otherwise. FieldName is tried first as "Table.Column", then as the two
 * names joined with no dot, and DrillDownFieldName is the fallback when the table is still
 * unknown. The column must appear under its table in PredefinedColumnValueList before a pair is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELDADEX.Reports.Core
{
    public class FillableColumnValuesHolder
    {
        public static Tuple<string, string> GetFillableTableAndColumnName(Column column)
        {


            var columnParts = column.FieldName.Split(new char[] { '.' });
            string tableName = null;

            // Item sub-description columns are excluded when the field name and the drill-down
            // name differ, even if they appear in the list.
            if (!column.FieldName.Equals(column.DrillDownFieldName, StringComparison.OrdinalIgnoreCase) && columnParts[0].Equals("Item", StringComparison.OrdinalIgnoreCase))
            {
                if ((columnParts[1].Equals("SubDescription1", StringComparison.OrdinalIgnoreCase) || columnParts[1].Equals("SubDescription2", StringComparison.OrdinalIgnoreCase) || columnParts[1].Equals("SubDescription3", StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }
            }

            if (columnParts.Length > 1)
            {
                // FirstOrDefault on the dictionary yields a default pair whose Key is null when no
                // table matches, which sends control to the drill-down fallback.
                var value = PredefinedColumnValueList.FirstOrDefault(a =>
                 a.Key.Equals(columnParts[0], StringComparison.OrdinalIgnoreCase));
                tableName = value.Key;
            }
            else
            {
                // Builds every "Table.Column" name and compares it without the dot, so FieldName
                // "SupplierSupplierName" returns ("Supplier", "SupplierName") with the list's
                // casing.
                var colName = PredefinedColumnValueList.Select(a => a.Value.Select(b => a.Key + "." + b)).SelectMany(a => a).FirstOrDefault(a => a.Replace(".", "").Equals(column.FieldName, StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(colName))
                {
                    columnParts = colName.Split(new char[] { '.' });
                    return Tuple.Create(columnParts[0], columnParts[1]);
                }
            }

            if (tableName == null)
            {
                if (!string.IsNullOrEmpty(column.DrillDownFieldName))
                {
                    // The drill-down name must have exactly two dot-separated parts and a known
                    // table; otherwise the column has no list.
                    columnParts = column.DrillDownFieldName.Split(new char[] { '.' });
                    if (columnParts.Length == 2)
                    {
                        var value = PredefinedColumnValueList.FirstOrDefault(a =>
                      a.Key.Equals(columnParts[0], StringComparison.OrdinalIgnoreCase));
                        if (value.Key != null)
                        {
                            tableName = value.Key;
                        }
                        else
                        {
                            return null;
                        }

                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            // For example "Department.Code" passes, while "Department.Address" returns null; the
            // returned names keep the input's casing.
            if (!PredefinedColumnValueList[tableName].Any(a => a.Equals(columnParts[1], StringComparison.OrdinalIgnoreCase)))
                return null;

            return Tuple.Create(columnParts[0], columnParts[1]);
        }

        /// <summary>
        /// Table names are matched case-insensitively against these keys before the indexer is
        /// used, so the indexer always receives the stored key.
        /// </summary>
        static Dictionary<string, IEnumerable<string>> PredefinedColumnValueList =
            new Dictionary<string, IEnumerable<string>>
            {
                { "Department", new string[] {"Code","Name"} },
                { "Category", new string[]{"Code","Name"}},
                { "Supplier", new string[]{"Code","SupplierName"}},
                { "Cashier", new string[]{"Name"}},
                { "Item",new string[]{"SubDescription1","SubDescription2","SubDescription3"}}
            };
    }
}
