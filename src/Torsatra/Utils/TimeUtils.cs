/*
 * Converts between Unix seconds and DateTime values, counting from the UTC epoch of 1970.
 */
using System;

namespace Torsatra.Utils
{
	public static class TimeUtils
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
		{
			return Epoch.AddSeconds(unixTimeStamp);
		}

		public static long DateTimeToUnixTimestamp(DateTime dateTime)
		{
			// Unspecified kinds are treated as local time before conversion, and the cast drops
			// fractional seconds.
			return (long)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
		}
	}
}
