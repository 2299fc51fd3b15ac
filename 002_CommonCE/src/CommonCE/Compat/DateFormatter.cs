/*
 * Builds Russian display text for times: a fixed-pattern timestamp string and the correctly
 * declined unit word for a count of days, hours or minutes.
 */
using System;

namespace Sydevia.ParkMaster.Common.Compat
{
	public static class DateFormatter
	{
		/// <summary>
		/// Produces "HH:mm:ss dd.MM.yyyy" from zero-padded fields without consulting any culture;
		/// e.g. 9 h 5 min 7 s gives "09:05:07" ahead of the date part.
		/// </summary>
		public static string FormatDateTime(DateTime date)
		{
			string retVal = "";

			retVal = string.Concat(retVal, date.Hour.ToString("D2"));
			retVal = string.Concat(retVal, ":");
			retVal = string.Concat(retVal, date.Minute.ToString("D2"));
			retVal = string.Concat(retVal, ":");
			retVal = string.Concat(retVal, date.Second.ToString("D2"));
			retVal = string.Concat(retVal, " ");
			retVal = string.Concat(retVal, date.Day.ToString("D2"));
			retVal = string.Concat(retVal, ".");
			retVal = string.Concat(retVal, date.Month.ToString("D2"));
			retVal = string.Concat(retVal, ".");
			retVal = string.Concat(retVal, date.Year.ToString("D4"));

			return retVal;
		}

		public static string GetTextDays(int count)
		{
			int lastdigit = count % 10;
			// Russian plural choice: 11–14 modulo 100 take the genitive plural; otherwise a last
			// digit of 1 gives the singular, 2–4 the paucal form, and 0 or 5–9 the plural. So 21
			// gives "день", 23 "дня" and 112 "дней".
			switch (count % 100)
			{
				case 11:
				case 12:
				case 13:
				case 14:
					return "дней";
				default:
					switch (lastdigit)
					{
						case 1:
							return "день";
						case 2:
						case 3:
						case 4:
							return "дня";
						case 0:
						case 5:
						case 6:
						case 7:
						case 8:
						case 9:
							return "дней";
						// Reached only for negative counts, since C# % keeps the sign (-3 % 10 is
						// -3), and then the abbreviation is returned instead.
						default:
							return "д";
					}
			}
		}

		public static string GetTextHours(int count)
		{
			int lastdigit = count % 10;
			switch (count % 100)
			{
				case 11:
				case 12:
				case 13:
				case 14:
					return "часов";
				default:
					switch (lastdigit)
					{
						case 1:
							return "час";
						case 2:
						case 3:
						case 4:
							return "часа";
						case 0:
						case 5:
						case 6:
						case 7:
						case 8:
						case 9:
							return "часов";
						default:
							return "ч";
					}
			}
		}

		public static string GetTextMins(int count)
		{
			int lastdigit = count % 10;
			switch (count % 100)
			{
				case 11:
				case 12:
				case 13:
				case 14:
					return "минут";
				default:
					switch (lastdigit)
					{
						case 1:
							return "минута";
						case 2:
						case 3:
						case 4:
							return "минуты";
						case 0:
						case 5:
						case 6:
						case 7:
						case 8:
						case 9:
							return "минут";
						default:
							return "мин";
					}
			}
		}

		public static string GetTextSecs(int count)
		{
			// Returns the same abbreviation for every count, so seconds are never declined.
			return "сек";
		}
	}
}
