using System;

namespace MELDADEX.Reports.Core
{
    /// <summary>
    /// One filter condition on a field: operator, low and high limits, negation and an AND/OR
    /// connector.
    /// </summary>
    public class Filter : ISection
    {
        /// <summary>
        /// Field against which to filter
        /// </summary>
        private string _fieldName;
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }


        /// <summary>
        /// Filter operator
        /// </summary>
        private FilterOperator _filterOperator;
        /// <summary>
        /// The section names on these properties match the keys accepted by ResolveProperty.
        /// </summary>
        [Section("FilterOp")]
        public FilterOperator FilterOperator
        {
            get { return _filterOperator; }
            set { _filterOperator = value; }
        }


        /// <summary>
        /// Low scope of the filter
        /// </summary>
        private string _filterLoLimit;
        [Section("FilterLoLim")]
        public string FilterLoLimit
        {
            get { return _filterLoLimit; }
            set { _filterLoLimit = value; }
        }


        /// <summary>
        /// High scope of the filter
        /// </summary>
        private string _filterHiLimit;
        [Section("FilterHiLim")]
        public string FilterHiLimit
        {
            get { return _filterHiLimit; }
            set { _filterHiLimit = value; }
        }


        /// <summary>
        /// Whether the filter is negated TRUE when "NOT IN" is applied
        /// </summary>
        private bool _filterNegated;
        public bool FilterNegated
        {
            get { return _filterNegated; }
            set { _filterNegated = value; }
        }


        /// <summary>
        /// AND or OR connector
        /// </summary>
        private FilterConnectorEnum _filterConnector;
        public FilterConnectorEnum FilterConnector
        {
            get { return _filterConnector; }
            set { _filterConnector = value; }
        }

        /// <summary>
        /// Keys are matched ignoring case, and unknown keys are ignored. Field name, negation and
        /// connector cannot be set here. Limits are kept as raw text.
        /// </summary>
        public void ResolveProperty(string PropertyName, string PropertyValue)
        {
            switch (PropertyName.ToLower())
            {
                case "filterop":
                    // Enum.Parse ignores case and throws ArgumentException on an unknown name; a
                    // numeric string is accepted even if no operator has that value.
                    this.FilterOperator = (FilterOperator)Enum.Parse(typeof(FilterOperator), PropertyValue, true);
                    break;
                case "filterlolim":
                    this.FilterLoLimit = PropertyValue;
                    break;
                case "filterhilim":
                    this.FilterHiLimit = PropertyValue;
                    break;
            }
        }

    }
}
