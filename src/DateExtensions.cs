using System.Globalization;

namespace MELDADEX.Reports.Core
{
    public static class DateExtensions
    {
        public static System.DateTime StartOfWeek(this System.DateTime date)
        {
            // Days back to the culture's first weekday. Example: Sunday with Monday first gives 0
            // - 1 = -1, wrapped to 6.
            var _diff = (int)date.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            if (_diff < 0)
                _diff += 7;
            var output = date.AddDays(-1 * _diff);
            return output.Date;
        }
    }
}
