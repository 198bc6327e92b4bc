using System;
using System.Globalization;

namespace TorteTra
{
    public class DateConverter
    {
        /// <summary>
        /// Turns the server's "yyyy-MM-dd HH:mm:ss" into a readable date with the month's name,
        /// e.g. "2026-12-01 10:30:00" gives "Dec 01, 2026 10:30 AM".
        /// </summary>
        public static string getConvertedDate(string date)
        {
            DateTime dateTime = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return dateTime.ToString("MMM dd, yyyy hh:mm tt", CultureInfo.InvariantCulture);
        }
    }
}
