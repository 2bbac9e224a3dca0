/*
 * Holds one weekday's opening data, each value both raw and as display text, with closed and today
 * flags.
 */
using System;

namespace Galnetro.Model
{
    public class BusinessHour
    {
        public DayOfWeek Day { get; set; }
        public string DayString { get; set; }
        public int OpenHour { get; set; }
        public string OpenHourString { get; set; }
        public bool IsClosed { get; set; }
        public bool IsToday { get; set; }
    }
}
