/*
 * Adds small date helpers: moving to the next given weekday, replacing the time of day, and
 * testing whether a time falls in a range or whether two ranges overlap.
 */
namespace NorroVio
{
    using System;

    public static class DateTimeExtensionMethods
    {
        public static DateTime FindNextDay(this DateTime value, DayOfWeek pDesiredDOW)
        {
            // Adds 0 to 6 days. For example, Friday (5) to Monday (1) gives (7-5+1)%7=3, and the
            // same weekday gives 0, so value itself is returned.
            int daysAdded = (7 - (int)value.DayOfWeek + (int)pDesiredDOW) % 7;
            return value.AddDays(daysAdded);
        }

        public static DateTime DateWithTime(this DateTime value, int pHour, int pMinute, int pSeconds=0, int pMilliseconds=0)
        {
            // The result has Kind Unspecified, and an hour, minute or second out of range throws.
            return new DateTime(value.Year, value.Month, value.Day, pHour, pMinute, pSeconds, pMilliseconds);
        }
    }

    public class DateTimeUtils
    {

        public static bool TimeBetween(DateTime pTime, DateTime pStart, DateTime pEnd, bool pExclusive=false)
        {
            if (pExclusive)
            {
                return (pTime > pStart && pTime < pEnd);
            }
            else
                return (pTime >= pStart && pTime <= pEnd);
        }

        public static bool TimesIntersect(DateTime pStart1, DateTime pEnd1, DateTime pStart2, DateTime pEnd2)
        {
            // Ranges with equal starts count as overlapping; otherwise the later start must lie
            // strictly before the other range's end, so 9–10 and 10–11 do not overlap.
            if (pStart1 == pStart2)
            {
                return true;
            }
            else if (pStart1 > pStart2)
            {
                return pStart1 < pEnd2;
            }
            else
                return pStart2 < pEnd1;
        }
    }
}
