namespace Scada.Web.Plugins.ElasticReport
{
    public partial class WFrmElasticRep
    {
        protected global::System.Web.UI.ScriptManager ScriptMan;
        protected global::System.Web.UI.UpdatePanel upnlMessage;
        protected global::System.Web.UI.WebControls.Panel pnlErrMsg;
        protected global::System.Web.UI.WebControls.Label lblErrMsg;
        protected global::System.Web.UI.WebControls.Label lblTitle;
        protected global::System.Web.UI.WebControls.MultiView mvPeriod;
        protected global::System.Web.UI.WebControls.View viewDayPeriod;
        protected global::System.Web.UI.WebControls.Label lblDateFrom;
        protected global::System.Web.UI.WebControls.TextBox txtDateFrom;
        protected global::System.Web.UI.WebControls.Label lblDateTo;
        protected global::System.Web.UI.WebControls.TextBox txtDateTo;
        protected global::System.Web.UI.WebControls.View viewMonthPeriod;
        protected global::System.Web.UI.WebControls.Label lblMonthFrom;
        protected global::System.Web.UI.WebControls.DropDownList ddlMonthFrom;
        protected global::System.Web.UI.WebControls.DropDownList ddlYearFrom;
        protected global::System.Web.UI.WebControls.Label lblMonthTo;
        protected global::System.Web.UI.WebControls.DropDownList ddlMonthTo;
        protected global::System.Web.UI.WebControls.DropDownList ddlYearTo;
        protected global::System.Web.UI.WebControls.Label lblFormat;
        protected global::System.Web.UI.WebControls.Panel pnlFormat;
        protected global::System.Web.UI.WebControls.RadioButton rbExcelFormat;
        protected global::System.Web.UI.WebControls.Label lblExcelFormat;
        protected global::System.Web.UI.WebControls.RadioButton rbPdfFormat;
        protected global::System.Web.UI.WebControls.Label lblPdfFormat;
        protected global::System.Web.UI.WebControls.RadioButton rbHtmlFormat;
        protected global::System.Web.UI.WebControls.Label lblHtmlFormat;
        protected global::System.Web.UI.UpdatePanel upnlGenReport;
        protected global::System.Web.UI.WebControls.Button btnGenReport;
        protected global::System.Web.UI.WebControls.Label lblGenStarted;
    }
}
