/*
 * Builds an options page for splitting an initialization from its declaration. It offers two
 * radio-style choices for where the initialization goes, plus a check box for inserting an empty
 * line. The static category and page name together locate the page's storage. PreparePage reads
 * options from the supplied storage into the controls. CommitChanges builds a fresh options object
 * from the controls and saves it. RestoreDefaults copies the Default options into the controls.
 */
namespace Refactor_Declarations {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Menus;

	public class OptSplitInitializationFromDeclaration : OptionsPage
	{
		private Container components;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbBelowDeclaration;
		private System.Windows.Forms.Label lblMove;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbInsertLine;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbNearReference;

		#region Construction

		public OptSplitInitializationFromDeclaration()
		{
			InitializeComponent();
		}
		#endregion
		protected override void Initialize()
		{
			base.Initialize();
		}

		#region General
		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}
		public static string GetPageName()
		{
			return "Split Initialization from Declaration";
		}

		/// <summary>
		/// Each read calls GetStorage again. The parameterless LoadOptions disposes the returned
		/// storage with a using block once it has read from it.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get
			{
				return SolriNex.Options.GetStorage(OptSplitInitializationFromDeclaration.GetCategory(), OptSplitInitializationFromDeclaration.GetPageName());
			}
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
				return OptSplitInitializationFromDeclaration.GetPageName();
			}
		}
		#endregion
		#region Designer generated code

		/// <summary>
		/// Both choice controls use Radio style with RadioGroupIndex 1, so they act as one radio
		/// group. rbBelowDeclaration starts checked until PreparePage loads the stored values.
		/// </summary>
		private void InitializeComponent()
		{		
			this.lblMove = new System.Windows.Forms.Label();
			this.rbBelowDeclaration = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbNearReference = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbInsertLine = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.rbBelowDeclaration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNearReference.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbInsertLine.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
			// 
			// lblMove
			// 
			this.lblMove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.lblMove.Location = new System.Drawing.Point(8, 8);
			this.lblMove.Name = "lblMove";
			this.lblMove.Size = new System.Drawing.Size(480, 24);
			this.lblMove.TabIndex = 0;
			this.lblMove.Text = "Move initialization:";
			// 
			// rbBelowDeclaration
			// 
			this.rbBelowDeclaration.EditValue = true;
			this.rbBelowDeclaration.Location = new System.Drawing.Point(24, 32);
			this.rbBelowDeclaration.Name = "rbBelowDeclaration";
			this.rbBelowDeclaration.Properties.Caption = "Below declaration";
            this.rbBelowDeclaration.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbBelowDeclaration.Properties.RadioGroupIndex = 1;
			this.rbBelowDeclaration.Size = new System.Drawing.Size(464, 18);
			this.rbBelowDeclaration.TabIndex = 1;
			// 
			// rbNearReference
			// 
			this.rbNearReference.Location = new System.Drawing.Point(24, 64);
			this.rbNearReference.Name = "rbNearReference";
			this.rbNearReference.Properties.Caption = "Near first reference";
            this.rbNearReference.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbNearReference.Properties.RadioGroupIndex = 1;
			this.rbNearReference.Size = new System.Drawing.Size(464, 18);
			this.rbNearReference.TabIndex = 2;
			this.rbNearReference.TabStop = false;
			// 
			// cbInsertLine
			// 
			this.cbInsertLine.Location = new System.Drawing.Point(8, 96);
			this.cbInsertLine.Name = "cbInsertLine";
			this.cbInsertLine.Properties.Caption = "Insert an empty line between declaration and initialization";
			this.cbInsertLine.Size = new System.Drawing.Size(480, 18);
			this.cbInsertLine.TabIndex = 16;
			this.Controls.Add(this.cbInsertLine);
			this.Controls.Add(this.rbNearReference);
			this.Controls.Add(this.rbBelowDeclaration);
			this.Controls.Add(this.lblMove);
			this.Name = "OptSplitInitializationFromDeclaration";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSplitInitializationFromDeclaration_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSplitInitializationFromDeclaration_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSplitInitializationFromDeclaration_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.rbBelowDeclaration.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNearReference.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbInsertLine.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Option Persistence
		private void TransferOptionsToUI(SplitInitializationFromDeclarationOptions options)
		{
			// A null options object throws instead of leaving the controls in their previous
			// state.
			if (options == null)
				throw new ArgumentNullException("options");

			rbBelowDeclaration.Checked = options.BelowDeclaration;
			rbNearReference.Checked = options.NearReference;
			cbInsertLine.Checked = options.InsertLine;
		}
		private SplitInitializationFromDeclarationOptions GetOptionsFromUI()
		{
			// Each control's Checked state is copied into a new options object, so the result
			// reflects only what the page currently shows.
			SplitInitializationFromDeclarationOptions localOptions = new SplitInitializationFromDeclarationOptions();
			localOptions.BelowDeclaration = rbBelowDeclaration.Checked;
			localOptions.NearReference = rbNearReference.Checked;
			localOptions.InsertLine = cbInsertLine.Checked;
			return localOptions;
		}
		private static SplitInitializationFromDeclarationOptions LoadOptions(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");

			return SplitInitializationFromDeclarationOptions.LoadFrom(storage);
		}
		/// <summary>
		/// Lets code outside the page read the saved settings without an open page or event
		/// storage.
		/// </summary>
		public static SplitInitializationFromDeclarationOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return LoadOptions(storage);
		}
		#endregion
		#region Event Handlers
		private void OptSplitInitializationFromDeclaration_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			SplitInitializationFromDeclarationOptions options = GetOptionsFromUI();
			options.Save(ea.Storage);
		}
		private void OptSplitInitializationFromDeclaration_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}

		private void OptSplitInitializationFromDeclaration_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// This handler writes nothing to storage itself; it only puts the Default values into
			// the controls.
			TransferOptionsToUI(SplitInitializationFromDeclarationOptions.Default);
		}
		#endregion
	}
}
