/*
 * Options page for choosing how a variable's new scope is picked, shown as three radio-style check
 * edits in one group. When the host raises PreparePage, the options are loaded from the event's
 * storage and the matching button is checked. CommitChanges reads the checked button back into a
 * new options object and saves it, and RestoreDefaults shows the default options. The public
 * static LoadOptions lets other code read the saved setting without opening the page.
 */
using System;
using DevExpress.SolriNex.Core;

namespace Refactor_WidenScope
{
	public class OptWidenScope : OptionsPage
	{
		private System.ComponentModel.Container components = null;

		#region Component Designer generated code

		public OptWidenScope()
		{
			// This call is required for the Component or Control Designer.
			InitializeComponent();
		}

		protected override void Initialize()
		{
			// NOTE: Do not load any data from an .ini file here!
			// Data loading should be placed in OnPreparePage method.

			base.Initialize();
		}

		public static string GetCategory() { return @"Editor\Refactoring"; }
		public static string GetPageName() { return "Widen Scope"; }

		/// <summary>
		/// Each read opens a new storage for this page's category and name, so the caller must
		/// dispose it, as the parameterless LoadOptions does with using.
		/// </summary>
		public static DevExpress.SolriNex.Core.DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblVariableScope = new System.Windows.Forms.Label();
			this.rbIncreaseByOneLevel = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbUsePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbMaximumVisibility = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.rbIncreaseByOneLevel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbMaximumVisibility.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblVariableScope
			// 
			this.lblVariableScope.AutoSize = true;
			this.lblVariableScope.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.lblVariableScope.Location = new System.Drawing.Point(8, 8);
			this.lblVariableScope.Name = "lblVariableScope";
			this.lblVariableScope.Size = new System.Drawing.Size(263, 16);
			this.lblVariableScope.TabIndex = 14;
			this.lblVariableScope.Text = "When determining the new scope for the variable:";
			// 
			// rbIncreaseByOneLevel
			// 
			this.rbIncreaseByOneLevel.EditValue = true;
			this.rbIncreaseByOneLevel.Location = new System.Drawing.Point(24, 32);
			this.rbIncreaseByOneLevel.Name = "rbIncreaseByOneLevel";
			this.rbIncreaseByOneLevel.Properties.Caption = "Increase the scope by one level";
			this.rbIncreaseByOneLevel.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbIncreaseByOneLevel.Properties.RadioGroupIndex = 1;
			this.rbIncreaseByOneLevel.Size = new System.Drawing.Size(472, 19);
			this.rbIncreaseByOneLevel.TabIndex = 1;
			// 
			// rbUsePicker
			// 
			this.rbUsePicker.Location = new System.Drawing.Point(24, 64);
			this.rbUsePicker.Name = "rbUsePicker";
			this.rbUsePicker.Properties.Caption = "Let me choose the new scope";
			this.rbUsePicker.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbUsePicker.Properties.RadioGroupIndex = 1;
			this.rbUsePicker.Size = new System.Drawing.Size(472, 19);
			this.rbUsePicker.TabIndex = 2;
			this.rbUsePicker.TabStop = false;
			// 
			// rbMaximumVisibility
			// 
			this.rbMaximumVisibility.Location = new System.Drawing.Point(24, 64);
			this.rbMaximumVisibility.Name = "rbMaximumVisibility";
			this.rbMaximumVisibility.Properties.Caption = "Always promote to maximum visibility (e.g., top of method)";
			this.rbMaximumVisibility.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbMaximumVisibility.Properties.RadioGroupIndex = 1;
			this.rbMaximumVisibility.Size = new System.Drawing.Size(472, 19);
			this.rbMaximumVisibility.TabIndex = 3;
			this.rbMaximumVisibility.TabStop = false;
			// 
			// OptWidenScope
			// 
			this.Controls.Add(this.rbMaximumVisibility);
			this.Controls.Add(this.rbUsePicker);
			this.Controls.Add(this.rbIncreaseByOneLevel);
			this.Controls.Add(this.lblVariableScope);
			this.Name = "OptWidenScope";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptWidenScope_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptWidenScope_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptWidenScope_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.rbIncreaseByOneLevel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbMaximumVisibility.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Code Generated

		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbIncreaseByOneLevel;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbUsePicker;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbMaximumVisibility;
		private System.Windows.Forms.Label lblVariableScope;

		/// <summary>
		/// A scope value outside the three cases leaves the buttons as they were. The picker button
		/// is hidden after every transfer, so a stored UsePicker value checks a button the user
		/// cannot see.
		/// </summary>
		private void TransferOptionsToUI(WidenScopeOptions options)
		{
			if (options == null)
				throw new ArgumentNullException("options");

			switch (options.VariableScope)
			{
				case VariableScope.IncreaseByOneLevel:
					this.rbIncreaseByOneLevel.Checked = true;
					break;
				case VariableScope.MaximumVisibility:
					this.rbMaximumVisibility.Checked = true;
					break;
				case VariableScope.UsePicker:
					this.rbUsePicker.Checked = true;
					break;
			}
			this.rbUsePicker.Visible = false;
		}

		private WidenScopeOptions GetOptionsFromUI()
		{
			WidenScopeOptions result = new WidenScopeOptions();
			// IncreaseByOneLevel is the fallback when neither other button is checked.
			// MaximumVisibility is tested first, so it wins if both other buttons were checked.
			VariableScope variableScope = VariableScope.IncreaseByOneLevel;
			if (rbMaximumVisibility.Checked)
				variableScope = VariableScope.MaximumVisibility;
			else if (rbUsePicker.Checked)
				variableScope = VariableScope.UsePicker;
			result.VariableScope = variableScope;
			return result;
		}

		private static WidenScopeOptions LoadOptions(DevExpress.SolriNex.Core.DecoupledStorage storage)
		{
			if (storage == null)
				throw new System.ArgumentNullException("storage");
			return WidenScopeOptions.LoadFrom(storage);
		}

		/// <summary>
		/// Disposes the storage once the options are read, so the returned object must not depend
		/// on it.
		/// </summary>
		public static WidenScopeOptions LoadOptions()
		{
			using (DevExpress.SolriNex.Core.DecoupledStorage storage = Storage)
				return LoadOptions(storage);
		}

		private void OptWidenScope_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}

		private void OptWidenScope_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			// Only VariableScope is taken from the UI, and every other field keeps whatever a new
			// WidenScopeOptions holds before it is saved.
			GetOptionsFromUI().Save(ea.Storage);
		}

		private void OptWidenScope_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea)
		{
			TransferOptionsToUI(WidenScopeOptions.Default);
		}

		#endregion
	}
}
