using System;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Time zone help for PDF date strings.
	/// </summary>
	internal static class TimeZoneHelper
	{
		/// <summary>
		/// The offset from UTC of the time zone a date is in: zero for a UTC date, otherwise the
		/// local zone's offset at that date, so summer time is taken into account.
		/// </summary>
		internal static TimeSpan RebuildQueue(DateTime dateTime)
		{
			if (dateTime.Kind == DateTimeKind.Utc)
			{
				return TimeSpan.Zero;
			}

			return TimeZoneInfo.Local.GetUtcOffset(dateTime);
		}
	}
}
