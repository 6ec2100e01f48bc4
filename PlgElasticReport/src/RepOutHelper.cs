/*
 * Reads the report ID and time range from an output page's query string, checks that the user is
 * logged on and may view the report, and loads the report item and its configuration for the
 * output pages.
 */
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.KeyGen;
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Caching;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Provides methods for helping to generate reports.
    /// <para>Предоставляет метододы для помощи при формировании отчётов.</para>
    /// </summary>
    internal static class RepOutHelper
    {
        /// <summary>
        /// Gets the report period.
        /// </summary>
        private static void GetPeriod(NameValueCollection queryString, out int period, out bool periodInMonths)
        {
            // The period parameter is a number with an optional d or m suffix in either case. For
            // example, 3m gives period 3 with periodInMonths true, 7d or 7 gives 7 days, and text
            // that does not parse leaves period 0.
            periodInMonths = false;
            string periodStr = queryString["period"] ?? "";

            if (periodStr.EndsWith("d", StringComparison.OrdinalIgnoreCase))
            {
                periodStr = periodStr.Substring(0, periodStr.Length - 1);
            }
            else if (periodStr.EndsWith("m", StringComparison.OrdinalIgnoreCase))
            {
                periodInMonths = true;
                periodStr = periodStr.Substring(0, periodStr.Length - 1);
            }

            int.TryParse(periodStr, out period);
        }


        /// <summary>
        /// Gets the report parameters from the HTTP request.
        /// </summary>
        public static void GetRepParams(HttpRequest request, Cache cache, AppData appData, UserData userData, 
            out int reportID, out DateTime startDate, out DateTime endDate, 
            out Shell.ReportItem reportItem, out ElasticRepConfig config)
        {
            // The logon and plugin checks come first, so nothing is read or loaded for a request
            // that fails them.
            userData.CheckLoggedOn(false);
            PlgReg.Check(true, true);

            // get the parameters
            reportID = request.QueryString.GetParamAsInt("reportID", 0);
            startDate = request.QueryString.GetParamAsDate("startDate");
            endDate = request.QueryString.GetParamAsDate("endDate");
            int period;
            bool periodInMonths;
            GetPeriod(request.QueryString, out period, out periodInMonths);
            // The dates and period are all passed by reference, so NormalizeTimeRange may replace
            // any of them before they are returned.
            RepUtils.NormalizeTimeRange(ref startDate, ref endDate, ref period, periodInMonths);

            // check rights
            if (!userData.UserRights.GetUiObjRights(reportID).ViewRight)
                throw new ScadaException(CommonPhrases.NoRights);

            // get children report items
            reportItem = userData.UserContent.GetReportItem(reportID, typeof(ElasticRepSpec), true);

            // load the report configuration
            config = ElasticRepConfig.GetConfig(reportID, reportItem.Path, cache, appData.ServerComm);
        }
    }
}
