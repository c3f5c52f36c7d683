/*
 * Declares the fixed value sets that report definitions use for page layout, report kind, column
 * alignment, column data type, group aggregation, filter comparison and how filters combine. Each
 * enum starts at zero and numbers later members one by one in declaration order.
 */
namespace MELDADEX.Reports.Core
{
    public enum PageOrientation
    {
        pageorientationLandscape = 0,
        /// <summary>
        /// Implicitly 1, since Landscape is set to 0.
        /// </summary>
        pageorientationPortrait
    }

    public enum ReportType
    {
        reporttypeSales = 0,
        reportTypeCustom,
        reporttypeItems,
        reporttypeOrders,
        reporttypeMisc,
        reporttypeCustomer
    }

    public enum ColumnAlignment
    {
        flexAlignNone = 0,
        flexAlignLeftCenter,
        flexAlignLeftTop,
        flexAlignLeftBottom,
        flexAlignRightCenter,
        flexAlignRightTop,
        flexAlignRightBottom,
        flexAlignCenterCenter,
        flexAlignCenterTop,
        flexAlignCenterBottom
    }

    public enum ColumnDataType
    {
        vbstring = 0,
        vbDate,
        vbInteger,
        vbdouble,
        vbCurrency,
        vbLong,
        vbBoolean,
        /// <summary>
        /// Implicitly 7: inserting or reordering members shifts the numbers of every member after
        /// the change.
        /// </summary>
        vbDateTime
    }

    public enum ColumnGroupMethod
    {
        groupmethodNone = 0,
        groupmethodSum,
        groupmethodPercent,
        groupmethodCount,
        groupmethodAverage,
        groupmethodMax,
        groupmethodMin,
        groupmethodClear

    }

    public enum FilterOperator
    {
        reportfilteropEqual = 0,
        reportfilteropNotEqual,
        reportfilteropBetween,
        reportfilteropGreater,
        reportfilteropGreaterEqual,
        reportfilteropLesser,
        reportfilteropLesserEqual,
        reportfilteropLess,
        reportfilteropLessEqual,
        reportfilteropLike,
        reportfilteropBlank

    }

    public enum FilterConnectorEnum
    {
        /// <summary>
        /// AND is 0, so a default-initialized connector is AND.
        /// </summary>
        reportfilterbooleanconAND = 0,
        reportfilterbooleanconOR
    }
}
