// Stand-in for the SCADA web station's report utilities: the period checks of a report page,
// the time range of an output page, the generation log entry and the output file name.
using System;
using System.Globalization;
using Utils;

namespace Scada.Web
{
    public static class RepUtils
    {
        public static bool ParseDates(string startDateStr, string endDateStr,
            out DateTime startDate, out DateTime endDate, out string errMsg)
        {
            endDate = DateTime.MinValue;

            if (!DateTime.TryParse(startDateStr, Localization.Culture, DateTimeStyles.None, out startDate))
            {
                errMsg = WebPhrases.IncorrectStartDate;
                return false;
            }

            if (!DateTime.TryParse(endDateStr, Localization.Culture, DateTimeStyles.None, out endDate))
            {
                errMsg = WebPhrases.IncorrectEndDate;
                return false;
            }

            errMsg = "";
            return true;
        }

        public static bool CheckDayPeriod(DateTime startDate, DateTime endDate, out string errMsg)
        {
            errMsg = startDate.Date <= endDate.Date ? "" : WebPhrases.IncorrectPeriod;
            return errMsg == "";
        }

        public static bool CheckMonthPeriod(DateTime startDate, DateTime endDate, out string errMsg)
        {
            errMsg = new DateTime(startDate.Year, startDate.Month, 1) <= new DateTime(endDate.Year, endDate.Month, 1) ?
                "" : WebPhrases.IncorrectPeriod;
            return errMsg == "";
        }

        /// <summary>
        /// Makes the start, end and period (days or months, counting both ends) agree: a positive
        /// period sets the end from the start, otherwise the end (at least the start) sets the period.
        /// </summary>
        public static void NormalizeTimeRange(ref DateTime startDate, ref DateTime endDate, ref int period, bool periodInMonths)
        {
            startDate = startDate == DateTime.MinValue ? DateTime.Today : startDate.Date;

            if (period > 0)
            {
                endDate = periodInMonths ? startDate.AddMonths(period - 1) : startDate.AddDays(period - 1);
            }
            else
            {
                endDate = endDate.Date < startDate ? startDate : endDate.Date;
                period = periodInMonths ?
                    (endDate.Year - startDate.Year) * 12 + endDate.Month - startDate.Month + 1 :
                    (int)(endDate - startDate).TotalDays + 1;
            }
        }

        public static void WriteGenerationAction(ILog log, string repName, UserData userData)
        {
            log.WriteAction(string.Format("Generate the report \"{0}\" for the user {1}", repName, userData.UserLogin));
        }

        public static string BuildFileName(string prefix, string extension)
        {
            return prefix + "_" + DateTime.Now.ToString("yyyy'-'MM'-'dd'_'HH'-'mm'-'ss") + "." + extension;
        }
    }
}
