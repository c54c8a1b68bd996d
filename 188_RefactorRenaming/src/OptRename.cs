/*
 * Presents the rename settings as an options page under the Editor\Refactoring category. Three
 * radio-style check edits choose the selection behaviour, and two plain check edits hold the
 * cascade-rename and progress flags. On PreparePage, a RenameOptions is loaded from the event's
 * storage and copied into the controls. RestoreDefaults copies RenameOptions.Default instead.
 * CommitChanges builds a new RenameOptions from the controls and saves it.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Core;

namespace Refactor_Renaming
{
	public class OptRename : OptionsPage
	{
		public OptRename()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
			//Use only controls; no direct reading or writing of options.
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Rename";
		}

		/// <summary>
		/// Looks up storage with the same category and page name that the page reports, so static
		/// callers reach the same store that the events hand to the page.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		#region Properties (2)
		public override string Category
		{
			get { return GetCategory(); }
		}
		public override string PageName
		{
			get { return GetPageName(); }
		}
		#endregion

		#region Windows Form Designer generated code
		private DevExpress.ZenmeRix.Controls.Utils.ToolTipController tipController;
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.Label label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAlwaysSelect;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSmartSelect;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkNeverSelect;
		/// <summary>
		/// Unlike the three selection edits, this and chkVisualizeProgress have no radio group, so
		/// each toggles on its own.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseCascadeRename;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkVisualizeProgress;
		private System.ComponentModel.IContainer components;

		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.chkAlwaysSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.tipController = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
			this.lblText = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkSmartSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkNeverSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkUseCascadeRename = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkVisualizeProgress = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNeverSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCascadeRename.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProgress.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkAlwaysSelect
			// 
			this.chkAlwaysSelect.Location = new System.Drawing.Point(20, 48);
			this.chkAlwaysSelect.Name = "chkAlwaysSelect";
			this.chkAlwaysSelect.Properties.Caption = "Always select the identifier at the caret";
			this.chkAlwaysSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkAlwaysSelect.Properties.RadioGroupIndex = 1;
			this.chkAlwaysSelect.Size = new System.Drawing.Size(464, 18);
			this.chkAlwaysSelect.TabIndex = 2;
			this.chkAlwaysSelect.TabStop = false;
			this.chkAlwaysSelect.ToolTipController = this.tipController;
			// 
			// tipController
			// 
			this.tipController.AutoPopDelay = 10000;
			// 
			// lblText
			// 
			this.lblText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblText.Location = new System.Drawing.Point(12, 20);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(472, 16);
			this.lblText.TabIndex = 3;
			this.lblText.Text = "When invoking Rename and there is no selection: ";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(48, 96);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(352, 40);
			this.label1.TabIndex = 6;
			this.label1.Text = "(only when the caret is at the start of the identifier or immediately left of a l" +
				"ower-case character)";
			// 
			// chkSmartSelect
			// 
			this.chkSmartSelect.Location = new System.Drawing.Point(20, 72);
			this.chkSmartSelect.Name = "chkSmartSelect";
			this.chkSmartSelect.Properties.Caption = "Smart select";
			this.chkSmartSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkSmartSelect.Properties.RadioGroupIndex = 1;
			this.chkSmartSelect.Size = new System.Drawing.Size(464, 18);
			this.chkSmartSelect.TabIndex = 4;
			this.chkSmartSelect.TabStop = false;
			this.chkSmartSelect.ToolTipController = this.tipController;
			// 
			// chkNeverSelect
			// 
			this.chkNeverSelect.Location = new System.Drawing.Point(20, 152);
			this.chkNeverSelect.Name = "chkNeverSelect";
			this.chkNeverSelect.Properties.Caption = "Never select the identifier";
			this.chkNeverSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkNeverSelect.Properties.RadioGroupIndex = 1;
			this.chkNeverSelect.Size = new System.Drawing.Size(464, 18);
			this.chkNeverSelect.TabIndex = 5;
			this.chkNeverSelect.TabStop = false;
			this.chkNeverSelect.ToolTipController = this.tipController;
			// 
			// chkUseCascadeRename
			// 
			this.chkUseCascadeRename.Location = new System.Drawing.Point(20, 218);
			this.chkUseCascadeRename.Name = "chkUseCascadeRename";
			this.chkUseCascadeRename.Properties.Caption = "Use cascade rename (early experience)";
			this.chkUseCascadeRename.Size = new System.Drawing.Size(219, 18);
			this.chkUseCascadeRename.TabIndex = 7;
			// 
			// chkVisualizeProgress
			// 
			this.chkVisualizeProgress.Location = new System.Drawing.Point(20, 242);
			this.chkVisualizeProgress.Name = "chkVisualizeProgress";
			this.chkVisualizeProgress.Properties.Caption = "Visualize progress";
			this.chkVisualizeProgress.Size = new System.Drawing.Size(464, 18);
			this.chkVisualizeProgress.TabIndex = 8;
			// 
			// OptRename
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkVisualizeProgress);
			this.Controls.Add(this.chkUseCascadeRename);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkNeverSelect);
			this.Controls.Add(this.chkSmartSelect);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.chkAlwaysSelect);
			this.Name = "OptRename";
			this.Load += new System.EventHandler(this.OptRename_Load);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptRename_PreparePage);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRename_RestoreDefaults);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptRename_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNeverSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCascadeRename.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProgress.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
		/// <summary>
		/// The three selection edits share RadioGroupIndex 1, so checking one clears the others. A
		/// null argument, or a SelectionOption outside the three cases, leaves the selection
		/// controls as they were.
		/// </summary>
		void TransferToControls(RenameOptions options)
		{
			if(options == null)
				return;
			switch (options.SelectionOption)
			{
				case SelectionOption.Never:
					chkNeverSelect.Checked = true;
					break;
				case SelectionOption.Always:
					chkAlwaysSelect.Checked = true;
					break;
				case SelectionOption.Smart:
					chkSmartSelect.Checked = true;
					break;
			}
			chkUseCascadeRename.Checked = options.UseCascadeRename;
			chkVisualizeProgress.Checked = options.VisualizeProgress;
		}
		/// <summary>
		/// Never is tested before Always and Smart. If none is checked, SelectionOption keeps
		/// whatever value the RenameOptions constructor gives it.
		/// </summary>
		RenameOptions GetFromControls()
		{
			RenameOptions result = new RenameOptions();
			if (chkNeverSelect.Checked)
				result.SelectionOption = SelectionOption.Never;
			else if (chkAlwaysSelect.Checked)
				result.SelectionOption = SelectionOption.Always;
			else if (chkSmartSelect.Checked)
				result.SelectionOption = SelectionOption.Smart;
			result.UseCascadeRename = chkUseCascadeRename.Checked;
			result.VisualizeProgress = chkVisualizeProgress.Checked;
			return result;
		}

		static RenameOptions LoadOptions(DecoupledStorage storage)
		{
			RenameOptions options = new RenameOptions();
			options.Load(storage);
			return options;
		}

		void OptRename_Load(object sender, System.EventArgs e)
		{

		}

		void OptRename_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferToControls(LoadOptions(ea.Storage));
		}

		void OptRename_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferToControls(RenameOptions.Default);
		}

		void OptRename_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			RenameOptions options = GetFromControls();
			// The storage passed in the event is disposed here once saving finishes.
			using (DecoupledStorage store = ea.Storage)
				options.Save(store);
		}
	}
}
