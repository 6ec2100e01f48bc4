/*
 * A WinForms user control that shows a computer code, lets the user enter a registration key, and
 * displays that key's validation status. LoadRegKey fills the fields from RegKey.ValidateKey and
 * remembers the IAppReg it was given. After that, every edit of the key box is checked again, and
 * RegKeyChanged is raised on every edit. SaveRegKey writes the key through RegKey.SaveKey and
 * checks it again only if the save succeeds. The two links open the host-supplied URLs.
 */
namespace Utils.KeyGen
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Контрол для отображения и ввода регистрационного ключа приложения
    /// <para>The registration key control.</para>
    /// </summary>
    internal class CtrlReg : UserControl
    {
        /// <summary>
        /// Set by LoadRegKey or SaveRegKey. While it is null, edits to the key box raise
        /// RegKeyChanged but are not validated.
        /// </summary>
        private IAppReg lastAppReg;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblCompCodeTip;
        private System.Windows.Forms.LinkLabel llblGetTrialKey;
        private System.Windows.Forms.LinkLabel llblGetPermanentKey;
        private System.Windows.Forms.Button btnPasteRegKey;
        private System.Windows.Forms.Button btnCopyCompCode;
        private System.Windows.Forms.Label lblKeyStatus;
        private System.Windows.Forms.TextBox txtKeyStatus;
        private System.Windows.Forms.Label lblCompCode;
        private System.Windows.Forms.TextBox txtCompCode;
        private System.Windows.Forms.Label lblRegKey;
        private System.Windows.Forms.TextBox txtRegKey;


        public CtrlReg()
        {
            InitializeComponent();

            lastAppReg = null;
            // Empty URLs make both link clicks do nothing until the host assigns them.
            PermanentKeyUrl = "";
            TrialKeyUrl = "";
        }


        /// <summary>
        /// Получить или установить адрес страницы покупки полной лицензии
        /// </summary>
        public string PermanentKeyUrl { get; set; }

        /// <summary>
        /// Получить или установить адрес страницы получения пробной лицензии
        /// </summary>
        public string TrialKeyUrl { get; set; }


        private void OnRegKeyChanged()
        {
            if (RegKeyChanged != null)
                RegKeyChanged(this, EventArgs.Empty);
        }

        private void CheckRegKey(IAppReg appReg)
        {
            // With no computer code there is nothing to validate against, so the status is cleared
            // instead of showing an error.
            if (txtCompCode.Text == "")
            {
                txtKeyStatus.Text = "";
            }
            else
            {
                RegKey.ValidateKey(txtRegKey.Text, txtCompCode.Text, appReg, out string errMsg);
                txtKeyStatus.Text = errMsg;
            }
        }


        /// <summary>
        /// Загрузить регистрационный ключ из заданного каталога
        /// </summary>
        public void LoadRegKey(string keyDir, string compCodeDir, IAppReg appReg)
        {
            // Stored before the text boxes are filled, so the assignment to txtRegKey below
            // already triggers validation through TextChanged.
            lastAppReg = appReg;
            RegKey.ValidateKey(keyDir, compCodeDir, appReg, true, out string regKeyStr, out string compCodeStr, out string errMsg);
            // errEmpty is true when no computer code came back; the restart tip is then shown and
            // the status left blank.
            bool errEmpty = string.IsNullOrEmpty(compCodeStr);

            txtCompCode.Text = compCodeStr;
            lblCompCodeTip.Visible = errEmpty;

            txtRegKey.Text = regKeyStr;
            // Overwrites the status that TextChanged just set with the message from the
            // directory-based validation.
            txtKeyStatus.Text = errEmpty ? "" : errMsg;
        }

        /// <summary>
        /// Сохранить регистрационный ключ в заданный каталог
        /// </summary>
        public bool SaveRegKey(string configDir, IAppReg appReg, out string errMsg)
        {
            lastAppReg = appReg;

            // On failure errMsg carries the reason and the status box is left as it was.
            if (RegKey.SaveKey(configDir, appReg, txtRegKey.Text, out errMsg))
            {
                CheckRegKey(appReg);
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Происходит при изменении свойства RegKey
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler RegKeyChanged;


        private void btnCopyCompCode_Click(object sender, EventArgs e)
        {
            if (txtCompCode.Text != "")
                Clipboard.SetText(txtCompCode.Text);
            txtCompCode.Focus();
        }

        private void btnPasteRegKey_Click(object sender, EventArgs e)
        {
            // This assignment fires txtRegKey_TextChanged, which validates the key and raises
            // RegKeyChanged.
            txtRegKey.Text = Clipboard.GetText();
            txtRegKey.Focus();
        }

        private void txtRegKey_TextChanged(object sender, EventArgs e)
        {
            if (lastAppReg != null)
                CheckRegKey(lastAppReg);
            // Fires on programmatic assignments too, including those from LoadRegKey and paste.
            OnRegKeyChanged();
        }

        private void llblGetKey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Both links share this handler; any sender other than the permanent-key link opens
            // the trial URL.
            var url = sender == llblGetPermanentKey ? PermanentKeyUrl : TrialKeyUrl;
            if (!string.IsNullOrEmpty(url))
                Process.Start(url);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlReg));
            this.lblCompCodeTip = new System.Windows.Forms.Label();
            this.llblGetTrialKey = new System.Windows.Forms.LinkLabel();
            this.llblGetPermanentKey = new System.Windows.Forms.LinkLabel();
            this.btnPasteRegKey = new System.Windows.Forms.Button();
            this.btnCopyCompCode = new System.Windows.Forms.Button();
            this.lblKeyStatus = new System.Windows.Forms.Label();
            this.txtKeyStatus = new System.Windows.Forms.TextBox();
            this.lblCompCode = new System.Windows.Forms.Label();
            this.txtCompCode = new System.Windows.Forms.TextBox();
            this.lblRegKey = new System.Windows.Forms.Label();
            this.txtRegKey = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblCompCodeTip
            // 
            this.lblCompCodeTip.AutoSize = true;
            this.lblCompCodeTip.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lblCompCodeTip.Location = new System.Drawing.Point(3, 117);
            this.lblCompCodeTip.Name = "lblCompCodeTip";
            this.lblCompCodeTip.Size = new System.Drawing.Size(221, 13);
            this.lblCompCodeTip.TabIndex = 3;
            this.lblCompCodeTip.Text = "Restart the service to get the computer code.";
            // 
            // llblGetTrialKey
            // 
            this.llblGetTrialKey.AutoSize = true;
            this.llblGetTrialKey.Location = new System.Drawing.Point(3, 207);
            this.llblGetTrialKey.Name = "llblGetTrialKey";
            this.llblGetTrialKey.Size = new System.Drawing.Size(72, 13);
            this.llblGetTrialKey.TabIndex = 8;
            this.llblGetTrialKey.TabStop = true;
            this.llblGetTrialKey.Text = "Get a trial key";
            this.llblGetTrialKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblGetKey_LinkClicked);
            // 
            // llblGetPermanentKey
            // 
            this.llblGetPermanentKey.AutoSize = true;
            this.llblGetPermanentKey.Location = new System.Drawing.Point(3, 189);
            this.llblGetPermanentKey.Name = "llblGetPermanentKey";
            this.llblGetPermanentKey.Size = new System.Drawing.Size(134, 13);
            this.llblGetPermanentKey.TabIndex = 7;
            this.llblGetPermanentKey.TabStop = true;
            this.llblGetPermanentKey.Text = "Purchase a permanent key";
            this.llblGetPermanentKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblGetKey_LinkClicked);
            // 
            // btnPasteRegKey
            // 
            this.btnPasteRegKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPasteRegKey.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnPasteRegKey.Image = ((System.Drawing.Image)(resources.GetObject("btnPasteRegKey.Image")));
            this.btnPasteRegKey.Location = new System.Drawing.Point(321, 133);
            this.btnPasteRegKey.Name = "btnPasteRegKey";
            this.btnPasteRegKey.Size = new System.Drawing.Size(23, 22);
            this.btnPasteRegKey.TabIndex = 5;
            this.btnPasteRegKey.UseVisualStyleBackColor = true;
            this.btnPasteRegKey.Click += new System.EventHandler(this.btnPasteRegKey_Click);
            // 
            // btnCopyCompCode
            // 
            this.btnCopyCompCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyCompCode.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnCopyCompCode.Image = ((System.Drawing.Image)(resources.GetObject("btnCopyCompCode.Image")));
            this.btnCopyCompCode.Location = new System.Drawing.Point(321, 6);
            this.btnCopyCompCode.Name = "btnCopyCompCode";
            this.btnCopyCompCode.Size = new System.Drawing.Size(23, 22);
            this.btnCopyCompCode.TabIndex = 1;
            this.btnCopyCompCode.UseVisualStyleBackColor = true;
            this.btnCopyCompCode.Click += new System.EventHandler(this.btnCopyCompCode_Click);
            // 
            // lblKeyStatus
            // 
            this.lblKeyStatus.AutoSize = true;
            this.lblKeyStatus.Location = new System.Drawing.Point(3, 230);
            this.lblKeyStatus.Name = "lblKeyStatus";
            this.lblKeyStatus.Size = new System.Drawing.Size(56, 13);
            this.lblKeyStatus.TabIndex = 9;
            this.lblKeyStatus.Text = "Key status";
            // 
            // txtKeyStatus
            // 
            this.txtKeyStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtKeyStatus.Location = new System.Drawing.Point(6, 246);
            this.txtKeyStatus.Name = "txtKeyStatus";
            this.txtKeyStatus.ReadOnly = true;
            this.txtKeyStatus.Size = new System.Drawing.Size(338, 20);
            this.txtKeyStatus.TabIndex = 10;
            // 
            // lblCompCode
            // 
            this.lblCompCode.AutoSize = true;
            this.lblCompCode.Location = new System.Drawing.Point(3, 18);
            this.lblCompCode.Name = "lblCompCode";
            this.lblCompCode.Size = new System.Drawing.Size(79, 13);
            this.lblCompCode.TabIndex = 0;
            this.lblCompCode.Text = "Computer code";
            // 
            // txtCompCode
            // 
            this.txtCompCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCompCode.Location = new System.Drawing.Point(6, 34);
            this.txtCompCode.Multiline = true;
            this.txtCompCode.Name = "txtCompCode";
            this.txtCompCode.ReadOnly = true;
            this.txtCompCode.Size = new System.Drawing.Size(338, 80);
            this.txtCompCode.TabIndex = 2;
            // 
            // lblRegKey
            // 
            this.lblRegKey.AutoSize = true;
            this.lblRegKey.Location = new System.Drawing.Point(3, 142);
            this.lblRegKey.Name = "lblRegKey";
            this.lblRegKey.Size = new System.Drawing.Size(83, 13);
            this.lblRegKey.TabIndex = 4;
            this.lblRegKey.Text = "Registration key";
            // 
            // txtRegKey
            // 
            this.txtRegKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRegKey.Location = new System.Drawing.Point(6, 158);
            this.txtRegKey.Name = "txtRegKey";
            this.txtRegKey.Size = new System.Drawing.Size(338, 20);
            this.txtRegKey.TabIndex = 6;
            this.txtRegKey.TextChanged += new System.EventHandler(this.txtRegKey_TextChanged);
            // 
            // CtrlReg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblCompCodeTip);
            this.Controls.Add(this.llblGetTrialKey);
            this.Controls.Add(this.llblGetPermanentKey);
            this.Controls.Add(this.btnPasteRegKey);
            this.Controls.Add(this.btnCopyCompCode);
            this.Controls.Add(this.lblKeyStatus);
            this.Controls.Add(this.txtKeyStatus);
            this.Controls.Add(this.lblCompCode);
            this.Controls.Add(this.txtCompCode);
            this.Controls.Add(this.lblRegKey);
            this.Controls.Add(this.txtRegKey);
            this.Name = "CtrlReg";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(350, 272);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
