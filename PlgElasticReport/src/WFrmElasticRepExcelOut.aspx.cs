using Scada.Web.Plugins.ElasticReport.Config;
using Scada.Web.Shell;
using System;

namespace Scada.Web.Plugins.ElasticReport
{
    /// <summary>
    /// Represents a web page which displays an elastic report in Excel format.
    /// <para>Представляет веб-страницу для отображения упругого отчета в формате Excel.</para>
    /// </summary>
    public partial class WFrmElasticRepExcelOut : System.Web.UI.Page
    {
        /// <summary>
        /// Page load event handler. 
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            AppData appData = AppData.GetAppData();
            UserData userData = UserData.GetUserData();

            // get the report parameters
            int reportID;
            DateTime startDate;
            DateTime endDate;
            ReportItem reportItem;
            ElasticRepConfig config;
            // GetRepParams throws on a failed login, plugin or rights check before anything is
            // written to the response.
            RepOutHelper.GetRepParams(Request, Cache, appData, userData,
                out reportID, out startDate, out endDate, out reportItem, out config);

            // build the report
            Utils.Report.RepBuilder reportBuilder = new ElasticRepExcelBuilder(appData.DataAccess);
            // Logged under the builder's report name before generation. Generate reads the plugin
            // templates folder and writes a file named after the report ID, with an xml extension,
            // to the response.
            RepUtils.WriteGenerationAction(appData.Log, reportBuilder.RepName, userData);
            reportBuilder.Generate(new object[] { config, startDate, endDate }, Server.MapPath("~/plugins/ElasticReport/templates/"),
                RepUtils.BuildFileName("ElasticRep_ID" + reportID.ToString(), "xml"), Response);
        }
    }
}
