using System;

namespace Prirerio.Osprey.Common
{
	public class DateOperations
	{
	
		/// <summary>
		/// A date equal to DateTime.MinValue counts as unset and makes the pair valid; otherwise
		/// the pair is valid only when dateFrom is not after dateTo.
		/// </summary>
		public static bool checkDates(DateTime dateFrom, DateTime dateTo)
		{
			bool retVal = false;
			string shortDateString = DateTimeSettings.DateTimeFormats.ShortDatePattern;

			// Compares formatted text, so it only detects MinValue when the short date pattern
			// renders it as "01/01/0001".
			if ((dateFrom.ToString(shortDateString) != "01/01/0001") && 
				(dateTo.ToString(shortDateString) != "01/01/0001"))
			{
				if (dateFrom <= dateTo)
					retVal = true;
			}
			else
				retVal = true;
			return retVal;
		}

		public static DateTime EndOfMonth(DateTime aDate)
		{

			DateTime retDate;
			// Builds the first of next month as day/month/year text, read with the project's
			// day-first formats whatever the current culture. Example: 15 Jan 2024 gives
			// "01/2/2024", 1 Feb, then minus one day is 31 Jan.
			retDate = DateTime.Parse("01/" + aDate.AddMonths(1).Month.ToString()  + "/" + aDate.AddMonths(1).Year.ToString(), DateTimeSettings.DateTimeFormats);

			return retDate.AddDays(-1);

		}


	}
}
