/*
 * Shows the three smart selection settings as check boxes and moves them to and from the page's
 * storage through SelectionOptions. PreparePage loads a fresh SelectionOptions from the storage it
 * is handed and copies it into the boxes. CommitChanges builds a new SelectionOptions from the
 * boxes and saves it. RestoreDefaults copies the values of a newly constructed SelectionOptions
 * into the boxes and writes nothing until a commit. Other code reaches the same settings through
 * Storage or LoadOptions, which look the storage up by the category and page name this page
 * reports.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_SmartSelections
{
	/// <summary>
	/// The options page of the smart selections (Editor\Selections\Smart Selections): whether they
	/// are on, whether a selection takes in the white space around it, and whether a paste over
	/// a selected primitive replaces it.
	/// </summary>
	[UserLevel(UserLevel.NewUser)]
	public class OptSmartSelections : OptionsPage
	{
		readonly CheckBox chkEnabled = new CheckBox();
		readonly CheckBox chkIncludeWhiteSpace = new CheckBox();
		readonly CheckBox chkPasteReplacePrimitives = new CheckBox();

		public OptSmartSelections()
		{
			// The tops are 24 pixels apart and each box is 20 high, so the boxes sit in one column
			// with a 4-pixel gap between them.
			AddCheckBox(chkEnabled, "Enable smart selections", 8);
			AddCheckBox(chkIncludeWhiteSpace, "Include the white space around a selection", 32);
			AddCheckBox(chkPasteReplacePrimitives, "Paste replaces a selected primitive", 56);
			PreparePage += OptSmartSelections_PreparePage;
			CommitChanges += OptSmartSelections_CommitChanges;
			RestoreDefaults += OptSmartSelections_RestoreDefaults;
		}

		/// <summary>
		/// Every box gets the same left edge of 8 and a 320 by 20 size; only its top differs. The
		/// box is added to Controls here, so each box must be passed in only once.
		/// </summary>
		void AddCheckBox(CheckBox checkBox, string text, int top)
		{
			checkBox.Text = text;
			checkBox.SetBounds(8, top, 320, 20);
			Controls.Add(checkBox);
		}

		public static string GetCategory()
		{
			return @"Editor\Selections";
		}
		public static string GetPageName()
		{
			return "Smart Selections";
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
		/// It is found by the same category and page name the page reports, so code outside the
		/// page reads what a commit wrote.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public static SelectionOptions LoadOptions()
		{
			return SelectionOptions.Load(Storage);
		}

		void TransferToControls(SelectionOptions options)
		{
			chkEnabled.Checked = options.Enabled;
			chkIncludeWhiteSpace.Checked = options.IncludeWhiteSpace;
			chkPasteReplacePrimitives.Checked = options.PasteReplacePrimitives;
		}

		void OptSmartSelections_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			SelectionOptions options = new SelectionOptions();
			options.LoadFrom(ea.Storage);
			TransferToControls(options);
		}

		void OptSmartSelections_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			// Only the three values shown on the page are set; any other member of the object
			// keeps what its constructor gives it.
			SelectionOptions options = new SelectionOptions();
			options.Enabled = chkEnabled.Checked;
			options.IncludeWhiteSpace = chkIncludeWhiteSpace.Checked;
			options.PasteReplacePrimitives = chkPasteReplacePrimitives.Checked;
			options.SaveTo(ea.Storage);
		}

		void OptSmartSelections_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Only the boxes change here; the stored values stay as they were until the page is
			// committed.
			TransferToControls(new SelectionOptions());
		}
	}
}
