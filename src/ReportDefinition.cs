/*
 * Holds a report's title rows, columns, filters and summary, and turns filter text into typed
 * values. The constructor watches the column collection, so adding a column whose formula calls
 * SUM, AVG, MAX or MIN sets HasGroupColumns. ExtractFieldValue maps a value through a column's
 * parsed CASE map when one exists. Otherwise it hands the value to ExtractFieldValueAndType, which
 * expands placeholders such as <today> or converts text to an int.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using MELDADEX.SR.Rules;


namespace MELDADEX.Reports.Core
{
    public class ReportDefinition
    {
        /// <summary>
        /// Static, so each new ReportDefinition replaces the connection string that every instance
        /// sees.
        /// </summary>
        public static string ConnectionString { get; private set; }

        public ReportDefinition(string connString)
        {
            ConnectionString = connString;
            this.TitleRows = new List<TitleRow>();
            // Only this collection gets the handler. A collection later assigned through the
            // Columns setter has none, so additions to it leave HasGroupColumns unchanged.
            this.Columns = new ObservableCollection<Column>();
            this.Filters = new List<Filter>();

            // Subscribe to the 'CollectionChanged' event.
            Columns.CollectionChanged += this.CollectionChanged;
            DateTimeFormat.SetUpDateTimes();
        }
        /// <summary>
        /// HasGroupColumns starts null and becomes true once: on the first added column whose
        /// formula has SUM, AVG, MAX or MIN followed by an opening parenthesis, e.g. Sum (Amount).
        /// COUNT does not count here. Removals never reset it, and a column's formula must be set
        /// before the column is added.
        /// </summary>
        private void CollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Is this the 'add' action?
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                return;
            }
            if (HasGroupColumns != null)
            {
                return;
            }
            foreach (var newItem in e.NewItems)
            {
                var column = newItem as Column;
                if (column == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(column.Formula))
                {
                    continue;
                }
                if (!Regex.IsMatch(column.Formula, "\\b(SUM|AVG|MAX|MIN)\\b\\s*\\(", RegexOptions.IgnoreCase | RegexOptions.Multiline))
                {
                    continue;
                }
                if (!HasGroupColumns.HasValue)
                {
                    HasGroupColumns = true;
                }
            }
        }

        private ReportSummary _summary;
        public ReportSummary Summary
        {
            get { return _summary; }
            set { _summary = value; }
        }


        /// <summary>
        /// A list of titles at the top of the report
        /// </summary>
        private List<TitleRow> _TitleRows;
        public List<TitleRow> TitleRows
        {
            get { return _TitleRows; }
            set { _TitleRows = value; }
        }


        /// <summary>
        /// A list of columns that are part of this report
        /// </summary>
        private ObservableCollection<Column> _Columns;
        public ObservableCollection<Column> Columns
        {
            get { return _Columns; }
            set { _Columns = value; }
        }

        /// <summary>
        /// A list of filters applied to this report
        /// </summary>
        private List<Filter> _filters;
        public List<Filter> Filters
        {
            get { return _filters; }
            set { _filters = value; }
        }

        private bool? _hasGroupColumns;
        public bool? HasGroupColumns
        {
            get { return _hasGroupColumns; }
            private set { _hasGroupColumns = value; }
        }

        /// <summary>
        /// Extracts the GroupBy Criteria
        /// </summary>
        /// <returns>string - the col or columns that SQL will use to group by</returns>
        public string GetGroupByCriteria()
        {
            // Summary must be assigned first; the constructor does not create it.
            return Summary.GroupBy;
        }

        /// <summary>
        /// Extracts the field value where the found field value may be in a variable reference format
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public object ExtractFieldValue(Column column, string value)
        {
            object fieldValue = null;
            try
            {
                // With the map {1: Paid, 2: Not Paid}, the value 1 gives Paid by key. Paid or paid
                // matches a result and returns that result as stored, while 3 gives null. Both
                // lookups ignore case.
                if (column != null && column.ExtractedFormula != null && column.ExtractedFormula.Count > 0)
                {
                    fieldValue = column.ExtractedFormula.Keys.FirstOrDefault(p => p.Equals(value, StringComparison.OrdinalIgnoreCase));
                    if (string.IsNullOrEmpty(Convert.ToString(fieldValue)))
                    {
                        fieldValue = column.ExtractedFormula.Values.FirstOrDefault(p => p.Equals(value, StringComparison.OrdinalIgnoreCase));
                    }
                    else
                    {
                        fieldValue = column.ExtractedFormula[Convert.ToString(fieldValue)];
                    }
                    return fieldValue;
                }
                else
                {
                    // A missing column is treated as a string column, so plain text comes back
                    // unchanged.
                    ExtractFieldValueAndType(value, column?.DataType ?? ColumnDataType.vbstring, out fieldValue);
                    return fieldValue;
                }
            }
            catch (Exception)
            {
                // Any exception, such as from an unset Summary with <report title>, yields null
                // instead of propagating.
                fieldValue = null;
            }
            return fieldValue;
        }

        public void ExtractFieldValueAndType(string field, ColumnDataType colDataType, out object fieldValue)
        {
            // Null or empty text yields null before any placeholder check.
            if (string.IsNullOrEmpty(field))
            {
                fieldValue = null;
                return;
            }


            // Placeholders match in any case and use the local clock at call time. Most yield
            // DateTime values, but <report date> yields a short date string, <report title> needs
            // Summary, and <not assigned> yields DBNull.Value.
            switch (field.ToLower())
            {
                case "<lastmonthstart>":
                    var lastMonth = DateTime.Now.AddMonths(-1);
                    fieldValue = new DateTime(lastMonth.Year, lastMonth.Month, 1); return;
                case "<lastmonthend>": fieldValue = DateTimeFormat.GetLastMonthEnd(); return;
                case "<weekstart>": fieldValue = DateTime.Now.StartOfWeek(); return;
                case "<weekend>": fieldValue = DateTimeFormat.GetWeekEnd(); return;
                case "<lastweekstart>": fieldValue = DateTimeFormat.GetLastWeekStart(); return;
                case "<lastweekend>": fieldValue = DateTimeFormat.GetLastWeekEnd(); return;
                case "<monthstart>": fieldValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1); return;
                case "<monthend>": fieldValue = DateTimeFormat.GetMonthEnd(); return;
                case "<yearstart>": fieldValue = new DateTime(DateTime.Now.Year, 1, 1); return;
                case "<yearend>": fieldValue = new DateTime(DateTime.Now.Year, 12, 31); return;
                case "<lastyearstart>": fieldValue = DateTimeFormat.GetLastYearStart(); return;
                case "<lastyearend>": fieldValue = DateTimeFormat.GetLastYearEnd(); return;
                case "<report date>": fieldValue = DateTime.Now.ToShortDateString(); return;
                case "<report title>": fieldValue = Summary.ReportTitle; return;
                case "<today>": fieldValue = DateTime.Now; return;
                case "<yesterday>": fieldValue = DateTime.Now.AddDays(-1); return;
                case "<not assigned>": fieldValue = DBNull.Value; return;
                default:
                    // Non-string columns get an int only when the whole text parses as one: 42
                    // becomes the int 42, while 3.5 or abc stay as text.
                    switch (colDataType)
                    {
                        case ColumnDataType.vbstring:
                            fieldValue = field;
                            break;
                        default:
                            int valueInt;
                            if (int.TryParse(field, out valueInt))
                            {
                                fieldValue = valueInt;
                            }
                            else
                            {
                                fieldValue = field;

                            }
                            break;
                    }
                    return;
            }
        }
    }
}
