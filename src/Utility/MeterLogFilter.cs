/*
 * Turns a calendar selection range into the distinct ISO 8601 year and week pairs that it covers.
 * The constructor widens the range, optionally converts it to UTC, and then walks it one day at a
 * time through ISO8601.Get_ISO8601_WeekOfYear.
 */
using System;
using System.Collections.Generic;
using NorvoRo.Loadbank;
using LoadBankUI.Utility;

namespace LoadBankUI.Utility {
    public class MeterLogFilter {
        public bool OnlyIncludeBetweenDates = true;
        public DateTime dtStart = DateTime.Now;
        public DateTime dtEnd = DateTime.Now;
        public List<YearWeekNumPair> aryDates = new List<YearWeekNumPair>();

        public MeterLogFilter() {
        }

        public MeterLogFilter(System.Windows.Forms.SelectionRange dts, bool UseUTC) {
            dtStart = new DateTime(dts.Start.Ticks, DateTimeKind.Local);
            dtEnd  = new DateTime ( dts.End.Ticks, DateTimeKind.Local);
            // A Monday start moves back to the Sunday before, which is in the previous ISO week,
            // so that week is collected as well; a Sunday end moves forward into the next week in
            // the same way.
            if(dtStart.DayOfWeek == DayOfWeek.Monday) {
                dtStart = dtStart.AddDays(-1);
            }
            if (dtEnd.DayOfWeek == DayOfWeek.Sunday) {
                dtEnd = dtEnd.AddDays(1);
            }
            if (UseUTC) {
                dtStart = dtStart.ToUniversalTime ();
                dtEnd = dtEnd.ToUniversalTime ();

            } 

            for (DateTime dt = dtStart; dt <= dtEnd; dt = dt.AddDays(1)) {
                int year, weeknum;
                ISO8601.Get_ISO8601_WeekOfYear(dt, out year, out weeknum);
                YearWeekNumPair NewPair = new YearWeekNumPair {
                    Year = year,
                    WeekNumber = weeknum
                };
                // Every day of one week maps to the same pair, so a pair that is already in the
                // list, by YearWeekNumPair's equality, is skipped.
                if (!aryDates.Contains(NewPair)) {
                    aryDates.Add(NewPair);
                }
            }

        }

    }

    

}
