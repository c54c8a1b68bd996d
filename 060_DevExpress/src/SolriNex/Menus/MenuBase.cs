using System;
using System.Collections;
using System.Collections.Generic;

using EnvDTE;

namespace DevExpress.SolriNex.Menus
{
	/// <summary>
	/// Wraps the host's menus and their controls. One wrapper stands for each host object: a wrapper
	/// registers itself under the object's hash when it is made, and GetBar and GetControl give the
	/// registered one back while its object is alive.
	/// </summary>
	public abstract class MenuManager
	{
		private readonly Dictionary<int, object> _Objects = new Dictionary<int, object>();

		internal void Connect(AddIn addInInstance, DTE applicationObject)
		{
			Initialize(addInInstance, applicationObject);
		}

		internal void Disconnect()
		{
			ShutDown();
		}

		protected abstract void Initialize(AddIn addInInstance, DTE applicationObject);

		protected virtual void ShutDown()
		{
			_Objects.Clear();
		}

		internal void RegisterObject(object wrapper)
		{
			_Objects[wrapper.GetHashCode()] = wrapper;
		}

		internal void UnregisterObject(object wrapper)
		{
			_Objects.Remove(wrapper.GetHashCode());
		}

		/// <summary>
		/// The wrapper registered under a host object's hash, if its object is still alive; a dead
		/// one is dropped.
		/// </summary>
		protected object FindObject(int hashCode)
		{
			object result;
			if (!_Objects.TryGetValue(hashCode, out result))
				return null;
			MenuBar bar = result as MenuBar;
			MenuControl control = result as MenuControl;
			if ((bar != null && bar.Alive) || (control != null && control.Alive))
				return result;
			_Objects.Remove(hashCode);
			return null;
		}

		public abstract IMenuControl CreateControl(object ctrl);
		public abstract IMenuControl CreateControlForCommand(Command command, MenuBar bar, int index);
		public abstract MenuBar GetBar(object bar);
		public abstract IMenuControl GetControl(object ctrl);
		public abstract MenuBarFinder GetMenuBarFinder();
		public abstract MenuBars Bars { get; }
	}

	/// <summary>
	/// The host's bars (menus and tool bars), by index and by name.
	/// </summary>
	public abstract class MenuBars
	{
		public abstract MenuBar Add(string name);
		public abstract MenuBar Add(string name, bool temprary);
		public abstract MenuBar Add(string name, BarPosition position);
		public abstract bool Exists(string name);
		public abstract MenuBar FindByID(int id);
		public abstract void ReleaseFocus();

		public abstract int Count { get; }
		public abstract MenuBar this[int index] { get; }
		public abstract MenuBar this[string name] { get; }

		public IEnumerator<MenuBar> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		/// <summary>
		/// A standard bar of the host; null for None.
		/// </summary>
		public MenuBar this[VsCommonBar bar]
		{
			get { return VSCore.Manager.Menus.GetMenuBarFinder().Find(bar); }
		}
	}

	/// <summary>
	/// Finds the host's standard menus.
	/// </summary>
	public abstract class MenuBarFinder
	{
		protected abstract MenuBar GetMainMenu();
		protected abstract MenuBar GetFileMenu();
		protected abstract MenuBar GetEditMenu();
		protected abstract MenuBar GetDebugMenu();
		protected abstract MenuBar GetToolsMenu();
		protected abstract MenuBar GetWindowMenu();
		protected abstract MenuBar GetHelpMenu();
		protected abstract MenuBar GetEditorContext();
		protected abstract MenuBar GetProjectContext();
		protected abstract MenuBar GetSolutionContext();
		protected abstract MenuBar GetDevExpress();

		/// <summary>
		/// The bar that the name stands for; a bar with no getter of its own is found by its name
		/// (Standard, Parse). Null for None.
		/// </summary>
		public MenuBar Find(VsCommonBar bar)
		{
			switch (bar)
			{
				case VsCommonBar.None:
					return null;
				case VsCommonBar.Menu:
					return GetMainMenu();
				case VsCommonBar.File:
					return GetFileMenu();
				case VsCommonBar.Edit:
					return GetEditMenu();
				case VsCommonBar.Debug:
					return GetDebugMenu();
				case VsCommonBar.Tools:
					return GetToolsMenu();
				case VsCommonBar.Window:
					return GetWindowMenu();
				case VsCommonBar.Help:
					return GetHelpMenu();
				case VsCommonBar.EditorContext:
					return GetEditorContext();
				case VsCommonBar.Project:
					return GetProjectContext();
				case VsCommonBar.Solution:
					return GetSolutionContext();
				case VsCommonBar.CommonMenu:
					return GetDevExpress();
				default:
					return VSCore.Manager.Menus.Bars[bar.ToString()];
			}
		}
	}

	/// <summary>
	/// A menu or tool bar of the host and its controls, counted from 0.
	/// </summary>
	public abstract class MenuBar : IMenuContainer
	{
		/// <summary>
		/// Registers the wrapper with the menu manager; called once the host bar is set.
		/// </summary>
		protected void Initialize()
		{
			VSCore.Manager.Menus.RegisterObject(this);
		}

		protected abstract void DeleteBar();
		protected abstract bool IsAlive { get; }

		internal bool Alive
		{
			get { return IsAlive; }
		}

		public void Delete()
		{
			VSCore.Manager.Menus.UnregisterObject(this);
			DeleteBar();
		}

		public abstract void Reset();
		public abstract void ShowPopup();
		public abstract void ShowPopup(int x, int y);

		public abstract IMenuControl Add(ControlType type);
		public abstract IMenuControl Insert(int index, ControlType type);
		public abstract void RemoveAt(int index);
		public abstract IMenuControl Find(ControlType type, string tag, bool recursive);
		public abstract IMenuControl FindByCaption(ControlType type, string caption, bool recursive);
		public abstract IEnumerator<IMenuControl> GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IMenuButton AddButton()
		{
			return (IMenuButton)Add(ControlType.Button);
		}
		public IMenuComboBox AddComboBox()
		{
			return (IMenuComboBox)Add(ControlType.ComboBox);
		}
		public IMenuControl AddDropdown()
		{
			return Add(ControlType.DropDown);
		}
		public IMenuControl AddEdit()
		{
			return Add(ControlType.Edit);
		}
		public IMenuPopup AddPopup()
		{
			return (IMenuPopup)Add(ControlType.Popup);
		}

		public IMenuControl Find(ControlType type, string tag)
		{
			return Find(type, tag, false);
		}
		public IMenuControl Find(ControlType type, bool recursive)
		{
			return Find(type, null, recursive);
		}
		public IMenuControl Find(ControlType type)
		{
			return Find(type, null, false);
		}
		public IMenuControl Find(string tag, bool recursive)
		{
			return Find(ControlType.All, tag, recursive);
		}
		public IMenuControl Find(string tag)
		{
			return Find(ControlType.All, tag, false);
		}

		public IMenuControl FindByCaption(ControlType type, string caption)
		{
			return FindByCaption(type, caption, false);
		}
		public IMenuControl FindByCaption(string caption, bool recursive)
		{
			return FindByCaption(ControlType.All, caption, recursive);
		}
		public IMenuControl FindByCaption(string caption)
		{
			return FindByCaption(ControlType.All, caption, false);
		}

		/// <summary>
		/// Removes a control of this bar; one of another bar is left alone.
		/// </summary>
		public void Remove(IMenuControl control)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			if (!Equals(control.Parent))
				return;
			RemoveAt(control.Index);
		}

		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		public abstract int Count { get; }
		public abstract IMenuControl this[int index] { get; }

		public abstract bool AdaptiveMenu { get; set; }
		public abstract bool BuiltIn { get; }
		public abstract string Context { get; set; }
		public abstract bool Enabled { get; set; }
		public abstract int Height { get; set; }
		public abstract int ID { get; }
		public abstract int Index { get; }
		public abstract int Left { get; set; }
		public abstract string LocalizedName { get; set; }
		public abstract string Name { get; set; }
		public abstract object Parent { get; }
		public abstract BarPosition Position { get; set; }
		public abstract BarProtection Protection { get; set; }
		public abstract int RowIndex { get; set; }
		public abstract int Top { get; set; }
		public abstract BarType Type { get; }
		public abstract bool Visible { get; set; }
		public abstract int Width { get; set; }
	}

	/// <summary>
	/// A control on one of the host's bars.
	/// </summary>
	public abstract class MenuControl : IMenuControl
	{
		/// <summary>
		/// Registers the wrapper with the menu manager; called once the host control is set.
		/// </summary>
		protected void Initialize()
		{
			VSCore.Manager.Menus.RegisterObject(this);
		}

		protected abstract void DeleteControl();
		protected abstract bool IsAlive { get; }

		/// <summary>
		/// Lets go of the host's events before the control is deleted.
		/// </summary>
		protected virtual void CleanUp()
		{
		}

		internal bool Alive
		{
			get { return IsAlive; }
		}

		public void Delete()
		{
			CleanUp();
			VSCore.Manager.Menus.UnregisterObject(this);
			DeleteControl();
		}

		public void MoveTo(int index)
		{
			MoveTo(Parent, index);
		}

		public void MoveToEnd()
		{
			MoveTo(Parent, -1);
		}

		public void MoveToEnd(MenuBar bar)
		{
			MoveTo(bar, -1);
		}

		public abstract void CopyTo(MenuBar bar, int index);
		public abstract void Execute();
		public abstract void MoveTo(MenuBar bar, int index);
		public abstract void Reset();
		public abstract void SetFocus();

		public abstract bool BeginGroup { get; set; }
		public abstract bool BuiltIn { get; }
		public abstract string Caption { get; set; }
		public abstract Command Command { get; }
		public abstract string DescriptionText { get; set; }
		public abstract bool Enabled { get; set; }
		public abstract int Height { get; set; }
		public abstract int HelpContextID { get; set; }
		public abstract string HelpFile { get; set; }
		public abstract int ID { get; }
		public abstract int Index { get; }
		public abstract bool IsPriorityDropped { get; }
		public abstract ControlOLEUsage OLEUsage { get; set; }
		public abstract string OnAction { get; set; }
		public abstract string Parameter { get; set; }
		public abstract MenuBar Parent { get; }
		public abstract int Priority { get; set; }
		public abstract string Tag { get; set; }
		public abstract string TooltipText { get; set; }
		public abstract ControlType Type { get; }
		public abstract bool Visible { get; set; }
		public abstract int Width { get; set; }
	}
}
