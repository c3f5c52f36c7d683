/*
 * Describes one report column: its source field, heading, display and filter flags, and an
 * optional T-SQL formula. GetFieldNameDisplayable turns the column into a select-list entry of the
 * form "expression AS [alias]". It takes the alias from the title or from the parsed field name,
 * and renames it when it clashes with names already used. Assigning Formula parses it at once: a
 * formula starting with CASE yields the field it tests and a sorted map from each numeric WHEN
 * value to its THEN result. Because that parse reads FieldName, FieldName should be set before
 * Formula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MELDADEX.Reports.Core
{
    [Section("Column")]
    public class Column
    {
        /// <summary>
        /// The source/key column to on which the report is based
        /// i.e: srcPayment.PaymentDate
        /// </summary>
        public string SourceColumnName { get; set; }

        /// <summary>
        /// The fully qualified database field name for this column.
        /// i.e: [Payment Date]
        /// </summary>
        private string _FieldName;
        public string FieldName
        {
            get { return _FieldName; }
            set { _FieldName = value; }
        }


        /// <summary>
        /// An alias for the fully qualified database field name
        /// i.e: Payment Date
        /// </summary>
        private string _FieldNameAlias;
        public string FieldNameAlias
        {
            get { return _FieldNameAlias; }
            set { _FieldNameAlias = value; }
        }
        /// <summary>
        /// Drill down field name
        /// </summary>
        private string _DrillDownFieldName;
        public string DrillDownFieldName
        {
            get { return _DrillDownFieldName; }
            set { _DrillDownFieldName = value; }
        }

        /// <summary>
        /// Report to drill into
        /// </summary>
        private string _DrillDownReportName;
        public string DrillDownReportName
        {
            get { return _DrillDownReportName; }
            set { _DrillDownReportName = value; }
        }


        /// <summary>
        /// Column heading 
        /// </summary>
        private string _Title;
        /// <summary>
        /// Falls back to FieldName while no caption is stored, so Title is empty only when both are
        /// null or empty, or an empty caption was stored. The setter stores the result of
        /// CustomCaptionSelector.GetCustomFieldName rather than the given value directly.
        /// </summary>
        public string Title
        {
            get
            {
                return _Title ?? FieldName;
            }
            set
            {
                _Title = CustomCaptionSelector.GetCustomFieldName(value);
            }
        }


        /// <summary>
        /// This property is to be use for the filter generation 
        /// </summary>
        private ColumnDataType _DataType;
        public ColumnDataType DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }


        /// <summary>
        /// The SQL Transact formula expected to yield valid result set or value
        /// </summary>
        private string _Formula;
        /// <summary>
        /// Every assignment reruns ExtractFormula. Assigning null or empty clears ExtractedFormula
        /// and resets SourceColumnName to FieldName.
        /// </summary>
        public string Formula
        {
            get { return _Formula; }
            set { _Formula = value; ExtractFormula(); }
        }


        /// <summary>
        /// Flag of a column hidden, not be included in the output list
        /// </summary>
        private bool _ColHidden;
        public bool ColHidden
        {
            get { return _ColHidden; }
            set { _ColHidden = value; }
        }


        /// <summary>
        /// Whether the field can be displayed or not
        /// </summary>
        private bool _ColNotDisplayable;
        public bool ColNotDisplayable
        {
            get { return _ColNotDisplayable; }
            set { _ColNotDisplayable = value; }
        }


        /// <summary>
        /// Flag of a column allowed to include in the filter
        /// </summary>
        private bool _FilterDisabled;
        public bool FilterDisabled
        {
            get { return _FilterDisabled; }
            set { _FilterDisabled = value; }
        }



        /// <summary>
        /// Column width
        /// </summary>
        private int _ColWidth;
        public int ColWidth
        {
            get { return _ColWidth; }
            set { _ColWidth = value; }
        }


        /// <summary>
        /// Group method of the column
        /// </summary>
        private ColumnGroupMethod _GroupMethod;
        public ColumnGroupMethod GroupMethod
        {
            get { return _GroupMethod; }
            set { _GroupMethod = value; }
        }


        /// <summary>
        /// Output format
        /// </summary>
        private string _ColFormat;
        public string ColFormat
        {
            get { return _ColFormat; }
            set { _ColFormat = value; }
        }


        /// <summary>
        /// flag of alignment
        /// </summary>
        private ColumnAlignment _Alignment;
        public ColumnAlignment Alignment
        {
            get { return _Alignment; }
            set { _Alignment = value; }
        }


        /// <summary>
        /// As a side effect, overwrites FieldNameAlias with the alias chosen. Names in
        /// fieldNamesUsed are compared case-sensitively.
        /// </summary>
        public string GetFieldNameDisplayable(params string[] fieldNamesUsed)
        {
            if (!string.IsNullOrEmpty(this.Title))
            {
                this.FieldNameAlias = Title;
            }
            else
            {
                // Reached only when Title is empty, and FieldName must then be non-null. The
                // pattern splits a dotted name into table and field parts. For
                // srcPayment.PaymentDate the alias becomes PaymentDate; for a bare PaymentDate the
                // field part is empty and the table part is used.
                Match fieldNameMatch = Regex.Match(this.FieldName, @"^\[?(?<tableName>#?#?\w*)\s*\]?.?\[?(?<fieldName>\w*)\s*\]?");
                this.FieldNameAlias = !fieldNameMatch.Success
                    ? this.FieldName.IndexOf('.') > 0 ? this.FieldName.Substring(this.FieldName.IndexOf('.') + 1) : this.FieldName
                    : !string.IsNullOrEmpty(fieldNameMatch.Groups["fieldName"].Value)
                        ? fieldNameMatch.Groups["fieldName"].Value
                        : fieldNameMatch.Groups["tableName"].Value;
            }
            // Appends a growing number until the alias is free. With Amount and Amount1 taken,
            // Amount, then Amount1, then Amount2 are tried, and Amount2 is kept. Each candidate
            // starts from the unsuffixed alias, so suffixes never stack.
            if (fieldNamesUsed != null && fieldNamesUsed.Length > 0)
            {
                int suffix = 1;
                var nameToCheck = this.FieldNameAlias;
                bool nameExists;
                do
                {
                    nameExists = fieldNamesUsed.Any(fn => fn.Equals(nameToCheck));
                    if (nameExists)
                    {
                        nameToCheck = $"{this.FieldNameAlias}{suffix}";
                        suffix++;
                    }
                } while (nameExists);
                this.FieldNameAlias = nameToCheck;
            }


            // A formula, when present, replaces the field as the selected expression, e.g.
            // SUM(Amount) AS [Total].
            return $"{(string.IsNullOrEmpty(this.Formula) ? this.FieldName : this.Formula)} AS [{this.FieldNameAlias}]";
        }


        /// <summary>
        /// Column value source for filtering
        /// </summary>
        private object _FilterColumn;
        public object FilterColumn
        {
            get { return _FilterColumn; }
            set { _FilterColumn = value; }
        }

        public bool HasAggregateFunction
        {
            get
            {
                // Word boundaries stop names such as SUMMARY from matching, while sum or Count in
                // any case does match; no parenthesis is needed.
                const string AggregateRegEx = @"\b(SUM|AVG|MIN|MAX|COUNT)\b";
                return this.Formula != null && Regex.IsMatch(this.Formula, AggregateRegEx, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// Null when the formula is empty or does not start with CASE. Keys are WHEN values as
        /// text, sorted as strings, so 10 comes before 2.
        /// </summary>
        private SortedDictionary<string, string> _ExtractedFormula;
        public SortedDictionary<string, string> ExtractedFormula
        {
            get { return _ExtractedFormula; }
            private set { _ExtractedFormula = value; }
        }

        /// <summary>
        /// Works in two passes. A regular expression finds the tested field, then a walk over
        /// space-separated tokens records each numeric WHEN value with its THEN result, and finally
        /// the ELSE result.
        /// </summary>
        private void ExtractFormula()
        {
            SortedDictionary<string, string> dict = null;
            this.ExtractedFormula = null;
            this.SourceColumnName = this.FieldName;
            if (string.IsNullOrEmpty(this.Formula))
            {
                return;
            }
            // Anchored at the start, so leading spaces or any other first word leave fieldName
            // null. The lazy group takes the text up to the first WHEN or THEN: Status for CASE
            // Status WHEN 1, or Status = 1 for CASE WHEN Status = 1 THEN.
            var ruleRegex = new Regex(@"^case\s+(?:when)?(?<fieldName>.*?)(?:when|then)", RegexOptions.IgnoreCase);
            Match caseMatch = ruleRegex.Match(this.Formula);
            string fieldName = null;
            if (caseMatch.Success)
            {
                fieldName = caseMatch.Groups["fieldName"].Value;
                if (!fieldName.Trim().StartsWith("("))
                {
                    // In the searched form the condition is cut at its first = or <>, so Status =
                    // 1 becomes Status. In the simple form no operator is found and the text keeps
                    // its surrounding spaces.
                    var eqMatcher = Regex.Match(fieldName, @"\s*(?<EqualityOp>=|<>)\s*(\S*)");
                    if (eqMatcher.Success)
                    {
                        var eqPos = fieldName.IndexOf(eqMatcher.Groups["EqualityOp"].Value);
                        if (eqPos > 0)
                        {
                            fieldName = fieldName.Substring(0, eqPos).Trim();
                        }
                    }
                }
            }
            if (fieldName == null || fieldName.Equals("when", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string conditionValue, resultValue, prev = string.Empty;
            dict = new SortedDictionary<string, string>();

            var numberMatcher = new Regex(@"(?<numValue>\d+)");
            bool foundNumber = true;


            // Only single spaces separate tokens. The last token, normally END, is never examined.
            var formulaTokens = this.Formula.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < formulaTokens.Length - 1; i++)
            {
                conditionValue = formulaTokens[i];
                resultValue = null;
                // prev holds the keyword before the current token. After WHEN, the first digit run
                // in the token becomes the key. A token without digits, such as Status in a
                // searched CASE, clears foundNumber, so prev stays WHEN and =, then 1, are tried
                // next.
                if (prev.Equals("when", StringComparison.OrdinalIgnoreCase))
                {
                    var numberMatch = numberMatcher.Match(conditionValue);
                    if (numberMatch.Success)
                    {
                        foundNumber = true;
                        // The returned index points just past the result, normally at the next
                        // WHEN, ELSE or END, and prev is read from there below. For WHEN 1 THEN
                        // 'Paid' WHEN 2, key 1 maps to Paid and prev becomes WHEN.
                        i = ExtractStringValue(formulaTokens, i, out resultValue);
                        if (resultValue != null)
                        {
                            // A repeated WHEN value makes Add throw, out through the Formula
                            // setter.
                            dict.Add(numberMatch.Value, resultValue);
                        }
                    }
                    else
                    {
                        foundNumber = false;
                    }
                }
                else if (prev.Equals("else", StringComparison.OrdinalIgnoreCase))
                {
                    i = ExtractStringValue(formulaTokens, i, out resultValue);
                    if (!string.IsNullOrEmpty(resultValue) && dict.Count > 0)
                    {
                        // Existing keys are joined with commas. With keys 1 and 2 and ELSE
                        // 'Unknown', the key NOT IN (1,2) maps to Unknown. Nothing is added when
                        // there are no WHEN entries.
                        string name = $"NOT IN ({string.Join(",", dict.Keys.Aggregate((sa, a) => $"{sa},{a}"))})";
                        dict.Add(name, resultValue);
                    }
                }
                if (foundNumber)
                {
                    prev = formulaTokens[i];
                }
            }

            this.SourceColumnName = fieldName;
            this.ExtractedFormula = dict;
        }

        /// <summary>
        /// Joins the tokens from the first one starting with a quote through the first one ending
        /// with a quote, separated by single spaces, and strips every quote: "'Not", "Paid'" gives
        /// "Not Paid". An unquoted result right after THEN or ELSE, such as 10 or Sales.Code, is
        /// taken as it is. resultValue is empty, never null, when no result is found.
        /// </summary>
        private static int ExtractStringValue(string[] formulaTokens, int currentIdx, out string resultValue)
        {
            var quotedText = string.Empty;
            int openQuoteIdx = 0;
            bool foundResult = false;
            resultValue = string.Empty;
            while (formulaTokens.Length > currentIdx && !foundResult)
            {
                if (formulaTokens[currentIdx].StartsWith("'"))
                {
                    quotedText += formulaTokens[currentIdx];
                    openQuoteIdx = currentIdx;
                }
                else if (string.IsNullOrEmpty(quotedText) && currentIdx > 0 && Regex.IsMatch(formulaTokens[currentIdx - 1], "^(then|else)$", RegexOptions.IgnoreCase))
                {
                    foundResult = true;
                    resultValue = formulaTokens[currentIdx];
                }
                if (!string.IsNullOrEmpty(quotedText))
                {
                    if (formulaTokens[currentIdx].EndsWith("'"))
                    {
                        if (openQuoteIdx < currentIdx)
                        {
                            quotedText += $" {formulaTokens[currentIdx]}";
                        }
                        foundResult = true;
                        resultValue = quotedText.Replace("'", "");
                    }
                    else if (openQuoteIdx < currentIdx)
                    {
                        quotedText += $" {formulaTokens[currentIdx]}";
                    }
                }
                currentIdx++;
            }
            // Clamped so that the caller's loop, which stops before the last token, ends when the
            // scan runs off the end.
            if (currentIdx >= formulaTokens.Length)
            {
                currentIdx = formulaTokens.Length - 1;
            }
            return currentIdx;
        }
    }
}
