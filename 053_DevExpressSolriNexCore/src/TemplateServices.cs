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
		StructuralParser.IElement _ForEachElement;

		internal TemplateServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Templates"; }
		}

		/// <summary>
		/// The element the ForEach text command is expanding a template for; the string providers
		/// of its templates read it.
		/// </summary>
		public StructuralParser.IElement ForEachElement
		{
			get { return _ForEachElement; }
			set { _ForEachElement = value; }
		}

		bool _SuppressParsingForTemplateExpansion;
		/// <summary>
		/// True while a template expands: the incremental parser waits until it is done.
		/// </summary>
		public bool SuppressParsingForTemplateExpansion
		{
			get { return _SuppressParsingForTemplateExpansion; }
			set { _SuppressParsingForTemplateExpansion = value; }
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
		/// A submenu of the items picked last (a click on one goes to historyClick, the item's text
		/// naming it), then "Select..." for selectClick.
		/// </summary>
		static MenuItem HistoryMenu(string text, StringCollection names, EventHandler historyClick, EventHandler selectClick)
		{
			MenuItem menu = new MenuItem(text);
			foreach (string name in names)
				menu.MenuItems.Add(name, historyClick);
			if (names.Count > 0)
				menu.MenuItems.Add("-");
			menu.MenuItems.Add("Select...", selectClick);
			return menu;
		}

		/// <summary>
		/// The "Insert Regex" submenu over the aliases picked last.
		/// </summary>
		public MenuItem RegExAliasMenu(EventHandler historyClick, EventHandler selectClick)
		{
			return HistoryMenu("Insert Regex", SolriNex.History.RegExAliases.Names, historyClick, selectClick);
		}

		/// <summary>
		/// The "Insert Command" submenu over the text commands picked last.
		/// </summary>
		public MenuItem CommandMenu(EventHandler historyClick, EventHandler selectClick)
		{
			return HistoryMenu("Insert Command", SolriNex.History.TextCommands.Names, historyClick, selectClick);
		}

		/// <summary>
		/// The "Insert String Provider" submenu over the string providers picked last.
		/// </summary>
		public MenuItem StringProviderMenu(EventHandler historyClick, EventHandler selectClick)
		{
			return HistoryMenu("Insert String Provider", SolriNex.History.StringProviders.Names, historyClick, selectClick);
		}

		/// <summary>
		/// The registered text commands that are shown to the user, sorted by name.
		/// </summary>
		public TextCommand[] GetTextCommands()
		{
			System.Collections.Generic.List<TextCommand> commands = new System.Collections.Generic.List<TextCommand>();
			foreach (TextCommand command in SolriNex.TextCommands.GetAll(true))
				if (command.Visible)
					commands.Add(command);
			return commands.ToArray();
		}

		/// <summary>
		/// The text an editor inserts for a text command (the command, or its name).
		/// </summary>
		public string GetCommandEditorText(object commandSpec)
		{
			TextCommand command = commandSpec as TextCommand;
			return command != null ? SolriNex.TextCommands.Format(command) : SolriNex.TextCommands.Format(Convert.ToString(commandSpec));
		}

		/// <summary>
		/// Puts the text in place of the box's selection, at its caret.
		/// </summary>
		public void InsertSyntaxBoxText(DevExpress.ZenmeRix.Controls.Compona.Windows.Forms.SyntaxBoxControl box, string text)
		{
			if (box.Selection.IsValid)
				box.Selection.Delete();
			DevExpress.ZenmeRix.Controls.Compona.SourceCode.TextPoint position = box.Caret.Position;
			box.Document.InsertText(text, position.Column, position.Line);
		}

		/// <summary>
		/// Has the syntax mark the text commands that templates use.
		/// </summary>
		public void AddSyntaxExtensionsForCommands(SyntaxProviders.LanguageSyntaxExtension syntaxExtension)
		{
			foreach (TextCommand command in GetTextCommands())
				syntaxExtension.AddWord(command.CommandName);
		}

		/// <summary>
		/// Lets the user pick one of the language's aliases (the user aliases, then the system ones)
		/// in a dialog; null when the dialog is cancelled.
		/// </summary>
		public Alias SelectRegExAlias(string languageID)
		{
			System.Collections.ArrayList aliases = new System.Collections.ArrayList();
			aliases.AddRange(SolriNex.RegEx.GetAliases(languageID));
			aliases.AddRange(SolriNex.RegEx.GetSystemAliases(languageID));
			return SelectItem("Select Regular Expression Alias", "Name", aliases) as Alias;
		}

		/// <summary>
		/// Lets the user pick one of the registered text commands; null when the dialog is cancelled.
		/// </summary>
		public TextCommand SelectTextCommand()
		{
			return SelectItem("Select Text Command", "CommandName", SolriNex.TextCommands.GetAll(true)) as TextCommand;
		}

		/// <summary>
		/// Lets the user pick one of the registered string providers; null when the dialog is
		/// cancelled.
		/// </summary>
		public StringProviderBase SelectStringProvider(string languageID)
		{
			return SelectItem("Select String Provider", "ProviderName", SolriNex.PlugInExtensions["StringProvider"]) as StringProviderBase;
		}

		/// <summary>
		/// Lets the user pick one of the items (shown by the property named displayMember) in a
		/// dialog; null when the dialog is cancelled.
		/// </summary>
		static object SelectItem(string title, string displayMember, System.Collections.IEnumerable items)
		{
			using (Form form = new Form())
			{
				ListBox list = new ListBox();
				list.Dock = DockStyle.Fill;
				list.DisplayMember = displayMember;
				foreach (object item in items)
					list.Items.Add(item);
				Button ok = new Button();
				ok.Text = "OK";
				ok.Dock = DockStyle.Bottom;
				ok.DialogResult = DialogResult.OK;
				form.Text = title;
				form.ClientSize = new Size(240, 300);
				form.StartPosition = FormStartPosition.CenterParent;
				form.Controls.Add(list);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
				if (form.ShowDialog() != DialogResult.OK)
					return null;
				return list.SelectedItem;
			}
		}
	}
}
