/*
 * Models a visibility window that may repeat yearly. When the base parser rejects a value, Parse
 * accepts yearless "--MMDD" or "--MM" forms. MakeDate stores the parsed parts in the fields read
 * by IsPeriodic, MakeStart and MakeEnd. When both ends are yearless, start and end are recomputed
 * around each test time; otherwise the base dates apply.
 */
using System;
using System.Text.RegularExpressions;

namespace Quamero.Data.IHO.Data
{
	public class PeriodicInterval : VisibilityInterval
	{
		public PeriodicInterval(string persta, string perend)
			: base(persta, perend )
		{

		}

		private int startYear = 0;
		private int startMonth = 0;
		private int startDay = 0;

		private int endYear = 0;
		private int endMonth = 0;
		private int endDay = 0;

		public override DateTime StartsAt(DateTime testTime)
		{
			if (!IsPeriodic)
				return start;

			return PeriodicStart(testTime);
		}

		public override DateTime EndsAt(DateTime testTime)
		{
			if (!IsPeriodic)
				return end;

			return PeriodicEnd(testTime);
		}

		public override bool IsPeriodic
		{
			get { return startYear == -1 && endYear == -1; }
		}

		public override bool IsEnabledAt(DateTime testTime)
		{
			if (!IsPeriodic)
				return base.IsEnabledAt(testTime);

			return testTime >= PeriodicStart(testTime) && testTime <= PeriodicEnd(testTime);
		}

		/// <summary>
		/// Month ranges may wrap past December: with start 11 and end 2, months 12 and 1 count as
		/// inside.
		/// </summary>
		private bool isWithin(int month, int startMonth, int endMonth)
		{
			if (startMonth > endMonth)
				return month >= startMonth || month <= endMonth;

			return month >= startMonth && month <= endMonth;
		}

		/// <summary>
		/// Only months are compared in the wrap checks, so days and years within the range are
		/// ignored.
		/// </summary>
		public bool IsEnabledAt(DateTime startDate, DateTime endDate)
		{
			try
			{
				var periodStartMonth = PeriodicStart(startDate).Month;
				var periodEndMonth = PeriodicEnd(startDate).Month;

				var rangeStartMonth = startDate.Month;
				var rangeEndMonth = endDate.Month;

				// For a range that crosses a year boundary with a later start month, the
				// containment check wraps past December.

				return  IsEnabledAt(startDate) ||
					    isWithin(periodStartMonth, rangeStartMonth, rangeEndMonth) ||
					    isWithin(periodEndMonth, rangeStartMonth, rangeEndMonth);
					
				
			}
			catch 
			{
				// Any exception, such as an invalid date, counts as visible.
				return true;
			}
		}

		/// <summary>
		/// Steps back a year for windows crossing New Year: with --1101 to --0228, test time
		/// 2024-01-15 gives 2023-11-01, and 2024-03-10 gives 2024-11-01.
		/// </summary>
		private DateTime PeriodicStart(DateTime testTime)
		{
			var s = MakeStart(testTime.Year);
			var e = MakeEnd(s.Year);

			if (testTime <= e)
			{
				if (s > e)
					return s.AddYears(-1);

				return s;
			}

			if (s <= e)
				return s.AddYears(1);

			return s;
		}

		/// <summary>
		/// For 2024-03-10 above, 2024-02-29 precedes 2024-11-01, so the end becomes 2025-02-28.
		/// </summary>
		private DateTime PeriodicEnd(DateTime testTime)
		{
			var start = PeriodicStart(testTime);
			var s = MakeEnd(testTime.Year);

			if (s < start)
			{
				s = s.AddYears(1);
			}

			return s;
		}

		/// <summary>
		/// A month or day of 0 or -1 becomes 1, and a day past the month's end is clamped, so
		/// --0230 in 2023 yields 2023-02-28.
		/// </summary>
		private DateTime MakeStart(int year)
		{
			var month = startMonth == -1 ? 1 : startMonth;
			if (month == 0)
				month = 1;

			var day = startDay == -1 ? 1 : startDay;
			if (day == 0)
				day = 1;

			var daysInMonth = DateTime.DaysInMonth(year, month);
			if (day > daysInMonth)
				day = daysInMonth;
		
			return new DateTime(year, month, day);
		}

		/// <summary>
		/// An end day of 0, -1 or past the month's end becomes the last day, so --02 in 2024 ends
		/// 2024-02-29.
		/// </summary>
		private DateTime MakeEnd(int year)
		{
			var month = startMonth == -1 ? 12 : endMonth;
			if (month == 0)
				month = 12;

			var daysInMonth = DateTime.DaysInMonth(year, month);
			var day = endDay;
			if (day == 0)
				day = daysInMonth;

			if (day == -1 || day > daysInMonth)
				day = daysInMonth;

			return new DateTime(year, month, day);
		}

		private static Regex mmdd = new Regex(@"^--(\d{2})(\d{2})$");
		private static Regex mm = new Regex(@"^--(\d{2})$");

		protected override bool Parse(string input, out int year, out int month, out int day)
		{
			if (base.Parse(input, out year, out month, out day))
				return true;

			// A yearless value reports year -1, and a month-only value keeps day -1.
			year = -1;
			month = -1;
			day = -1;

			var m = mmdd.Match(input);
			if (m.Success)
			{
				month = Int32.Parse(m.Groups[1].Value);
				day = Int32.Parse(m.Groups[2].Value);
				return true;
			}

			m = mm.Match(input);
			if (m.Success)
			{
				month = Int32.Parse(m.Groups[1].Value);
				return true;
			}

			return false;
		}

		protected override DateTime MakeDate(int year, int month, int day, bool isStart)
		{
			CheckDate(year, month, day, isStart);

			if (isStart)
			{
				startYear = year;
				startMonth = month;
				startDay = day;

				return MakeStart(year == -1 ? DateTime.Today.Year : year); 
			}
			
			endYear = year;
			endMonth = month;
			endDay = day;
			
			return MakeEnd(year == -1 ? DateTime.Today.Year : year); 
		}
	}
}
