/*
 * Converts between local DateTime values and Unix seconds or microseconds, parses fixed-width host
 * timestamps, maps the system high date to null, and issues correlation numbers from one
 * process-wide counter.
 */
using System;

namespace GALVILOR.COMMON
{
    public static class CommonFunctions
    {
        /// <summary>
        /// The epoch is shifted to local time, so the input counts as local clock time; on a UTC+2
        /// machine, 02:01 on the epoch day gives 60.
        /// </summary>
        public static long DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return Convert.ToInt64((dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds);
        }

        /// <summary>
        /// Reverses DateTimeToUnixTimestamp: seconds are added to the UTC epoch, then the result is
        /// converted to local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(long p)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dt = dt.AddSeconds(p).ToLocalTime();

            return dt;
        }

        /// <summary>
        /// Reads yyyyMMddHHmmss by fixed offsets; input shorter than 14 characters throws, and
        /// anything after the fourteenth character is ignored.
        /// </summary>
        public static DateTime HostFormattoDatetime(string sHostDateTime)
        {
            return new DateTime(Convert.ToInt32(sHostDateTime.Substring(0, 4)),
                Convert.ToInt32(sHostDateTime.Substring(4, 2)), Convert.ToInt32(sHostDateTime.Substring(6, 2)), Convert.ToInt32(sHostDateTime.Substring(8, 2)), Convert.ToInt32(sHostDateTime.Substring(10, 2)), Convert.ToInt32(sHostDateTime.Substring(12, 2)));
        }

        public static long DateTimeToUnixTimestampMicro(DateTime dateTime)
        {
            return Convert.ToInt64((dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalMilliseconds*1000);
        }

        /// <summary>
        /// Time of day is dropped before the comparison, so any time on the high date yields null.
        /// </summary>
        public static DateTime? checkDateForSystemHighDate(string date)
        {
            DateTime dateToCheck = Convert.ToDateTime(date);
            return dateToCheck.Date.ToString("dd-MM-yyyy") != "31-12-4700" ? 
                Convert.ToDateTime(date) : (DateTime?)null;
        }

        private static readonly Random randomGenerator = new Random();

        /// <summary>
        /// Returns a number from lowerLimit up to, but not including, upperLimit.
        /// </summary>
        public static int GenerateRandomNumber(int lowerLimit, int upperLimit)
        {
            lock (randomGenerator)
            {
                return randomGenerator.Next(lowerLimit, upperLimit);
            }
        }

        public class correlationId
        {
            private static object syncObject = new object();
            private static correlationId _correlationId = null;
            private static long randomNumber;
            private static long _correlationIdGenerated;

            public static correlationId getInstance()
            {
                lock (syncObject)
                {
                    if (_correlationId == null)
                    {
                        _correlationId = new correlationId();
                        randomNumber = GetRandom();
                    }
                }
                return _correlationId;
            }

            private static long GetRandom()
            {
                Random r = new Random();
                return r.Next(100000, 99999999);
            }

            public string correlationID()
            {
                lock (syncObject)
                {
                    // Each call adds one to the shared counter under the lock; a seed of 500000
                    // gives 500001, then 500002.
                    _correlationIdGenerated = randomNumber + 1;
                    randomNumber = _correlationIdGenerated;
                    return Convert.ToString(_correlationIdGenerated);
                }
            }
        }
    }
}
