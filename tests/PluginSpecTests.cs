/*
 * Starts the plugin specification with the application's directories and log, then checks its
 * dictionaries, its single report with its URL, and a menu that appears only for a user with the
 * configuration right.
 */
using Scada;
using Scada.Web;
using Scada.Web.Plugins;
using Xunit;

namespace Tests
{
    public class PluginSpecTests
    {
        /// <summary>
        /// A logged-on user who always has the view right; only the configuration right varies.
        /// </summary>
        private static UserData User(bool configRight)
        {
            return new UserData { LoggedOn = true, UserRights = new UserRights { ViewRight = true, ConfigRight = configRight } };
        }

        [Fact]
        public void PluginStartsWithItsReportAndMenu()
        {
            TestEnv.Init();
            AppData appData = AppData.GetAppData();
            PlgElasticReportSpec spec = new PlgElasticReportSpec { AppDirs = appData.AppDirs, Log = appData.Log };
            spec.Init();

            Assert.True(Localization.Dictionaries.ContainsKey("Scada.Web.Plugins.ElasticReport.WFrmElasticRep"));
            ReportSpec reportSpec = Assert.Single(spec.ReportSpecs);
            Assert.Equal("ElasticRep", reportSpec.TypeCode);
            Assert.Equal("~/plugins/ElasticReport/ElasticRep.aspx?reportID=1", reportSpec.GetUrl(1));

            spec.OnUserLogin(User(true));
            // With the configuration right, the menu has exactly one item holding one subitem that
            // links to registration.
            Scada.Web.Shell.MenuItem subitem = Assert.Single(Assert.Single(spec.GetMenuItems(User(true))).Subitems);
            Assert.Equal("Elastic Report", subitem.Text);
            Assert.Equal("~/plugins/Registration/Registration.aspx?prodCode=PlgElasticReport", subitem.Url);
            // Without the configuration right, no menu items are returned at all.
            Assert.Null(spec.GetMenuItems(User(false)));
        }
    }
}
