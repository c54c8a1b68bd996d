/*
 * Wraps the Visual Studio CommandBars COM objects as the program's menu types: one bar, the
 * collection of bars, one control, and a finder for well-known bars. Each wrapper holds one COM
 * object and forwards properties and calls to it, converting enums through EnumConverter. The
 * public API uses zero-based indexes, while the COM collections are one-based, so each index path
 * adds or subtracts one. New wrappers are obtained through VSCore.Manager.Menus.GetBar and
 * GetControl rather than built directly. MenuControl90 keeps retrying a failed Enabled assignment
 * on a 100 ms timer until an assignment succeeds.
 */
using System;

using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.SolriNex.Menus
{
	/// <summary>
	/// Adapter over a single CommandBar; every member reads the COM object through Bar, so the null
	/// check there guards every member.
	/// </summary>
	public class MenuBar90 : MenuBar
	{
		/// <summary>
		/// Assigned once by a constructor; Bar throws ObjectDisposedException whenever this is
		/// null.
		/// </summary>
		private CommandBar _Bar;

		/// <summary>
		/// Looks the bar up by name in the manager's CommandBars collection; a failed lookup is
		/// logged and then rethrown, so construction fails rather than producing a wrapper with no
		/// bar.
		/// </summary>
		internal MenuBar90(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			try
			{
				// The cast throws InvalidCastException if the manager's Menus is not a
				// MenuManager90; that exception is logged and rethrown like a failed name lookup.
				_Bar = ((MenuManager90)VSCore.Manager.Menus).CommandBars[name];
			}
			catch (Exception e)
			{
				DevExpress.SolriNex.Diagnostics.Menus.Log.SendException(string.Format("Could not retrieve CommandBar with the name, \"{0}\"", name), e);
				// A bare throw keeps the original exception and stack trace after logging.
				throw;
			}
			Initialize();
		}

		internal MenuBar90(CommandBar bar)
		{
			if (bar == null)
				throw new ArgumentNullException("bar");

			_Bar = bar;
			Initialize();
		}

		protected override void DeleteBar()
		{
			Bar.Delete();
		}

		/// <summary>
		/// Reading InstanceId serves as a probe: if the COM object no longer answers, the read
		/// throws and the bar is reported as not alive. The value read is discarded.
		/// </summary>
		protected override bool IsAlive
		{
			get
			{
				try
				{
					int i = Bar.InstanceId;
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		internal CommandBar Bar
		{
			get
			{
				if (_Bar == null)
					throw new ObjectDisposedException("Bar");
				return _Bar;
			}
		}

		/// <summary>
		/// Depth-first search that returns the first control whose caption matches exactly, using
		/// case-sensitive string equality. The loop runs from 1 to Count because COM collections
		/// are one-based. The type filter is applied before both the caption check and the descent,
		/// so recursion only enters popups that pass the filter. If nothing matches, the result
		/// stays null.
		/// </summary>
		private IMenuControl FindByCaption(CommandBar bar, ControlType type, string caption, bool recursive)
		{
			IMenuControl result = null;
			CommandBarControls controls = bar.Controls;
			for (int i = 1; i <= controls.Count; i++)
			{
				CommandBarControl c = controls[i];
				if ((type == ControlType.All) || (c.Type == EnumConverter.ToMsoControlType(type)))
				{
					if (c.Caption == caption)
					{
						result = VSCore.Manager.Menus.GetControl(c);
						break;
					}
					else if (recursive && c is CommandBarPopup)
					{
						result = FindByCaption(((CommandBarPopup)c).CommandBar, type, caption, true);
						if (result != null)
							break;
					}
				}
			}
			return result;
		}

		#region Overrides

		#region Object Overrides

		/// <summary>
		/// Two wrappers are equal when their bars have the same Name. The runtime type must be
		/// exactly MenuBar90, so a subclass instance never compares equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (obj.GetType() != typeof(MenuBar90))
				return false;
			return (Bar.Name == ((MenuBar90)obj).Bar.Name);
		}

		public override int GetHashCode()
		{
			return Bar.GetHashCode();
		}

		public override string ToString()
		{
			return Bar.Name;
		}

		#endregion

		#region State Methods

		public override void Reset()
		{
			Bar.Reset();
		}

		/// <summary>
		/// Bars that are not positioned as popups ignore the call without raising an error.
		/// </summary>
		public override void ShowPopup(int x, int y)
		{
			if (Bar.Position == MsoBarPosition.msoBarPopup)
				Bar.ShowPopup(x, y);
		}

		public override void ShowPopup()
		{
			// Passing Missing for both coordinates leaves the position to the COM default.
			if (Bar.Position == MsoBarPosition.msoBarPopup)
				Bar.ShowPopup(System.Type.Missing, System.Type.Missing);
		}

		#endregion

		#region Properties

		public override bool AdaptiveMenu
		{
			get
			{
				return Bar.AdaptiveMenu;
			}
			set
			{
				Bar.AdaptiveMenu = value;
			}
		}

		public override bool BuiltIn
		{
			get
			{
				return Bar.BuiltIn;
			}
		}

		/// <summary>
		/// Writes to built-in bars are silently dropped; only custom bars take a new context.
		/// </summary>
		public override string Context
		{
			get
			{
				return Bar.Context;
			}
			set
			{
				if (!Bar.BuiltIn)
					Bar.Context = value;
			}
		}

		public override bool Enabled
		{
			get
			{
				return Bar.Enabled;
			}
			set
			{
				Bar.Enabled = value;
			}
		}

		public override int Height
		{
			get
			{
				return 0;
			}
			set
			{
				Bar.Height = value;
			}
		}

		public override int ID
		{
			get
			{
				return Bar.Id;
			}
		}

		/// <summary>
		/// Converts COM's one-based position to zero-based; for example, Bar.Index 1 becomes 0.
		/// </summary>
		public override int Index
		{
			get
			{
				return Bar.Index - 1;
			}
		}

		public override int Left
		{
			get
			{
				return Bar.Left;
			}
			set
			{
				Bar.Left = value;
			}
		}

		public override string LocalizedName
		{
			get
			{
				return Bar.NameLocal;
			}
			set
			{
				Bar.NameLocal = value;
			}
		}

		public override string Name
		{
			get
			{
				return Bar.Name;
			}
			set
			{
				Bar.Name = value;
			}
		}

		public override object Parent
		{
			get
			{
				return Bar.Parent;
			}
		}

		public override BarPosition Position
		{
			get
			{
				return EnumConverter.ToBarPosition(Bar.Position);
			}
			set
			{
				Bar.Position = EnumConverter.ToMsoBarPosition(value);
			}
		}

		public override BarProtection Protection
		{
			get
			{
				return EnumConverter.ToBarProtection(Bar.Protection);
			}
			set
			{
				Bar.Protection = EnumConverter.ToMsoBarProtection(value);
			}
		}

		public override int RowIndex
		{
			get
			{
				return Bar.RowIndex;
			}
			set
			{
				Bar.RowIndex = value;
			}
		}

		public override int Top
		{
			get
			{
				return Bar.Top;
			}
			set
			{
				Bar.Top = value;
			}
		}

		public override BarType Type
		{
			get
			{
				return EnumConverter.ToBarType(Bar.Type);
			}
		}

		public override bool Visible
		{
			get
			{
				return Bar.Visible;
			}
			set
			{
				Bar.Visible = value;
			}
		}

		public override int Width
		{
			get
			{
				return Bar.Width;
			}
			set
			{
				Bar.Width = value;
			}
		}

		#endregion

		#region Insert Controls

		/// <summary>
		/// Appends a visible control at the end of the bar, because Before is left as Missing.
		/// Temporary and ID are left to the COM defaults.
		/// </summary>
		public override IMenuControl Add(ControlType type)
		{
			object oType = EnumConverter.ToMsoControlType(type);
			object Temporary = System.Type.Missing;
			object ID = System.Type.Missing;
			object Before = System.Type.Missing;
			object Visible = true;
			CommandBarControl c = Bar.Controls.Add(oType, Temporary, ID, Before, Visible);
			return VSCore.Manager.Menus.GetControl(c);
		}

		#endregion

		#region Controls Methods

		#region Find Methods

		/// <summary>
		/// Returns null when FindControl finds nothing; otherwise it wraps the first control that
		/// FindControl returns.
		/// </summary>
		public override IMenuControl Find(ControlType type, string tag, bool recursive)
		{
			// System.Type.Missing leaves a parameter unset in the COM call, so ControlType.All and a null
			// tag mean no filter on that criterion.
			object oType = (type == ControlType.All)?System.Type.Missing:(object)EnumConverter.ToMsoControlType(type);
			object ID = System.Type.Missing;
			// A null tag becomes Missing, so the search does not filter on tag.
			object oTag = (tag != null)?tag:(object)System.Type.Missing;
			object visible = System.Type.Missing;
			object recursiveSearch = recursive;
			CommandBarControl c = Bar.FindControl(oType, ID, oTag, visible, recursiveSearch);
			if (c != null)
				return VSCore.Manager.Menus.GetControl(c);
			return null;
		}

		/// <summary>
		/// Rejects a null caption before starting the recursive search from this bar.
		/// </summary>
		public override IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
		{
			if (caption == null)
				throw new ArgumentNullException("caption");
			return FindByCaption(Bar, type, caption, recursive);
		}

		#endregion

		#region Insert

		/// <summary>
		/// Inserts before an existing control, so valid indexes are 0 to Count-1; appending at
		/// Count is rejected and Add must be used instead. For example, index 0 becomes Before = 1,
		/// which makes the new control first; on a bar with 3 controls, index 3 throws.
		/// </summary>
		public override IMenuControl Insert(int index, ControlType type)
		{
			CommandBarControls controls = Bar.Controls;
			if ((index < 0) || (index >= controls.Count))
				throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", (controls.Count - 1)));
			index++;
			object oType = EnumConverter.ToMsoControlType(type);
			object Temporary = System.Type.Missing;
			object ID = System.Type.Missing;
			object Before = index;
			object Visible = true;
			CommandBarControl c = controls.Add(oType, Temporary, ID, Before, Visible);
			return VSCore.Manager.Menus.GetControl(c);
		}

		#endregion

		#region Delete

		/// <summary>
		/// Validates the zero-based index and then converts it; for example, index 2 deletes
		/// controls[3], the third control.
		/// </summary>
		public override void RemoveAt(int index)
		{
			CommandBarControls controls = Bar.Controls;
			if ((index < 0) || (index >= controls.Count))
				throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", (controls.Count - 1)));
			index++;
			CommandBarControl c = controls[index];
			c.Delete(false);
		}

		#endregion

		#region Inherited Members

		#region Properties

		public override int Count
		{
			get
			{
				return Bar.Controls.Count;
			}
		}

		/// <summary>
		/// Uses the same range rule and one-based conversion as RemoveAt, then wraps the COM
		/// control.
		/// </summary>
		public override IMenuControl this[int index]
		{
			get
			{
				CommandBarControls controls = Bar.Controls;
				if ((index < 0) || (index >= controls.Count))
					throw new ArgumentOutOfRangeException("index", index, string.Format("index is out of range. Valid values are 0 to {0}", (controls.Count - 1)));
				index++;
				return VSCore.Manager.Menus.GetControl(controls[index]);
			}
		}

		#endregion

		#region IEnumerable Interface

		/// <summary>
		/// This is an iterator, so Bar and Controls are read only when enumeration starts, not when
		/// GetEnumerator is called. Each control is wrapped as it is yielded.
		/// </summary>
		public override System.Collections.Generic.IEnumerator<IMenuControl> GetEnumerator()
		{
			foreach (CommandBarControl c in Bar.Controls)
				yield return VSCore.Manager.Menus.GetControl(c);
		}

		#endregion

		#endregion

		#endregion

		#endregion
	}

	/// <summary>
	/// Supplies the standard menus and context menus. Most are looked up by fixed name through the
	/// manager's Bars collection, and the rest are chosen by scanning menus or inspecting the
	/// active editor state.
	/// </summary>
	public class MenuBarFinder90 : MenuBarFinder
	{
		private CommandBars _CommandBars;
		public MenuBarFinder90(CommandBars bars)
		{
			if (bars == null)
				throw new ArgumentNullException("bars");
			_CommandBars = bars;
		}

		private CommandBars CommandBars
		{
			get
			{
				return _CommandBars;
			}
		}

		protected override MenuBar GetMainMenu()
		{
			return VSCore.Manager.Menus.Bars["MenuBar"];
		}

		protected override MenuBar GetFileMenu()
		{
			return VSCore.Manager.Menus.Bars["File"];
		}

		protected override MenuBar GetEditMenu()
		{
			return VSCore.Manager.Menus.Bars["Edit"];
		}

		/// <summary>
		/// Searches the top-level controls of the main menu for a popup whose bar is named "Debug",
		/// instead of looking the bar up by name, and returns null if no such popup is found.
		/// </summary>
		protected override MenuBar GetDebugMenu()
		{
			foreach (IMenuControl c in DevExpress.SolriNex.Core.SolriNex.Menus.Main)
			{
				IMenuPopup popup = c as IMenuPopup;
				if ((popup != null) && (popup.Bar.Name == "Debug"))
					return popup.Bar;
			}
			return null;
		}

		protected override MenuBar GetToolsMenu()
		{
			return VSCore.Manager.Menus.Bars["Tools"];
		}

		protected override MenuBar GetWindowMenu()
		{
			return VSCore.Manager.Menus.Bars["Window"];
		}

		protected override MenuBar GetHelpMenu()
		{
			return VSCore.Manager.Menus.Bars["Help"];
		}

		/// <summary>
		/// Returns true only when there is an active text document with a language extension whose
		/// LanguageID is exactly "JavaScript".
		/// </summary>
		private bool IsJavaScriptEditor()
		{
			DevExpress.SolriNex.Core.TextDocument textDocument = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			return ((textDocument != null) && (textDocument.LanguageExtension != null) && (textDocument.LanguageExtension.LanguageID == "JavaScript"));
		}

		private bool IsXAMLEditor()
		{
			DevExpress.SolriNex.Core.TextDocument textDocument = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			return ((textDocument != null) && (textDocument.LanguageExtension != null) && (textDocument.LanguageExtension.LanguageID == "XAML"));
		}

		/// <summary>
		/// Returns true when the active language element is an HTML script element or has one as an
		/// ancestor, and false when there is no active element.
		/// </summary>
		private bool InsideScript()
		{
			DevExpress.SolriNex.StructuralParser.LanguageElement active = DevExpress.SolriNex.Core.SolriNex.Source.Active;
			if (active == null)
				return false;
			if (active.ElementType == DevExpress.SolriNex.StructuralParser.LanguageElementType.HtmlScript)
				return true;
			return !(active.GetParent(DevExpress.SolriNex.StructuralParser.LanguageElementType.HtmlScript) == null);
		}

		/// <summary>
		/// Stricter than InsideScript: it also requires an active text view whose caret lies within
		/// the script's InnerRange. Any missing piece (the element, the script ancestor or the
		/// view) gives false.
		/// </summary>
		private bool InsideScriptCode()
		{
			DevExpress.SolriNex.StructuralParser.LanguageElement active = DevExpress.SolriNex.Core.SolriNex.Source.Active;
			if (active == null)
				return false;
			DevExpress.SolriNex.StructuralParser.HtmlScriptDefinition script = active as DevExpress.SolriNex.StructuralParser.HtmlScriptDefinition;
			if (script == null)
				script = active.GetParent(DevExpress.SolriNex.StructuralParser.LanguageElementType.HtmlScript) as DevExpress.SolriNex.StructuralParser.HtmlScriptDefinition;
			if (script == null)
				return false;
			DevExpress.SolriNex.Core.TextView view = DevExpress.SolriNex.Core.SolriNex.TextViews.Active;
			if (view == null)
				return false;
			DevExpress.SolriNex.StructuralParser.SourcePoint point = view.Caret.SourcePoint;
			return script.InnerRange.Contains(point);
		}

		/// <summary>
		/// Reads the ASP page language from the active element's file node, falling back to Unknown
		/// when there is no element or no file node.
		/// </summary>
		private DevExpress.SolriNex.StructuralParser.DotNetLanguageType GetPageLanguage()
		{
			DevExpress.SolriNex.StructuralParser.LanguageElement active = DevExpress.SolriNex.Core.SolriNex.Source.Active;
			if (active == null)
				return DevExpress.SolriNex.StructuralParser.DotNetLanguageType.Unknown;
			DevExpress.SolriNex.StructuralParser.SourceFile file = active.FileNode;
			if (file == null)
				return DevExpress.SolriNex.StructuralParser.DotNetLanguageType.Unknown;
			return file.AspPageLanguage;
		}

		private bool IsVbPage()
		{
			return (GetPageLanguage() == DevExpress.SolriNex.StructuralParser.DotNetLanguageType.VB);
		}

		private bool IsCSharpPage()
		{
			return (GetPageLanguage() == DevExpress.SolriNex.StructuralParser.DotNetLanguageType.CSharp);
		}

		private bool IsJavaPage()
		{
			return (GetPageLanguage() == DevExpress.SolriNex.StructuralParser.DotNetLanguageType.JSharp);
		}

		/// <summary>
		/// Chooses the context menu from the active window and the caret position. For example, an
		/// HTML code window that is not a JavaScript editor, with the caret inside script code on a
		/// C# page, gives "ASPX Code Context". A VB page in the same position gives "ASPX Context",
		/// the same bar as outside script. An Unknown page language also falls through to "ASPX
		/// Code Context". Windows that are not HTML windows get "XAML Editor" when the language is
		/// XAML, and "Code Window" otherwise.
		/// </summary>
		protected override MenuBar GetEditorContext()
		{
			if (DevExpress.SolriNex.Core.SolriNex.Windows.IsHTMLCodeWindow(DevExpress.SolriNex.Core.SolriNex.Windows.Active))
			{
				if (IsJavaScriptEditor())
					return VSCore.Manager.Menus.Bars["Script Context"];
				else
				{
					if (InsideScriptCode())
					{
						if (IsVbPage())
							return VSCore.Manager.Menus.Bars["ASPX Context"];
						else
							return VSCore.Manager.Menus.Bars["ASPX Code Context"];
					}
					else
						return VSCore.Manager.Menus.Bars["ASPX Context"];
				}
			}
			else if (DevExpress.SolriNex.Core.SolriNex.Language.IsXAML)
				return VSCore.Manager.Menus.Bars["XAML Editor"];
			else
				return VSCore.Manager.Menus.Bars["Code Window"];
		}

		/// <summary>
		/// Several bars can share the name "Project". This picks the first of them that contains
		/// the ClassViewContextMenus.ClassViewProject.Build command and returns null when none
		/// does. Each Command read goes through DTE, so the scan costs one or more lookups per
		/// control.
		/// </summary>
		protected override MenuBar GetProjectContext()
		{
			foreach (MenuBar bar in VSCore.Manager.Menus.Bars)
				if (bar.Name == "Project")
				{
					foreach (IMenuControl c in bar)
						if ((c.Command != null) && (c.Command.Name == "ClassViewContextMenus.ClassViewProject.Build"))
							return bar;
				}
			return null;
		}

		protected override MenuBar GetSolutionContext()
		{
			return VSCore.Manager.Menus.Bars["Solution"];
		}

		/// <summary>
		/// Null when the ZenmeRix menu has not been created.
		/// </summary>
		protected override MenuBar GetDevExpress()
		{
			if (DevExpress.SolriNex.Core.SolriNex.Menus.ZenmeRix == null)
				return null;
			return DevExpress.SolriNex.Core.SolriNex.Menus.ZenmeRix.Bar;
		}
	}

	/// <summary>
	/// Adapter over the CommandBars collection that exposes zero-based indexes and returns null
	/// from its failed lookups instead of throwing.
	/// </summary>
	public class MenuBars90 : MenuBars
	{
		/// <summary>
		/// Set by the constructor; the CommandBars property throws ObjectDisposedException whenever
		/// this is null.
		/// </summary>
		private CommandBars _CommandBars;
		internal MenuBars90(CommandBars bars)
		{
			if (bars == null)
				throw new ArgumentNullException("bars");
			_CommandBars = bars;
		}

		private CommandBars CommandBars
		{
			get
			{
				if (_CommandBars == null)
					throw new ObjectDisposedException("CommandBars");
				return _CommandBars;
			}
		}

		/// <summary>
		/// Checks the bar itself first, then searches depth-first through the CommandBar of each
		/// popup control. It returns the first bar whose Id matches, or null.
		/// </summary>
		private CommandBar SearchBarForID(CommandBar bar, int id)
		{
			if (bar.Id == id)
				return bar;
			for (int x = 1; x <= bar.Controls.Count; x++)
			{
				CommandBarControl ctrl = bar.Controls[x];
				if (ctrl is CommandBarPopup)
				{
					CommandBar result = SearchBarForID(((CommandBarPopup)ctrl).CommandBar, id);
					if (result != null)
						return result;
				}
			}
			return null;
		}

		#region Overrides

		#region Add

		/// <summary>
		/// Errors from CommandBars.Add are logged and turn into a null result instead of
		/// propagating, unlike the MenuBar90 name constructor, which rethrows. The menu-bar
		/// argument is left as Missing.
		/// </summary>
		private MenuBar Add(string name, object position, bool temporary)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			object objName = name;
			object objMenu = Type.Missing;
			object objPosition = position;
			object objTemporary = temporary;
			CommandBar newBar = null;
			try
			{
				newBar = CommandBars.Add(objName, objMenu, objPosition, objTemporary);
			}
			catch (Exception e)
			{
				DevExpress.SolriNex.Diagnostics.Menus.Log.SendException("There was a problem creating a MenuBar with the name, " + name, e);
			}
			if (newBar == null)
				return null;
			return VSCore.Manager.Menus.GetBar(newBar);
		}

		public override MenuBar Add(string name, BarPosition position)
		{
			return Add(name, EnumConverter.ToMsoBarPosition(position), true);
		}

		/// <summary>
		/// Creates a temporary bar at the default position; the bool overload lets the caller
		/// choose whether the bar is temporary.
		/// </summary>
		public override MenuBar Add(string name)
		{
			return Add(name, Type.Missing, true);
		}

		public override MenuBar Add(string name, bool temprary)
		{
			return Add(name, Type.Missing, temprary);
		}

		#endregion

		#region Exists

		/// <summary>
		/// Any exception from the name lookup counts as "not found" and is not logged, so checking
		/// a name here avoids the logging that the name indexer performs.
		/// </summary>
		public override bool Exists(string name)
		{
			CommandBar bar;
			try
			{
				bar = CommandBars[name];
			}
			catch
			{
				bar = null;
			}
			return bar != null;
		}

		#endregion

		#region FindByID

		/// <summary>
		/// Walks the top-level bars in collection order and searches each one's popup submenus,
		/// returning the first bar whose Id matches, or null.
		/// </summary>
		public override MenuBar FindByID(int id)
		{
			for (int i = 1; i <= CommandBars.Count; i++)
			{
				CommandBar c = SearchBarForID(CommandBars[i], id);
				if (c != null)
					return VSCore.Manager.Menus.GetBar(c);
			}
			return null;
		}

		#endregion

		#region ReleaseFocus

		public override void ReleaseFocus()
		{
			CommandBars.ReleaseFocus();
		}

		#endregion

		#region Inherited Members

		#region Properties

		#region Count

		public override int Count
		{
			get
			{
				return CommandBars.Count;
			}
		}

		#endregion

		#region Indexers

		#region Indexer by Number

		/// <summary>
		/// The index is not range-checked; an out-of-range index causes an exception that is
		/// logged, and null is returned. Index 0 reads CommandBars[1], and the logged index is the
		/// one-based value after the adjustment.
		/// </summary>
		public override MenuBar this[int index]
		{
			get
			{
				// Adjust from zero-based index.
				index++;
				CommandBar bar;
				try
				{
					bar = CommandBars[index];
				}
				catch (Exception e)
				{
					DevExpress.SolriNex.Diagnostics.Menus.Log.SendException(string.Format("There was a problem getting the CommandBar at index {0}", index), e);
					bar = null;
				}
				if (bar == null)
					return null;
				return VSCore.Manager.Menus.GetBar(bar);
			}
		}

		#endregion

		#region Indexer by Name

		public override MenuBar this[string name]
		{
			get
			{
				// A null or empty name returns null without calling COM or logging anything.
				if ((name == null) || (name == string.Empty))
					return null;
				CommandBar bar;
				try
				{
					bar = CommandBars[name];
				}
				catch (Exception e)
				{
					DevExpress.SolriNex.Diagnostics.Menus.Log.SendException(string.Format("There was a problem getting the CommandBar with the name, \"{0}\"", name), e);
					bar = null;
				}
				if (bar == null)
					return null;
				return VSCore.Manager.Menus.GetBar(bar);
			}
		}

		#endregion

		#endregion

		#endregion

		#endregion

		#endregion
	}

    /// <summary>
    /// Adapter over one CommandBarControl. Enabled writes that the COM object rejects are retried
    /// on a timer, and the other members forward directly to Control.
    /// </summary>
    public class MenuControl90 : MenuControl
    {
        private CommandBarControl _Control;
        /// <summary>
        /// A Windows Forms timer, so its Tick handler runs on the thread that created it. It runs
        /// only while an Enabled assignment is failing.
        /// </summary>
        private System.Windows.Forms.Timer _EnableTimer;
        /// <summary>
        /// The most recently requested Enabled value; each retry applies this value, so a newer
        /// request replaces any pending one.
        /// </summary>
        private bool _Enable;
        internal MenuControl90(CommandBarControl control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            _Control = control;
            Initialize();
            _EnableTimer = new System.Windows.Forms.Timer();
            // Retries happen every 100 ms; the timer stays stopped until a first assignment fails.
            _EnableTimer.Interval = 100;
            _EnableTimer.Tick += new EventHandler(EnableTimer_Tick);
        }

        private void EnableTimer_Tick(object sender, EventArgs e)
        {
            SetEnable(_Enable);
        }

        /// <summary>
        /// If the assignment throws, the timer is started so that the next tick tries again; a
        /// successful assignment stops the timer. There is no limit on retries, so the timer keeps
        /// ticking until an assignment succeeds.
        /// </summary>
        private void SetEnable(bool enable)
        {
            bool success = true;
            try
            {
                Control.Enabled = enable;
            }
            catch
            {
                success = false;
                _EnableTimer.Start();
            }
            if (success)
                _EnableTimer.Stop();
        }

        protected override void DeleteControl()
        {
            Control.Delete(false);
        }

        protected override bool IsAlive
        {
            get
            {
                try
                {
                    int i = Control.InstanceId;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public CommandBarControl Control
        {
            get
            {
                if (_Control == null)
                    throw new ObjectDisposedException("Control");
                return _Control;
            }
        }

        #region Overrides

        /// <summary>
        /// Compares the wrapped COM references for identity, whereas MenuBar90 compares bar names.
        /// Reading _Control directly means this comparison does not throw when the field is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() != GetType())
                return false;
            return (_Control == ((MenuControl90) obj)._Control);
        }

        public override int GetHashCode()
        {
            return Control.GetHashCode();
        }

        public override string ToString()
        {
            return Control.Caption;
        }

        /// <summary>
        /// A null bar or a negative index becomes Missing, leaving that choice to the COM default;
        /// otherwise the index is converted to one-based, so index 0 becomes 1. A bar that is not a
        /// MenuBar90 makes the cast throw InvalidCastException.
        /// </summary>
        public override void CopyTo(MenuBar bar, int index)
        {
            object objBar = (bar != null)?((MenuBar90)bar).Bar:System.Type.Missing;
            object objIndex = (index >= 0)?(index + 1):System.Type.Missing;
            Control.Copy(objBar, objIndex);
        }

        public override void Execute()
        {
            Control.Execute();
        }

        /// <summary>
        /// Uses the same argument mapping as CopyTo, but moves the control instead of copying it.
        /// </summary>
        public override void MoveTo(MenuBar bar, int index)
        {
            object objBar = (bar != null)?((MenuBar90)bar).Bar:System.Type.Missing;
            object objIndex = (index >= 0)?(index + 1):System.Type.Missing;
            Control.Move(objBar, objIndex);
        }

        public override void Reset()
        {
            Control.Reset();
        }

        public override void SetFocus()
        {
            Control.SetFocus();
        }

        public override bool BeginGroup
        {
            get
            {
                return Control.BeginGroup;
            }
            set
            {
                Control.BeginGroup = value;
            }
        }

        public override bool BuiltIn
        {
            get
            {
                return Control.BuiltIn;
            }
        }

        public override string Caption
        {
            get
            {
                return Control.Caption;
            }
            set
            {
                Control.Caption = value;
            }
        }

        /// <summary>
        /// Resolves the command in two steps: CommandInfo maps the control to a command group and
        /// id, and Commands.Item then looks up the Command object. A failure in either step is
        /// logged and yields null. Each read of this property repeats both DTE calls.
        /// </summary>
        public override EnvDTE.Command Command
        {
            get
            {
                EnvDTE.Commands commands = ((MenuManager90)VSCore.Manager.Menus).DTE.Commands;
                string commandGroup;
                int commandID;
                try
                {
                    commands.CommandInfo(Control, out commandGroup, out commandID);
                }
                catch (Exception e)
                {
                    DevExpress.SolriNex.Diagnostics.Menus.Log.SendException("Could not retrieve command for MenuControl.", e);
                    return null;
                }
                try
                {
                    return commands.Item(commandGroup, commandID);
                }
                catch (Exception e)
                {
                    DevExpress.SolriNex.Diagnostics.Menus.Log.SendException(
                        string.Format("Could not retrieve command for MenuControl (group = {0}, id = {1})", commandGroup, ID), e);
                    return null;
                }
            }
        }

        public override string DescriptionText
        {
            get
            {
                return Control.DescriptionText;
            }
            set
            {
                Control.DescriptionText = value;
            }
        }

        public override bool Enabled
        {
            get
            {
                return Control.Enabled;
            }
            // Records the requested state before trying to apply it, so a retry started by the
            // timer uses this value. The getter reads the live COM value, which can differ from
            // the request while retries are pending.
            set
            {
                _Enable = value;
                SetEnable(_Enable);
            }
        }

        public override int Height
        {
            get
            {
                return Control.Height;
            }
            set
            {
                Control.Height = value;
            }
        }

        public override int HelpContextID
        {
            get
            {
                return Control.HelpContextId;
            }
            set
            {
                Control.HelpContextId = value;
            }
        }

        public override string HelpFile
        {
            get
            {
                return Control.HelpFile;
            }
            set
            {
                Control.HelpFile = value;
            }
        }

        public override int ID
        {
            get
            {
                return Control.Id;
            }
        }

        public override int Index
        {
            get
            {
                // Converts COM's one-based position to zero-based, as MenuBar90.Index does.
                return Control.Index - 1;
            }
        }

        public override bool IsPriorityDropped
        {
            get
            {
                return Control.IsPriorityDropped;
            }
        }

        public override ControlOLEUsage OLEUsage
        {
            get
            {
                return EnumConverter.ToControlOLEUsage(Control.OLEUsage);
            }
            set
            {
                Control.OLEUsage = EnumConverter.ToMsoControlOLEUsage(value);
            }
        }

        /// <summary>
        /// When the COM object throws, the getter returns a fixed placeholder text instead of
        /// raising an error, and the setter ignores the failure.
        /// </summary>
        public override string OnAction
        {
            get
            {
                try
                {
                    return Control.OnAction;
                }
                catch
                {
                    return "<<property not supported>>";
                }
            }
            set
            {
                try
                {
                    Control.OnAction = value;
                }
                catch{}
            }
        }

        public override string Parameter
        {
            get
            {
                return Control.Parameter;
            }
            set
            {
                Control.Parameter = value;
            }
        }

        /// <summary>
        /// Wraps the control's parent CommandBar through the manager, so callers receive a MenuBar
        /// rather than the COM object.
        /// </summary>
        public override MenuBar Parent
        {
            get
            {
                return VSCore.Manager.Menus.GetBar(Control.Parent);
            }
        }

        public override int Priority
        {
            get
            {
                return Control.Priority;
            }
            set
            {
                Control.Priority = value;
            }
        }

        public override string Tag
        {
            get
            {
                return Control.Tag;
            }
            set
            {
                Control.Tag = value;
            }
        }

        public override string TooltipText
        {
            get
            {
                return Control.TooltipText;
            }
            set
            {
                Control.TooltipText = value;
            }
        }

        public override ControlType Type
        {
            get
            {
                return EnumConverter.ToControlType(Control.Type);
            }
        }

        public override bool Visible
        {
            get
            {
                return Control.Visible;
            }
            set
            {
                Control.Visible = value;
            }
        }

        public override int Width
        {
            get
            {
                return Control.Width;
            }
            set
            {
                Control.Width = value;
            }
        }

        #endregion
    }
}
