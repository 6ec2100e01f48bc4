/*
 * Covers the engine's entry points outside a running task. These are starting and stopping the
 * service when registration fails, loading the sample and a broken configuration, and parsing the
 * arguments of each report type. The service test reads the log file Manager writes, so it depends
 * on the entry kinds in angle brackets and on the closing line of 80 dashes.
 */
using System.IO;
using System.Linq;
using Scada.AutoReport.Config;
using Scada.AutoReport.Config.Arguments;
using Scada.AutoReport.Engine;
using Utils.Report;
using Xunit;

namespace Tests
{
    public class EngineStartTests
    {
        [Fact]
        public void ServiceStartsAndStopsBehindTheRefusedRegistration()
        {
            // The Log folder under BaseDir is created if it is absent, so deleting a missing log
            // file does nothing. The old file is removed so that the asserts see only this start.
            string logFileName = Path.Combine(Directory.CreateDirectory(Path.Combine(TestEnv.BaseDir, "Log")).FullName, "ScadaAutoReport.log");
            File.Delete(logFileName);
            Manager manager = new Manager();

            // With an empty registration key, StartService logs the check and the error and
            // returns false. StopService still writes the stopped line, followed by the break
            // line.
            Assert.False(manager.StartService());
            manager.StopService();

            string log = File.ReadAllText(logFileName);
            Assert.Contains("<Action> Auto Report 5.0.0.0 started", log);
            Assert.Contains("<Action> Check \"Auto Report\" registration: Registration key is empty. Computer code: ", log);
            Assert.Contains("<Error> Normal program execution is impossible", log);
            Assert.EndsWith("<Action> Auto Report is stopped" + System.Environment.NewLine + new string('-', 80) + System.Environment.NewLine, log);
            // A refused check also leaves the computer code file in the log folder.
            Assert.True(File.Exists(Path.Combine(TestEnv.BaseDir, "Log", "ScadaAutoReport_CompCode.txt")));
        }

        [Fact]
        public void SampleConfigurationLoads()
        {
            AppConfig appConfig = new AppConfig();

            Assert.True(appConfig.Load(Path.Combine(TestEnv.BaseDir, "Config", "ScadaAutoReportConfig.xml"), out string errMsg), errMsg);
            // ReportDir is read back as an absolute path under BaseDir.
            Assert.Equal(Path.Combine(TestEnv.BaseDir, "Reports"), appConfig.GeneralOptions.ReportDir);
            Assert.Equal(50, appConfig.GeneralOptions.DeviceNum);
            Assert.Equal("localhost", appConfig.ConnectionOptions.Host);
            TaskConfig task = appConfig.Tasks.Single();
            Assert.Equal("[1] Daily", task.DisplayName);
            Assert.Equal(RepStartDate.Yesterday, task.StartDate);
            // The sample task holds these four report types in this order, and the configurator
            // and engine tests address them by index.
            Assert.Equal(new[] { ReportType.HourData, ReportType.Events, ReportType.MinData, ReportType.Elastic },
                task.Reports.Select(r => r.ReportType).ToArray());
            Assert.Equal(ReportFormat.PDF, task.Reports[3].OutputFormat);
        }

        [Fact]
        public void BrokenConfigurationGivesTheErrorText()
        {
            string fileName = Path.Combine(TestEnv.NewTempDir(), "ScadaAutoReportConfig.xml");
            // A task whose ID element is x cannot be loaded. Load reports this through errMsg and
            // returns false instead of throwing.
            File.WriteAllText(fileName, "<ScadaAutoReportConfig><Tasks><Task><ID>x</ID></Task></Tasks></ScadaAutoReportConfig>");

            Assert.False(new AppConfig().Load(fileName, out string errMsg));
            Assert.StartsWith("Error loading application configuration: ", errMsg);
        }

        [Fact]
        public void ArgumentsAreParsedForEachReportType()
        {
            // Arguments are key=value pairs joined by &, and each report type gets its own
            // argument class.
            ReportConfig report = new ReportConfig { ReportType = ReportType.HourData, Arguments = "viewID=1&startHour=1&endHour=23" };
            HourDataRepArgs hourArgs = (HourDataRepArgs)report.ReportArgs;
            Assert.Equal(new[] { 1, 1, 23 }, new[] { hourArgs.ViewID, hourArgs.StartHour, hourArgs.EndHour });

            report = new ReportConfig { ReportType = ReportType.Events, Arguments = "viewID=7" };
            Assert.Equal(7, ((EventsRepArgs)report.ReportArgs).ViewID);

            // A space after the comma in the channel list is accepted.
            report = new ReportConfig { ReportType = ReportType.MinData, Arguments = "cnlNums=101, 102&title=Test" };
            MinDataRepArgs minArgs = (MinDataRepArgs)report.ReportArgs;
            Assert.Equal(new[] { 101, 102 }, minArgs.CnlNums);
            Assert.Equal("Test", minArgs.Title);

            report = new ReportConfig { ReportType = ReportType.Elastic, Arguments = "reportID=3" };
            Assert.Equal(3, ((ElasticRepArgs)report.ReportArgs).ReportID);

            // Changing Arguments on the same object affects the next read of ReportArgs. With the
            // key in lower case and no value, the read throws a FormatException that names
            // reportID.
            report.Arguments = "reportid=";
            Assert.Equal("Argument reportID is missing or incorrect",
                Assert.Throws<System.FormatException>(() => report.ReportArgs).Message);
            // A channel list holding a non-number fails too.
            report = new ReportConfig { ReportType = ReportType.MinData, Arguments = "cnlNums=101,x" };
            Assert.Throws<System.FormatException>(() => report.ReportArgs);
        }
    }
}
