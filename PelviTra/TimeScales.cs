/******************************************************************************
 * Custom Time Scales for open scheduler for ssigui.
 *
 * The custom time scale allows both the hour and 15 min time scales to be
 * displayed, see TimeOfWeekTimeScale15 for use.
 *
 *****************************************************************************/

using System;
using DevExpress.XtraScheduler;


namespace PelviTra
{
    /// <summary>
    /// Represents the 15 minute time scale measured in minutes.
    /// </summary>
    public class TimeOfWeekTimeScale15 : TimeScale
    {
        /// <summary>
        /// Sorts as a quarter hour, below the one-hour weight of TimeOfWeekTimeScaleHour.
        /// </summary>
        protected override TimeSpan SortingWeight
        {
            get { return TimeSpan.FromHours(0.25); }
        }
        protected override string DefaultDisplayFormat
        {
            get { return ":mm"; }
        }
        public TimeOfWeekTimeScale15()
        {
            // Starts hidden, so the scale shows only after something sets Visible to true.
            Visible = false;
        }
        public override DateTime Floor(DateTime date)
        {
            // Seconds and milliseconds are dropped as well as the minute remainder: 10:37:52
            // becomes 10:30:00.
            return RoundDownTo15min(date, date.Hour, date.Minute);
        }
        public override DateTime GetNextDate(DateTime date)
        {
            return date.AddMinutes(15);
        }
        protected override bool HasNextDate(DateTime date)
        {
            return false;
        }
        protected DateTime RoundDownTo15min(DateTime date, int hour, int iMinute)
        {
            // Picks the highest quarter mark not above the minute: 0–14 gives 0, 15–29 gives 15,
            // 30–44 gives 30, and 45–59 gives 45.
            int nDivisibleBy15 = 0;
            if (iMinute >= 45)
                nDivisibleBy15 = 45;
            else if (iMinute >= 30)
                nDivisibleBy15 = 30;
            else if (iMinute >= 15)
                nDivisibleBy15 = 15;

            return new DateTime(date.Year, date.Month, date.Day, hour, nDivisibleBy15, 0);
        }
        public override string FormatCaption(DateTime start, DateTime end)
        {
            // The caption is the minute of the slot start only, so a 10:45 slot reads "45".
            return start.ToString("mm").ToLower();
        }
    }
    /// <summary>
    /// Represents the TimeOfWeek time scale measured in hours.
    /// </summary>
    public class TimeOfWeekTimeScaleHour : TimeScale
    {

        /// <summary>
        /// Selects the caption format in FormatCaption: two-digit 24-hour hours when true, or the
        /// hour with an AM/PM letter when false.
        /// </summary>
        public bool b24HourDisplay { get; set; }

        protected override TimeSpan SortingWeight
        {
            get { return TimeSpan.FromHours(1); }
        }
        protected override string DefaultDisplayFormat
        {
            get { return "HH:mm"; }
        }
        public override DateTime Floor(DateTime date)
        {
            return RoundToHour(date, date.Hour);
        }
        public override DateTime GetNextDate(DateTime date)
        {
            return date.AddHours(1);
        }
        protected override bool HasNextDate(DateTime date)
        {
            return false;
        }
        protected DateTime RoundToHour(DateTime date, int hour)
        {
            // Keeps the date and hour and zeroes the rest: 14:40:10 becomes 14:00:00.
            return new DateTime(date.Year, date.Month, date.Day, hour, 0, 0);
        }
        /// <summary>
        /// Only starts on the first day of a month get a caption; any later day returns an empty
        /// string.
        /// </summary>
        public override string FormatCaption(DateTime start, DateTime end)
        {
            // Get Hour only
            if (start.Day > 1)
                return "";
            // "ht" gives the hour without a leading zero plus the first letter of the AM/PM
            // designator, lowered: 14:00 gives "2p" in an English culture, or "14" in 24-hour
            // mode.
            return start.ToString(b24HourDisplay ? "HH" : "ht").ToLower();
        }

    }
}
