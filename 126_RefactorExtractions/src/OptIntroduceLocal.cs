/*
 * An options page for Introduce Local that sets the default variable name, name suggestion,
 * parenthesis wrapping, smart paste, and where the new declaration goes. It keeps no cached
 * options object; each event loads or builds a fresh IntroduceLocalOptions. PreparePage and
 * CommitChanges ignore the storage passed in the event args and go through the page's static
 * Storage instead. RestoreDefaults shows IntroduceLocalOptions.Default without saving it. The
 * static LoadOptions and SaveOptions work without a page instance, so other code can read and
 * write the same settings.
 */
#region Using Directives

using DevExpress.SolriNex.Core;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives 

namespace Refactor_Extractions
{
	public class OptIntroduceLocal : OptionsPage
	{
		private System.ComponentModel.Container components;
		private TextBox tbDefaultName;
		private Label lblDefaultName;
		private CheckBox cbTryToSuggestName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEmbedInParens;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSmartPaste;
		private Label label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPosNearFirstUse;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPosTopCurrentBlock;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPosPicker;
		public OptIntroduceLocal()
		{
			// required for Windows designer
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		//IOptionsPage implementation

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Introduce Local";
		}

		public static DevExpress.SolriNex.Core.DecoupledStorage Storage
		{
			get{ return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName());}
		}

		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}
		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}
	
		//End of IOptionsPage implementation

		#region Windows designer
		private void InitializeComponent()
		{
			this.tbDefaultName = new System.Windows.Forms.TextBox();
			this.lblDefaultName = new System.Windows.Forms.Label();
			this.cbTryToSuggestName = new System.Windows.Forms.CheckBox();
			this.chkEmbedInParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkSmartPaste = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.rbPosNearFirstUse = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbPosTopCurrentBlock = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbPosPicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosNearFirstUse.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosTopCurrentBlock.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosPicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tbDefaultName
			// 
			this.tbDefaultName.Location = new System.Drawing.Point(20, 36);
			this.tbDefaultName.Name = "tbDefaultName";
			this.tbDefaultName.Size = new System.Drawing.Size(176, 20);
			this.tbDefaultName.TabIndex = 1;
			this.tbDefaultName.Text = "NewVariable";
			// 
			// lblDefaultName
			// 
			this.lblDefaultName.AutoSize = true;
			this.lblDefaultName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDefaultName.Location = new System.Drawing.Point(8, 8);
			this.lblDefaultName.Name = "lblDefaultName";
			this.lblDefaultName.Size = new System.Drawing.Size(164, 16);
			this.lblDefaultName.TabIndex = 1;
			this.lblDefaultName.Text = "Default name for new variable:";
			// 
			// cbTryToSuggestName
			// 
			this.cbTryToSuggestName.Location = new System.Drawing.Point(20, 64);
			this.cbTryToSuggestName.Name = "cbTryToSuggestName";
			this.cbTryToSuggestName.Size = new System.Drawing.Size(328, 24);
			this.cbTryToSuggestName.TabIndex = 2;
			this.cbTryToSuggestName.Text = "Suggest name for new variable.";
			// 
			// chkEmbedInParens
			// 
			this.chkEmbedInParens.Location = new System.Drawing.Point(4, 220);
			this.chkEmbedInParens.Name = "chkEmbedInParens";
			this.chkEmbedInParens.Properties.Caption = "&Embed extracted expression inside parentheses.";
			this.chkEmbedInParens.Size = new System.Drawing.Size(420, 19);
			this.chkEmbedInParens.TabIndex = 6;
			// 
			// chkSmartPaste
			// 
			this.chkSmartPaste.Location = new System.Drawing.Point(4, 252);
			this.chkSmartPaste.Name = "chkSmartPaste";
			this.chkSmartPaste.Properties.Caption = "Enable Introduce Local Smart Paste.";
			this.chkSmartPaste.Size = new System.Drawing.Size(468, 19);
			this.chkSmartPaste.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(12, 100);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(118, 16);
			this.label1.TabIndex = 22;
			this.label1.Text = "Declare new variable:";
			// 
			// rbPosNearFirstUse
			// 
			this.rbPosNearFirstUse.EditValue = true;
			this.rbPosNearFirstUse.Location = new System.Drawing.Point(20, 124);
			this.rbPosNearFirstUse.Name = "rbPosNearFirstUse";
			this.rbPosNearFirstUse.Properties.Caption = "Near first use";
			this.rbPosNearFirstUse.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
			this.rbPosNearFirstUse.Properties.RadioGroupIndex = 1;
			this.rbPosNearFirstUse.Size = new System.Drawing.Size(420, 19);
			this.rbPosNearFirstUse.TabIndex = 3;
			// 
			// rbPosTopCurrentBlock
			// 
			this.rbPosTopCurrentBlock.Location = new System.Drawing.Point(20, 156);
			this.rbPosTopCurrentBlock.Name = "rbPosTopCurrentBlock";
			this.rbPosTopCurrentBlock.Properties.Caption = "At top of current block";
			this.rbPosTopCurrentBlock.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
			this.rbPosTopCurrentBlock.Properties.RadioGroupIndex = 1;
			this.rbPosTopCurrentBlock.Size = new System.Drawing.Size(420, 19);
			this.rbPosTopCurrentBlock.TabIndex = 4;
			this.rbPosTopCurrentBlock.TabStop = false;
			// 
			// rbPosPicker
			// 
			this.rbPosPicker.Location = new System.Drawing.Point(20, 188);
			this.rbPosPicker.Name = "rbPosPicker";
			this.rbPosPicker.Properties.Caption = "At the location I select with the target picker";
			this.rbPosPicker.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
			this.rbPosPicker.Properties.RadioGroupIndex = 1;
			this.rbPosPicker.Size = new System.Drawing.Size(420, 19);
			this.rbPosPicker.TabIndex = 5;
			this.rbPosPicker.TabStop = false;
			// 
			// OptIntroduceLocal
			// 
			this.Controls.Add(this.rbPosPicker);
			this.Controls.Add(this.rbPosTopCurrentBlock);
			this.Controls.Add(this.rbPosNearFirstUse);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkSmartPaste);
			this.Controls.Add(this.chkEmbedInParens);
			this.Controls.Add(this.cbTryToSuggestName);
			this.Controls.Add(this.lblDefaultName);
			this.Controls.Add(this.tbDefaultName);
			this.Name = "OptIntroduceLocal";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIntroduceLocal_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptIntroduceLocal_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptIntroduceLocal_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSmartPaste.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosNearFirstUse.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosTopCurrentBlock.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbPosPicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Options
		/// <summary>
		/// A null argument leaves every control as it was.
		/// </summary>
		private void ToControls(IntroduceLocalOptions options)
		{
			if(options == null)
				return;
			tbDefaultName.Text = options.DefaultName;
			cbTryToSuggestName.Checked = options.TryToSuggestName;
			chkEmbedInParens.Checked = options.EmbedInParens;
			chkSmartPaste.Checked = options.SmartPasteIsEnabled;

			// A VariablePosition outside these three values leaves all three radios unchecked.
			rbPosNearFirstUse.Checked = options.VariablePosition == VariablePosition.NearFirstUse;
			rbPosTopCurrentBlock.Checked = options.VariablePosition == VariablePosition.TopOfCurrentBlock;
			rbPosPicker.Checked = options.VariablePosition == VariablePosition.UsePicker;

			// The picker radio is hidden every time options are shown, even when it is the one
			// checked.
			rbPosPicker.Visible = false;
		}

		/// <summary>
		/// Builds a new options object on every call. If no radio is checked, VariablePosition
		/// keeps the value the IntroduceLocalOptions constructor gives it.
		/// </summary>
		private IntroduceLocalOptions FromControls()
		{
			IntroduceLocalOptions result = new IntroduceLocalOptions();
			result.DefaultName = tbDefaultName.Text;
			result.TryToSuggestName = cbTryToSuggestName.Checked;
			result.EmbedInParens = chkEmbedInParens.Checked;
			result.SmartPasteIsEnabled = chkSmartPaste.Checked;

			if(rbPosNearFirstUse.Checked)
				result.VariablePosition = VariablePosition.NearFirstUse;
			else if(rbPosTopCurrentBlock.Checked)
				result.VariablePosition = VariablePosition.TopOfCurrentBlock;
			else if(rbPosPicker.Checked)
				result.VariablePosition = VariablePosition.UsePicker;
			
			return result;
		}

		/// <summary>
		/// Each call fetches storage through the Storage property. The using block disposes that
		/// storage once the values are read, so it is not kept open.
		/// </summary>
		public static IntroduceLocalOptions LoadOptions()
		{
			IntroduceLocalOptions result = new IntroduceLocalOptions();
			DecoupledStorage store = OptIntroduceLocal.Storage;
			using(store)
			{
				result.LoadFrom(store);
			}
			return result;
		}

		/// <summary>
		/// A null argument returns before storage is opened, so nothing is written.
		/// </summary>
		public static void SaveOptions(IntroduceLocalOptions options)
		{
			if(options == null)
				return;
			DecoupledStorage store = OptIntroduceLocal.Storage;
			using(store)
			{
				options.SaveTo(store);
			}
		}

		private void OptIntroduceLocal_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			ToControls(LoadOptions());
		}

		private void OptIntroduceLocal_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea)
		{
			ToControls(IntroduceLocalOptions.Default);
		}

		/// <summary>
		/// Saves straight to the page's own storage rather than to ea.Storage.
		/// </summary>
		private void OptIntroduceLocal_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			SaveOptions(FromControls());
		}
		#endregion
	}

}
