namespace CR_ClickIdentifer
{
    partial class OptClickWord
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.colorHighlight = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.label1 = new System.Windows.Forms.Label();
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkShowHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.seHintDelay = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.rbnAtRight = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnOverName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowHint.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seHintDelay.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAtRight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnOverName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // colorHighlight
            // 
            this.colorHighlight.Color = System.Drawing.Color.Green;
            this.colorHighlight.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorHighlight.DropDownOnMouseHover = false;
            this.colorHighlight.InternalCloseOnLostFocus = true;
            this.colorHighlight.InternalCloseOnOuterMouseClick = true;
            this.colorHighlight.Location = new System.Drawing.Point(107, 45);
            this.colorHighlight.Name = "colorHighlight";
            this.colorHighlight.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorHighlight.Properties.PopupSizeable = false;
            this.colorHighlight.Properties.ShowPopupCloseButton = false;
            this.colorHighlight.ShowColorName = false;
            this.colorHighlight.Size = new System.Drawing.Size(152, 22);
            this.colorHighlight.TabIndex = 4;
            this.colorHighlight.ToolTip = null;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "&Overlay color:";
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(17, 14);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "&Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 3;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // chkShowHint
            // 
            this.chkShowHint.Location = new System.Drawing.Point(17, 74);
            this.chkShowHint.Name = "chkShowHint";
            this.chkShowHint.Properties.Caption = "Show declaration preview hint";
            this.chkShowHint.Size = new System.Drawing.Size(185, 18);
            this.chkShowHint.TabIndex = 5;
            this.chkShowHint.CheckedChanged += new System.EventHandler(this.chkShowHint_CheckedChanged);
            // 
            // seHintDelay
            // 
            this.seHintDelay.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seHintDelay.Location = new System.Drawing.Point(107, 101);
            this.seHintDelay.Name = "seHintDelay";
            this.seHintDelay.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.seHintDelay.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.seHintDelay.Properties.IsFloatValue = false;
            this.seHintDelay.Properties.Mask.EditMask = "N00";
            this.seHintDelay.Properties.MaxValue = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.seHintDelay.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seHintDelay.Size = new System.Drawing.Size(57, 22);
            this.seHintDelay.TabIndex = 5;
            this.seHintDelay.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(38, 108);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Hint delay";
            this.label2.Visible = false;
            // 
            // rbnAtRight
            // 
            this.rbnAtRight.Location = new System.Drawing.Point(76, 182);
            this.rbnAtRight.Name = "rbnAtRight";
            this.rbnAtRight.Properties.Caption = "at right of name";
            this.rbnAtRight.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnAtRight.Properties.RadioGroupIndex = 1;
            this.rbnAtRight.Size = new System.Drawing.Size(105, 18);
            this.rbnAtRight.TabIndex = 7;
            this.rbnAtRight.TabStop = false;
            this.rbnAtRight.Visible = false;
            // 
            // rbnOverName
            // 
            this.rbnOverName.Location = new System.Drawing.Point(76, 155);
            this.rbnOverName.Name = "rbnOverName";
            this.rbnOverName.Properties.Caption = "over name";
            this.rbnOverName.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnOverName.Properties.RadioGroupIndex = 1;
            this.rbnOverName.Size = new System.Drawing.Size(75, 18);
            this.rbnOverName.TabIndex = 8;
            this.rbnOverName.TabStop = false;
            this.rbnOverName.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(38, 135);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Hint position:";
            this.label3.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(170, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(23, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "ms.";
            this.label4.Visible = false;
            // 
            // OptClickWord
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.rbnOverName);
            this.Controls.Add(this.rbnAtRight);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.seHintDelay);
            this.Controls.Add(this.chkShowHint);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.colorHighlight);
            this.Name = "OptClickWord";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptClickWord_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptClickWord_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptClickWord_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.colorHighlight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowHint.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seHintDelay.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAtRight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnOverName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private DevExpress.SolriNex.UserControls.ColorSwatch colorHighlight;
        private System.Windows.Forms.Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowHint;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit seHintDelay;
        private System.Windows.Forms.Label label2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnAtRight;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnOverName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
    }
}
