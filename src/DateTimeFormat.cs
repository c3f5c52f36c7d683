/*
 * Every getter only reads a field, so before SetUpDateTimes runs each one returns
 * default(DateTime). After the call the values stay fixed until it is called again, even once the
 * local date has moved on. The week bounds follow from whatever day StartOfWeek returns for today.
 */
using System;
using MELDADEX.Reports.Core;

namespace MELDADEX.SR.Rules
{
    /// <summary>
    /// Date bounds for the report placeholders. SetUpDateTimes works them out from today's local
    /// date and keeps them, so every placeholder of one report speaks of the same day. Each value
    /// falls at midnight.
    /// </summary>
    public static class DateTimeFormat
    {
        private static DateTime _weekEnd;
        private static DateTime _lastWeekStart;
        private static DateTime _lastWeekEnd;
        private static DateTime _monthEnd;
        private static DateTime _lastMonthEnd;
        private static DateTime _lastYearStart;
        private static DateTime _lastYearEnd;

        public static void SetUpDateTimes()
        {
            DateTime today = DateTime.Today;
            DateTime weekStart = today.StartOfWeek();
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);

            // A week covers weekStart and the six days after it. With weekStart on the 10th, the
            // week ends on the 16th and last week runs from the 3rd to the 9th.
            _weekEnd = weekStart.AddDays(6);
            _lastWeekStart = weekStart.AddDays(-7);
            _lastWeekEnd = weekStart.AddDays(-1);
            // Going to the first of next month and stepping back a day gives 30, 31, 28 or 29
            // without a table of month lengths. AddMonths also carries December into January of
            // the next year.
            _monthEnd = monthStart.AddMonths(1).AddDays(-1);
            // The day before the first of this month is the last day of the previous month, across
            // a year boundary too.
            _lastMonthEnd = monthStart.AddDays(-1);
            _lastYearStart = new DateTime(today.Year - 1, 1, 1);
            _lastYearEnd = new DateTime(today.Year - 1, 12, 31);
        }

        public static DateTime GetWeekEnd()
        {
            return _weekEnd;
        }

        public static DateTime GetLastWeekStart()
        {
            return _lastWeekStart;
        }

        public static DateTime GetLastWeekEnd()
        {
            return _lastWeekEnd;
        }

        public static DateTime GetMonthEnd()
        {
            return _monthEnd;
        }

        public static DateTime GetLastMonthEnd()
        {
            return _lastMonthEnd;
        }

        public static DateTime GetLastYearStart()
        {
            return _lastYearStart;
        }

        public static DateTime GetLastYearEnd()
        {
            return _lastYearEnd;
        }
    }
}
