using System;

namespace GalviRen {
public static class DateUtils {
	
	/// <summary>
	/// Comparsion of two dates
	/// </summary>
	/// <param name="d1">first date to compare</param>
	/// <param name="d2">second date to compare</param>
	/// <returns>greater of the two dates</returns>
	public static DateTime GetGreater(DateTime d1, DateTime d2) {
		// DateTime comparison uses ticks only and ignores Kind; on a tie d2 is returned.
		return d1 > d2 ? d1 : d2;
	}
	
	/// <summary>
	/// Comparsion of two dates
	/// </summary>
	/// <param name="d1">first date to compare</param>
	/// <param name="d2">second date to compare</param>
	/// <returns>lesser of the two dates</returns>
	public static DateTime GetLesser(DateTime d1, DateTime d2) {
		return d1 < d2 ? d1 : d2;
	}
	
	/// <summary>
	/// Removes time part from datetime. T18.
	/// </summary>
	/// <param name="c">input value</param>
	/// <returns>modified value</returns>
	[HasTest("T18")]
	public static DateTime MoveToPrevMidnightF(DateTime c) {
		return c.Date;
	}
	
	/// <summary>
	/// Removes time part from datetime. If value has zero time, return value itself. T19.
	/// </summary>
	/// <param name="c">input value</param>
	/// <returns>modified value</returns>
	[HasTest("T19")]
	public static DateTime MoveToNextMidnightT(DateTime c) {
		// Exact midnight already ends the range, so it stays: 5 Jan 00:00 gives 5 Jan, 5 Jan 00:01
		// gives 6 Jan.
		if (c.TimeOfDay == TimeSpan.Zero) {
			return c.Date;
		}
		return c.Date.AddDays(1);
	}
	
	/// <summary>
	/// Removes time part from datetime. If value has zero time, return day before. T20.
	/// </summary>
	/// <param name="c">input value</param>
	/// <returns>modified value</returns>
	[HasTest("T20")]
	public static DateTime MoveToPrevMidnightT(DateTime c) {
		// Exact midnight counts as the end of the day before: 5 Jan 00:00 gives 4 Jan, 5 Jan 08:00
		// gives 5 Jan.
		if (c.TimeOfDay == TimeSpan.Zero) {
			return c.Date.AddDays(-1);
		}
		return c.Date;
	}
	
	[HasTest("T21")]
	public static bool IsMidnight (this DateTime c) {
		// True only if every time component, down to ticks, is zero.
		return c.Date == c;
	}
	
	/// <summary>
	/// Move input date to first date of week. T1.
	/// </summary>
	/// <param name="date">Input date.</param>
	/// <returns>Return date.</returns>
	[HasTest("T1")]
	public static DateTime MoveToStartOfWeek(this DateTime date) {
		// DayOfWeek numbers Sunday as 0; mapping it to 7 makes weeks start on Monday, so Sunday
		// the 10th moves back 6 days to Monday the 4th.
		Int32 wdc = (Int32) date.DayOfWeek;
		if (wdc == 0) {
			wdc = 7;
		}
		DateTime rd = date.AddDays(1 - wdc).Date;
		return rd;
	}
	
	/// <summary>
	/// Move date to the current week day. T6.
	/// </summary>
	/// <param name="date">Date to update.</param>
	/// <param name="day">New weekday.</param>
	/// <returns>Updated date.</returns>
	[HasTest("T6")]
	public static DateTime MoveToWeekDay(this DateTime date, DayOfWeek day) {
		// Adding 28 keeps the value non-negative before % 7; i ends in -6..0, so the date never
		// moves forward. Example: Wednesday to Monday is 1 - 3 + 28 = 26, 26 % 7 = 5, minus 7
		// gives -2.
		Int32 i = (Int32) day - (Int32) date.DayOfWeek + 28;
		i = i % 7;
		if (i > 0) {
			i = i-7;
		}
		return date.AddDays(i).Date;
	}
	
	/// <summary>
	/// Move to date to the start of month. T2.
	/// </summary>
	/// <param name="date">Date to convert.</param>
	/// <returns>Converted date.</returns>
	[HasTest("T2")]
	public static DateTime MoveToStartOfMonth(this DateTime date) {
		return date.AddDays(1 - date.Day).Date;
	}
	
	/// <summary>
	/// Move to date to the start of quarter. T3.
	/// </summary>
	/// <param name="date">Date to convert.</param>
	/// <returns>Converted date.</returns>
	[HasTest("T3")]
	public static DateTime MoveToStartOfQuarter(this DateTime date) {
		// ti is the month's offset in its quarter, 0..2. Moving to day 1 first keeps AddMonths
		// from clamping: 31 May goes to 1 May, then back one month to 1 April.
		Int32 ti = (date.Month - 1) % 3;
		DateTime rd =date.AddDays(1 - date.Day);
		rd = rd.AddMonths(-1 * ti);
		return rd.Date;
	}
	
	/// <summary>
	/// Move to date to the start of year. T5.
	/// </summary>
	/// <param name="date">Date to convert.</param>
	/// <returns>Converted date.</returns>
	[HasTest("T5")]
	public static DateTime MoveToStartOfYear(this DateTime date) {
		// Day 1 first, then back to January, for the same reason as in MoveToStartOfQuarter.
		DateTime rd = date.AddDays(1 - date.Day);
		rd = rd.AddMonths(1 - date.Month);
		return rd.Date;
	}
	
	/// <summary>
	/// Changes the year in the date. Keeps the month and day as is, exception is 
	/// when 29th of February is encountered. No 29th of February in other than leap years. 
	/// </summary>
	/// <param name="date">Date to convert.</param>
	/// <param name="year">Year where to move.</param>
	/// <returns>Moved date.</returns>
	[HasTest("T7")]
	public static DateTime ChangeYear(DateTime date, Int32 year) {
		DateTime rd;
		// 29 Feb in a non-leap target year becomes 28 Feb; the time of day is dropped, the Kind
		// becomes Unspecified, and a year outside 1..9999 throws.
		if (IsLeapDay(date) && ! DateTime.IsLeapYear(year)) {
			rd = new DateTime(year,2,28);
		} else {
			rd = new DateTime(year, date.Month, date.Day);
		}
		return rd;
	}
	
	/// <summary>
	/// Change the year in the date, it does not preceed. For instance 22nd December can be move to 
	/// first January, or 2nd March can be moved to 2nd March in following leap year that is after 
	/// the March.
	/// </summary>
	/// <param name="date">Date to move.</param>
	/// <param name="refDate">Date where the method must reside after movement.</param>
	/// <returns>Date from movement.</returns>
	[HasTest("T10")]
	public static DateTime ChangeYear(DateTime date, DateTime refDate) {
		Int32 wy = refDate.Year;
		DateTime rd = ChangeYear(date, wy);
		// Compares including time; a moved date equal to refDate is kept, an earlier one goes to
		// the next year.
		if (rd < refDate) {
			rd = ChangeYear(date, wy + 1);
		}
		return rd;
	}
	
	/// <summary>
	/// Get last leap year. T9.
	/// </summary>
	/// <param name="year">Reference year or the year itself.</param>
	/// <returns>Leap year.</returns>
	[HasTest("T9")]
	public static Int32 GetLastLeapYear(Int32 year) {
		// Returns year itself when it is leap. For years 1..3 none is found and 0 is returned; a
		// year below 1 throws from IsLeapYear.
		Int32 ret = year;
		do {
			if (DateTime.IsLeapYear(ret)) {
				return ret;
			}
			ret--;
		} while (ret>0);
		return ret;
	}
	
	/// <summary>
	/// Get closed leap year relative to input value. T11.
	/// </summary>
	/// <param name="year">Reference year or year itself.</param>
	/// <returns>Leap year.</returns>
	[HasTest("T11")]
	public static Int32 GetNextLeapYear(Int32 year) {
		// From 9997 on the loop ends before finding a leap year and returns a year that is not
		// leap, e.g. 9997 gives 9999.
		Int32 ret = year;
		do {
			if (DateTime.IsLeapYear(ret)) {
				return ret;
			}
			ret++;
		} while (ret<9999);
		return ret;
	}
	
	/// <summary>
	/// Get closed leap year existing in date.
	/// </summary>
	/// <param name="date">Reference date.</param>
	/// <returns>Date with 29 of February.</returns>
	[HasTest("T12")]
	public static DateTime GetNextLeapDay(DateTime date) {
		Int32 ret = date.Year;
		// From 1 March the year's leap day has passed, so the search starts with the next year; 29
		// Feb itself, at any time, returns that same day.
		if (date >= new DateTime(ret, 3, 1)) {
			ret++;
		}
		ret = GetNextLeapYear(ret);
		return new DateTime(ret, 2, 29);
	}
	
	/// <summary>
	/// Determines whether the day is the 29 of February. When 29 of February 2016 is passed 
	/// the method returns true. T8.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	[HasTest("T8")]
	public static bool IsLeapDay(DateTime d) {
		// Ignores year and time, so it is true for every 29 Feb.
		return d.Day==29 && d.Month==2;
	}
	
	/// <summary>
	/// Get month difference. One month diference is for instance difference between 02-29-2016 and
	/// 03-28-2016 or 03-29-2016 but not for 03-30-2016. 
	/// </summary>
	/// <param name="d1"></param>
	/// <param name="d2"></param>
	/// <returns></returns>
	[HasTest("T13")]
	public static int GetMonthDiffFloor(DateTime d1, DateTime d2) {
		// Calendar month count, minus one when d1 moved by that many months passes d2; times count
		// too. Example: 15 Jan to 14 Mar gives 2, and 15 Mar > 14 Mar makes it 1.
		Int32 a = (d2.Year - d1.Year) * 12 + (d2.Month - d1.Month);
		if (d1.AddMonths(a) > d2) {
				a--;
			}
		return a;
	}
	
	[HasTest("T14")]
	public static Int32 GetMonthDiffCeil(DateTime d1, DateTime d2) {
		// Plus one when d1 moved by the count still falls short of d2: 15 Jan to 16 Mar gives 2,
		// then 3.
		Int32 ret = (d2.Year - d1.Year) * 12 + (d2.Month - d1.Month);
		if (d1.AddMonths(ret) < d2) {
			ret++;
		}
		return ret;
	}
	
	/// <summary>
	/// Remove seconds from datetime.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	public static DateTime RoundToMinutes(this DateTime d) {
		// new DateTime drops seconds, milliseconds and the Kind; the result is Unspecified.
		return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
	}
	
	/// <summary>
	/// Remove miliseconds from datetime
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	public static DateTime RoundToSeconds(this DateTime d) {
		// Also drops the Kind, giving Unspecified.
		return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
	}
	
	/// <summary>
	/// Move a value to a fixed interval.
	/// </summary>
	/// <param name="d">The input value.</param>
	/// <param name="dateFrom">Lower bound of the interval.</param>
	/// <param name="dateTo">Upper bound of the interval.</param>
	/// <returns>Modified value.</returns>
	[HasTest("T15")]
	public static DateTime MoveToInterval(DateTime d, DateTime dateFrom, DateTime dateTo) {
		DateTime ret = d;
		// The lower bound is applied first, so when dateFrom > dateTo every input returns dateTo.
		if (ret < dateFrom) {ret = dateFrom;}
		if (ret > dateTo) {ret = dateTo;}
		return ret;
	}
	
	[Obsolete("Use IsInIntervalI instead.", true)]
	public static Boolean IsInInterval(DateTime d, DateTime dateFrom, DateTime dateTo) {
		return IsInIntervalI(d, dateFrom, dateTo);
	}
	
	/// <summary>
	/// Determines whether a passed value is in a closed interval.
	/// </summary>
	/// <param name="d">The input value.</param>
	/// <param name="dateFrom">Lower bound of the interval.</param>
	/// <param name="dateTo">Upper bound of the interval.</param>
	/// <returns>True if the condition holds.</returns>
	[HasTest("T16")]
	public static Boolean IsInIntervalI(DateTime d, DateTime dateFrom, DateTime dateTo) {
		return d >= dateFrom && d <= dateTo;
	}
	
	/// <summary>
	/// Determines whether a passed value is in a left-base interval.
	/// </summary>
	/// <param name="d">The input value.</param>
	/// <param name="dateFrom">Lower bound of the interval.</param>
	/// <param name="dateTo">Upper bound of the interval.</param>
	/// <returns>True if the condition holds.</returns>
	[HasTest("T17")]
	public static Boolean IsInIntervalE(DateTime d, DateTime dateFrom, DateTime dateTo) {
		// Half-open: a value equal to dateTo is outside.
		return d >= dateFrom && d < dateTo;
	}
	
	/// <summary>
	/// Returns date in a form dd/mm/yyyy, for instance 23/8/2015.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	public static string CZdate(DateTime d) {
		// Quoted slashes stay literal instead of becoming the culture's date separator; day and
		// month have no leading zero, e.g. 3/8/2015.
		return String.Format("{0:d'/'M'/'yyyy}", d);
	}
	
	/// <summary>
	/// Returns time in 24 hours format without seconds, for instance 17:04.
	/// </summary>
	/// <param name="d"></param>
	/// <returns></returns>
	public static string CZTimeHM(DateTime d) {
		// H is the 24-hour clock without a leading zero, e.g. 9:05.
		return String.Format("{0:H:mm}", d);
	}
	
	[Obsolete("Pouzij Conv.DateToQDate", true)]
	public static string QDate(DateTime d) {
		return String.Format("{0:yyyyMMdd}", d);
	}
	
	[HasTest("TDoba")]
	public static string DobaToCzDoba(Int32 minuty) {
		string znak = "";
		// The sign is written apart because -75 / 60 and -75 % 60 give -1 and -15; this way -75
		// gives "-1:15". Hours are not capped: 1500 gives "25:00".
		if (minuty<0) {
			znak = "-";
			minuty = -1 * minuty;
		}
		return String.Format("{2}{0}:{1:00}", minuty/60, minuty%60, znak);
	}
	
	/// <summary>
	/// Spocte datum velikonoc z daneho roku
	/// </summary>
	/// <param name="rok">rok pro ktery se pocita Velikonocni nedele</param>
	/// <returns>datum jako DateTime. V pripade chybneho IN DateTime.MinValue</returns>
	public static DateTime VelikonocniNedele(Int32 rok) {
		// Gauss's Easter formula with k 24 and m 5, the constants for 1900 to 2099; other years,
		// 1900 included, return DateTime.MinValue.
		Int32 a = rok % 19;
		Int32 b = rok % 4;
		Int32 c = rok % 7;
		Int32 k = 24;
		Int32 m = 5;
		Int32 d = ((19*a)+k) % 30;
		Int32 e = ((m + 2*b + 4*c + 6*d)) % 7;
		Int32 den = 22 + d + e;
		Int32 m2 = d + e - 9;
		DateTime ret = DateTime.MinValue;
		if (rok>1900 && rok<2100) {
			// d + e is 0..35, so exactly one branch applies: up to 9 gives a March date, 10 and
			// above an April one.
			if (den>=22 && den<=31) {
				ret = new DateTime(rok, 3, den);
			}
			if (m2>=1 && m2<=25) {
				ret = new DateTime(rok, 4, m2);
			}
			// The formula's two exceptions: 26 April becomes 19 April, and in the next pair of
			// years 25 April becomes 18 April.
			if (rok==1981 || rok==2076) {
				ret = new DateTime(rok, 4, 19);
			}
			if (rok==1954 || rok==2049) {
				ret = new DateTime(rok, 4, 18);
			}
		}	
		return ret;
	}
	
}
}
