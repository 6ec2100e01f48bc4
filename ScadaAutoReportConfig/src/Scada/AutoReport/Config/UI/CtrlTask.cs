/*
 * Binds one TaskConfig to text boxes, two combos and a spinner and writes each user edit straight
 * into it. The TaskConfig setter fills the controls while the bound field is null, so the handlers
 * skip, then binds the object; each handler then stores one field and raises TaskChanged with that
 * object. The task name is filtered for file-name characters as the report prefix is, and Clear
 * resets the text fields through the same handlers.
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
using Utils.Report;
namespace Scada.AutoReport.Config.UI
{
	/// <summary>
	/// Edits one TaskConfig in place and raises TaskChanged after each field the user changes.
	/// </summary>
	public class CtrlTask : UserControl
	{
		/// <summary>
		/// The edited object, shared by reference with the caller; while null, every change handler
		/// returns without writing.
		/// </summary>
		private TaskConfig taskConfig;
		private IContainer components;
		private GroupBox gbTaskInfo;
		private NumericUpDown numPeriod;
		private ComboBox cmbPeriodUnit;
		private ComboBox cmbStartPeriod;
		private TextBox txtMailMessage;
		private TextBox txtMailSubject;
		private TextBox txtMailTo;
		private TextBox txtName;
		private Label lblPeriodUnit;
		private Label lblPeriod;
		private Label lblStartDate;
		private Label lblMessage;
		private Label lblMailSub;
		private Label lblMailTo;
		private Label lblName;
		private ToolTip toolTip;
		private Label lblID;
		private TextBox txtTaskID;
		private PictureBox pbInfo;
		/// <summary>
		/// Raised after each stored edit with the bound task as the changed object; a name paste
		/// that needs stripping raises it twice.
		/// </summary>
		[Category("Property Changed")]
		public event ObjectChangedEventHandler TaskChanged;
		public CtrlTask()
		{
			InitializeComponent();
			this.taskConfig = null;
			// DropDownList keeps the selections to the listed items, so the index casts in the
			// handlers stay in range.
			this.cmbStartPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbPeriodUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbStartPeriod.Items.Clear();
			this.cmbPeriodUnit.Items.Clear();
			// Combo indexes equal the enum values, so selections are cast straight to RepStartDate
			// and RepPeriodUnit.
			this.cmbStartPeriod.Items.Add(RepStartDate.Today);
			this.cmbStartPeriod.Items.Add(RepStartDate.Yesterday);
			this.cmbPeriodUnit.Items.Add(RepPeriodUnit.Day);
			this.cmbPeriodUnit.Items.Add(RepPeriodUnit.Month);
			this.pbInfo.Visible = false;
		}
		public TaskConfig TaskConfig
		{
			get
			{
				return this.taskConfig;
			}
			set
			{
				if (value != null)
				{
					// Cleared so the change handlers ignore the values set below; a null value
					// leaves the old text shown.
					this.taskConfig = null;
					// The ID is only shown; the box is read-only and no handler writes it back.
					this.txtTaskID.Text = value.ID.ToString();
					this.txtName.Text = value.Name;
					this.txtMailTo.Text = value.MailTo;
					this.txtMailSubject.Text = value.MailSubject;
					this.txtMailMessage.Text = value.MailMessage;
					// A value outside 0..1 throws here, because the combo holds only two items.
					this.cmbStartPeriod.SelectedIndex = (int)value.StartDate;
					ScadaUiUtils.SetValue(this.numPeriod, value.Period);
					this.cmbPeriodUnit.SelectedIndex = (int)value.PeriodUnit;
				}
				// Bound last, after every control holds the new values, so later edits go into
				// this object.
				this.taskConfig = value;
			}
		}
		//函数
		private void OnTaskChanged()
		{
			ObjectChangedEventHandler taskChanged = this.TaskChanged;
			if (taskChanged == null)
			{
				return;
			}
			taskChanged(this, new ObjectChangedEventArgs(this.taskConfig));
		}
		public void SetFocus()
		{
			this.txtName.Select();
		}
		/// <summary>
		/// Touches only the text boxes and the period; the bound TaskConfig is updated through the
		/// change handlers if one is set.
		/// </summary>
		public void Clear()
		{
			// Focus moves to the name box first. Each box fires TextChanged only if its text
			// actually changes, and the spinner's ValueChanged only if it was not already 1, so an
			// already empty form raises no TaskChanged.
			this.txtName.Select();
			this.txtMailMessage.Clear();
			this.txtName.Clear();
			this.txtMailTo.Clear();
			this.txtMailSubject.Clear();
			this.numPeriod.Value = 1M;
		}
		private void txtName_TextChanged(object sender, EventArgs e)
		{
			if (this.taskConfig != null)
			{
				// Same cleanup as the report prefix: pasted invalid characters are removed, and
				// the reassignment re-enters the handler to store the trimmed name.
				if (txtName.Text.IndexOfAny(Path.GetInvalidFileNameChars()) == -1)
				{
					// Only the stored name is trimmed, and an empty name is accepted here.
					this.taskConfig.Name = this.txtName.Text.Trim();
				}
				else
				{
					txtName.Text = Path.GetInvalidFileNameChars().
						Aggregate(txtName.Text, (current, invalidChar) =>
							current.Replace(invalidChar.ToString(), ""));
				}
				this.OnTaskChanged();
			}
		}
		private void txtName_KeyPress(object sender, KeyPressEventArgs e)
		{
			char c = e.KeyChar;
			if (Path.GetInvalidFileNameChars().Contains(c) && c != '\b')
			{
				// The key is dropped before it reaches the text, and the icon stays until the next
				// accepted key.
				e.Handled = true;
				this.pbInfo.Visible = true;
			}
			else
			{
				this.pbInfo.Visible = false;
			}
		}
		private void txtMailTo_TextChanged(object sender, EventArgs e)
		{
			if (this.taskConfig != null)
			{
				// Mail fields are stored as typed, with no trimming or address checks.
				this.taskConfig.MailTo = this.txtMailTo.Text;
				this.OnTaskChanged();
			}
		}
		private void txtMailSubject_TextChanged(object sender, EventArgs e)
		{
			if (this.taskConfig != null)
			{
				this.taskConfig.MailSubject = this.txtMailSubject.Text;
				this.OnTaskChanged();
			}
		}
		private void txtMailMessage_TextChanged(object sender, EventArgs e)
		{
			if (this.taskConfig != null)
			{
				this.taskConfig.MailMessage = this.txtMailMessage.Text;
				this.OnTaskChanged();
			}
		}
		private void cmbStartPeriod_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.taskConfig != null)
			{
				this.taskConfig.StartDate = (RepStartDate)this.cmbStartPeriod.SelectedIndex;
				this.OnTaskChanged();
			}
		}
		private void numPeriod_ValueChanged(object sender, EventArgs e)
		{
			if (this.taskConfig != null)
			{
				// The spinner allows -10000 to 10000 with no decimals, so the conversion always
				// fits in an int; zero and negative periods are accepted here.
				this.taskConfig.Period = Convert.ToInt32(numPeriod.Value);
				this.OnTaskChanged();
			}
		}
		private void cmbPeriodUnit_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.taskConfig != null)
			{
				this.taskConfig.PeriodUnit = (RepPeriodUnit)this.cmbPeriodUnit.SelectedIndex;
				this.OnTaskChanged();
			}
		}
		private void CtrlTask_Load(object sender, EventArgs e)
		{
			// Read once at load, so AppPhrases must hold the phrase by then; later changes don't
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
		/// Designer-built layout; numPeriod gets its range and starting value of 1 here before its
		/// ValueChanged handler is attached, so that setup raises nothing.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(CtrlTask));
			this.gbTaskInfo = new System.Windows.Forms.GroupBox();
			this.pbInfo = new System.Windows.Forms.PictureBox();
			this.txtTaskID = new System.Windows.Forms.TextBox();
			this.lblID = new System.Windows.Forms.Label();
			this.numPeriod = new System.Windows.Forms.NumericUpDown();
			this.cmbPeriodUnit = new System.Windows.Forms.ComboBox();
			this.cmbStartPeriod = new System.Windows.Forms.ComboBox();
			this.txtMailMessage = new System.Windows.Forms.TextBox();
			this.txtMailSubject = new System.Windows.Forms.TextBox();
			this.txtMailTo = new System.Windows.Forms.TextBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblPeriodUnit = new System.Windows.Forms.Label();
			this.lblPeriod = new System.Windows.Forms.Label();
			this.lblStartDate = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.lblMailSub = new System.Windows.Forms.Label();
			this.lblMailTo = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.gbTaskInfo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbInfo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numPeriod)).BeginInit();
			this.SuspendLayout();
			// 
			// gbTaskInfo
			// 
			this.gbTaskInfo.Controls.Add(this.pbInfo);
			this.gbTaskInfo.Controls.Add(this.txtTaskID);
			this.gbTaskInfo.Controls.Add(this.lblID);
			this.gbTaskInfo.Controls.Add(this.numPeriod);
			this.gbTaskInfo.Controls.Add(this.cmbPeriodUnit);
			this.gbTaskInfo.Controls.Add(this.cmbStartPeriod);
			this.gbTaskInfo.Controls.Add(this.txtMailMessage);
			this.gbTaskInfo.Controls.Add(this.txtMailSubject);
			this.gbTaskInfo.Controls.Add(this.txtMailTo);
			this.gbTaskInfo.Controls.Add(this.txtName);
			this.gbTaskInfo.Controls.Add(this.lblPeriodUnit);
			this.gbTaskInfo.Controls.Add(this.lblPeriod);
			this.gbTaskInfo.Controls.Add(this.lblStartDate);
			this.gbTaskInfo.Controls.Add(this.lblMessage);
			this.gbTaskInfo.Controls.Add(this.lblMailSub);
			this.gbTaskInfo.Controls.Add(this.lblMailTo);
			this.gbTaskInfo.Controls.Add(this.lblName);
			this.gbTaskInfo.Location = new System.Drawing.Point(0, 0);
			this.gbTaskInfo.Name = "gbTaskInfo";
			this.gbTaskInfo.Padding = new System.Windows.Forms.Padding(10, 3, 10, 10);
			this.gbTaskInfo.Size = new System.Drawing.Size(384, 383);
			this.gbTaskInfo.TabIndex = 4;
			this.gbTaskInfo.TabStop = false;
			this.gbTaskInfo.Text = "Task Properties";
			// 
			// pbInfo
			// 
			this.pbInfo.Image = ((Image)(resources.GetObject("pbInfo.Image")));
			this.pbInfo.Location = new System.Drawing.Point(350, 76);
			this.pbInfo.Name = "pbInfo";
			this.pbInfo.Size = new System.Drawing.Size(18, 17);
			this.pbInfo.TabIndex = 16;
			this.pbInfo.TabStop = false;
			// 
			// txtTaskID
			// 
			this.txtTaskID.Location = new System.Drawing.Point(13, 35);
			this.txtTaskID.Name = "txtTaskID";
			this.txtTaskID.ReadOnly = true;
			this.txtTaskID.Size = new System.Drawing.Size(120, 20);
			this.txtTaskID.TabIndex = 15;
			// 
			// lblID
			// 
			this.lblID.AutoSize = true;
			this.lblID.Location = new System.Drawing.Point(10, 19);
			this.lblID.Name = "lblID";
			this.lblID.Size = new System.Drawing.Size(45, 13);
			this.lblID.TabIndex = 14;
			this.lblID.Text = "Task ID";
			// 
			// numPeriod
			// 
			this.numPeriod.Location = new System.Drawing.Point(13, 298);
			this.numPeriod.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
			this.numPeriod.Minimum = new decimal(new int[] {
			10000,
			0,
			0,
			-2147483648});
			this.numPeriod.Name = "numPeriod";
			this.numPeriod.Size = new System.Drawing.Size(120, 20);
			this.numPeriod.TabIndex = 12;
			this.numPeriod.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.numPeriod.ValueChanged += new System.EventHandler(this.numPeriod_ValueChanged);
			// 
			// cmbPeriodUnit
			// 
			this.cmbPeriodUnit.FormattingEnabled = true;
			this.cmbPeriodUnit.Location = new System.Drawing.Point(13, 337);
			this.cmbPeriodUnit.Name = "cmbPeriodUnit";
			this.cmbPeriodUnit.Size = new System.Drawing.Size(120, 21);
			this.cmbPeriodUnit.TabIndex = 13;
			this.cmbPeriodUnit.SelectedIndexChanged += new System.EventHandler(this.cmbPeriodUnit_SelectedIndexChanged);
			// 
			// cmbStartPeriod
			// 
			this.cmbStartPeriod.FormattingEnabled = true;
			this.cmbStartPeriod.Location = new System.Drawing.Point(13, 258);
			this.cmbStartPeriod.Name = "cmbStartPeriod";
			this.cmbStartPeriod.Size = new System.Drawing.Size(120, 21);
			this.cmbStartPeriod.TabIndex = 11;
			this.cmbStartPeriod.SelectedIndexChanged += new System.EventHandler(this.cmbStartPeriod_SelectedIndexChanged);
			// 
			// txtMailMessage
			// 
			this.txtMailMessage.Location = new System.Drawing.Point(13, 194);
			this.txtMailMessage.Multiline = true;
			this.txtMailMessage.Name = "txtMailMessage";
			this.txtMailMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMailMessage.Size = new System.Drawing.Size(358, 41);
			this.txtMailMessage.TabIndex = 10;
			this.txtMailMessage.TextChanged += new System.EventHandler(this.txtMailMessage_TextChanged);
			// 
			// txtMailSubject
			// 
			this.txtMailSubject.Location = new System.Drawing.Point(13, 152);
			this.txtMailSubject.Name = "txtMailSubject";
			this.txtMailSubject.Size = new System.Drawing.Size(358, 20);
			this.txtMailSubject.TabIndex = 9;
			this.txtMailSubject.TextChanged += new System.EventHandler(this.txtMailSubject_TextChanged);
			// 
			// txtMailTo
			// 
			this.txtMailTo.Location = new System.Drawing.Point(13, 113);
			this.txtMailTo.Name = "txtMailTo";
			this.txtMailTo.Size = new System.Drawing.Size(358, 20);
			this.txtMailTo.TabIndex = 8;
			this.txtMailTo.TextChanged += new System.EventHandler(this.txtMailTo_TextChanged);
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(13, 74);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(358, 20);
			this.txtName.TabIndex = 7;
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			this.txtName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtName_KeyPress);
			// 
			// lblPeriodUnit
			// 
			this.lblPeriodUnit.AutoSize = true;
			this.lblPeriodUnit.Location = new System.Drawing.Point(10, 321);
			this.lblPeriodUnit.Name = "lblPeriodUnit";
			this.lblPeriodUnit.Size = new System.Drawing.Size(57, 13);
			this.lblPeriodUnit.TabIndex = 6;
			this.lblPeriodUnit.Text = "Period unit";
			// 
			// lblPeriod
			// 
			this.lblPeriod.AutoSize = true;
			this.lblPeriod.Location = new System.Drawing.Point(10, 282);
			this.lblPeriod.Name = "lblPeriod";
			this.lblPeriod.Size = new System.Drawing.Size(37, 13);
			this.lblPeriod.TabIndex = 5;
			this.lblPeriod.Text = "Period";
			// 
			// lblStartDate
			// 
			this.lblStartDate.AutoSize = true;
			this.lblStartDate.Location = new System.Drawing.Point(10, 242);
			this.lblStartDate.Name = "lblStartDate";
			this.lblStartDate.Size = new System.Drawing.Size(53, 13);
			this.lblStartDate.TabIndex = 4;
			this.lblStartDate.Text = "Start date";
			// 
			// lblMessage
			// 
			this.lblMessage.AutoSize = true;
			this.lblMessage.Location = new System.Drawing.Point(10, 178);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(71, 13);
			this.lblMessage.TabIndex = 3;
			this.lblMessage.Text = "Mail message";
			// 
			// lblMailSub
			// 
			this.lblMailSub.AutoSize = true;
			this.lblMailSub.Location = new System.Drawing.Point(10, 136);
			this.lblMailSub.Name = "lblMailSub";
			this.lblMailSub.Size = new System.Drawing.Size(63, 13);
			this.lblMailSub.TabIndex = 2;
			this.lblMailSub.Text = "Mail subject";
			// 
			// lblMailTo
			// 
			this.lblMailTo.AutoSize = true;
			this.lblMailTo.Location = new System.Drawing.Point(10, 97);
			this.lblMailTo.Name = "lblMailTo";
			this.lblMailTo.Size = new System.Drawing.Size(38, 13);
			this.lblMailTo.TabIndex = 1;
			this.lblMailTo.Text = "Mail to";
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Location = new System.Drawing.Point(10, 58);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(35, 13);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name";
			// 
			// CtrlTask
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbTaskInfo);
			this.Name = "CtrlTask";
			this.Size = new System.Drawing.Size(384, 383);
			this.Load += new System.EventHandler(this.CtrlTask_Load);
			this.gbTaskInfo.ResumeLayout(false);
			this.gbTaskInfo.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numPeriod)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
