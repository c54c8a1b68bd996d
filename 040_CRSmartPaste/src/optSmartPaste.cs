/*
 * Shows the paste rules of the active language in a list box that fills the page.
 * InitializeComponent wires only PreparePage, so the page displays rules and writes nothing back.
 * Each time the page is prepared, it builds a new SmartPasteLanguages for this page and refills
 * the list from it.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_SmartPaste
{
	/// <summary>
	/// The Intelligent Paste options page: the paste rules of the active language, as the
	/// page's storage keeps them (SmartPasteLanguages), listed by name.
	/// </summary>
	public class optSmartPaste : OptionsPage
	{
		private ListBox lstRules;
		private SmartPasteLanguages _Rules;

		public optSmartPaste()
		{
			InitializeComponent();
		}

		public static string GetCategory()
		{
			return @"Editor\Clipboard";
		}

		public static string GetPageName()
		{
			return "Intelligent Paste";
		}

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

		private void InitializeComponent()
		{
			this.lstRules = new ListBox();
			this.SuspendLayout();
			this.lstRules.Dock = DockStyle.Fill;
			this.lstRules.Name = "lstRules";
			this.Controls.Add(this.lstRules);
			this.Name = "optSmartPaste";
			this.PreparePage += new OptionsPage.PreparePageEventHandler(this.optSmartPaste_PreparePage);
			this.ResumeLayout(false);
		}

		private void optSmartPaste_PreparePage(object sender, OptionsPageStorageEventArgs e)
		{
			// Rebuilt on every prepare, and the list is cleared first, so opening the page again
			// does not add the rules twice.
			_Rules = new SmartPasteLanguages(this);
			lstRules.Items.Clear();
			// The items are the SmartPasteRegex objects themselves; the ListBox shows each one
			// through its ToString, since no DisplayMember is set.
			foreach (SmartPasteRegex rule in _Rules[SolriNex.Language.Active])
				lstRules.Items.Add(rule);
		}
	}
}
