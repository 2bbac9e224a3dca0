/*
 * Finds the latest chosen weekday on or before a date, at midnight; a Wednesday with Monday start
 * goes back two days.
 */
namespace Bradelin.Mobile.Core.Extensions
{
	using System;

	public static class DateTimeExtensions
	{
		public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
		{
			var diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
			return dt.AddDays(-1 * diff).Date;
		}
	}
}
