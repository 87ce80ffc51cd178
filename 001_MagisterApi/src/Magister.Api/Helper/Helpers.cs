/*
 * Formats byte counts for display, either scaled by powers of 1024 with a unit or bucketed into
 * fixed ranges, and holds exception-reporting entry points.
 */
using System;

namespace Magister.Api.Helper
{
	public static class Helpers
	{
		public static string BestandsGrootteToString(long size)
		{
			string[] sizes = { "B", "KB", "MB", "GB" };
			double len = size;
			int order = 0;
			// 1536 bytes divides once to 1.5, shown as "1.5 KB" in the current culture; the loop
			// stops at GB, and negatives stay in B.
			while (len >= 1024 && order < sizes.Length - 1)
			{
				order++;
				len = len / 1024;
			}
			string result = string.Format("{0:0.#} {1}", len, sizes[order]);
			return result;
		}

		public static string BestandsGrootteInStappen(int aantalBytes)
		{
			var resultaat = "> 1 MB";

			// Buckets use decimal thousands: 100000 gives "100 - 250 kB", and 1000000 or more
			// keeps "> 1 MB".
			if (aantalBytes < 100000)
			{
				resultaat = "< 100 kB";
			}
			else if (aantalBytes >= 100000 && aantalBytes < 250000)
			{
				resultaat = "100 - 250 kB";
			}
			else if (aantalBytes >= 250000 && aantalBytes < 500000)
			{
				resultaat = "250 - 500 kB";
			}
			else if (aantalBytes >= 500000 && aantalBytes < 750000)
			{
				resultaat = "500 -750 kB";
			}
			else if (aantalBytes >= 750000 && aantalBytes < 1000000)
			{
				resultaat = "750 - 1000 kB";
			}
			return resultaat;
		}

		public static void ReportError(this Exception exception, string key, string message)
		{
		}

		public static void ReportWarning(Exception exception, string key, string message)
		{
		}
	}
}
