namespace Scada.Web.Plugins.ElasticReport
{
    public partial class WFrmElasticRepHtmlOut
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmElasticRepHtmlOut;
        protected global::System.Web.UI.WebControls.Button btnClose;
    }
}
