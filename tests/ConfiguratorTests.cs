/*
 * Opens the configurator's main form on a private copy of the sample configuration and changes it
 * only through its controls. The tests check the tree texts, the title's unsaved mark and the
 * messages of ValidateConfig. Each test uses a fresh temp folder, so saving never touches the
 * shared sample. The first test reloads the saved file with AppConfig to confirm that the edits
 * were written.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Scada.AutoReport.Config;
using Scada.AutoReport.Config.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the configurator's main form through its controls, as a user does.
    /// </summary>
    public class ConfiguratorTests
    {
        private static FrmMain Open(out string appDir)
        {
            // Config and Lang are copied because the form is built on appDir, and Save writes into
            // the Config folder there, which the first test reads back.
            appDir = TestEnv.NewTempDir();
            TestEnv.CopyDir(Path.Combine(TestEnv.BaseDir, "Config"), Path.Combine(appDir, "Config"));
            TestEnv.CopyDir(Path.Combine(TestEnv.BaseDir, "Lang"), Path.Combine(appDir, "Lang"));
            FrmMain form = new FrmMain(appDir);
            form.Show();
            return form;
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            // Nested controls are searched as well. A name that is not found ends in an index
            // exception, not null.
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Selecting a tree node picks what the edit controls change: the task itself with the
        /// default -1, or one of its reports for 0 and up.
        /// </summary>
        private static TreeView Select(Control form, int taskIndex, int reportIndex = -1)
        {
            TreeView tvTasks = Find<TreeView>(form, "tvTasks");
            TreeNode node = tvTasks.Nodes[taskIndex];
            tvTasks.SelectedNode = reportIndex < 0 ? node : node.Nodes[reportIndex];
            return tvTasks;
        }

        [Fact]
        public void TasksAndReportsAreEditedAndSaved()
        {
            string appDir;
            using (FrmMain form = Open(out appDir))
            {
                TreeView tvTasks = Select(form, 0);
                Find<TextBox>(form, "txtName").Text = "Weekly";
                Find<NumericUpDown>(form, "numPeriod").Value = 7;
                Select(form, 0, 3);
                Find<TextBox>(form, "txtFileNamePrefix").Text = "Power";
                // Index 0 of the output format list is saved as Excel2007, as the last assertion
                // of this test checks.
                Find<ComboBox>(form, "cmbOutPutFormat").SelectedIndex = 0;
                // Tree texts follow the edits at once: a task shows its ID in brackets and its
                // name, and a report shows its prefix with its type in parentheses.
                Assert.Equal("[1] Weekly", tvTasks.Nodes[0].Text);
                Assert.Equal("Power (Elastic)", tvTasks.Nodes[0].Nodes[3].Text);
                // A trailing asterisk in the title marks unsaved changes, and the save below
                // removes it.
                Assert.Equal("Auto Report Configurator *", form.Text);

                // After the click the new task is the one the name box edits, so it is saved as
                // [2] Monthly.
                Find<Button>(form, "btnAddTask").PerformClick();
                Find<TextBox>(form, "txtName").Text = "Monthly";
                Find<Button>(form, "btnSave").PerformClick();
                Assert.Equal("Auto Report Configurator", form.Text);
            }

            AppConfig appConfig = new AppConfig();
            Assert.True(appConfig.Load(Path.Combine(appDir, "Config", "ScadaAutoReportConfig.xml"), out string errMsg), errMsg);
            Assert.Equal(new[] { "[1] Weekly", "[2] Monthly" }, appConfig.Tasks.Select(t => t.DisplayName));
            Assert.Equal(7, appConfig.Tasks[0].Period);
            Assert.Equal("Power", appConfig.Tasks[0].Reports[3].FileNamePrefix);
            Assert.Equal(ReportFormat.Excel2007, appConfig.Tasks[0].Reports[3].OutputFormat);
        }

        [Fact]
        public void TypedNamesAndReportTypesAreTakenAsTheControlsRule()
        {
            using (FrmMain form = Open(out _))
            {
                TreeView tvTasks = Select(form, 0);
                TextBox txtName = Find<TextBox>(form, "txtName");
                // '/' is invalid in a file name on every platform
                txtName.Text = "Week/ly";
                // The name box drops the slash rather than rejecting the text, and the tree shows
                // the filtered name.
                Assert.Equal("Weekly", txtName.Text);
                Assert.Equal("[1] Weekly", tvTasks.Nodes[0].Text);

                Select(form, 0, 0);
                // Switching report 0 to the third type, MinData, fills the arguments box with the
                // MinData text asserted here, and the prefix Hourly is kept.
                Find<ComboBox>(form, "cmbType").SelectedIndex = 2;
                Assert.Equal("cnlNums=101,102&title=Test", Find<TextBox>(form, "txtArguments").Text);
                Assert.Equal("Hourly (MinData)", tvTasks.Nodes[0].Nodes[0].Text);
            }
        }

        [Fact]
        public void SaveRefusesEmptyAndRepeatedNames()
        {
            using (FrmMain form = Open(out _))
            {
                Find<Button>(form, "btnAddTask").PerformClick();
                // A new task starts with an empty name, so validation fails and the message ends
                // with the bare display text [2].
                Assert.False(form.ValidateConfig(out string errMsg));
                Assert.Equal("The task name or file prefix is empty: [2] ", errMsg);

                Find<TextBox>(form, "txtName").Text = "daily";
                // The name daily repeats the sample task Daily in other case, which shows that
                // names are compared without regard to case.
                Assert.False(form.ValidateConfig(out errMsg));
                Assert.Equal("The task name is used more than once: [2] daily", errMsg);

                Find<TextBox>(form, "txtName").Text = "Other";
                // Report 1 of task 1 is the Events report. Giving it the prefix Hourly, already
                // used by report 0, fails within that task, and the message names both the task
                // and the report.
                Select(form, 0, 1);
                Find<TextBox>(form, "txtFileNamePrefix").Text = "Hourly";
                Assert.False(form.ValidateConfig(out errMsg));
                Assert.Equal("The file prefix is used more than once in the task: [1] Daily / Hourly (Events)", errMsg);
            }
        }
    }
}
