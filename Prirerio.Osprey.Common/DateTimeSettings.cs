/*
 * Builds one shared DateTimeFormatInfo that takes day names, month names, AM/PM designators and
 * separators from the invariant culture, but uses day-first date patterns, 24-hour times and
 * Monday as the first day of the week. The DateTimeFormats getter builds it on first read, and
 * calling SetDateTimeFormats again replaces it with a fresh instance. Both are synchronized on the
 * type, so a reader waits while a rebuild is running.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Prirerio.Osprey.Common
{
    public class DateTimeSettings
    {
        /// <summary>
        /// Null until the first read of DateTimeFormats or the first call to SetDateTimeFormats.
        /// </summary>
        private static DateTimeFormatInfo pDateTimeFormats;

        public static DateTimeFormatInfo DateTimeFormats
        {
            // Synchronized with SetDateTimeFormats, so no reader sees the formats half set.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                if (pDateTimeFormats == null)
                {
                    SetDateTimeFormats();
                }

                return pDateTimeFormats;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void SetDateTimeFormats()
        {
            // A new, writable instance is needed because InvariantInfo is read-only and its
            // properties cannot be assigned.
            pDateTimeFormats = new DateTimeFormatInfo();

            pDateTimeFormats.AbbreviatedDayNames = DateTimeFormatInfo.InvariantInfo.AbbreviatedDayNames;
            pDateTimeFormats.AbbreviatedMonthNames = DateTimeFormatInfo.InvariantInfo.AbbreviatedMonthNames;
            pDateTimeFormats.AMDesignator = DateTimeFormatInfo.InvariantInfo.AMDesignator;
            pDateTimeFormats.CalendarWeekRule = DateTimeFormatInfo.InvariantInfo.CalendarWeekRule;
            pDateTimeFormats.DateSeparator = DateTimeFormatInfo.InvariantInfo.DateSeparator;
            pDateTimeFormats.DayNames = DateTimeFormatInfo.InvariantInfo.DayNames;
            pDateTimeFormats.FirstDayOfWeek = DayOfWeek.Monday;
            pDateTimeFormats.FullDateTimePattern = "dddd, dd MMMM yyyy HH:mm:ss";
            pDateTimeFormats.LongDatePattern = "dddd, dd MMMM yyyy";
            pDateTimeFormats.LongTimePattern = "HH:mm:ss";
            pDateTimeFormats.MonthDayPattern = "MMMM dd";
            pDateTimeFormats.MonthNames = DateTimeFormatInfo.InvariantInfo.MonthNames;
            pDateTimeFormats.PMDesignator = DateTimeFormatInfo.InvariantInfo.PMDesignator;
            // The "/" and ":" in these patterns are replaced by the DateSeparator and
            // TimeSeparator set here, and day comes before month, so parsing with these formats
            // reads the first number as the day.
            pDateTimeFormats.ShortDatePattern = "dd/MM/yyyy";
            pDateTimeFormats.ShortTimePattern = "HH:mm";
            pDateTimeFormats.TimeSeparator = DateTimeFormatInfo.InvariantInfo.TimeSeparator;
            pDateTimeFormats.YearMonthPattern = "MMM yyyy";
        }
    }
}
