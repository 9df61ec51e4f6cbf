/*
 * Extension returning the time elapsed since the Unix epoch in UTC, as milliseconds; the long cast
 * drops fractional milliseconds toward zero.
 */
using System;

namespace Belrino.Extension
{
    public static class DateTimeExtension
    {
        public static long ToUnixMS(this DateTime dateTime)
        {
            DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan timeSpan = (dateTime - Epoch);

            return (long)timeSpan.TotalMilliseconds;
        }
    }
}
