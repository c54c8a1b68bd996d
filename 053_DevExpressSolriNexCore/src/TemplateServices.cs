using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the templates (SolriNex.Templates): the template engine that a
	/// plug-in registers (SolriNex.Interfaces.RegisterTemplateEngine) does the work; with none
	/// registered nothing expands.
	/// </summary>
	public sealed class TemplateServices : Service
	{
		bool _CheckingAvailability;

		internal TemplateServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Templates"; }
		}

		static ITemplateEngine Engine
		{
			get { return SolriNex.Interfaces.TemplateEngine; }
		}

		public void ExpandTemplate(string name)
		{
			if (Engine != null)
				Engine.ExpandTemplate(name);
		}

		public void ExpandTemplate(string name, bool isSecondaryTrigger)
		{
			if (Engine != null)
				Engine.ExpandTemplate(name, isSecondaryTrigger);
		}

		public bool ExpandAtCursor(bool isSecondaryTrigger)
		{
			return Engine != null && Engine.ExpandAtCursor(isSecondaryTrigger);
		}

		public StringCollection GetPossibleTemplateNames(string text)
		{
			return Engine != null ? Engine.GetPossibleTemplateNames(text) : new StringCollection();
		}

		public void Reload()
		{
			if (Engine != null)
				Engine.Reload();
		}

		public void FilterTemplates(string language)
		{
			if (Engine != null)
				Engine.FilterTemplates(language);
		}

		/// <summary>
		/// The templates of the name; null without an engine.
		/// </summary>
		public TemplateList Find(string name, bool isSecondaryTrigger)
		{
			return Engine != null ? Engine.Find(name, isSecondaryTrigger) : null;
		}

		public string GetExpansion(TemplateData templateData, string templateName)
		{
			return Engine != null ? Engine.GetExpansion(templateData, templateName, false) : string.Empty;
		}

		public void GetTemplateAtCursor(bool isSecondaryTrigger, out Template template, out TemplateData item)
		{
			template = null;
			item = null;
			if (Engine != null)
				Engine.GetTemplateAtCursor(isSecondaryTrigger, out template, out item);
		}

		/// <summary>
		/// True while the availability of a template expansion is checked, not carried out.
		/// </summary>
		public bool CheckingAvailability
		{
			get { return _CheckingAvailability; }
			set { _CheckingAvailability = value; }
		}

		public bool ExpandingOnEmptyLine
		{
			get { return Engine != null && Engine.ExpandingOnEmptyLine; }
		}

		public bool PossibleTemplateAtCursor
		{
			get { return Engine != null && Engine.PossibleTemplateAtCursor; }
		}

		/// <summary>
		/// The text left of the caret that template names are matched against.
		/// </summary>
		public string LeftText
		{
			get { return Engine != null ? Engine.LeftText : string.Empty; }
		}

		public string RightText
		{
			get { return Engine != null ? Engine.RightText : string.Empty; }
		}

		public TemplateList Primary
		{
			get { return Engine != null ? Engine.Primary : null; }
		}

		/// <summary>
		/// Puts the new item in the place of the old one in the menu, and the field that held the old
		/// item now holds the new one.
		/// </summary>
		public void ExchangeMenus(Menu.MenuItemCollection items, ref MenuItem oldItem, MenuItem newItem)
		{
			int index = items.IndexOf(oldItem);
			items.Remove(oldItem);
			items.Add(index >= 0 ? index : items.Count, newItem);
			oldItem = newItem;
		}

		/// <summary>
		/// The "Insert Regex" submenu: the aliases picked last (a click on one goes to historyClick, the
		/// item's text naming the alias), then "Select..." for selectClick.
		/// </summary>
		public MenuItem RegExAliasMenu(EventHandler historyClick, EventHandler selectClick)
		{
			MenuItem menu = new MenuItem("Insert Regex");
			StringCollection names = SolriNex.History.RegExAliases.Names;
			foreach (string name in names)
				menu.MenuItems.Add(name, historyClick);
			if (names.Count > 0)
				menu.MenuItems.Add("-");
			menu.MenuItems.Add("Select...", selectClick);
			return menu;
		}

		/// <summary>
		/// Lets the user pick one of the language's aliases (the user aliases, then the system ones)
		/// in a dialog; null when the dialog is cancelled.
		/// </summary>
		public Alias SelectRegExAlias(string languageID)
		{
			using (Form form = new Form())
			{
				ListBox list = new ListBox();
				list.Dock = DockStyle.Fill;
				list.DisplayMember = "Name";
				foreach (Alias alias in SolriNex.RegEx.GetAliases(languageID))
					list.Items.Add(alias);
				foreach (Alias alias in SolriNex.RegEx.GetSystemAliases(languageID))
					list.Items.Add(alias);
				Button ok = new Button();
				ok.Text = "OK";
				ok.Dock = DockStyle.Bottom;
				ok.DialogResult = DialogResult.OK;
				form.Text = "Select Regular Expression Alias";
				form.ClientSize = new Size(240, 300);
				form.StartPosition = FormStartPosition.CenterParent;
				form.Controls.Add(list);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
				if (form.ShowDialog() != DialogResult.OK)
					return null;
				return list.SelectedItem as Alias;
			}
		}
	}
}
