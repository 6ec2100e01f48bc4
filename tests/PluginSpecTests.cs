using System;
using Scada;
using Scada.Web;
using Scada.Web.Plugins;
using Xunit;

namespace Tests
{
    public class PluginSpecTests
    {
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
            Scada.Web.Shell.MenuItem subitem = Assert.Single(Assert.Single(spec.GetMenuItems(User(true))).Subitems);
            Assert.Equal("Elastic Report", subitem.Text);
            Assert.Equal("~/plugins/Registration/Registration.aspx?prodCode=PlgElasticReport", subitem.Url);
            Assert.Null(spec.GetMenuItems(User(false)));
        }

        [Fact]
        public void PeriodInDaysEndsAtTheEndDate()
        {
            DateTime startDate = new DateTime(2026, 12, 1);
            DateTime endDate = new DateTime(2026, 12, 3, 10, 0, 0);
            int period = 0;
            RepUtils.NormalizeTimeRange(ref startDate, ref endDate, ref period, false);

            Assert.Equal(new DateTime(2026, 12, 3), endDate);
            Assert.Equal(3, period);
        }

        [Fact]
        public void PeriodInMonthsSetsTheEndMonth()
        {
            DateTime startDate = new DateTime(2026, 11, 1);
            DateTime endDate = DateTime.MinValue;
            int period = 2;
            RepUtils.NormalizeTimeRange(ref startDate, ref endDate, ref period, true);

            Assert.Equal(new DateTime(2026, 12, 1), endDate);
        }

        [Fact]
        public void DayPeriodRejectsAReversedOrUnreadableRange()
        {
            Assert.True(RepUtils.ParseDates("03/12/2026", "01/12/2026", out DateTime startDate, out DateTime endDate, out _));
            Assert.Equal(new DateTime(2026, 12, 3), startDate);
            Assert.False(RepUtils.CheckDayPeriod(startDate, endDate, out string errMsg));
            Assert.Equal(WebPhrases.IncorrectPeriod, errMsg);

            Assert.False(RepUtils.ParseDates("01/12/2026", "31/02/2026", out _, out _, out errMsg));
            Assert.Equal(WebPhrases.IncorrectEndDate, errMsg);
        }
    }
}
