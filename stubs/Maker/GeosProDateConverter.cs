// Stand-in for the maker's library Garrolor.CH.Utils.GeosPro (DataTypes), which is not served here:
// GEOS Pro keeps dates as text, INTERLIS style YYYYMMDD, optionally followed by a time (HHmm, HHmmss, HHmmssfff).
using System;
using System.Globalization;

namespace Garrolor.CH.Utils.GeosPro.DataTypes
{
	public static class GeosProDateConverter
	{
		private static readonly string[] Formats =
		{
			"yyyyMMdd", "yyyyMMddHHmm", "yyyyMMddHHmmss", "yyyyMMddHHmmssfff",
			"yyyyMMdd HHmm", "yyyyMMdd HHmmss", "yyyyMMddTHHmmss",
			"yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff"
		};

		/// <summary>The date in the text; null when the text is empty or is no such date.</summary>
		public static DateTime? ConvertToDateTime(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}

			return DateTime.TryParseExact(value.Trim(), Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?) null;
		}

		/// <summary>For values read as dynamic: a date stays a date, anything else is read as text.</summary>
		public static DateTime? ConvertToDateTime(object value)
		{
			switch (value)
			{
				case null:
					return null;
				case DateTime date:
					return date;
				case DateTimeOffset dateTimeOffset:
					return dateTimeOffset.DateTime;
				default:
					return ConvertToDateTime(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}
	}
}
