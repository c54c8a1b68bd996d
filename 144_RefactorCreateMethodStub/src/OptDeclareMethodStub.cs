/*
 * Builds the Create Method Stub options page in code and wires it to DeclareMethodStubOptions. The
 * combo box lists MemberPosition names. The stored position is shown by selecting its name and
 * read back by parsing the selected name. The three page events load, save or reset through the
 * two transfer helpers. Other code reads the same settings with LoadOptions, which opens and
 * disposes its own storage.
 */
using System;
using System.Windows.Forms;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;

namespace Refactor_CreateMethodStub
{
	/// <summary>
	/// Options page under Editor\Refactoring, in its plainest form: where new stubs go and whether
	/// smart paste offers them. PreparePage shows the stored options, CommitChanges saves them,
	/// and RestoreDefaults only resets the controls.
	/// </summary>
	public class OptDeclareMethodStub : OptionsPage
	{
		ComboBox cbMethodPosition;
		CheckBox chkEnableSmartPaste;

		public OptDeclareMethodStub()
		{
			Label label = new Label();
			label.Text = "Insert new methods:";
			label.AutoSize = true;
			label.Location = new System.Drawing.Point(8, 11);
			cbMethodPosition = new ComboBox();
			cbMethodPosition.DropDownStyle = ComboBoxStyle.DropDownList;
			// Items are the enum's names as strings. That is why TransferOptionsToUI selects by
			// ToString and GetOptionsFromUI uses Enum.Parse.
			cbMethodPosition.Items.AddRange(Enum.GetNames(typeof(MemberPosition)));
			cbMethodPosition.Location = new System.Drawing.Point(140, 8);
			cbMethodPosition.Width = 160;
			chkEnableSmartPaste = new CheckBox();
			chkEnableSmartPaste.Text = "Enable Create Method Stub Smart Paste.";
			chkEnableSmartPaste.AutoSize = true;
			chkEnableSmartPaste.Location = new System.Drawing.Point(8, 40);
			Controls.Add(label);
			Controls.Add(cbMethodPosition);
			Controls.Add(chkEnableSmartPaste);
			PreparePage += OptDeclareMethodStub_PreparePage;
			CommitChanges += OptDeclareMethodStub_CommitChanges;
			RestoreDefaults += OptDeclareMethodStub_RestoreDefaults;
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}

		public static string GetPageName()
		{
			return "Create Method Stub";
		}

		/// <summary>
		/// Opens a new storage for this page's category and name on every get. The caller owns it
		/// and should dispose it, as LoadOptions does.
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
			get { return GetPageName(); }
		}

		/// <summary>
		/// The storage is disposed once the options are read.
		/// </summary>
		public static DeclareMethodStubOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return DeclareMethodStubOptions.LoadFrom(storage);
		}

		void TransferOptionsToUI(DeclareMethodStubOptions options)
		{
			cbMethodPosition.SelectedItem = options.MethodPosition.ToString();
			chkEnableSmartPaste.Checked = options.EnableSmartPaste;
		}

		DeclareMethodStubOptions GetOptionsFromUI()
		{
			DeclareMethodStubOptions options = DeclareMethodStubOptions.Default;
			// With nothing selected, the position stays at Default's value. A selected item always
			// parses, because the list holds only MemberPosition names.
			if (cbMethodPosition.SelectedItem != null)
				options.MethodPosition = (MemberPosition)Enum.Parse(typeof(MemberPosition), (string)cbMethodPosition.SelectedItem);
			options.EnableSmartPaste = chkEnableSmartPaste.Checked;
			return options;
		}

		void OptDeclareMethodStub_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// Reads from the storage the page event supplies, not from the static Storage
			// property.
			TransferOptionsToUI(DeclareMethodStubOptions.LoadFrom(ea.Storage));
		}

		void OptDeclareMethodStub_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			GetOptionsFromUI().Save(ea.Storage);
		}

		/// <summary>
		/// The stored options stay as they were until CommitChanges saves the reset controls.
		/// </summary>
		void OptDeclareMethodStub_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferOptionsToUI(DeclareMethodStubOptions.Default);
		}
	}
}
