/*
 * A Windows Forms editor for the engine's configuration file and its registration key. The
 * constructor only builds paths. On Load, the form reads the phrases and the configuration,
 * rebuilds the tree and loads the key. Each tree node's Tag holds its TaskConfig or ReportConfig,
 * and selection, adding and deleting work through these Tags. The editors' change events refresh
 * the node text and mark the form modified. Save checks names with ValidateConfig before writing
 * the file.
 */
using Scada.AutoReport.Config.Code;
using Scada.AutoReport.Engine;
using Scada.AutoReport.Engine.KeyGen;
using Scada.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Utils.KeyGen;
namespace Scada.AutoReport.Config.UI
{
	/// <summary>
	/// The main form: edits the tasks and reports of the engine's configuration file and shows its
	/// registration.
	/// </summary>
	public class FrmMain : Form
	{
		private const string Title = "Auto Report Configurator";
		private readonly AppDirs appDirs;
		private readonly AppConfig appConfig;
		private readonly AppReg appReg;
		private readonly string configFileName;
		private TabControl tabControl;
		private TabPage pageTasks;
		private TabPage pageReg;
		private Button btnAddTask;
		private Button btnAddReport;
		private Button btnDelete;
		private Button btnSave;
		private TreeView tvTasks;
		private CtrlTask ctrlTask;
		private CtrlReport ctrlReport;
		private CtrlReg ctrlReg;
		private Button btnSaveKey;
		/// <summary>
		/// Uses the folders beside the executable.
		/// </summary>
		public FrmMain()
			: this(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
		{
		}
		/// <summary>
		/// Uses the Config, Lang and Log folders of the application directory.
		/// </summary>
		internal FrmMain(string appDir)
		{
			InitializeComponent();
			this.appDirs = new AppDirs();
			this.appDirs.Init(appDir);
			this.appConfig = new AppConfig();
			this.appReg = new AppReg();
			// The file lies in the Config directory, and AppConfig.Load resolves a relative
			// ReportDir against that directory's parent. For example, "Reports" becomes
			// appDir/Reports.
			this.configFileName = this.appDirs.ConfigDir + "ScadaAutoReportConfig.xml";
		}
		private void SetModified(bool value)
		{
			// An asterisk in the title marks unsaved changes, and Save is enabled only while it is
			// shown.
			this.Text = Title + (value ? " *" : "");
			this.btnSave.Enabled = value;
		}
		private void FillTree()
		{
			// Suspends repainting while the tree is rebuilt from appConfig.Tasks. The Tags set
			// below are what ShowSelected, deleting and adding reports rely on.
			this.tvTasks.BeginUpdate();
			this.tvTasks.Nodes.Clear();
			foreach (TaskConfig task in this.appConfig.Tasks)
			{
				TreeNode taskNode = this.tvTasks.Nodes.Add(task.DisplayName);
				taskNode.Tag = task;
				foreach (ReportConfig report in task.Reports)
				{
					taskNode.Nodes.Add(new TreeNode(report.DisplayName) { Tag = report });
				}
			}
			this.tvTasks.ExpandAll();
			this.tvTasks.EndUpdate();
		}
		/// <summary>
		/// Shows the editor of the selected task or report, or none.
		/// </summary>
		private void ShowSelected()
		{
			TreeNode node = this.tvTasks.SelectedNode;
			// With no node selected, both editors are hidden and Add Report and Delete are
			// disabled.
			if (node?.Tag is TaskConfig task)
			{
				this.ctrlTask.TaskConfig = task;
			}
			else if (node?.Tag is ReportConfig report)
			{
				this.ctrlReport.Report = report;
			}
			this.ctrlTask.Visible = node?.Tag is TaskConfig;
			this.ctrlReport.Visible = node?.Tag is ReportConfig;
			// Add Report needs a selection because btnAddReport_Click reads SelectedNode.Parent
			// without a null check.
			this.btnAddReport.Enabled = node != null;
			this.btnDelete.Enabled = node != null;
		}
		/// <summary>
		/// Checks the names before saving: the message names the first wrong task or report.
		/// </summary>
		internal bool ValidateConfig(out string errMsg)
		{
			// Names are compared ignoring case, so "Daily" and "daily" count as duplicates. The
			// message names the first offending item, and later ones are not checked.
			HashSet<string> taskNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (TaskConfig task in this.appConfig.Tasks)
			{
				if (string.IsNullOrWhiteSpace(task.Name))
				{
					errMsg = string.Format(AppPhrases.NameEmpty, task.DisplayName);
					return false;
				}
				if (!taskNames.Add(task.Name))
				{
					errMsg = string.Format(AppPhrases.TaskNameNotUnique, task.DisplayName);
					return false;
				}
				// Prefixes must be unique only within one task, so two tasks may reuse the same
				// prefix.
				HashSet<string> prefixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (ReportConfig report in task.Reports)
				{
					string itemName = task.DisplayName + " / " + report.DisplayName;
					if (string.IsNullOrWhiteSpace(report.FileNamePrefix))
					{
						errMsg = string.Format(AppPhrases.NameEmpty, itemName);
						return false;
					}
					if (!prefixes.Add(report.FileNamePrefix))
					{
						errMsg = string.Format(AppPhrases.ReportNameNotUnique, itemName);
						return false;
					}
				}
			}
			errMsg = "";
			return true;
		}
		private void FrmMain_Load(object sender, EventArgs e)
		{
			// The phrases are read before the task and report controls load their tooltips; those
			// controls stay hidden until a node is selected.
			if (!Localization.LoadDictionaries(this.appDirs.LangDir, "ScadaAutoReportConfig", out string errMsg))
			{
				MessageBox.Show(errMsg, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// The key phrases are set only if their dictionary was loaded.
			if (Localization.Dictionaries.TryGetValue(KeyGenPhrases.DictKey, out Localization.Dict dict))
			{
				KeyGenPhrases.Init(dict.Phrases);
			}
			AppPhrases.Init();
			// A failed Load leaves the defaults, because Load resets the configuration first. The
			// tree is then empty, and Save stays disabled until an edit.
			if (!this.appConfig.Load(this.configFileName, out errMsg))
			{
				MessageBox.Show(errMsg, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			FillTree();
			ShowSelected();
			this.ctrlReg.LoadRegKey(this.appDirs.ConfigDir, this.appDirs.LogDir, this.appReg);
			SetModified(false);
		}
		private void tvTasks_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ShowSelected();
		}
		private void ctrlTask_TaskChanged(object sender, ObjectChangedEventArgs e)
		{
			// The change came from the editor of the selected node, so that node's text is
			// updated.
			this.tvTasks.SelectedNode.Text = ((TaskConfig)e.ChangedObject).DisplayName;
			SetModified(true);
		}
		private void ctrlReport_ReportChanged(object sender, ObjectChangedEventArgs e)
		{
			this.tvTasks.SelectedNode.Text = ((ReportConfig)e.ChangedObject).DisplayName;
			SetModified(true);
		}
		private void btnAddTask_Click(object sender, EventArgs e)
		{
			TaskConfig task = new TaskConfig();
			// The new ID is one above the highest ID, not the count plus one. IDs 1 and 5 give 6,
			// and an empty list gives 1. The new task's name is empty, so it must be named before
			// validation passes.
			task.ID = this.appConfig.Tasks.Count > 0 ? this.appConfig.Tasks.Max(t => t.ID) + 1 : 1;
			this.appConfig.Tasks.Add(task);
			TreeNode node = this.tvTasks.Nodes.Add(task.DisplayName);
			node.Tag = task;
			// Selecting the node raises AfterSelect, which shows ctrlTask before it gets focus.
			this.tvTasks.SelectedNode = node;
			this.ctrlTask.SetFocus();
			SetModified(true);
		}
		private void btnAddReport_Click(object sender, EventArgs e)
		{
			// A report is added to the selected task or to the task of the selected report.
			TreeNode taskNode = this.tvTasks.SelectedNode.Parent ?? this.tvTasks.SelectedNode;
			ReportConfig report = new ReportConfig();
			((TaskConfig)taskNode.Tag).Reports.Add(report);
			TreeNode node = new TreeNode(report.DisplayName) { Tag = report };
			taskNode.Nodes.Add(node);
			this.tvTasks.SelectedNode = node;
			this.ctrlReport.SetFocus();
			SetModified(true);
		}
		private void btnDelete_Click(object sender, EventArgs e)
		{
			TreeNode node = this.tvTasks.SelectedNode;
			// Otherwise the node is a report, and its parent node holds the owning task.
			if (node.Tag is TaskConfig task)
			{
				this.appConfig.Tasks.Remove(task);
			}
			else
			{
				((TaskConfig)node.Parent.Tag).Reports.Remove((ReportConfig)node.Tag);
			}
			// Removing a task node also removes its report nodes. ShowSelected then refreshes the
			// editors for whatever selection remains.
			node.Remove();
			ShowSelected();
			SetModified(true);
		}
		private void btnSave_Click(object sender, EventArgs e)
		{
			// A failed save keeps the modified state, so the edits can be corrected and saved
			// again.
			if (!ValidateConfig(out string errMsg))
			{
				MessageBox.Show(errMsg, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else if (this.appConfig.Save(this.configFileName, out errMsg))
			{
				SetModified(false);
			}
			else
			{
				MessageBox.Show(errMsg, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		private void btnSaveKey_Click(object sender, EventArgs e)
		{
			// The key is saved on its own and does not affect the modified state of the
			// configuration.
			if (!this.ctrlReg.SaveRegKey(this.appDirs.ConfigDir, this.appReg, out string errMsg))
			{
				MessageBox.Show(errMsg, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// ctrlTask and ctrlReport share one location, and ShowSelected keeps at most one of them
		/// visible.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.pageTasks = new System.Windows.Forms.TabPage();
			this.pageReg = new System.Windows.Forms.TabPage();
			this.btnAddTask = new System.Windows.Forms.Button();
			this.btnAddReport = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.tvTasks = new System.Windows.Forms.TreeView();
			this.ctrlTask = new Scada.AutoReport.Config.UI.CtrlTask();
			this.ctrlReport = new Scada.AutoReport.Config.UI.CtrlReport();
			this.ctrlReg = new Utils.KeyGen.CtrlReg();
			this.btnSaveKey = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.pageTasks.SuspendLayout();
			this.pageReg.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.pageTasks);
			this.tabControl.Controls.Add(this.pageReg);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Name = "tabControl";
			// 
			// pageTasks
			// 
			this.pageTasks.Controls.Add(this.btnAddTask);
			this.pageTasks.Controls.Add(this.btnAddReport);
			this.pageTasks.Controls.Add(this.btnDelete);
			this.pageTasks.Controls.Add(this.btnSave);
			this.pageTasks.Controls.Add(this.tvTasks);
			this.pageTasks.Controls.Add(this.ctrlTask);
			this.pageTasks.Controls.Add(this.ctrlReport);
			this.pageTasks.Name = "pageTasks";
			this.pageTasks.Text = "Tasks";
			// 
			// pageReg
			// 
			this.pageReg.Controls.Add(this.ctrlReg);
			this.pageReg.Controls.Add(this.btnSaveKey);
			this.pageReg.Name = "pageReg";
			this.pageReg.Text = "Registration";
			// 
			// btnAddTask
			// 
			this.btnAddTask.Location = new System.Drawing.Point(6, 6);
			this.btnAddTask.Name = "btnAddTask";
			this.btnAddTask.Size = new System.Drawing.Size(90, 23);
			this.btnAddTask.Text = "Add Task";
			this.btnAddTask.Click += new System.EventHandler(this.btnAddTask_Click);
			// 
			// btnAddReport
			// 
			this.btnAddReport.Location = new System.Drawing.Point(102, 6);
			this.btnAddReport.Name = "btnAddReport";
			this.btnAddReport.Size = new System.Drawing.Size(90, 23);
			this.btnAddReport.Text = "Add Report";
			this.btnAddReport.Click += new System.EventHandler(this.btnAddReport_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(198, 6);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(90, 23);
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(294, 6);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(90, 23);
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// tvTasks
			// 
			this.tvTasks.HideSelection = false;
			this.tvTasks.Location = new System.Drawing.Point(6, 35);
			this.tvTasks.Name = "tvTasks";
			this.tvTasks.Size = new System.Drawing.Size(200, 383);
			this.tvTasks.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTasks_AfterSelect);
			// 
			// ctrlTask
			// 
			this.ctrlTask.Location = new System.Drawing.Point(212, 35);
			this.ctrlTask.Name = "ctrlTask";
			this.ctrlTask.Visible = false;
			this.ctrlTask.TaskChanged += new Scada.UI.ObjectChangedEventHandler(this.ctrlTask_TaskChanged);
			// 
			// ctrlReport
			// 
			this.ctrlReport.Location = new System.Drawing.Point(212, 35);
			this.ctrlReport.Name = "ctrlReport";
			this.ctrlReport.Visible = false;
			this.ctrlReport.ReportChanged += new Scada.UI.ObjectChangedEventHandler(this.ctrlReport_ReportChanged);
			// 
			// ctrlReg
			// 
			this.ctrlReg.Location = new System.Drawing.Point(6, 6);
			this.ctrlReg.Name = "ctrlReg";
			// 
			// btnSaveKey
			// 
			this.btnSaveKey.Location = new System.Drawing.Point(9, 284);
			this.btnSaveKey.Name = "btnSaveKey";
			this.btnSaveKey.Size = new System.Drawing.Size(90, 23);
			this.btnSaveKey.Text = "Save Key";
			this.btnSaveKey.Click += new System.EventHandler(this.btnSaveKey_Click);
			// 
			// FrmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(612, 450);
			this.Controls.Add(this.tabControl);
			this.Name = "FrmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = Title;
			this.Load += new System.EventHandler(this.FrmMain_Load);
			this.tabControl.ResumeLayout(false);
			this.pageTasks.ResumeLayout(false);
			this.pageReg.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
