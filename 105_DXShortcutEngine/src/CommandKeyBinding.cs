using System;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
	/// <summary>
	/// A command bound to a key, a chord of two keys or a mouse action, in a folder of the shortcuts
	/// page, available where its contexts hold. The page stores it under its folder's section as
	/// "BindingN.Command", ".Parameters", ".Comments", ".Key1", ".Key2", ".Mouse", ".Enabled",
	/// ".SendToIDE" and the picked contexts (".Context.Selected", ".Context.Excluded").
	/// </summary>
	public class CommandKeyBinding : ICommandKeyBinding
	{
		private CommandKeyFolder _ParentFolder;
		private string _Command = String.Empty;
		private string _Parameters = String.Empty;
		private string _Comments = String.Empty;
		private Shortcut _Key1 = new Shortcut();
		private Shortcut _Key2 = new Shortcut();
		private MouseShortcut _Mouse;
		private bool _Enabled = true;
		private bool _SendKeyToIDEAfterHandling;
		private ContextPickerData _Context = new ContextPickerData();
		private ContextNode _ContextRoot;

		public CommandKeyBinding(CommandKeyFolder parentFolder)
		{
			_ParentFolder = parentFolder;
		}

		public void Load(DecoupledStorage storage, string section, string key)
		{
			_Command = storage.ReadString(section, key + ".Command", String.Empty);
			_Parameters = storage.ReadString(section, key + ".Parameters", String.Empty);
			_Comments = storage.ReadString(section, key + ".Comments", String.Empty);
			_Key1 = Shortcut.Parse(storage.ReadString(section, key + ".Key1", String.Empty));
			_Key2 = Shortcut.Parse(storage.ReadString(section, key + ".Key2", String.Empty));
			_Mouse = MouseShortcut.Parse(storage.ReadString(section, key + ".Mouse", String.Empty));
			_Enabled = storage.ReadBoolean(section, key + ".Enabled", true);
			_SendKeyToIDEAfterHandling = storage.ReadBoolean(section, key + ".SendToIDE", false);
			_Context.Load(storage, section, key + ".Context");
			_ContextRoot = _Context.Selected.Count > 0 ? new ContextNode(_Context.Selected) : null;
		}

		public bool Matches(Shortcut first, Shortcut second)
		{
			return Binding == BindingType.Keyboard && _Key1.Matches(first) && _Key2.Matches(second);
		}

		public bool Matches(MouseShortcut mouse)
		{
			return _Mouse != null && _Mouse.Matches(mouse);
		}

		public DevExpress.SolriNex.Core.Action GetAction()
		{
			return SolriNex.Actions.Get(_Command);
		}

		/// <summary>
		/// Runs the bound action with the binding's parameters; false when no action has the name or
		/// the action did not handle the call.
		/// </summary>
		public bool Execute()
		{
			DevExpress.SolriNex.Core.Action action = GetAction();
			if (action == null)
				return false;
			bool handled = false;
			action.DoExecute(_Parameters, ref handled);
			return handled;
		}

		public string GetReadableContext(ContextNameDecorator decorator)
		{
			if (_ContextRoot == null)
				return String.Empty;
			return _ContextRoot.GetReadableContext(_Context, decorator);
		}

		string DefaultNameDecorator(string name, string path)
		{
			return name;
		}

		public CommandKeyFolder ParentFolder { get { return _ParentFolder; } }
		public string Command { get { return _Command; } }
		public string Parameters { get { return _Parameters; } }
		public string Comments { get { return _Comments; } }
		public Shortcut Key1 { get { return _Key1; } }
		public Shortcut Key2 { get { return _Key2; } }
		IShortcut ICommandKeyBinding.Key1 { get { return _Key1; } }
		IShortcut ICommandKeyBinding.Key2 { get { return _Key2; } }
		public bool Enabled { get { return _Enabled; } }
		public bool SendKeyToIDEAfterHandling { get { return _SendKeyToIDEAfterHandling; } }
		public BindingType Binding { get { return _Mouse != null ? BindingType.Mouse : BindingType.Keyboard; } }
		public MouseAction MouseAction { get { return _Mouse != null ? _Mouse.MouseAction : MouseAction.LeftClick; } }
		public bool CtrlKeyDown { get { return _Mouse != null && _Mouse.CtrlKeyDown; } }
		public bool AltKeyDown { get { return _Mouse != null && _Mouse.AltKeyDown; } }
		public bool ShiftKeyDown { get { return _Mouse != null && _Mouse.ShiftKeyDown; } }
		public string MouseBindingName { get { return _Mouse != null ? _Mouse.DisplayName : String.Empty; } }

		/// <summary>
		/// Enabled itself and in each folder up to the root.
		/// </summary>
		public bool IsCompletelyEnabled
		{
			get { return _Enabled && (_ParentFolder == null || _ParentFolder.IsCompletelyEnabled); }
		}

		/// <summary>
		/// Completely enabled, with its picked contexts holding and its excluded ones not.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				if (!IsCompletelyEnabled)
					return false;
				if (_ContextRoot != null && !_ContextRoot.IsSatisfied())
					return false;
				return SolriNex.Context.Satisfied(_Context.Excluded, false);
			}
		}

		/// <summary>
		/// The keys as "Ctrl+K, Ctrl+C", or the mouse binding.
		/// </summary>
		public string DisplayShortcut
		{
			get
			{
				if (Binding == BindingType.Mouse)
					return MouseBindingName;
				if (_Key2.Assigned)
					return _Key1.DisplayName + ", " + _Key2.DisplayName;
				return _Key1.DisplayName;
			}
		}

		public string KeyName { get { return DisplayShortcut; } }

		public string DisplayCommand
		{
			get
			{
				if (_Parameters == null || _Parameters.Length == 0)
					return _Command;
				return _Command + "(" + _Parameters + ")";
			}
		}

		public string ReadableContext
		{
			get { return GetReadableContext(new ContextNameDecorator(DefaultNameDecorator)); }
		}
	}
}
