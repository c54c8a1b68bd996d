/*
 * An options page that sets where Extract Property inserts new properties and whether the
 * extracted expression is wrapped in parentheses. Three check edits share RadioGroupIndex 1 and
 * map to the three InsertCode values; a fourth maps to EmbedInParens. The page events wired in
 * InitializeComponent drive the flow. PreparePage loads from the event's storage and then fills
 * the controls. CommitChanges reads the controls and then saves. RestoreDefaults resets the
 * options and then fills the controls. One ExtractPropertyOptions object is created lazily and
 * reused for as long as the page exists.
 */
#region Using Directives

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives

namespace Refactor_Extractions
{
	public class OptExtractProperty : OptionsPage
	{
		private System.ComponentModel.Container components;
		private Label lblInsertCode;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAbove;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbBelow;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUsePicker;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEmbedInParens;

		private ExtractPropertyOptions _Options;

		public OptExtractProperty()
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
			return "Extract Property";
		}

		public static DevExpress.SolriNex.Core.DecoupledStorage Storage
		{
			// Opens storage under the same category and page name the page reports, so code
			// outside the page reaches the same settings.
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
			this.lblInsertCode = new System.Windows.Forms.Label();
			this.rbAbove = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbBelow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbUsePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkEmbedInParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.rbAbove.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBelow.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblInsertCode
			// 
			this.lblInsertCode.AutoSize = true;
			this.lblInsertCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblInsertCode.Location = new System.Drawing.Point(8, 4);
			this.lblInsertCode.Name = "lblInsertCode";
			this.lblInsertCode.Size = new System.Drawing.Size(118, 16);
			this.lblInsertCode.TabIndex = 0;
			this.lblInsertCode.Text = "Insert new properties:";
			// 
			// rbAbove
			// 
			this.rbAbove.Location = new System.Drawing.Point(24, 19);
			this.rbAbove.Name = "rbAbove";
			this.rbAbove.Properties.Caption = "&Above the source method or property.";
			this.rbAbove.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
			this.rbAbove.Properties.RadioGroupIndex = 1;
			this.rbAbove.Size = new System.Drawing.Size(392, 19);
			this.rbAbove.TabIndex = 1;
			// 
			// rbBelow
			// 
			this.rbBelow.Location = new System.Drawing.Point(24, 38);
			this.rbBelow.Name = "rbBelow";
			this.rbBelow.Properties.Caption = "&Below the source method or property.";
			this.rbBelow.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
			this.rbBelow.Properties.RadioGroupIndex = 1;
			this.rbBelow.Size = new System.Drawing.Size(392, 19);
			this.rbBelow.TabIndex = 2;
			// 
			// rbUsePicker
			// 
			this.rbUsePicker.EditValue = true;
			this.rbUsePicker.Location = new System.Drawing.Point(24, 58);
			this.rbUsePicker.Name = "rbUsePicker";
			this.rbUsePicker.Properties.Caption = "At the location I choose with the target &picker.";
			this.rbUsePicker.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
			this.rbUsePicker.Properties.RadioGroupIndex = 1;
			this.rbUsePicker.Size = new System.Drawing.Size(392, 19);
			this.rbUsePicker.TabIndex = 3;
			// 
			// chkEmbedInParens
			// 
			this.chkEmbedInParens.Location = new System.Drawing.Point(8, 83);
			this.chkEmbedInParens.Name = "chkEmbedInParens";
			this.chkEmbedInParens.Properties.Caption = "&Embed extracted expression inside parentheses.";
			this.chkEmbedInParens.Size = new System.Drawing.Size(452, 19);
			this.chkEmbedInParens.TabIndex = 4;
			// 
			// OptExtractProperty
			// 
			this.Controls.Add(this.chkEmbedInParens);
			this.Controls.Add(this.rbUsePicker);
			this.Controls.Add(this.rbBelow);
			this.Controls.Add(this.rbAbove);
			this.Controls.Add(this.lblInsertCode);
			this.Name = "OptExtractProperty";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptExtractProperty_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptExtractProperty_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptExtractProperty_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.rbAbove.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBelow.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEmbedInParens.Properties)).EndInit();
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
		/// One radio is checked when InsertCode matches one of the three values; any other value
		/// leaves all three unchecked.
		/// </summary>
		private void UpdateControls()
		{
			rbAbove.Checked = (Options.InsertCode == InsertCode.AboveSourceMethod);
			rbBelow.Checked = (Options.InsertCode == InsertCode.BelowSourceMethod);
			rbUsePicker.Checked = (Options.InsertCode == InsertCode.UsePicker);
			chkEmbedInParens.Checked = Options.EmbedInParens;
		}

		/// <summary>
		/// The checks run in the order Above, Below, Picker, so the first checked radio decides. If
		/// none is checked, InsertCode keeps its previous value. EmbedInParens is always written.
		/// </summary>
		private void UpdateOptions()
		{
			if(rbAbove.Checked)
				Options.InsertCode = InsertCode.AboveSourceMethod;
			else if(rbBelow.Checked)
				Options.InsertCode = InsertCode.BelowSourceMethod;
			else if(rbUsePicker.Checked)
				Options.InsertCode = InsertCode.UsePicker;
			Options.EmbedInParens = chkEmbedInParens.Checked;
		}

		/// <summary>
		/// The controls must be copied into Options before Save; reversing the two calls would
		/// write the previous values.
		/// </summary>
		private void OptExtractProperty_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			UpdateOptions();
			Options.Save(ea.Storage);
		}

		/// <summary>
		/// Loading must come before UpdateControls, or the controls would show the cached or
		/// default values.
		/// </summary>
		private void OptExtractProperty_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			Options.Load(ea.Storage);
			UpdateControls();
		}

		/// <summary>
		/// Resetting changes only the cached options and the controls. Nothing reaches storage
		/// until CommitChanges.
		/// </summary>
		private void OptExtractProperty_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			Options.ResetToDefaults();
			UpdateControls();
		}
		private ExtractPropertyOptions	Options
		{
			get
			{
				if(_Options == null)
					_Options = new ExtractPropertyOptions();
				return _Options;
			}
		}
		#endregion
	}
}
