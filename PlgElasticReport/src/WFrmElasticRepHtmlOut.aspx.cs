using Scada.UI;
using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Shell;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Represents a web page which displays an elastic report in HTML format.
    /// <para>Представляет вебстраницу для отображения упругого отчёта в формате HTML.</para>
    /// </summary>
    public partial class WFrmElasticRepHtmlOut : System.Web.UI.Page
    {
        /// <summary>
        /// Gets the report HTML.
        /// </summary>
        protected string reportHtml;


        /// <summary>
        /// Page load event handler. 
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            AppData appData = AppData.GetAppData();
            UserData userData = UserData.GetUserData();
            Translator.TranslatePage(Page, "Scada.Web.Plugins.ElasticReport.WFrmElasticRepHtmlOut");

            // get the report parameters
            int reportID;
            DateTime startDate;
            DateTime endDate;
            ReportItem reportItem;
            ElasticRepConfig config;
            // GetRepParams performs the login, plugin and view right checks, and it throws before
            // any report work if one fails.
            RepOutHelper.GetRepParams(Request, Cache, appData, userData,
                out reportID, out startDate, out endDate, out reportItem, out config);

            // build the report
            ElasticRepHtmlBuilder reportBuilder = new ElasticRepHtmlBuilder(appData.DataAccess);
            // Logged under the report item text before the HTML is built, so a failed build is
            // still logged.
            RepUtils.WriteGenerationAction(appData.Log, reportItem.Text, userData);
            // The page title is taken from the builder.
            reportHtml = reportBuilder.GenerateHtml(config, startDate, endDate, out string title);

            // set the title
            Title = title;
        }
    }
}
