/*
 * Holds one report's summary settings: title, layout, logo, grouping, procedure call and the SQL
 * fragments for tables, criteria, grouping and sort. PreQuery entries arrive as text through
 * ResolveProperty and are stored by numeric suffix. GetPrimaryTable parses TablesQueried for the
 * first table or alias after FROM and caches it.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

namespace MELDADEX.Reports.Core
{
    /// <summary>
    /// Provides access to the report summary. Summary including report title sql call and more.
    /// </summary>
    [Section("ReportSummary")]
    public class ReportSummary : ISection 
    {
        #region ISection Members

        ReportType _ReportType;
        string _Title;
        PageOrientation _PageOrientation;
        bool _ShowDateTimePicker;
        bool _OutLineMode;
        short _Groups;
        string _GroupDescription;
        bool _DisplayLogo;
        string _LogoFilename;
        Dictionary<short, string> _PreQueries;
        string _ProcedureCall;
        string _TablesQueried;
        string _Criteria;
        string _GroupByFields;
        string _SortOrder;
        bool _WordWrap;
        string _GroupByColumns;

        public ReportSummary()
        {
            // Created here so ResolveProperty can add entries directly; assigning null through the
            // setter would make it throw.
            PreQueries = new Dictionary<short, string>();
        }

        public ReportType ReportType
        {
            get { return _ReportType; }
            set { _ReportType = value; }
        }

        public string ReportTitle
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public PageOrientation PageOrientation
        {
            get { return _PageOrientation; }
            set { _PageOrientation = value; }
        }

        public bool ShowDateTimePicker
        {
            get { return _ShowDateTimePicker; }
            set { _ShowDateTimePicker = value; }
        }

        public bool OutLineMode
        {
            get { return _OutLineMode; }
            set { _OutLineMode = value; }
        }

        public short Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }

        public string GroupDescription
        {
            get { return _GroupDescription; }
            set { _GroupDescription = value; }
        }

        public bool DisplayLogo
        {
            get { return _DisplayLogo; }
            set { _DisplayLogo = value; }
        }

        public string LogoFileName
        {
            get { return _LogoFilename; }
            set { _LogoFilename = value; }
        }

        /// <summary>
        /// The pattern accepts names with one to three digits, such as PreQuery7 or PreQuery123;
        /// ResolveProperty parses those digits into the key.
        /// </summary>
        [Section("PreQuery[0-9]{1,3}")]
        public Dictionary<short, string> PreQueries
        {
            get { return _PreQueries; }
            set { _PreQueries = value; }
        }

        public string ProcedureCall
        {
            get { return _ProcedureCall; }
            set { _ProcedureCall = value; }
        }

        public string TablesQueried
        {
            get { return _TablesQueried; }
            set { _TablesQueried = value; }
        }

        public string SelCriteria
        {
            get { return _Criteria; }
            set { _Criteria = value; }
        }

        public string GroupBy
        {
            get { return _GroupByFields; }
            set { _GroupByFields = value; }
        }

        public string SortOrder
        {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }

        public bool WordWrap
        {
            get { return _WordWrap; }
            set { _WordWrap = value; }
        }

        public string GroupByColumns
        {
            get { return _GroupByColumns; }
            set { _GroupByColumns = value; }
        }


        /// <summary>
        /// Cache for GetPrimaryTable: once non-null it is returned as is, even if TablesQueried
        /// changes later.
        /// </summary>
        string _PrimaryTable;

        public string GetPrimaryTable()
        {
            if (_PrimaryTable != null)
                return _PrimaryTable;
            // Captures the identifier after FROM, an optional AS, and the next word; for "FROM
            // [Orders] AS o" the groups are "[Orders]", "AS" and "o". A null TablesQueried makes
            // Regex.Match throw ArgumentNullException.
            Match tableMatch =
                Regex.Match(TablesQueried, @"From\s*(?<tableName>\[?\w*\]?)\s*(?<aliasKey>as)?\s*(?<tableAliasName>\b\w*\b)",
                            RegexOptions.IgnoreCase);
            if (tableMatch.Success)
            {

                // An explicit AS means the following word is the alias to use.
                if (!String.IsNullOrEmpty(tableMatch.Groups["aliasKey"].Value))
                {
                    _PrimaryTable = tableMatch.Groups["tableAliasName"].Value;
                }
                else if (!string.IsNullOrEmpty(tableMatch.Groups["tableAliasName"].Value)
                         && !Regex.IsMatch(tableMatch.Groups["tableAliasName"].Value,
                                           @"(?:left|right|inner|full|with|join)\s*(\((nolock|lock)\)|outer|join)?",
                                           RegexOptions.IgnoreCase))
                {
                    // Without AS, the next word counts as an alias unless it contains a join or
                    // hint keyword: "FROM Orders o JOIN" yields "o", while "FROM Orders INNER JOIN
                    // Items" sees "INNER", so "Orders" is used instead.
                    _PrimaryTable = tableMatch.Groups["tableAliasName"].Value;
                }
                else
                    _PrimaryTable = tableMatch.Groups["tableName"].Value;
            }
            else
            {
                Match match =
                Regex.Match(TablesQueried, @"From\s*(\[?\w*\])?",
                            RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    // Groups[0] is the whole match, so the result includes the FROM keyword
                    // itself.
                    _PrimaryTable = match.Groups[0].Value;
                }
            }
            // Null when no FROM is found; null is not cached, so the next call parses again.
            return _PrimaryTable;
        }
        #endregion

        public void ResolveProperty(string PropertyName, string PropertyValue)
        {

            if (PropertyName.StartsWith("PreQuery", StringComparison.OrdinalIgnoreCase))
            {
                // The text after "PreQuery" becomes the key, so "PreQuery12" stores under 12. A
                // non-numeric suffix throws FormatException, one above 32767 throws
                // OverflowException, and a repeated key overwrites the earlier query. Names
                // without the prefix are ignored.
                PreQueries[Convert.ToInt16(PropertyName.Substring("PreQuery".Length))] = PropertyValue;
            }
        }
    }
}
