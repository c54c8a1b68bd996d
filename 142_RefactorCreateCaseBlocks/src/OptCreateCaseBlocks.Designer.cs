namespace Refactor_CreateCaseBlocks {
	partial class OptCreateCaseBlocks {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.chkGenerateDefaultBlock = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkGenerateDefaultBlock
			// 
			this.chkGenerateDefaultBlock.AutoSize = true;
			this.chkGenerateDefaultBlock.Location = new System.Drawing.Point(14, 14);
			this.chkGenerateDefaultBlock.Name = "chkGenerateDefaultBlock";
			this.chkGenerateDefaultBlock.Size = new System.Drawing.Size(298, 17);
			this.chkGenerateDefaultBlock.TabIndex = 0;
			this.chkGenerateDefaultBlock.Text = "Generate a default case block for enums I have source to";
			this.chkGenerateDefaultBlock.UseVisualStyleBackColor = true;
			// 
			// OptCreateCaseBlocks
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkGenerateDefaultBlock);
			this.Name = "OptCreateCaseBlocks";
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptCreateCaseBlocks_PreparePage);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCreateCaseBlocks_RestoreDefaults);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptCreateCaseBlocks_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.CheckBox chkGenerateDefaultBlock;
	}
}
