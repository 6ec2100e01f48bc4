/*
 * Starts AppLogic on copied configuration and server folders and drops commands into the server's
 * cmd/in folder. It then polls the files the engine writes: reports, packed archives, the cmd/out
 * mail command, the status text and the log. EngineRun does the setup in a fixed order: copy the
 * folders, set SCADA_SERVER_DIR to the copy, write the commands, load the config, apply the test's
 * changes and connection options, then start. This order puts each test's changes in force before
 * processing begins. Each test waits up to a minute for each expected result.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Scada.AutoReport.Config;
using Scada.AutoReport.Engine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the engine's logic as Manager starts it after the registration check.
    /// </summary>
    public class EngineTaskTests
    {
        private sealed class EngineRun : IDisposable
        {
            public readonly string ExeDir = TestEnv.NewTempDir();
            /// <summary>
            /// ServerDir is a fresh copy of the server data, so each run's commands and outputs
            /// stay separate.
            /// </summary>
            public readonly string ServerDir = TestEnv.CopyDir(TestEnv.ServerDataDir, TestEnv.NewTempDir());
            public readonly string ReportDir;
            private readonly AppLogic appLogic;

            public EngineRun(Action<AppConfig> setup, params string[] commands)
            {
                TestEnv.Init();
                foreach (string dir in new[] { "Config", "Lang", "Templates" })
                    TestEnv.CopyDir(Path.Combine(TestEnv.BaseDir, dir), Path.Combine(ExeDir, dir));
                Directory.CreateDirectory(Path.Combine(ExeDir, "Log"));
                Directory.CreateDirectory(Path.Combine(ServerDir, "cmd", "in"));
                // The variable is set for the whole process, before the engine is started below.
                Environment.SetEnvironmentVariable("SCADA_SERVER_DIR", ServerDir);

                for (int i = 0; i < commands.Length; i++)
                    File.WriteAllText(Path.Combine(ServerDir, "cmd", "in", i + ".txt"), commands[i]);

                AppData appData = AppData.GetInstance();
                appData.Init(ExeDir);
                Assert.True(appData.AppConfig.Load(appData.AppDirs.ConfigDir + "ScadaAutoReportConfig.xml", out string errMsg), errMsg);
                // ReportDir is taken before setup runs, so a test that changes
                // GeneralOptions.ReportDir must keep its own path.
                ReportDir = appData.AppConfig.GeneralOptions.ReportDir;
                // setup may be null. It edits the loaded config before the connection options are
                // applied and before processing starts.
                setup?.Invoke(appData.AppConfig);
                appData.ApplyConnOptions();
                appLogic = new AppLogic(appData);
                Assert.True(appLogic.StartProcessing());
            }

            public string Status => Read(Path.Combine(ExeDir, "Log", "ScadaAutoReport.txt"));

            public string Log => Read(Path.Combine(ExeDir, "Log", "ScadaAutoReport.log"));

            private static string Read(string fileName)
            {
                // A missing file, or one the engine holds open, reads as empty text, so polling
                // keeps going instead of failing.
                try
                {
                    return File.ReadAllText(fileName);
                }
                catch (IOException)
                {
                    return "";
                }
            }

            /// <summary>
            /// Waits for the condition, which may read a file the engine is writing.
            /// </summary>
            public void WaitFor(Func<bool> condition)
            {
                // The condition is tried up to 600 times, 100 ms apart, about 60 seconds in all.
                // The final Assert evaluates it once more, so a condition met during the last
                // sleep still passes.
                for (int i = 0; i < 600 && !condition(); i++)
                    Thread.Sleep(100);
                Assert.True(condition());
            }

            public void Dispose()
            {
                // Stops the processing started in the constructor, even after a failed assert,
                // because using calls Dispose.
                appLogic.StopProcessing();
            }
        }

        [Fact]
        public void CommandRunsTheTaskWhoseReportsArePackedAndMailed()
        {
            // Command 50;0;1;1 carries the sample's device number 50 and ends with task ID 1, as
            // the dropped variants in the next test show. PackReports makes the task produce one
            // zip instead of loose files.
            using (EngineRun run = new EngineRun(config => config.GeneralOptions.PackReports = true, "50;0;1;1"))
            {
                string outDir = Path.Combine(run.ServerDir, "cmd", "out");
                // The test waits for the mail command in cmd/out and then expects the archive to
                // be in place.
                run.WaitFor(() => Directory.Exists(outDir) && Directory.GetFiles(outDir).Length > 0);

                // Reports go under ReportDir, in the task name and then today's date, and with
                // packing that folder holds exactly one file.
                string zipFileName = Directory.GetFiles(Path.Combine(run.ReportDir, "Daily", DateTime.Now.ToString("yyyy-MM-dd"))).Single();
                Assert.Matches(@"Daily_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.zip$", zipFileName);
                using (ZipArchive zip = ZipFile.OpenRead(zipFileName))
                {
                    // Entry names start with the report prefix and an underscore. Sorted, they are
                    // the four prefixes of the sample task: one PDF from the elastic report and
                    // three XML files.
                    Assert.Equal(new[] { "Energy_", "Events_", "Hourly_", "Minutes_" }, zip.Entries.Select(e => e.Name.Substring(0, e.Name.IndexOf('_') + 1)).OrderBy(n => n));
                    Assert.Equal(new[] { ".pdf", ".xml", ".xml", ".xml" }, zip.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(n => n));
                    // A length over 200 bytes rules out empty entries.
                    Assert.All(zip.Entries, e => Assert.True(e.Length > 200));
                }

                // The out file holds the mail fields separated by semicolons, then a newline and
                // the full archive path.
                Assert.Equal("operator@localhost;Daily reports;The reports of the day are attached.;\n" + zipFileName,
                    File.ReadAllText(Directory.GetFiles(outDir).Single()));
                // The status file then shows the task's last run time and its result.
                run.WaitFor(() => Regex.IsMatch(run.Status, @"\[1\] Daily: \d\d/\d\d/\d{4} \d\d:\d\d:\d\d, successful"));
            }
        }

        [Fact]
        public void OtherCommandsAreDroppedAndUnknownTaskIsLogged()
        {
            // The first three commands each change one field of 50;0;1;1 and are dropped. The last
            // names task 99, which is logged as not found.
            using (EngineRun run = new EngineRun(null, "51;0;1;1", "50;1;1;1", "50;0;2;1", "50;0;1;99"))
            {
                run.WaitFor(() => run.Log.Contains("Task with ID 99 not found"));
                run.WaitFor(() => run.Status.Contains("Tasks in queue : 0"));

                // Every command file is consumed, including the dropped ones, and no Daily folder
                // appears, so no task ran.
                Assert.Empty(Directory.GetFiles(Path.Combine(run.ServerDir, "cmd", "in")));
                Assert.False(Directory.Exists(Path.Combine(run.ReportDir, "Daily")));
                // A task that never ran shows no information in the status.
                run.WaitFor(() => run.Status.Contains("[1] Daily: no information"));
            }
        }

        [Fact]
        public void FailingReportMarksTheTaskAsError()
        {
            // An elastic report with ID 42 is put first. Its failure marks the task as an error,
            // and the Hourly report that follows is never written.
            using (EngineRun run = new EngineRun(config => config.Tasks[0].Reports.Insert(0,
                new ReportConfig { ReportType = ReportType.Elastic, FileNamePrefix = "Broken", Arguments = "reportID=42" }), "50;0;1;1"))
            {
                run.WaitFor(() => run.Status.Contains(", error"));

                Assert.Contains("Error generating report \"Broken (Elastic)\"", run.Log);
                Assert.DoesNotContain("Hourly", string.Concat(Directory.GetFiles(run.ReportDir, "*", SearchOption.AllDirectories)));
            }
        }

        [Fact]
        public void OnlyDateFoldersOlderThanTheStoragePeriodAreDeleted()
        {
            string reportDir = Path.Combine(TestEnv.NewTempDir(), "Reports");
            // Three folders sit under one task folder: an old date, a date 29 days back in UTC,
            // and a name that is not a date.
            string[] dirs = new[] { "2020-01-01", DateTime.UtcNow.AddDays(-29).ToString("yyyy-MM-dd"), "notes" }
                .Select(name => Directory.CreateDirectory(Path.Combine(reportDir, "Old", name)).FullName).ToArray();

            using (EngineRun run = new EngineRun(config => config.GeneralOptions.ReportDir = reportDir))
            {
                // No command is sent, so the clean-up here runs after start on its own.
                run.WaitFor(() => !Directory.Exists(dirs[0]));

                // Of the three folders, only the old dated one is removed; the recent date and the
                // non-date name stay.
                Assert.True(Directory.Exists(dirs[1]));
                Assert.True(Directory.Exists(dirs[2]));
            }
        }
    }
}
