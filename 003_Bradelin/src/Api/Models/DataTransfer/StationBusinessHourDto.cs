using System;

namespace Bradelin.Api.Models.DataTransfer
{
    public class StationBusinessHourDto
    {
        public DayOfWeek Day { get; set; }

        /// <summary>
        /// Opening time as "HH:mm".
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// Closing time as "HH:mm".
        /// </summary>
        public string To { get; set; }

        public bool IsOpen { get; set; }
    }
}
