/*
 * Converts between timestamp text, DateTime values and double second counts since the Unix epoch,
 * using fixed patterns in the invariant culture.
 */
using System;
using System.Globalization;

namespace Common {
    public static class StringDate {
        /// <summary>
        /// Parsing accepts either seven or exactly four fractional-second digits; any other text
        /// makes ParseExact throw a FormatException.
        /// </summary>
        private static string[] dateFormats = new string[] {
            "yyyy-MM-dd HH:mm:ss.fffffff",
            "yyyy-MM-dd HH:mm:ss.ffff"
        };

        private static string[] Formats { get { return dateFormats; } }

        private static DateTime? epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public static DateTime Epoch { get { return epoch.Value; } }

        public static DateTime DateTime(string str) {
            return System.DateTime.ParseExact(str, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static string String(DateTime dateTime) {
            // Always writes the seven-digit form in the invariant culture, so output parses back with
            // the first format whatever the device's calendar and separators.
            return dateTime.ToString(Formats[0], CultureInfo.InvariantCulture);            
        }

        /// <summary>
        /// Adds the seconds, fraction included, to the epoch; 90.25 gives the epoch plus 1 minute
        /// 30.25 seconds.
        /// </summary>
        public static DateTime DateTimeFromDBTimestamp(double timestamp) {
            return Epoch.AddSeconds(timestamp);
        }

        public static string StringFromDBTimestamp(double timestamp) {
            return String(DateTimeFromDBTimestamp(timestamp));
        }

        public static double DBTimestampFromString(string timestamp) {
            return DBTimestampFromDateTime(DateTime(timestamp));
        }

        /// <summary>
        /// The inverse of DateTimeFromDBTimestamp: the span from the epoch in seconds, negative for
        /// earlier values, with Kind ignored by the subtraction.
        /// </summary>
        public static double DBTimestampFromDateTime(DateTime date) {
            return (date - Epoch).TotalSeconds;
        }
    }
}
