using System;

namespace LoadBankUI.Utility {
    public static class ISO8601 {
        #region Test Suite
        public static String DoARangTest(System.DateTime dts, System.DateTime dte) {
            string res = "";
            for (DateTime thedt = dts; thedt <= dte; thedt = thedt.AddDays(1.0)) {
                res = res + DoATestCase(thedt) + "\r\n";
            }
            return res;
        }
        public static String DoATestCase(System.DateTime thedt) {
            string res = "";
            int year = 0, week = 0;
            GetYearWeek(thedt, out year, out week);
            int year2 = 0, week2 = 0;
            Get_ISO8601_WeekOfYear(thedt, out year2, out week2);
            int dayofweek = (int)thedt.DayOfWeek;
            if (dayofweek == 0) dayofweek = 7;
            res += string.Format("{0:yyyy-MM-dd} => ", thedt);
            res += string.Format("{0:0000}-W{1:00}-{2} ", year, week, dayofweek);

            res += " or ";

            res += string.Format("{0:0000}-W{1:00}-{2} ", year2, week2, dayofweek);

            if (year != year2 || week != week2) {
                res += " *** Mismatch *** ";
            }

            Console.WriteLine(res);
            return res;
        }
        #endregion
        #region Get year week
        /// <summary>
        /// Get the year and week of the specified time
        /// </summary>
        /// <param name="thedt">Day </param>
        /// <param name="year">out value</param>
        /// <param name="week">out value</param>
        public static void Get_ISO8601_WeekOfYear(DateTime thedt, out int year, out int week) {
            year = thedt.Year;
            int origMonth = thedt.Month;
            System.Globalization.Calendar cal = System.Globalization.CultureInfo.InvariantCulture.Calendar;
            DateTime thetime = thedt;
            var dayOfWeek = cal.GetDayOfWeek(thetime);
            // A Monday to Wednesday date is moved three days ahead to the Thursday of its week,
            // because the .NET week rule can put those days in week 53 where ISO gives week 1.
            if (dayOfWeek >= DayOfWeek.Monday && dayOfWeek <= DayOfWeek.Wednesday) {
                // Move the date up to Thursday's date, which is the same as this week
                thetime = thetime.AddDays(3);
            }
            // Return the week of our adjusted day
            week = cal.GetWeekOfYear(thetime, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            //handle special cases
            if (origMonth == 1 && week >= 52) {
                year -= 1;
            } else if (origMonth == 12 && week < 2) {
                year += 1;
            }
        }
        /// <summary>
        /// GEt ISO8601 specified week of day
        /// </summary>
        /// <param name="thedt">Day to check</param>
        /// <param name="year">Out value</param>
        /// <param name="week">Out value</param>
        public static void Get_ISO8601_WeekOfYear_Homemade(DateTime thedt, out int year, out int week) {
            year = thedt.Year;
            int day = thedt.Day;
            int month = thedt.Month;
            int yr = thedt.Year;
            int d = TheDayOfWeek(thedt);
            int m = month;
            int y = yr;
            int dyear = TheDayOfYear(y, m, day);

            // YD is the day-of-year of this week's Monday, which is zero or less for days in a
            // week begun in the previous year.
            int YD = dyear - ((d + 6) % 7);
            int DOW = 1 + (YD + 6) % 7;
            int num = 1 + (YD - ((DOW > 4) ? DOW - 7 : DOW)) / 7;
            year = y;
            week = num;
            if ((num == 0)) {
                year -= 1;
                week = 52;
                // The previous year has 53 weeks when its Jan 1 fell on a Thursday, or on a
                // Wednesday in a leap year; DOW encodes this from YD.
                if ((DOW == 4) || (isLeap(year) && (DOW == 3))) {
                    week = 53;
                }
            }
            if ((num == 53)) {
                int daysInYear = isLeap(year) ? 366 : 365;
                // A week 53 whose Monday is fewer than three days from year end has its Thursday
                // in the next year, so it becomes week 1 of that year.
                if (((daysInYear - YD) < 3)) {
                    year += 1;
                    week = 1;
                }
            }
        }
        /// <summary>
        /// Returns the day number of the day with the year, month, and day parameters.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static int gregdaynumber(int year, int month, int day) {
            int yr = year;
            int mon = month;
            if (month < 3) {
                yr--;
            }
            if (month < 3) {
                mon = mon + 12;
            }
            // Moves January and February to months 13 and 14 of the year before, so the leap day
            // falls at the end of the counting year and 30.6 * (mon + 1) gives month lengths
            // without a table.
            return (int)(System.Math.Floor(365.25 * yr) - System.Math.Floor((double)yr / 100) + System.Math.Floor((double)yr / 400) + System.Math.Floor(30.6 * (mon + 1)) + day - 62);
        }
        /// <summary>
        /// Is year a leap year?
        /// 1 = yes
        /// 0 = no
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int LEAP(int y) {
            int res;
            if (y % 4 != 0 || (y % 100 == 0 && y % 400 != 0))
                res = 0;
            else
                res = 1;
            return res;
        }
        /// <summary>
        /// Get number of days in month
        /// </summary>
        /// <param name="y">year</param>
        /// <param name="m">month</param>
        /// <returns>Number of days in month</returns>
        public static int ML(int y, int m) {
            int res = 0;
            if (m == 1 || m == 3 || m == 5 || m == 7 || m == 8 || m == 10 || m == 12) {
                res = 31;
            } else if (m == 2) {
                res = 28 + LEAP(y);
            } else {
                res = 30;
            }
            return res;

        }
        /// <summary>
        /// Get the total number of days since Jan 1, Year
        /// </summary>
        /// <param name="y">Year</param>
        /// <param name="m">Month</param>
        /// <returns></returns>
        public static int DP(int y, int m) {   // y=Year, m=Monat
            int res;
            if (m == 1) {
                res = 0;
            } else {
                // Sums the lengths of all earlier months; m must be 1 to 12, since a value below 1
                // recurses without end.
                res = DP(y, m - 1) + ML(y, m - 1);
            }
            return res;
        }
        /// <summary>
        /// Add number of days to the specified year, month, and day
        /// </summary>
        /// <param name="Days">Days to add</param>
        /// <param name="Year">Ref value</param>
        /// <param name="Month">Ref value</param>
        /// <param name="Day">REf value</param>
        public static void AddDays(int Days, ref int Year, ref int Month, ref int Day) {
            int tem = ML(Year, Month);

            Day = Day + Days;

            // Carries over at most one month, so Days must keep the result within the next month.
            if (Day > tem) {
                Day = Day - tem;
                Month = Month + 1;

                if (Month > 12) {
                    Month = 1;
                    Year = Year + 1;
                }
            }
        }

        /// <summary>
        /// What day of the week is January 1st? Based on day of week in 1970
        /// </summary>
        /// <param name="y">Year</param>
        /// <returns>Result is 0 = sunday, 1 = monday, etc.</returns>
        public static int WhatDayOfWeekIsJanuaryFirst(int y) {             // Wochentag des 1. Januar
            int j = 4;                   // Start am 1. Januar 1970
            int jj = 1970;
            // Years before 1970 are not handled and always return 4, the Thursday of Jan 1 1970.
            if (y > jj) {
                int jr = j;
                for (int z = jj; z < y; z++) {
                    int dj = 365 + LEAP(z);
                    jr = jr + dj;
                }
                j = jr % 7;
            }
            return j;
        }

        /// <summary>
        /// Get the day of the year
        /// </summary>
        /// <param name="Year">Year</param>
        /// <param name="Month">month</param>
        /// <param name="Day">Day</param>
        /// <returns></returns>
        public static int TheDayOfYear(int Year, int Month, int Day) {               // Tag des Jahres ermitteln
            return DP(Year, Month) + Day;
        }

        /// <summary>
        /// Get the day of the week based on the year month and day
        /// </summary>
        /// <param name="Year">Year</param>
        /// <param name="Month">Month</param>
        /// <param name="Day">Day</param>
        /// <returns></returns>
        public static int TheDayOfWeek(int Year, int Month, int Day) {           // Wochentag ermitteln
            // Result is 0 for Sunday through 6 for Saturday, the same numbering as DayOfWeek.
            return (WhatDayOfWeekIsJanuaryFirst(Year) + TheDayOfYear(Year, Month, Day) - 1) % 7;
        }

        public static int TheDayOfYear(DateTime dt) {
            return TheDayOfYear(dt.Year, dt.Month, dt.Day);
        }
        public static int TheDayOfWeek(DateTime dt) {
            return TheDayOfWeek(dt.Year, dt.Month, dt.Day);
        }
        /// <summary>
        /// Returns the zero based day of the week, Monday being 0
        /// </summary>
        /// <param name="y">Year</param>
        /// <param name="m">Month (January is 1)</param>
        /// <param name="d">Day of Month</param>
        /// <returns>w0</returns>
        public static int SDOW(int y, int m, int d) {
            int w0 = (WhatDayOfWeekIsJanuaryFirst(y) + 6 + DP(y, m) + d - 1) % 7;
            return w0;
        }
        /// <summary>
        /// Get Week of year. 
        /// </summary>
        /// <param name="y">Year</param>
        /// <param name="m">Month (January is 1)</param>
        /// <param name="d">Day of Month</param>
        /// <returns></returns>
        public static int ISO_WN(int y, int m, int d) {
            // Wochentag berechnen
            int wd = SDOW(y, m, d);
            // 1. wichtiger Tag im Jahr ermitteln
            int w1 = SDOW(y, 1, 1);
            // 1. wichtiger Tag im naechsten Jahr ermitteln
            int w2 = SDOW(y + 1, 1, 1);
            // Sonderbehandlung fuer Tage im Januar
            if ((m == 1) && (3 < w1) && (w1 < (7 - (d - 1)))) {
                wd = w1 - 1;
                w1 = SDOW(y - 1, 1, 1);
                m = 12;
                d = 31;
            }
            // Sonderbehandlung fuer Tage im Dezember
            else if ((m == 12) && ((30 - (d - 1)) < w2) && (w2 < 4)) {
                return 1;
            }

            // Umrechnung von 0 (Montag) bis 6 (Sonntag) auf 1 (Montag) bis 7 (Sonntag)
            int ww = ((w1 < 4) ? 1 : 0) + 4 * (m - 1) + (2 * (m - 1) + (d - 1) + w1 - wd + 6) * 36 / 256;

            return ww;
        }
        public static void DirtyISO(DateTime thedt, out int year, out int week) {
            //From iso 8601 standards
            int i = 1;
            DateTime dtjan1 = new DateTime(thedt.Year, 1, 1);
            // Shifts DayOfWeek so Monday is 0 and Sunday is 6.
            int weekday_of_jan1 = (int)dtjan1.DayOfWeek - i;
            if (weekday_of_jan1 < 0) weekday_of_jan1 += 7;

            int nth_day = thedt.DayOfYear;
            int ret = 0;
            year = thedt.Year;
            if (weekday_of_jan1 < 4) {
                // The integer division runs before Math.Floor, which therefore changes nothing.
                ret = (int)Math.Floor((double)((nth_day + (weekday_of_jan1) - 1) / 7)) + 1;
                if (ret > 52) {
                    DateTime dt3 = new DateTime(thedt.Year + 1, 1, 1);

                    int nextjan1_week = (int)dt3.DayOfWeek - i;
                    if (nextjan1_week < 0) nextjan1_week += 7;
                    ret = nextjan1_week < 4 ? 1 : 53;
                    if (ret == 1) year += 1;
                }
            } else {
                // When Jan 1 falls Friday to Sunday those first days give week 0: they belong to
                // the last week of the year before. A Monday 31 December gives 53: it is week 1.
                ret = (int)Math.Floor((double)((nth_day + weekday_of_jan1 - 1) / 7));
                if (ret == 0) { DirtyISO(dtjan1.AddDays(-1), out year, out week); return; }
                if (ret > 52) { ret = 1; year += 1; }
            }
            week = ret;
        }
        public static int isleap(int year) {
            return DateTime.IsLeapYear(year) ? 1 : 0;
        }
        /// <summary>
        /// Get the ISO year and week for a given date.
        /// Source: http://forums.codeguru.com/showthread.php?432505-calculation-of-year-and-week-of-no
        /// This seems correct, but it compares incorrectly against .net internals. 
        /// </summary>
        /// <param name="mytm">Specified date</param>
        /// <param name="year">Returned year</param>
        /// <param name="week">Returned week </param>
        /// <returns></returns>
        public static int GetYearWeekold(DateTime mytm, out int year, out int week) {
            int day = 1 - (int)mytm.DayOfWeek;
            // Aligns the day-of-year with the Thursday of the same week, so dividing by seven
            // gives the week number.
            int dayofpassigyear = mytm.DayOfYear + (day > 0 ? 3 : 10) + day;

            int wd = dayofpassigyear % 7;

            int checkYear = 0;

            year = mytm.Year;
            week = dayofpassigyear / 7;
            if (week == 0) {
                checkYear = mytm.Year - 1;
                week = (wd + isleap(checkYear) >= 6) ? 53 : 52;
                year--;
            } else if (week == 53) {
                checkYear = mytm.Year;
                if (wd > isleap(checkYear)) {
                    week = 1;
                    year++;
                }
            }
            return 0;
        }
        /// <summary>
        /// Is this a leap year?
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public static bool isLeap(int year) {
            return DateTime.IsLeapYear(year);
        }
        public static int GetYearWeek(System.DateTime dt, out int year, out int week) {
            year = dt.Year;
            int daynumber = dt.DayOfYear;

            // Subtracts the Monday-based weekday, so YD is this week's Monday as a day-of-year,
            // possibly zero or negative.
            int YD = daynumber - (((int)dt.DayOfWeek + 6) % 7);
            int DOW = 1 + (YD + 6) % 7;

            // A year whose Jan 1 falls Friday to Sunday starts week 1 on a later Monday, so the
            // offset shifts one week.
            int newDOW = (DOW > 4) ? DOW - 7 : DOW;
            int newD = (YD - newDOW) / 7;

            int num = 1 + newD;
            week = num;
            if ((num == 0)) {
                year--;
                week = 52;
                if ((DOW == 4) || (isLeap(year) && (DOW == 3))) {
                    week = 53;
                }
            }
            if ((num == 53)) {
                int daysInYear = isLeap(year) ? 366 : 365;
                if (((daysInYear - YD) < 3)) {
                    year++;
                    week = 1;
                }
            }
            return 0;
        }

        #endregion
    }
}
