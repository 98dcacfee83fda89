/*
 * Returns the latest date on or before dt that falls on startOfWeek, with the time dropped; for
 * example, a Wednesday with Monday gives two days earlier.
 */
using System;

namespace MSAToolsLibrary
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            DateTime dtDate = dt.Date;
            while (dtDate.DayOfWeek != startOfWeek)
                dtDate = dtDate.AddDays(-1);

            return dtDate.Date;
        }
    }
}
