using System.Windows.Forms;
namespace CR_DuplicateLine {
    partial class OptDuplicateLineSetup {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.cbCopyLine = new System.Windows.Forms.CheckBox();
            this.cbDuplicatePrevious = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // cbCopyLine
            // 
            this.cbCopyLine.AutoSize = true;
            this.cbCopyLine.Location = new System.Drawing.Point(3, 3);
            this.cbCopyLine.Name = "cbCopyLine";
            this.cbCopyLine.Size = new System.Drawing.Size(301, 17);
            this.cbCopyLine.TabIndex = 0;
            this.cbCopyLine.Text = "Copy a source code line if no Duplicate Line match occurs";
            this.cbCopyLine.UseVisualStyleBackColor = true;
            // 
            // cbDuplicatePrevious
            // 
            this.cbDuplicatePrevious.AutoSize = true;
            this.cbDuplicatePrevious.Location = new System.Drawing.Point(3, 26);
            this.cbDuplicatePrevious.Name = "cbDuplicatePrevious";
            this.cbDuplicatePrevious.Size = new System.Drawing.Size(328, 17);
            this.cbDuplicatePrevious.TabIndex = 1;
            this.cbDuplicatePrevious.Text = "Duplicate a previous source code line if the current one is empty";
            this.cbDuplicatePrevious.UseVisualStyleBackColor = true;
            // 
            // OptDuplicateLineSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.cbDuplicatePrevious);
            this.Controls.Add(this.cbCopyLine);
            this.Name = "OptDuplicateLineSetup";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptDuplicateLineSetup_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptDuplicateLineSetup_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptDuplicateLineSetup_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox cbCopyLine;
        private System.Windows.Forms.CheckBox cbDuplicatePrevious;
    }
}
