// IDE stand-in (stubs/Ide): the IDE's command bars (menus, toolbars, context menus) and their controls, held in
// memory: the add-in adds bars, buttons, popups and combo boxes; a button's Execute raises its Click and runs the
// command it stands for, which is how the stand-in picks a menu item by its text. Throws NotSupportedException only
// in the members that no caller of this tree calls (accessibility, faces on the clipboard, reserved slots, string
// tables, help topics, showing a bar as a popup window).
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Microsoft.VisualStudio.CommandBars;
	using stdole;

	public class CommandBarsObject : CommandBars {
		static readonly string[] BuiltInBars = { "MenuBar", "File", "Edit", "View", "Tools", "Window", "Help", "Standard", "Text Editor", "Code Window", "Solution", "Project", "Item", "ASPX Context", "ASPX Code Context", "Script Context", "XAML Editor" };
		internal DteObject Dte;
		List<CommandBarObject> _Bars = new List<CommandBarObject>();
		int _NextInstance = 1;

		public CommandBarsObject(DteObject dte) {
			Dte = dte;
			foreach (string name in BuiltInBars)
				_Bars.Add(new CommandBarObject(this, name, name == "MenuBar" ? MsoBarType.msoBarTypeMenuBar : MsoBarType.msoBarTypeNormal, true));
			// The main menu holds a popup for each of the menus, which opens the bar of that name.
			CommandBarObject menuBar = (CommandBarObject)this["MenuBar"];
			foreach (string name in new string[] { "File", "Edit", "View", "Tools", "Window", "Help" })
				menuBar.ControlList.Add(new CommandBarPopupObject(menuBar, (CommandBarObject)this[name]));
		}
		internal int NextInstanceId() { return _NextInstance++; }
		internal void Remove(CommandBarObject bar) { _Bars.Remove(bar); }

		/// <summary>Every control in every bar, popups included.</summary>
		internal IEnumerable<CommandBarControlObject> AllControls() {
			foreach (CommandBarObject bar in _Bars.ToArray())
				foreach (CommandBarControlObject control in bar.AllControls())
					yield return control;
		}

		public event _CommandBarsEvents_OnUpdateEventHandler OnUpdate;
		internal void RaiseUpdate() { if (OnUpdate != null) OnUpdate(); }
		public object Application { get { return Dte; } }
		public int Creator { get { return 0; } }
		public IEnumerator GetEnumerator() { return _Bars.GetEnumerator(); }
		/// <summary>An argument left out is null or Type.Missing, as COM callers pass it.</summary>
		public CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null) {
			bool menuBar = MenuBar != null && !(MenuBar is System.Reflection.Missing) && Convert.ToBoolean(MenuBar);
			CommandBarObject bar = new CommandBarObject(this, Convert.ToString(Name), menuBar ? MsoBarType.msoBarTypeMenuBar : MsoBarType.msoBarTypeNormal, false);
			if (Position != null && !(Position is System.Reflection.Missing))
				bar.Position = (MsoBarPosition)Convert.ToInt32(Position);
			_Bars.Add(bar);
			return bar;
		}
		public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null) {
			foreach (CommandBarControlObject control in AllControls())
				if (control.Matches(Type, Id, Tag, Visible))
					return control;
			return null;
		}
		/// <summary>
		/// Does nothing here. The real call releases the user interface focus from all command
		/// bars.
		/// </summary>
		public void ReleaseFocus() { }
		public int get_IdsString(int ids, out string pbstrName) { throw new NotSupportedException(); }
		public int get_TmcGetName(int tmc, out string pbstrName) { throw new NotSupportedException(); }
		public CommandBarControls FindControls(object Type = null, object Id = null, object Tag = null, object Visible = null) {
			List<CommandBarControlObject> found = new List<CommandBarControlObject>();
			foreach (CommandBarControlObject control in AllControls())
				if (control.Matches(Type, Id, Tag, Visible))
					found.Add(control);
			return found.Count == 0 ? null : new CommandBarControlsObject(null, found);
		}
		public CommandBar AddEx(object TbidOrName = null, object Position = null, object MenuBar = null, object Temporary = null, object TbtrProtection = null) { return Add(TbidOrName, Position, MenuBar, Temporary); }
		public CommandBarControl ActionControl { get; internal set; }
		public CommandBar ActiveMenuBar { get { return this["MenuBar"]; } }
		public int Count { get { return _Bars.Count; } }
		public bool DisplayTooltips { get; set; }
		public bool DisplayKeysInTooltips { get; set; }
		/// <summary>By 1-based index or by name; a name the IDE lacks is an error, as in the IDE.</summary>
		public CommandBar this[object Index] {
			get {
				if (Index is int)
					return _Bars[(int)Index - 1];
				foreach (CommandBarObject bar in _Bars)
					if (String.Equals(bar.Name, Convert.ToString(Index), StringComparison.OrdinalIgnoreCase))
						return bar;
				throw new ArgumentException("No command bar " + Index);
			}
		}
		public bool LargeButtons { get; set; }
		public MsoMenuAnimation MenuAnimationStyle { get; set; }
		public object Parent { get { return Dte; } }
		public bool AdaptiveMenus { get; set; }
		public bool DisplayFonts { get; set; }
		public bool DisableCustomize { get; set; }
		public bool DisableAskAQuestionDropdown { get; set; }
	}

	public class CommandBarObject : CommandBar {
		CommandBarsObject _Bars;
		internal List<CommandBarControlObject> ControlList = new List<CommandBarControlObject>();
		internal CommandBarControlObject ParentControl;

		public CommandBarObject(CommandBarsObject bars, string name, MsoBarType type, bool builtIn) {
			_Bars = bars;
			Name = name;
			NameLocal = name;
			Type = type;
			BuiltIn = builtIn;
			Enabled = true;
			InstanceId = bars.NextInstanceId();
		}
		internal CommandBarsObject Bars { get { return _Bars; } }
		internal IEnumerable<CommandBarControlObject> AllControls() {
			foreach (CommandBarControlObject control in ControlList.ToArray()) {
				yield return control;
				CommandBarPopupObject popup = control as CommandBarPopupObject;
				if (popup != null)
					foreach (CommandBarControlObject inner in popup.Bar.AllControls())
						yield return inner;
			}
		}

		public void Delete() { _Bars.Remove(this); }
		public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null) {
			IEnumerable<CommandBarControlObject> controls = Convert.ToBoolean(Recursive ?? false) ? AllControls() : ControlList;
			foreach (CommandBarControlObject control in controls)
				if (control.Matches(Type, Id, Tag, Visible))
					return control;
			return null;
		}
		/// <summary>Takes out the controls that add-ins added, keeping the built-in ones.</summary>
		public void Reset() { ControlList.RemoveAll(delegate(CommandBarControlObject control) { return !control.BuiltIn; }); }
		public void ShowPopup(object x = null, object y = null) { throw new NotSupportedException(); }
		public object Application { get { return _Bars.Dte; } }
		public int Creator { get { return 0; } }
		public bool BuiltIn { get; private set; }
		public string Context { get; set; }
		public CommandBarControls Controls { get { return new CommandBarControlsObject(this, ControlList); } }
		public bool Enabled { get; set; }
		public int Height { get; set; }
		public int Index { get { int i = 1; foreach (CommandBar bar in _Bars) { if (bar == this) return i; i++; } return 0; } }
		public int InstanceId { get; private set; }
		public int Left { get; set; }
		public string Name { get; set; }
		public string NameLocal { get; set; }
		public object Parent { get { return ParentControl != null ? (object)ParentControl : _Bars; } }
		public MsoBarPosition Position { get; set; }
		public int RowIndex { get; set; }
		public MsoBarProtection Protection { get; set; }
		public int Top { get; set; }
		public MsoBarType Type { get; private set; }
		public bool Visible { get; set; }
		public int Width { get; set; }
		public bool AdaptiveMenu { get; set; }
		public int Id { get { return InstanceId; } }
		public void accSelect(int flagsSelect, object varChild = null) { throw new NotSupportedException(); }
		public void accLocation(out int pxLeft, out int pyTop, out int pcxWidth, out int pcyHeight, object varChild = null) { throw new NotSupportedException(); }
		public object accNavigate(int navDir, object varStart = null) { throw new NotSupportedException(); }
		public object accHitTest(int xLeft, int yTop) { throw new NotSupportedException(); }
		public void accDoDefaultAction(object varChild = null) { throw new NotSupportedException(); }
		public object accParent { get { throw new NotSupportedException(); } }
		public int accChildCount { get { throw new NotSupportedException(); } }
		public object get_accChild(object varChild) { throw new NotSupportedException(); }
		public string get_accName(object varChild = null) { throw new NotSupportedException(); }
		public void set_accName(object varChild, string value) { throw new NotSupportedException(); }
		public string get_accValue(object varChild = null) { throw new NotSupportedException(); }
		public void set_accValue(object varChild, string value) { throw new NotSupportedException(); }
		public string get_accDescription(object varChild = null) { throw new NotSupportedException(); }
		public object get_accRole(object varChild = null) { throw new NotSupportedException(); }
		public object get_accState(object varChild = null) { throw new NotSupportedException(); }
		public string get_accHelp(object varChild = null) { throw new NotSupportedException(); }
		public int get_accHelpTopic(out string pszHelpFile, object varChild = null) { throw new NotSupportedException(); }
		public string get_accKeyboardShortcut(object varChild = null) { throw new NotSupportedException(); }
		public object accFocus { get { throw new NotSupportedException(); } }
		public object accSelection { get { throw new NotSupportedException(); } }
		public string get_accDefaultAction(object varChild = null) { throw new NotSupportedException(); }
	}

	public class CommandBarControlsObject : CommandBarControls {
		CommandBarObject _Parent;
		List<CommandBarControlObject> _Controls;
		public CommandBarControlsObject(CommandBarObject parent, List<CommandBarControlObject> controls) {
			_Parent = parent;
			_Controls = controls;
		}
		/// <summary>Adds a control of a type (msoControlButton when none) before the 1-based position Before.</summary>
		public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null) {
			MsoControlType type = Type == null || Type == System.Type.Missing ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(Type);
			CommandBarControlObject control;
			switch (type) {
				case MsoControlType.msoControlPopup:
				case MsoControlType.msoControlGraphicPopup:
				case MsoControlType.msoControlButtonPopup:
				case MsoControlType.msoControlSplitButtonPopup:
				case MsoControlType.msoControlSplitButtonMRUPopup:
					control = new CommandBarPopupObject(_Parent, type);
					break;
				case MsoControlType.msoControlEdit:
				case MsoControlType.msoControlDropdown:
				case MsoControlType.msoControlComboBox:
					control = new CommandBarComboBoxObject(_Parent, type);
					break;
				default:
					control = new CommandBarButtonObject(_Parent, type);
					break;
			}
			if (Id != null && Id != System.Type.Missing)
				control.SetId(Convert.ToInt32(Id));
			if (Parameter != null && Parameter != System.Type.Missing)
				control.Parameter = Convert.ToString(Parameter);
			Insert(control, Before == null || Before == System.Type.Missing ? 0 : Convert.ToInt32(Before));
			return control;
		}
		internal void Insert(CommandBarControlObject control, int before) {
			if (before >= 1 && before <= _Controls.Count)
				_Controls.Insert(before - 1, control);
			else
				_Controls.Add(control);
		}
		public IEnumerator GetEnumerator() { return _Controls.GetEnumerator(); }
		public object Application { get { return _Parent == null ? null : _Parent.Application; } }
		public int Creator { get { return 0; } }
		public int Count { get { return _Controls.Count; } }
		/// <summary>By 1-based index or by caption.</summary>
		public CommandBarControl this[object Index] {
			get {
				if (Index is int)
					return _Controls[(int)Index - 1];
				foreach (CommandBarControlObject control in _Controls)
					if (String.Equals(control.Caption.Replace("&", String.Empty), Convert.ToString(Index).Replace("&", String.Empty), StringComparison.OrdinalIgnoreCase))
						return control;
				throw new ArgumentException("No control " + Index);
			}
		}
		public CommandBar Parent { get { return _Parent; } }
	}

	public class CommandBarControlObject : CommandBarControl {
		CommandBarObject _Parent;
		MsoControlType _Type;
		int _Id = 1;
		/// <summary>The named command that the control runs, when it stands for one.</summary>
		internal CommandObject Command;

		public CommandBarControlObject(CommandBarObject parent, MsoControlType type) {
			_Parent = parent;
			_Type = type;
			Enabled = true;
			Visible = true;
			Caption = String.Empty;
			InstanceId = parent.Bars.NextInstanceId();
		}
		internal void SetId(int id) { _Id = id; }
		internal bool Matches(object type, object id, object tag, object visible) {
			if (type != null && type != System.Type.Missing && (int)_Type != Convert.ToInt32(type))
				return false;
			if (id != null && id != System.Type.Missing && _Id != Convert.ToInt32(id))
				return false;
			if (tag != null && tag != System.Type.Missing && Tag != Convert.ToString(tag))
				return false;
			return visible == null || visible == System.Type.Missing || !Convert.ToBoolean(visible) || Visible;
		}
		/// <summary>Runs what the control stands for: the buttons raise Click, then run their command.</summary>
		protected virtual bool OnExecute() { return false; }

		/// <summary>
		/// Throws here. The real Copy copies the control onto the given bar, or onto its own bar
		/// when none is given, and returns the copy.
		/// </summary>
		public CommandBarControl Copy(object Bar = null, object Before = null) { throw new NotSupportedException(); }
		public void Delete(object Temporary = null) { _Parent.ControlList.Remove(this); }
		public void Execute() {
			_Parent.Bars.ActionControl = this;
			try {
				if (!OnExecute() && Command != null) {
					object customIn = null, customOut = null;
					_Parent.Bars.Dte.CommandsObject.Raise(Command.Guid, Command.ID, ref customIn, ref customOut);
				}
			}
			finally {
				_Parent.Bars.ActionControl = null;
			}
		}
		/// <summary>Moves the control to another bar (or this one) before the 1-based position Before.</summary>
		public CommandBarControl Move(object Bar = null, object Before = null) {
			CommandBarObject target = Bar as CommandBarObject ?? _Parent;
			_Parent.ControlList.Remove(this);
			_Parent = target;
			((CommandBarControlsObject)target.Controls).Insert(this, Before == null || Before == System.Type.Missing ? 0 : Convert.ToInt32(Before));
			return this;
		}
		/// <summary>
		/// Does nothing here. The real Reset restores a built-in control to its original action and
		/// face.
		/// </summary>
		public void Reset() { }
		/// <summary>
		/// Does nothing here. The real call moves the keyboard focus to the control.
		/// </summary>
		public void SetFocus() { }
		public object Application { get { return _Parent.Application; } }
		public int Creator { get { return 0; } }
		public bool BeginGroup { get; set; }
		/// <summary>
		/// Always false here, even for the main-menu popups that the CommandBarsObject constructor
		/// adds, so a bar's Reset removes every control it holds. In the real command bars this is
		/// true for a built-in control.
		/// </summary>
		public bool BuiltIn { get { return false; } }
		public string Caption { get; set; }
		public object Control { get { return this; } }
		public string DescriptionText { get; set; }
		public bool Enabled { get; set; }
		public int Height { get; set; }
		public int HelpContextId { get; set; }
		public string HelpFile { get; set; }
		public int Id { get { return _Id; } }
		public int Index { get { return _Parent.ControlList.IndexOf(this) + 1; } }
		public int InstanceId { get; private set; }
		/// <summary>
		/// Left and Top are always 0 here, since no control is laid out. The real ones give the
		/// control's position on the screen in pixels.
		/// </summary>
		public int Left { get { return 0; } }
		public MsoControlOLEUsage OLEUsage { get; set; }
		public string OnAction { get; set; }
		public CommandBar Parent { get { return _Parent; } }
		public string Parameter { get; set; }
		public int Priority { get; set; }
		public string Tag { get; set; }
		public string TooltipText { get; set; }
		public int Top { get { return 0; } }
		public MsoControlType Type { get { return _Type; } }
		public bool Visible { get; set; }
		public int Width { get; set; }
		public bool IsPriorityDropped { get { return false; } }
		public void accSelect(int flagsSelect, object varChild = null) { throw new NotSupportedException(); }
		public void accLocation(out int pxLeft, out int pyTop, out int pcxWidth, out int pcyHeight, object varChild = null) { throw new NotSupportedException(); }
		public object accNavigate(int navDir, object varStart = null) { throw new NotSupportedException(); }
		public object accHitTest(int xLeft, int yTop) { throw new NotSupportedException(); }
		public void accDoDefaultAction(object varChild = null) { throw new NotSupportedException(); }
		public void Reserved1() { throw new NotSupportedException(); }
		public void Reserved2() { throw new NotSupportedException(); }
		public void Reserved3() { throw new NotSupportedException(); }
		public void Reserved4() { throw new NotSupportedException(); }
		public void Reserved5() { throw new NotSupportedException(); }
		public void Reserved6() { throw new NotSupportedException(); }
		public void Reserved7() { throw new NotSupportedException(); }
		public object accParent { get { throw new NotSupportedException(); } }
		public int accChildCount { get { throw new NotSupportedException(); } }
		public object get_accChild(object varChild) { throw new NotSupportedException(); }
		public string get_accName(object varChild = null) { throw new NotSupportedException(); }
		public void set_accName(object varChild, string value) { throw new NotSupportedException(); }
		public string get_accValue(object varChild = null) { throw new NotSupportedException(); }
		public void set_accValue(object varChild, string value) { throw new NotSupportedException(); }
		public string get_accDescription(object varChild = null) { throw new NotSupportedException(); }
		public object get_accRole(object varChild = null) { throw new NotSupportedException(); }
		public object get_accState(object varChild = null) { throw new NotSupportedException(); }
		public string get_accHelp(object varChild = null) { throw new NotSupportedException(); }
		public int get_accHelpTopic(out string pszHelpFile, object varChild = null) { throw new NotSupportedException(); }
		public string get_accKeyboardShortcut(object varChild = null) { throw new NotSupportedException(); }
		public object accFocus { get { throw new NotSupportedException(); } }
		public object accSelection { get { throw new NotSupportedException(); } }
		public string get_accDefaultAction(object varChild = null) { throw new NotSupportedException(); }
	}

	public class CommandBarButtonObject : CommandBarControlObject, CommandBarButton {
		public CommandBarButtonObject(CommandBarObject parent, MsoControlType type)
			: base(parent, type) {
		}
		public event _CommandBarButtonEvents_ClickEventHandler Click;
		/// <summary>Raises Click; a handler that sets CancelDefault keeps the command from running.</summary>
		protected override bool OnExecute() {
			bool cancelDefault = false;
			if (Click != null)
				Click(this, ref cancelDefault);
			return cancelDefault;
		}
		public void CopyFace() { throw new NotSupportedException(); }
		public void PasteFace() { throw new NotSupportedException(); }
		public bool BuiltInFace { get; set; }
		public int FaceId { get; set; }
		public string ShortcutText { get; set; }
		public MsoButtonState State { get; set; }
		public MsoButtonStyle Style { get; set; }
		public MsoCommandBarButtonHyperlinkType HyperlinkType { get; set; }
		public StdPicture Picture { get; set; }
		public StdPicture Mask { get; set; }
	}

	public class CommandBarPopupObject : CommandBarControlObject, CommandBarPopup {
		internal CommandBarObject Bar;
		public CommandBarPopupObject(CommandBarObject parent, MsoControlType type)
			: base(parent, type) {
			Bar = new CommandBarObject(parent.Bars, String.Empty, MsoBarType.msoBarTypePopup, false);
			Bar.ParentControl = this;
		}
		/// <summary>A menu of the main menu: it opens the bar of that name and shows its name.</summary>
		public CommandBarPopupObject(CommandBarObject parent, CommandBarObject bar)
			: base(parent, MsoControlType.msoControlPopup) {
			Bar = bar;
			Bar.ParentControl = this;
			Caption = bar.NameLocal;
		}
		public CommandBar CommandBar { get { return Bar; } }
		public CommandBarControls Controls { get { return Bar.Controls; } }
		public MsoOLEMenuGroup OLEMenuGroup { get; set; }
	}

	public class CommandBarComboBoxObject : CommandBarControlObject, CommandBarComboBox {
		List<string> _Items = new List<string>();
		int _ListIndex;
		public CommandBarComboBoxObject(CommandBarObject parent, MsoControlType type)
			: base(parent, type) {
		}
		public event _CommandBarComboBoxEvents_ChangeEventHandler Change;
		public void AddItem(string Text, object Index = null) {
			if (Index == null || Index == System.Type.Missing)
				_Items.Add(Text);
			else
				_Items.Insert(Convert.ToInt32(Index) - 1, Text);
		}
		public void Clear() { _Items.Clear(); _ListIndex = 0; }
		public void RemoveItem(int Index) { _Items.RemoveAt(Index - 1); }
		public int DropDownLines { get; set; }
		public int DropDownWidth { get; set; }
		public string get_List(int Index) { return _Items[Index - 1]; }
		public void set_List(int Index, string value) { _Items[Index - 1] = value; }
		public int ListCount { get { return _Items.Count; } }
		public int ListHeaderCount { get; set; }
		/// <summary>Choosing an item (1-based; 0 is none) raises Change, as the user's choice does.</summary>
		public int ListIndex {
			get { return _ListIndex; }
			set {
				_ListIndex = value;
				if (Change != null)
					Change(this);
			}
		}
		public MsoComboStyle Style { get; set; }
		public string Text {
			get { return _ListIndex > 0 ? _Items[_ListIndex - 1] : String.Empty; }
			// A text that is not among the items sets ListIndex to 0, so Text then reads back
			// empty. Setting Text never raises Change. A real edit box or combo box keeps whatever
			// text is set.
			set { _ListIndex = _Items.IndexOf(value) + 1; }
		}
	}
}
