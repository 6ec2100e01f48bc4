/*
 * Binds one ReportConfig to combo boxes and text boxes and writes each user edit straight into it.
 * The Report setter fills the controls while the bound field is null, so the handlers skip, then
 * binds the object; each handler then stores one field and raises ReportChanged with that object.
 * The file prefix is filtered per keystroke in KeyPress and for pasted text in TextChanged, and
 * the info icon shows after a rejected key.
 */
using Scada.UI;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Scada.AutoReport.Config.Code;
namespace Scada.AutoReport.Config.UI
{
	/// <summary>
	/// Edits one ReportConfig in place and raises ReportChanged after each field the user changes.
	/// </summary>
	public class CtrlReport : UserControl
	{
		/// <summary>
		/// The edited object, shared by reference with the caller; null means no report is bound,
		/// and every change handler tests it before writing.
		/// </summary>
		private ReportConfig report;
		private IContainer components;
		private GroupBox gbReport;
		private ComboBox cmbOutPutFormat;
		private ComboBox cmbType;
		private TextBox txtArguments;
		private TextBox txtFileNamePrefix;
		private Label lblArguments;
		private Label lblOutputFormat;
		private Label lblFileNamePrefix;
		private Label lblType;
		private ToolTip toolTip;
		private PictureBox pbInfo;
		/// <summary>
		/// Can fire more than once for one user action, for example twice on a type change;
		/// listeners get the bound report as the changed object.
		/// </summary>
		[Category("Property Changed")]
		public event ObjectChangedEventHandler ReportChanged;
		//构造
		public CtrlReport()
		{
			InitializeComponent();
			this.report = null;
			// DropDownList stops free text, so SelectedIndex is either -1 or an index of the items
			// added below.
			this.cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbOutPutFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbType.Items.Clear();
			this.cmbOutPutFormat.Items.Clear();
			// Combo indexes 0..3 map to ReportType values 1..4; the Report setter and
			// cmbType_SelectedIndexChanged rely on this order.
			this.cmbType.Items.Add(ReportType.HourData);
			this.cmbType.Items.Add(ReportType.Events);
			this.cmbType.Items.Add(ReportType.MinData);
			this.cmbType.Items.Add(ReportType.Elastic);
			// Index 0 is Excel2007 and index 1 is PDF; any other format is shown as index 0.
			this.cmbOutPutFormat.Items.Add(ReportFormat.Excel2007);
			this.cmbOutPutFormat.Items.Add(ReportFormat.PDF);
			this.pbInfo.Visible = false;
		}
		public ReportConfig Report
		{
			get
			{
				return this.report;
			}
			set
			{
				if (value != null)
				{
					// Clearing the field first makes the change handlers skip while the controls
					// are filled, so loading neither writes back nor raises ReportChanged.
					this.report = null;
					// A ReportType outside these four cases matches no branch, so the combo keeps
					// its earlier selection.
					switch (value.ReportType)
					{
						case ReportType.HourData:
							this.cmbType.SelectedIndex = 0;
							break;
						case ReportType.Events:
							this.cmbType.SelectedIndex = 1;
							break;
						case ReportType.MinData:
							this.cmbType.SelectedIndex = 2;
							break;
						case ReportType.Elastic:
							this.cmbType.SelectedIndex = 3;
							break;
					}
					this.txtFileNamePrefix.Text = value.FileNamePrefix;
					this.txtArguments.Text = value.Arguments;
					// A null value only detaches the control; the fields keep showing the previous
					// report.
					if (value.OutputFormat == ReportFormat.PDF)
					{
						this.cmbOutPutFormat.SelectedIndex = 1;
					}
					else
					{
						this.cmbOutPutFormat.SelectedIndex = 0;
					}
				}
				// Bound last, after the controls hold the new values; from here on edits go into
				// this object.
				this.report = value;
			}
		}
		//函数
		private void OnReportChanged()
		{
			ObjectChangedEventHandler reportChanged = this.ReportChanged;
			if (reportChanged == null)
			{
				return;
			}
			reportChanged(this, new ObjectChangedEventArgs(this.report));
		}
		public void SetFocus()
		{
			this.txtFileNamePrefix.Select();
		}
		/// <summary>
		/// Picking a type overwrites the arguments with that type's sample string, so typed
		/// arguments are lost on every type change.
		/// </summary>
		private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.report != null)
			{
				// Stays empty if no case matches, which clears the arguments and leaves the type
				// unchanged.
				string arguments = "";
				switch (this.cmbType.SelectedIndex)
				{
					case 0:
						this.report.ReportType = ReportType.HourData;
						arguments = "viewID=1&startHour=1&endHour=23";
						break;
					case 1:
						this.report.ReportType = ReportType.Events;
						arguments = "viewID=1";
						break;
					case 2:
						this.report.ReportType = ReportType.MinData;
						arguments = "cnlNums=101,102&title=Test";
						break;
					case 3:
						this.report.ReportType = ReportType.Elastic;
						arguments = "reportID=1";
						break;
				}
				// This raises txtArguments_TextChanged, which stores the text and raises
				// ReportChanged before the call below raises it again.
				this.txtArguments.Text = arguments;
				this.OnReportChanged();
			}
		}
		private void txtFileNamePrefix_TextChanged(object sender, EventArgs e)
		{
			if (this.report != null)
			{
				// Pasted text bypasses KeyPress, so invalid characters are stripped here;
				// assigning the cleaned text re-enters this handler, which then stores the trimmed
				// prefix.
				if (txtFileNamePrefix.Text.IndexOfAny(Path.GetInvalidFileNameChars()) == -1)
				{
					// Only the stored prefix is trimmed; the box keeps leading and trailing
					// spaces. For example, pasting "a/b" removes the slash, and the re-entered
					// handler stores "ab".
					this.report.FileNamePrefix = this.txtFileNamePrefix.Text.Trim();
				}
				else
				{
					txtFileNamePrefix.Text = Path.GetInvalidFileNameChars().
						Aggregate(txtFileNamePrefix.Text, (current, invalidChar) =>
							current.Replace(invalidChar.ToString(), ""));
				}
				// Reached in both branches, so a paste that needs stripping raises ReportChanged
				// twice, once from the re-entered call.
				this.OnReportChanged();
			}
		}
		private void txtFileNamePrefix_KeyPress(object sender, KeyPressEventArgs e)
		{
			char c = e.KeyChar;
			// Backspace is let through even if it is in the invalid set, so deleting still works.
			if (Path.GetInvalidFileNameChars().Contains(c) && c != '\b')
			{
				// Handled drops the key, so it never reaches the text or TextChanged; the icon
				// stays visible until the next accepted key hides it.
				e.Handled = true;
				this.pbInfo.Visible = true;
			}
			else
			{
				this.pbInfo.Visible = false;
			}
		}
		private void cmbOutPutFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.report != null)
			{
				// Any index other than 1, including -1, is stored as Excel2007.
				if (this.cmbOutPutFormat.SelectedIndex == 1)
				{
					this.report.OutputFormat = ReportFormat.PDF;
				}
				else
				{
					this.report.OutputFormat = ReportFormat.Excel2007;
				}
				this.OnReportChanged();
			}
		}
		private void txtArguments_TextChanged(object sender, EventArgs e)
		{
			if (this.report != null)
			{
				this.report.Arguments = this.txtArguments.Text;
				this.OnReportChanged();
			}
		}
		private void CtrlReport_Load(object sender, EventArgs e)
		{
			// The phrase is read once here, when the control loads; a later change to it does not
			// reach the tooltip.
			this.toolTip.SetToolTip(this.pbInfo, AppPhrases.InvalidFileNameChars);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Designer-built layout; the handlers are wired here, but nothing writes back yet because
		/// the report is still null.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(CtrlReport));
			this.gbReport = new System.Windows.Forms.GroupBox();
			this.pbInfo = new System.Windows.Forms.PictureBox();
			this.cmbOutPutFormat = new System.Windows.Forms.ComboBox();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.txtArguments = new System.Windows.Forms.TextBox();
			this.txtFileNamePrefix = new System.Windows.Forms.TextBox();
			this.lblArguments = new System.Windows.Forms.Label();
			this.lblOutputFormat = new System.Windows.Forms.Label();
			this.lblFileNamePrefix = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.gbReport.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbInfo)).BeginInit();
			this.SuspendLayout();
			// 
			// gbReport
			// 
			this.gbReport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.gbReport.Controls.Add(this.pbInfo);
			this.gbReport.Controls.Add(this.cmbOutPutFormat);
			this.gbReport.Controls.Add(this.cmbType);
			this.gbReport.Controls.Add(this.txtArguments);
			this.gbReport.Controls.Add(this.txtFileNamePrefix);
			this.gbReport.Controls.Add(this.lblArguments);
			this.gbReport.Controls.Add(this.lblOutputFormat);
			this.gbReport.Controls.Add(this.lblFileNamePrefix);
			this.gbReport.Controls.Add(this.lblType);
			this.gbReport.Location = new System.Drawing.Point(0, 0);
			this.gbReport.Name = "gbReport";
			this.gbReport.Padding = new System.Windows.Forms.Padding(10, 3, 10, 10);
			this.gbReport.Size = new System.Drawing.Size(384, 383);
			this.gbReport.TabIndex = 15;
			this.gbReport.TabStop = false;
			this.gbReport.Text = "Report Properties";
			// 
			// pbInfo
			// 
			this.pbInfo.Image = ((Image)(resources.GetObject("pbInfo.Image")));
			this.pbInfo.Location = new System.Drawing.Point(350, 76);
			this.pbInfo.Name = "pbInfo";
			this.pbInfo.Size = new System.Drawing.Size(18, 17);
			this.pbInfo.TabIndex = 8;
			this.pbInfo.TabStop = false;
			// 
			// cmbOutPutFormat
			// 
			this.cmbOutPutFormat.FormattingEnabled = true;
			this.cmbOutPutFormat.Location = new System.Drawing.Point(13, 113);
			this.cmbOutPutFormat.Name = "cmbOutPutFormat";
			this.cmbOutPutFormat.Size = new System.Drawing.Size(120, 21);
			this.cmbOutPutFormat.TabIndex = 6;
			this.cmbOutPutFormat.SelectedIndexChanged += new System.EventHandler(this.cmbOutPutFormat_SelectedIndexChanged);
			// 
			// cmbType
			// 
			this.cmbType.FormattingEnabled = true;
			this.cmbType.Location = new System.Drawing.Point(13, 35);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(358, 21);
			this.cmbType.TabIndex = 4;
			this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
			// 
			// txtArguments
			// 
			this.txtArguments.Location = new System.Drawing.Point(13, 155);
			this.txtArguments.Name = "txtArguments";
			this.txtArguments.Size = new System.Drawing.Size(358, 20);
			this.txtArguments.TabIndex = 7;
			this.txtArguments.TextChanged += new System.EventHandler(this.txtArguments_TextChanged);
			// 
			// txtFileNamePrefix
			// 
			this.txtFileNamePrefix.BackColor = System.Drawing.SystemColors.Window;
			this.txtFileNamePrefix.Location = new System.Drawing.Point(13, 74);
			this.txtFileNamePrefix.Name = "txtFileNamePrefix";
			this.txtFileNamePrefix.Size = new System.Drawing.Size(358, 20);
			this.txtFileNamePrefix.TabIndex = 5;
			this.txtFileNamePrefix.TextChanged += new System.EventHandler(this.txtFileNamePrefix_TextChanged);
			this.txtFileNamePrefix.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFileNamePrefix_KeyPress);
			// 
			// lblArguments
			// 
			this.lblArguments.AutoSize = true;
			this.lblArguments.Location = new System.Drawing.Point(10, 139);
			this.lblArguments.Name = "lblArguments";
			this.lblArguments.Size = new System.Drawing.Size(57, 13);
			this.lblArguments.TabIndex = 3;
			this.lblArguments.Text = "Arguments";
			// 
			// lblOutputFormat
			// 
			this.lblOutputFormat.AutoSize = true;
			this.lblOutputFormat.Location = new System.Drawing.Point(10, 97);
			this.lblOutputFormat.Name = "lblOutputFormat";
			this.lblOutputFormat.Size = new System.Drawing.Size(71, 13);
			this.lblOutputFormat.TabIndex = 2;
			this.lblOutputFormat.Text = "Output format";
			// 
			// lblFileNamePrefix
			// 
			this.lblFileNamePrefix.AutoSize = true;
			this.lblFileNamePrefix.Location = new System.Drawing.Point(10, 58);
			this.lblFileNamePrefix.Name = "lblFileNamePrefix";
			this.lblFileNamePrefix.Size = new System.Drawing.Size(51, 13);
			this.lblFileNamePrefix.TabIndex = 1;
			this.lblFileNamePrefix.Text = "File prefix";
			// 
			// lblType
			// 
			this.lblType.AutoSize = true;
			this.lblType.Location = new System.Drawing.Point(10, 19);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(31, 13);
			this.lblType.TabIndex = 0;
			this.lblType.Text = "Type";
			// 
			// CtrlReport
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbReport);
			this.Name = "CtrlReport";
			this.Size = new System.Drawing.Size(384, 383);
			this.Load += new System.EventHandler(this.CtrlReport_Load);
			this.gbReport.ResumeLayout(false);
			this.gbReport.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbInfo)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
