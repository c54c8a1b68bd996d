/*
 * Snaps DateTime values to calendar unit boundaries and turns them into fractional year, month and
 * quarter counts. Round reaches the nearest boundary by moving the value one unit forward once it
 * is past the halfway point and then truncating, while Floor truncates directly. Both use
 * StartOfQuarter and the current culture's first day of the week. The Total methods use Floor to
 * find the start of the enclosing unit and then add the elapsed fraction of that unit.
 */
using System;
using System.Globalization;

namespace DevExpress.ZenmeRix.Controls.Charts.Native {
	public enum DateTimeMeasureUnit {
		Millisecond,
		Second,
		Minute,
		Hour,
		Day,
		Week,
		Month,
		Quarter,
		Year
	}
	public static class DateTimeUtils {
		public const int DaysInWeek = 7;
		public const int MonthsInQuarter = 3;
		public const int QuartersInYear = 4;
		public static DateTime Round(DateTime dateTime, DateTimeMeasureUnit measureUnit) {
			// Half a month is 14 days in February and 15 otherwise, so Month rounding moves the
			// 15th of February up but leaves the 15th of other months in place.
			int daysInHalfMonth = dateTime.Month == 2 ? 14 : 15;
			switch (measureUnit) {
				case DateTimeMeasureUnit.Year:
					// July onward rounds up to January 1 of the next year.
					if (dateTime.Month > 6)
						dateTime = dateTime.AddYears(1);
					return new DateTime(dateTime.Year, 1, 1);
				case DateTimeMeasureUnit.Month:
					if (dateTime.Day > daysInHalfMonth)
						dateTime = dateTime.AddMonths(1);
					return new DateTime(dateTime.Year, dateTime.Month, 1);
				case DateTimeMeasureUnit.Day:
					// Exactly noon rounds down; anything later moves to the next day.
					if (dateTime.Hour > 12 || (dateTime.Hour == 12 && (dateTime.Minute > 0 || dateTime.Second > 0 || dateTime.Millisecond > 0)))
						dateTime = dateTime.AddDays(1);
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
				case DateTimeMeasureUnit.Hour:
					if (dateTime.Minute >= 30)
						dateTime = dateTime.AddHours(1);
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 0, 0);
				case DateTimeMeasureUnit.Minute:
					if (dateTime.Second >= 30)
						dateTime = dateTime.AddMinutes(1);
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);
				case DateTimeMeasureUnit.Second:
					if (dateTime.Millisecond >= 500)
						dateTime = dateTime.AddSeconds(1);
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
				case DateTimeMeasureUnit.Millisecond:
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
				case DateTimeMeasureUnit.Week:
					// From noon on, the date moves a day ahead before it is floored to the week
					// start.
					if (dateTime.Hour >= 12)
						dateTime = dateTime.AddDays(1);
					// Days past the culture's first weekday, wrapped by 7 when negative: a Sunday
					// (0) with Monday (1) as first day gives 6 days back.
					int diff = (int)dateTime.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
					DateTime result = dateTime.AddDays(-1 * (diff >= 0 ? diff : diff + DaysInWeek));
					return new DateTime(result.Year, result.Month, result.Day);
				case DateTimeMeasureUnit.Quarter:
					// Rounds to the nearest month and then floors, so the 20th of a quarter's last
					// month lands in the next quarter.
					if (dateTime.Day > daysInHalfMonth)
						dateTime = dateTime.AddMonths(1);
					return StartOfQuarter(dateTime);
			}
			return dateTime;
		}
		public static DateTime Floor(DateTime dateTime, DateTimeMeasureUnit measureUnit) {
			switch (measureUnit) {
				case DateTimeMeasureUnit.Year:
					return new DateTime(dateTime.Year, 1, 1);
				case DateTimeMeasureUnit.Month:
					return new DateTime(dateTime.Year, dateTime.Month, 1);
				case DateTimeMeasureUnit.Day:
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
				case DateTimeMeasureUnit.Hour:
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 0, 0);
				case DateTimeMeasureUnit.Minute:
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);
				case DateTimeMeasureUnit.Second:
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
				case DateTimeMeasureUnit.Millisecond:
					return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
				case DateTimeMeasureUnit.Week:
					int diff = (int)dateTime.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
					DateTime result = dateTime.AddDays(-1 * (diff >= 0 ? diff : diff + DaysInWeek));
					return new DateTime(result.Year, result.Month, result.Day);
				case DateTimeMeasureUnit.Quarter:
					return StartOfQuarter(dateTime);
			}
			return dateTime;
		}
		static DateTime StartOfQuarter(DateTime dateTime) {
			// Goes back (Month - 1) % 3 months, e.g. May goes back 1 month to April.
			DateTime result = dateTime.AddMonths(-1 * ((dateTime.Month - 1) % MonthsInQuarter));
			return new DateTime(result.Year, result.Month, 1);
		}
		public static double TotalYears(DateTime dateTime) {
			DateTime beginning = Floor(dateTime, DateTimeMeasureUnit.Year);
			// Year plus the elapsed share of that year's own ticks, so a leap year is measured
			// against its full length.
			return beginning.Year + (double)(dateTime.Ticks - beginning.Ticks) / (beginning.AddYears(1).Ticks - beginning.Ticks);
		}
		public static double TotalMonths(DateTime dateTime) {
			DateTime beginning = Floor(dateTime, DateTimeMeasureUnit.Month);
			return beginning.Year * 12 + beginning.Month - 1 + (double)(dateTime.Ticks - beginning.Ticks) / (beginning.AddMonths(1).Ticks - beginning.Ticks);
		}
		public static double TotalQuarters(DateTime dateTime) {
			DateTime beginning = Floor(dateTime, DateTimeMeasureUnit.Quarter);
			// The quarter start month is 1, 4, 7 or 10, so (Month - 1) / 3 gives a whole number
			// from 0 to 3.
			return (beginning.Year * QuartersInYear + (double)(beginning.Month - 1) / MonthsInQuarter + (double)(dateTime.Ticks - beginning.Ticks) / (beginning.AddMonths(MonthsInQuarter).Ticks - beginning.Ticks));
		}
	}
}
