using System;
using GalviRen;
using Xunit;

namespace JellyPot.Tests
{
	public class GalviRenTests
	{
		[Fact]
		public void G3_DateUtils_WeekMonthQuarterAndEaster()
		{
			var d = new DateTime(2026, 12, 10, 15, 30, 0);
			Assert.Equal(new DateTime(2026, 12, 7), d.MoveToStartOfWeek());
			Assert.Equal(new DateTime(2026, 10, 1), d.MoveToStartOfQuarter());
			Assert.Equal(new DateTime(2024, 3, 31), DateUtils.VelikonocniNedele(2024));
			Assert.Equal(2028, DateUtils.GetNextLeapYear(2026));
		}
	}
}
