/*
 * Formats a DateTime using the date format string held in the library's resources.
 */
using System;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
	using Res = Properties.Resources;

	public static class DateTimeEx
	{
		public static string ToStringDateTimeLong(this DateTime o)
		{
			return o.ToString(Res.DateFormat);
		}
	}
}
