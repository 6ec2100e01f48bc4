/*
 * Serves the page where a user picks the period for an elastic report. The first request checks
 * logon and view rights, loads the report configuration and shows its heading. It then opens
 * either a day view with date boxes or a month view with month and year lists, depending on the
 * configured period unit. Postbacks only restore the title and skip that setup. The Generate
 * button validates the period and, if it passes, sends the browser a script call carrying the
 * report ID and dates.
 */
using Scada.Data.Models;
using Scada.UI;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Plugins.ElasticReport.KeyGen;
using Scada.Web.Shell;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Represents a web page for specifying parameters to generate an elastic report.
    /// <para>Представляет веб-страницу для указания параметров для формирования упругого отчета.</para>
    /// </summary>
    public partial class WFrmElasticRep : Page
    {
        private const int YearCount = 20;
        /// <summary>
        /// Set from the query string on every Page_Load, which runs before the click handler, so
        /// btnGenReport_Click can use it on postbacks.
        /// </summary>
        private int reportID;


        /// <summary>
        /// Fill the specified dropdownlist with months.
        /// </summary>
        private void FillMonths(DropDownList ddlMonth, int selectedMonth)
        {
            // MonthNames has a thirteenth entry for thirteen-month calendars, so only the first
            // twelve are used. The item values are the month numbers 1 to 12, which
            // btnGenReport_Click parses back.
            string[] monthNames = Localization.Culture.DateTimeFormat.MonthNames;

            for (int i = 1; i <= 12; i++)
            {
                ListItem listItem = new ListItem(monthNames[i - 1], i.ToString());
                listItem.Selected = i == selectedMonth;
                ddlMonth.Items.Add(listItem);
            }
        }

        /// <summary>
        /// Fill the specified dropdownlist with years.
        /// </summary>
        private void FillYears(DropDownList ddlYear, int maxYear, int selectedYear)
        {
            // Years are listed newest first: a maxYear of Y gives Y down to Y - 19.
            for (int i = 0, year = maxYear; i < YearCount; i++, year--)
            {
                string yearStr = year.ToString();
                ListItem listItem = new ListItem(yearStr, yearStr);
                listItem.Selected = year == selectedYear;
                ddlYear.Items.Add(listItem);
            }
        }


        /// <summary>
        /// Page load event handler. 
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // receive parameters
            AppData appData = AppData.GetAppData();
            UserData userData = UserData.GetUserData();

            // check authorization
            userData.CheckLoggedOn(true);
            PlgReg.Check(false, true);

            // request parameters
            reportID = Request.QueryString.GetParamAsInt("reportID", 0);

            // check rights
            EntityRights rights = userData.UserRights.GetUiObjRights(reportID);
            if (!rights.ViewRight)
                throw new ScadaException(CommonPhrases.NoRights);

            // Any earlier error is hidden on each request, so an alert stays visible only if the
            // click handler shows a new one.
            WebUtils.HideAlert(pnlErrMsg);

            // The title is set at run time, so it is saved in ViewState on the first request and
            // restored here. Control contents survive postbacks through view state, which lets the
            // setup below be skipped.
            if (IsPostBack)
            {
                Title = (string)ViewState["Title"];
                return;
            }

            // page translate
            Translator.TranslatePage(Page, "Scada.Web.Plugins.ElasticReport.WFrmElasticRep");

            // get children report items
            ReportItem reportItem = userData.UserContent.GetReportItem(reportID, typeof(ElasticRepSpec), true);

            // load the report configuration
            ElasticRepConfig config = ElasticRepConfig.GetConfig(reportID, reportItem.Path, Cache, appData.ServerComm);

            string heading = config.SheetOpt.Heading;
            if (!string.IsNullOrEmpty(heading))
            {
                lblTitle.Text = heading;
                Title = heading + " - " + Title;
            }
            ViewState["Title"] = Title;

            //temporarily link period unit with selecting day or month
            DateTime today = DateTime.Today;

            // Day periods default to the month up to today; month periods preselect the current
            // month and year in both the from and to lists.
            if (config.SheetOpt.PeriodUnit == ElasticRepConfig.PeriodUnit.Day)
            {
                mvPeriod.SetActiveView(viewDayPeriod);
                txtDateFrom.Text = today.AddMonths(-1).ToLocalizedDateString();
                txtDateTo.Text = today.ToLocalizedDateString();
            }
            else if (config.SheetOpt.PeriodUnit == ElasticRepConfig.PeriodUnit.Month)
            {
                mvPeriod.SetActiveView(viewMonthPeriod);
                FillMonths(ddlMonthFrom, today.Month);
                FillMonths(ddlMonthTo, today.Month);
                FillYears(ddlYearFrom, today.Year, today.Year);
                FillYears(ddlYearTo, today.Year, today.Year);
            }
        }

        /// <summary>
        /// Event handler click 'Generate' button
        /// </summary>
        protected void btnGenReport_Click(object sender, EventArgs e)
        {
            View activeView = mvPeriod.GetActiveView();
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            bool checkOk = true;
            string errMsg;

            if (activeView == viewDayPeriod)
            {
                // ParseDates runs first, and CheckDayPeriod runs only if parsing succeeded, so
                // errMsg holds the message of whichever step failed.
                if (!RepUtils.ParseDates(txtDateFrom.Text, txtDateTo.Text, out startDate, out endDate, out errMsg) ||
                    !RepUtils.CheckDayPeriod(startDate, endDate, out errMsg))
                {
                    WebUtils.ShowAlert(pnlErrMsg, errMsg);
                    checkOk = false;
                }
            }
            else if (activeView == viewMonthPeriod)
            {
                // Month periods are built as the first day of each chosen month; CheckMonthPeriod
                // then decides whether the pair is acceptable.
                startDate = new DateTime(
                    int.Parse(ddlYearFrom.SelectedValue), int.Parse(ddlMonthFrom.SelectedValue), 1);
                endDate = new DateTime(
                    int.Parse(ddlYearTo.SelectedValue), int.Parse(ddlMonthTo.SelectedValue), 1);

                if (!RepUtils.CheckMonthPeriod(startDate, endDate, out errMsg))
                {
                    WebUtils.ShowAlert(pnlErrMsg, errMsg);
                    checkOk = false;
                }
            }

            // The script is registered only when the period passed its check; the true argument
            // makes ScriptManager wrap it in script tags.
            if (checkOk)
            {
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "GenerateReportScript",
                    string.Format("generateReport({0}, '{1}', '{2}');",
                        reportID, WebUtils.DateToQueryParam(startDate), WebUtils.DateToQueryParam(endDate)), true);
            }
        }
    }
}
