/*
 * Options page for the property-to-method refactoring, with controls for where the new methods go,
 * whether the source property is removed, and each method's prefix and visibility. Handlers wired
 * at the end of InitializeComponent move a PropertyToMethodOptions object between storage and the
 * controls. PreparePage loads from the event's storage into the controls, CommitChanges builds
 * options from the controls and saves them, and RestoreDefaults fills the controls from the
 * defaults. The static Storage and LoadOptions members let other code read saved settings without
 * creating the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.Refactor.Core; 

namespace Refactor_PropertyToMethod
{
	public class OptPropertyToMethod : OptionsPage
	{
		System.ComponentModel.Container components = null;
		Label lblPrefix;
		Label lblInsertMethod;
		CheckEdit rbUsePicker;
		Label lblVisibility;
		Label label4;
		Label label5;
		ComboBoxEdit cbSetterVisibility;
		TextEdit tbSetterPrefix;
		TextEdit tbGetterPrefix;
		ComboBoxEdit cbGetterVisibility;
		CheckEdit rbAfterSource;
		CheckEdit rbBeforeSource;
		CheckEdit cbRemoveProperty;

		public OptPropertyToMethod()
		{
			InitializeComponent();
		}


		protected override void Initialize()
		{
			base.Initialize ();
		}

		public static string GetCategory()
		{
			return "Editor\\Refactoring";
		}

		public static string GetPageName()
		{
			return "Property to Method";
		}

		/// <summary>
		/// Keyed by the same category and page name that the page reports through Category and
		/// PageName.
		/// </summary>
		public static DecoupledStorage Storage
		{
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName();}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblPrefix = new System.Windows.Forms.Label();
			this.lblInsertMethod = new System.Windows.Forms.Label();
			this.rbAfterSource = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbUsePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbSetterVisibility = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.lblVisibility = new System.Windows.Forms.Label();
			this.tbSetterPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.tbGetterPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.cbGetterVisibility = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cbRemoveProperty = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbBeforeSource = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.rbAfterSource.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSetterVisibility.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbSetterPrefix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbGetterPrefix.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbGetterVisibility.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbRemoveProperty.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBeforeSource.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPrefix
			// 
			this.lblPrefix.AutoSize = true;
			this.lblPrefix.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.lblPrefix.Location = new System.Drawing.Point(128, 160);
			this.lblPrefix.Name = "lblPrefix";
			this.lblPrefix.Size = new System.Drawing.Size(81, 16);
			this.lblPrefix.TabIndex = 14;
			this.lblPrefix.Text = "Setter method:";
			// 
			// lblInsertMethod
			// 
			this.lblInsertMethod.AutoSize = true;
			this.lblInsertMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.lblInsertMethod.Location = new System.Drawing.Point(8, 8);
			this.lblInsertMethod.Name = "lblInsertMethod";
			this.lblInsertMethod.Size = new System.Drawing.Size(93, 16);
			this.lblInsertMethod.TabIndex = 13;
			this.lblInsertMethod.Text = "Insert method(s):";
			// 
			// rbAfterSource
			// 
			this.rbAfterSource.Location = new System.Drawing.Point(24, 64);
			this.rbAfterSource.Name = "rbAfterSource";
			// 
			// rbAfterSource.Properties
			// 
			this.rbAfterSource.Properties.Caption = "After source property";
			this.rbAfterSource.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.R1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard) 
				| DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined)));
			this.rbAfterSource.Properties.RadioGroupIndex = 1;
			this.rbAfterSource.Size = new System.Drawing.Size(336, 18);
			this.rbAfterSource.TabIndex = 2;
			this.rbAfterSource.TabStop = false;
			// 
			// rbUsePicker
			// 
			this.rbUsePicker.EditValue = true;
			this.rbUsePicker.Location = new System.Drawing.Point(24, 96);
			this.rbUsePicker.Name = "rbUsePicker";
			// 
			// rbUsePicker.Properties
			// 
			this.rbUsePicker.Properties.Caption = "At the location I choose with the target picker";
			this.rbUsePicker.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.R1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard) 
				| DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined)));
			this.rbUsePicker.Properties.RadioGroupIndex = 1;
			this.rbUsePicker.Size = new System.Drawing.Size(336, 18);
			this.rbUsePicker.TabIndex = 3;
			// 
			// cbSetterVisibility
			// 
			this.cbSetterVisibility.EditValue = "Use property\'s visibility";
			this.cbSetterVisibility.Location = new System.Drawing.Point(96, 200);
			this.cbSetterVisibility.Name = "cbSetterVisibility";
			// 
			// cbSetterVisibility.Properties
			// 
			this.cbSetterVisibility.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																														new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbSetterVisibility.Properties.Items.AddRange(new object[] {
																			   "(none)",
																			   "Private",
																			   "Public",
																			   "Internal / Friend",
																			   "Protected",
																			   "Protected internal / Friend",
																			   "Use property\'s visibility"});
			this.cbSetterVisibility.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbSetterVisibility.Size = new System.Drawing.Size(168, 20);
			this.cbSetterVisibility.TabIndex = 13;
	
			// 
			// lblVisibility
			// 
			this.lblVisibility.AutoSize = true;
			this.lblVisibility.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.lblVisibility.Location = new System.Drawing.Point(8, 200);
			this.lblVisibility.Name = "lblVisibility";
			this.lblVisibility.Size = new System.Drawing.Size(51, 16);
			this.lblVisibility.TabIndex = 25;
			this.lblVisibility.Text = "Visibility:";
			// 
			// tbSetterPrefix
			// 
			this.tbSetterPrefix.EditValue = "Set";
			this.tbSetterPrefix.Location = new System.Drawing.Point(96, 176);
			this.tbSetterPrefix.Name = "tbSetterPrefix";
			this.tbSetterPrefix.Size = new System.Drawing.Size(168, 20);
			this.tbSetterPrefix.TabIndex = 11;

			// 
			// tbGetterPrefix
			// 
			this.tbGetterPrefix.EditValue = "Get";
			this.tbGetterPrefix.Location = new System.Drawing.Point(304, 176);
			this.tbGetterPrefix.Name = "tbGetterPrefix";
			this.tbGetterPrefix.Size = new System.Drawing.Size(192, 20);
			this.tbGetterPrefix.TabIndex = 12;
	
			// 
			// cbGetterVisibility
			// 
			this.cbGetterVisibility.EditValue = "Use property\'s visibility";
			this.cbGetterVisibility.Location = new System.Drawing.Point(304, 200);
			this.cbGetterVisibility.Name = "cbGetterVisibility";
			// 
			// cbGetterVisibility.Properties
			// 
			this.cbGetterVisibility.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																														new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbGetterVisibility.Properties.Items.AddRange(new object[] {
																			   "(none)",
																			   "Private",
																			   "Public",
																			   "Internal / Friend",
																			   "Protected",
																			   "Protected internal / Friend",
																			   "Use property\'s visibility"});
			this.cbGetterVisibility.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbGetterVisibility.Size = new System.Drawing.Size(192, 20);
			this.cbGetterVisibility.TabIndex = 14;
	
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.label4.Location = new System.Drawing.Point(8, 176);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(38, 16);
			this.label4.TabIndex = 31;
			this.label4.Text = "Prefix:";
		
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.label5.Location = new System.Drawing.Point(328, 160);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(83, 16);
			this.label5.TabIndex = 32;
			this.label5.Text = "Getter method:";
			// 
			// cbRemoveProperty
			// 
			this.cbRemoveProperty.EditValue = true;
			this.cbRemoveProperty.Location = new System.Drawing.Point(24, 128);
			this.cbRemoveProperty.Name = "cbRemoveProperty";
			this.cbRemoveProperty.Properties.Caption = "Remove source property";
			this.cbRemoveProperty.Size = new System.Drawing.Size(336, 18);
			this.cbRemoveProperty.TabIndex = 4;
			// 
			// rbBeforeSource
			// 
			this.rbBeforeSource.Location = new System.Drawing.Point(24, 32);
			this.rbBeforeSource.Name = "rbBeforeSource";
			// 
			// rbBeforeSource.Properties
			// 
			this.rbBeforeSource.Properties.Caption = "Before source property";
			this.rbBeforeSource.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.R1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard) 
				| DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined)));
			this.rbBeforeSource.Properties.RadioGroupIndex = 1;
			this.rbBeforeSource.Size = new System.Drawing.Size(336, 18);
			this.rbBeforeSource.TabIndex = 1;
			this.rbBeforeSource.TabStop = false;
			// 
			// OptPropertyToMethod
			// 
			this.Controls.Add(this.rbBeforeSource);
			this.Controls.Add(this.cbRemoveProperty);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cbGetterVisibility);
			this.Controls.Add(this.tbGetterPrefix);
			this.Controls.Add(this.tbSetterPrefix);
			this.Controls.Add(this.cbSetterVisibility);
			this.Controls.Add(this.lblVisibility);
			this.Controls.Add(this.rbUsePicker);
			this.Controls.Add(this.rbAfterSource);
			this.Controls.Add(this.lblPrefix);
			this.Controls.Add(this.lblInsertMethod);
			this.Name = "OptPropertyToMethod";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptPropertyToMethod_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptPropertyToMethod_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptPropertyToMethod_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.rbAfterSource.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbSetterVisibility.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbSetterPrefix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbGetterPrefix.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbGetterVisibility.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbRemoveProperty.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbBeforeSource.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Code
		private void TransferOptionsToUI(PropertyToMethodOptions options)
		{
			if (options == null)
				throw new ArgumentNullException("options");

			// The three checks are independent, so a MethodsPosition matching none of them leaves
			// the radio group unchanged; the buttons share RadioGroupIndex 1, so checking one
			// clears the others.
			if (options.MethodsPosition == MemberPosition.Beginning)
				rbBeforeSource.Checked = true;

			if (options.MethodsPosition == MemberPosition.End)
				rbAfterSource.Checked = true;

			if (options.MethodsPosition == MemberPosition.UserPick)
				rbUsePicker.Checked = true;

			cbRemoveProperty.Checked = options.RemoveSourceProperty;
			
			tbSetterPrefix.Text = options.SetterMethodPrefix;
			tbGetterPrefix.Text = options.GetterMethodPrefix;
			// The index is cast straight from the enum, so combo item order must follow
			// MethodVisibility's numeric values; value 1, for example, selects the "Private" item.
			cbSetterVisibility.SelectedIndex = (int)options.SetterMethodVisibility;
			cbGetterVisibility.SelectedIndex = (int)options.GetterMethodVisibility;
		}

		private PropertyToMethodOptions GetOptionsFromUI()
		{
			PropertyToMethodOptions options = new PropertyToMethodOptions();

			// If no button is checked, MethodsPosition keeps whatever a new
			// PropertyToMethodOptions starts with.
			if (rbBeforeSource.Checked)
				options.MethodsPosition = MemberPosition.Beginning;
			else if (rbAfterSource.Checked)
				options.MethodsPosition = MemberPosition.End;
			else if (rbUsePicker.Checked)
				options.MethodsPosition = MemberPosition.UserPick;

			if (cbRemoveProperty.Checked)
				options.RemoveSourceProperty = true;
			else
				options.RemoveSourceProperty = false;
			
			options.SetterMethodPrefix = tbSetterPrefix.Text;
			options.GetterMethodPrefix = tbGetterPrefix.Text;
			// A combo with no selection gives -1, which is cast and stored as is.
			options.SetterMethodVisibility = (MethodVisibility)cbSetterVisibility.SelectedIndex;
			options.GetterMethodVisibility= (MethodVisibility)cbGetterVisibility.SelectedIndex;

			return options;
		}

		private static PropertyToMethodOptions LoadOptions(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");

			return PropertyToMethodOptions.LoadFrom(storage);
		}

		/// <summary>
		/// The using block disposes the storage once loading finishes, even if LoadFrom throws.
		/// </summary>
		public static PropertyToMethodOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return LoadOptions(storage);
		}

		private void OptPropertyToMethod_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			PropertyToMethodOptions options = GetOptionsFromUI();
			// Writes to the storage the event supplies, not to the static Storage.
			options.Save(ea.Storage);
		}

		private void OptPropertyToMethod_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			PropertyToMethodOptions options = OptPropertyToMethod.LoadOptions(ea.Storage);
			TransferOptionsToUI(options);
		}

		private void OptPropertyToMethod_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Only resets the controls; nothing is saved until CommitChanges runs.
			TransferOptionsToUI(PropertyToMethodOptions.Default);
		}
		#endregion
	}
}
