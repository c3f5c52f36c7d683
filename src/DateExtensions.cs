/*
 * Gets midnight of the first day of the week holding a date, using the current culture.
 */
using System.Globalization;

namespace MELDADEX.Reports.Core
{
    public static class DateExtensions
    {
        public static System.DateTime StartOfWeek(this System.DateTime date)
        {
            var diff = (int)date.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Sunday (0) in a Monday-first culture gives -1, then 6 days back.
            if (diff < 0)
                diff += 7;
            return date.AddDays(-1 * diff).Date;
        }
    }
}
