/*
 * Routes editor key presses, mouse clicks and wheel events to configured command bindings, runs
 * them, and answers queries about which keys are bound to a command. InitializePlugIn registers
 * the engine and loads the binding tree from the shortcuts options page into a flat collection; an
 * options change to that page reloads it and raises Updated. A key press passes a pre-filter, then
 * FindGroup matches it either as a single key or, through _NextFirstKey, as the second key of a
 * chord, and the matches run at most once per action group. Tutorial content providers build docs
 * from the folder tree or the flat collection. _Shortcuts is shared by key handling, queries and
 * docs, and a reload replaces it rather than editing it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using static DevExpress.SolriNex.Interop.Services;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Extensions;

namespace DX_ShortcutEngine
{
	/// <summary>
	/// The shortcuts plugin translates editor key presses and mouse actions
	/// into action execution.
	/// </summary>
	public class ShortcutEnginePlugIn : StandardPlugIn, IShortcutEngine
	{
		#region Constructor, PlugIn overrides, and helpers
		public ShortcutEnginePlugIn()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets up the state the handlers wired in InitializeComponent rely on. _Shortcuts starts
		/// as an empty collection, which LoadShortcuts then replaces. The timer is created disabled
		/// with a 200 ms interval; ResetVisualStudioSecondKeyWait starts it and its first tick
		/// stops it, so the status bar is cleared once, about 200 ms after a chord completes.
		/// </summary>
		public override void InitializePlugIn()
		{
			_EnableActionExecuting = true;
			_Shortcuts = new CommandKeyBindingCollection();
			
			SolriNex.Interfaces.RegisterShortcutEngine(this);
			
			LoadShortcuts();
			
			_Docs = new ShortcutsDoc();
			
			_ClearStatusBarTimer = new Timer();
			_ClearStatusBarTimer.Interval = 200;
			_ClearStatusBarTimer.Enabled = false;
			_ClearStatusBarTimer.Tick += new EventHandler(ehClearStatusBarTimerTick);
		}
		
		/// <summary>
		/// Removing the handler with a new delegate instance works because delegate equality
		/// compares target and method.
		/// </summary>
		public override void FinalizePlugIn()
		{
			_ClearStatusBarTimer.Enabled = false;
			_ClearStatusBarTimer.Tick -= new EventHandler(ehClearStatusBarTimerTick);
			_ClearStatusBarTimer = null;
			
			SolriNex.Interfaces.UnregisterShortcutEngine();
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Registers three tutorial content providers under the names AllShortcuts, ShortcutDoc and
		/// ShortcutsFolderDoc. It also hooks the editor mouse, key and options events, all inside
		/// BeginInit/EndInit.
		/// </summary>
		private void InitializeComponent()
		{
			contentAllShortcutsDoc = new TutorialContentProvider();
			contentShortcutDoc = new TutorialContentProvider();
			cntShortcutsFolderDoc = new TutorialContentProvider();
			((System.ComponentModel.ISupportInitialize)(contentAllShortcutsDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(contentShortcutDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(cntShortcutsFolderDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// contentAllShortcutsDoc
			// 
			contentAllShortcutsDoc.ContentName = "AllShortcuts";
			contentAllShortcutsDoc.Register = true;
			contentAllShortcutsDoc.GetContent += new TutorialContentEventHandler(contentAllShortcutsDoc_GetContent);
			// 
			// contentShortcutDoc
			// 
			contentShortcutDoc.ContentName = "ShortcutDoc";
			contentShortcutDoc.Register = true;
			contentShortcutDoc.GetContent += new TutorialContentEventHandler(contentShortcutDoc_GetContent);
			// 
			// cntShortcutsFolderDoc
			// 
			cntShortcutsFolderDoc.ContentName = "ShortcutsFolderDoc";
			cntShortcutsFolderDoc.Register = true;
			cntShortcutsFolderDoc.GetContent += new TutorialContentEventHandler(cntShortcutsFolderDoc_GetContent);

			this.EditorMouseWheel += new EditorMouseEventHandler(ShortcutsPlugIn_EditorMouseWheel);
			this.EditorMouseDown += new EditorMouseEventHandler(ShortcutsPlugIn_EditorMouseDown);
			this.KeyPressed += new KeyPressedEventHandler(ShortcutsPlugIn_KeyPressed);
			this.OptionsChanged += new OptionsChangedEventHandler(ShortcutsPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(contentAllShortcutsDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(contentShortcutDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cntShortcutsFolderDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#region Editor Mouse Support
		private void ShortcutsPlugIn_EditorMouseDown(EditorMouseEventArgs e)
		{
			HandleMouseEvent(e);
		}

		private void ShortcutsPlugIn_EditorMouseWheel(EditorMouseEventArgs e)
		{
			HandleMouseEvent(e);
		}

		/// <summary>
		/// Mouse input is matched directly against _Shortcuts. It ignores chord state, the
		/// pre-filter and EnableActionExecuting.
		/// </summary>
		private void HandleMouseEvent(EditorMouseEventArgs ea)
		{
			CommandKeyBinding mouseBinding = _Shortcuts.Find(ea);
			if (mouseBinding == null)
				return;
			ExecuteMouseAction(ea, mouseBinding);
		}

		#endregion
		#region Editor Keyboard support
		/// <summary>
		/// Flow: global switch, then pre-filter, then lookup (which also advances chord state),
		/// then execution of every match.
		/// </summary>
		private void ShortcutsPlugIn_KeyPressed(KeyPressedEventArgs e)
		{
			if (!_EnableActionExecuting)
				return;
			bool sendToZenmeRix = PreFilterKeyPressedEvent(e);
			if (!sendToZenmeRix)
				return;

			CommandKeyBindingCollection bindings = FindGroup(e);
			
			if (bindings == null || bindings.Count == 0)
				return;

			// Only the first binding per non-empty action group name runs. Example: A and B in
			// group "Nav", C with no group gives A and C; B is skipped. The name is recorded
			// before ExecuteKeyboardAction checks availability, so a first binding that is
			// unavailable still skips the rest of its group.
			List<string> usedGroupNames = new List<string>();
			for (int i = 0; i < bindings.Count; i++)
			{
				CommandKeyBinding binding = bindings[i];
				if (binding == null)
					continue;
				
				DevExpress.SolriNex.Core.Action action = binding.GetAction();

				if (action != null && !string.IsNullOrEmpty(action.GroupName))
				{
					string groupName = action.GroupName;
					if (usedGroupNames.Contains(groupName))
						continue;
					usedGroupNames.Add(groupName);
				}

				ExecuteKeyboardAction(e, binding);
			}
			usedGroupNames.Clear();
		}

		/// <summary>
		/// Only a change to the OptShortcuts page triggers a reload. Exceptions are logged instead
		/// of propagating into the options change.
		/// </summary>
		private void ShortcutsPlugIn_OptionsChanged(OptionsChangedEventArgs e)
		{
			if (!e.OptionsPages.Contains(typeof(DX_ShortcutEngine.OptShortcuts)))
				return;

			try
			{
				LoadShortcuts();
				OnUpdated();
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
				
		private void ehClearStatusBarTimerTick(object sender, EventArgs e)
		{
			_ClearStatusBarTimer.Stop();
			SetStatusBarText(string.Empty);
		}

		private bool PreFilterKeyPressedEvent(KeyPressedEventArgs e)
		{
			// A pre-filter listener can clear SendToZenmeRix to stop all further handling of this
			// key.
			EventNexus.OnPreFilterKeyPressedEvent(e);
			return e.SendToZenmeRix;
		}

		/// <summary>
		/// When the binding resolves to an action, the action's name, description and UseFeatureUI
		/// replace the binding's Command and Comments. Without an action, interactive stays true.
		/// In interactive mode CanExecuteShortcut can veto, and then nothing runs.
		/// </summary>
		private void ExecuteKeyboardAction(KeyPressedEventArgs e, CommandKeyBinding binding)
		{
			if (binding == null || !binding.IsAvailable) 
				return;
			string commandName = binding.Command;
			string commandDescription = binding.Comments;
			bool interactive = true;

			DevExpress.SolriNex.Core.Action action = binding.GetAction();
			if (action != null)
			{
				interactive = action.UseFeatureUI;
				commandName = action.ActionName;
				commandDescription = action.Description;
			}
			if (interactive && !SolriNex.Feature.CanExecuteShortcut(binding.Key1, binding.Key2, commandName, commandDescription, SolriNex.Options.GetFullName(typeof(OptShortcuts))))
				return;
			
			ExecuteBinding(e, binding);
		}

		/// <summary>
		/// SendShortcutToIDE is set from the binding before Execute and read after it. If Execute
		/// reports failure, the key is left alone. A completed chord always eats its second key and
		/// resets the IDE's chord wait. A single key is eaten only when it is neither forwarded to
		/// the IDE nor awaited by the IDE as a chord's second key.
		/// </summary>
		private void ExecuteBinding(KeyPressedEventArgs e, CommandKeyBinding binding)
		{
			SolriNex.Key.SendShortcutToIDE = binding.SendKeyToIDEAfterHandling;
			bool completed = binding.Execute();
			if (!completed)
				return;
			if (binding.Key2 != null && binding.Key2.Assigned) // second key of chord
			{
				e.EatKey();
				ResetVisualStudioSecondKeyWait();
			}
			else if (!SolriNex.Key.SendShortcutToIDE && !SolriNex.Key.WaitingForSecondKeyOfChord)
			{
				e.EatKey();
			}
		}

		private void ExecuteMouseAction(EditorMouseEventArgs ea, CommandKeyBinding binding)
		{
			if (binding != null)
			{
				SolriNex.Key.SendShortcutToIDE = binding.SendKeyToIDEAfterHandling;
				binding.Execute();
				if (!SolriNex.Key.SendShortcutToIDE)
					ea.Cancel = true;
			}
		}
		
		/// <summary>
		/// SendKeys.Send queues a Tab keystroke to the active window; the timer then blanks the
		/// status bar text.
		/// </summary>
		private void ResetVisualStudioSecondKeyWait()
		{
			SendKeys.Send("{TAB}");
			_ClearStatusBarTimer.Start();
		}

		/// <summary>
		/// A failed HRESULT is logged as a warning, and exceptions from SetText are logged rather
		/// than passed on.
		/// </summary>
		private void SetStatusBarText(string text)
		{
			try
			{
				int hr = VsStatusbar.SetText(text);
				if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
					Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsStatusbar.SetText().", hr);
			}
			catch(Exception ex)
			{
				Log.SendException("Exception thrown while setting the text on the status bar.", ex);
			}
		}
		
		/// <summary>
		/// Same chord logic as FindGroup but yields one binding and does not consult IDE bindings
		/// for the first key.
		/// </summary>
		private CommandKeyBinding Find(KeyPressedEventArgs e)
		{
			Shortcut newShortcut = new Shortcut(e);
			CommandKeyBinding binding;

			if (_NextFirstKey == null)
			{
				bool waitingForSecondKey;
				binding = _Shortcuts.Find(newShortcut, new Shortcut(), out waitingForSecondKey);
				if (binding == null && waitingForSecondKey != false)
					_NextFirstKey = newShortcut;
				else
					_NextFirstKey = null;
			}
			else
			{
				bool noFirstKeyFound;
				binding = _Shortcuts.Find(_NextFirstKey, newShortcut, out noFirstKeyFound);
				if (binding == null)
					((EnvDTE._DTE)SolriNex.ApplicationObject).StatusBar.Text = String.Format("No SolriNex binding found for {0}, {1}", _NextFirstKey.DisplayName, newShortcut.DisplayName);
				_NextFirstKey = null;
			}
			return binding;
		}

		/// <summary>
		/// Example: Ctrl+K has no single-key match but starts a chord, so _NextFirstKey becomes
		/// Ctrl+K and an empty result is returned. The next press, Ctrl+D, is looked up as the pair
		/// (Ctrl+K, Ctrl+D). If that misses, the status bar names both keys. Either way
		/// _NextFirstKey is cleared, and the second key is not retried as a single key.
		/// </summary>
		private CommandKeyBindingCollection FindGroup(KeyPressedEventArgs e)
		{
			Shortcut newShortcut = new Shortcut(e);
			CommandKeyBindingCollection foundBindings;

			if (_NextFirstKey == null)
			{
				bool waitingForSecondKey;
				foundBindings = _Shortcuts.FindGroup(newShortcut, new Shortcut(), out waitingForSecondKey);
				if ((foundBindings == null || foundBindings.Count == 0))
				{
					// With no SolriNex match, the key becomes the first key of a chord if a
					// SolriNex chord or an IDE binding starts with it. The next key press is then
					// matched as the second key.
					if (waitingForSecondKey || VShasBindingForFirstKey(newShortcut))
					{
						_NextFirstKey = newShortcut;
						return foundBindings;
					}
				}
				_NextFirstKey = null;
			}
			else
			{
				bool noFirstKeyFound;
				foundBindings = _Shortcuts.FindGroup(_NextFirstKey, newShortcut, out noFirstKeyFound);
				if (foundBindings == null || foundBindings.Count == 0)
					((EnvDTE._DTE)SolriNex.ApplicationObject).StatusBar.Text = String.Format("No SolriNex binding found for {0}, {1}", _NextFirstKey.DisplayName, newShortcut.DisplayName);
				_NextFirstKey = null;
			}
			return foundBindings;
		}

		/// <summary>
		/// Only keys with Alt, Ctrl or Shift are checked against IDE bindings; unmodified keys
		/// never start a chord this way.
		/// </summary>
		private bool VShasBindingForFirstKey(Shortcut shortcut)
		{
			if (shortcut == null || (!shortcut.Alt && !shortcut.Ctrl && !shortcut.Shift))
				return false;
			return SolriNex.Feature.VSBindingHasMachesFirstKey(shortcut);
		}
		#endregion
		#region Work Methods
		/// <summary>
		/// Builds the folder tree from options storage, then flattens it. _RootFolder is kept for
		/// the folder-path docs.
		/// </summary>
		private void LoadShortcuts()
		{
			_RootFolder = new CommandKeyFolder();
			_RootFolder.Load(OptShortcuts.GetCategory(), OptShortcuts.GetPageName());
			_Shortcuts = _RootFolder.ToPlainCollection();
		}

		private void OnUpdated()
		{
			if (Updated != null)
				Updated(this, EventArgs.Empty);
		}

		/// <summary>
		/// A disabled direct parent folder overrides the binding's own Enabled flag.
		/// </summary>
		private bool BindingIsEnabled(CommandKeyBinding binding)
		{
			if (binding == null)
				throw new ArgumentNullException("binding");
			if (binding.ParentFolder != null)
				return (binding.ParentFolder.Enabled && binding.Enabled);
			else
				return binding.Enabled;
		}
		#endregion
		#region IShortcutEngine Members
		/// <summary>
		/// An action name containing "(" must equal Command(Parameters) exactly; for example
		/// "Foo(bar)" matches Command "Foo" with Parameters "bar". Otherwise only Command is
		/// compared, so "Foo" matches Foo bindings with any parameters. Only bindings enabled at
		/// every level count, and null yields an empty array.
		/// </summary>
		public string[] ActionToKeyNames(string actionName)
		{
			if (actionName == null)
				return new string[] {};

			StringCollection returnValue = new StringCollection();
			if (actionName.IndexOf("(") >= 0)
			{
				foreach (CommandKeyBinding tryToMatch in _Shortcuts)
				{
					if (tryToMatch.IsCompletelyEnabled) // Enabled at all levels
					{
						if (tryToMatch.Command + "(" + tryToMatch.Parameters + ")" == actionName)
							returnValue.Add(tryToMatch.KeyName);
					}
				}
			}
			else
			{
				foreach (CommandKeyBinding tryToMatch in _Shortcuts)
				{
					if (tryToMatch.IsCompletelyEnabled) // Enabled at all levels
					{
						if (tryToMatch.Command == actionName)
							returnValue.Add(tryToMatch.KeyName);
					}
				}
			}

			string[] result = new string[returnValue.Count];
			returnValue.CopyTo(result, 0);
			return result;
		}

		/// <summary>
		/// Maps key name to command text, and one key can hold several values. Because &amp;&amp;
		/// binds tighter than ||, a command without "(" matches on Command alone: "Foo" matches a
		/// binding Foo with parameter x and adds the value "Foo(x)". "Foo(x)" matches only the
		/// combined text.
		/// </summary>
		public NameValueCollection GetAllBindings(string command)
		{
			NameValueCollection returnValue = new NameValueCollection();
			if (command == null || command == String.Empty)
				return returnValue;
			bool includeParameters = command.IndexOf("(") >= 0;
			string bindingCommand;
			foreach (CommandKeyBinding tryToMatch in this._Shortcuts)
			{
				if (tryToMatch.IsCompletelyEnabled) // Enabled at all levels
				{
					bindingCommand = tryToMatch.Command;
					if (tryToMatch.Parameters != null && tryToMatch.Parameters != String.Empty)
						bindingCommand += "(" + tryToMatch.Parameters + ")";
					if (!includeParameters && tryToMatch.Command == command ||
						bindingCommand == command)
						returnValue.Add(tryToMatch.KeyName, bindingCommand);
				}
			}
			return returnValue;
		}
        /// <summary>
        /// Returns every binding, disabled ones included, as a new array.
        /// </summary>
        public ICommandKeyBinding[] GetAllBindings()
        {
            ArrayList returnValue;
            returnValue = new ArrayList();
            returnValue.AddRange(this._Shortcuts);
            return (ICommandKeyBinding[]) returnValue.ToArray(typeof(ICommandKeyBinding));
        }

		/// <summary>
		/// Static, so it is shared by all instances; it gates keyboard handling only.
		/// </summary>
		public static bool EnableActionExecuting
		{
			get { return _EnableActionExecuting; }
			set { _EnableActionExecuting = value; }
		}
		
		public event EventHandler Updated;

		/// <summary>
		/// Splits a Command of the form "Name(params)". For example "Foo (a b)" gives command "Foo"
		/// and parameters "a b", and these replace binding.Parameters. Empty or null parameters
		/// match any binding parameters. Enablement here checks the binding and its direct parent
		/// folder via BindingIsEnabled.
		/// </summary>
		public bool HasEnabledShortcut(string command, string parameters, bool ignoreCase)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			if (command == String.Empty)
				throw new ArgumentException("command cannot be empty", "command");
			bool hasParams = parameters != null && parameters != String.Empty;
			foreach (CommandKeyBinding binding in _Shortcuts)
			{
				string bindingCommand = binding.Command;
				string bindingParams = binding.Parameters;
				int bindingIndex = bindingCommand.IndexOf('(');
				if (bindingIndex >= 0) // Parameters in command
				{
					// extract command params
					bindingParams = bindingCommand.Substring(bindingIndex + 1);
					// trim spaces
					bindingParams = bindingParams.Trim();
					if (bindingParams.EndsWith(")"))
						bindingParams = bindingParams.Remove(bindingParams.Length - 1, 1);
					// extract command
					bindingCommand = bindingCommand.Substring(0, bindingIndex);
					// trim spaces
					bindingCommand = bindingCommand.Trim();
				}
				if (String.Compare(bindingCommand, command, ignoreCase) == 0)
				{
					if (hasParams)
					{
						if (String.Compare(bindingParams, parameters, ignoreCase) == 0)
							if (BindingIsEnabled(binding))
								return true;
					}
					else
					{
						if (BindingIsEnabled(binding))
							return true;
					}
				}
			}
			return false;
		}
		#endregion
		#region Utility Methods
		#region Content Providers
		/// <summary>
		/// Leaves Result unset until both the docs builder and the folder tree exist.
		/// </summary>
		private void contentAllShortcutsDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			if (_Docs != null && _RootFolder != null)
				ea.Result = _Docs.GetShortcutRootFolderDoc(_RootFolder);
		}
		private void contentShortcutDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			// Docs for a single shortcut
			string keyName = ea.Params["shortcut"];
			
			// locate the shortcut by KeyName
			CommandKeyBinding binding = _Shortcuts.Find(keyName);
			
			if ( _Docs != null )
				ea.Result = _Docs.GetShortcutDoc(keyName, binding);
		}

		
		/// <summary>
		/// A missing or empty folder documents the whole flat collection under an empty folder
		/// name; otherwise the folder is located by path in the tree. sortorder is passed through
		/// unchanged.
		/// </summary>
		private void cntShortcutsFolderDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			// Docs for a single folder of shortcuts
			string folder = ea.Params["folder"];
			string sortOrder = ea.Params["sortorder"];
			if (folder == null || folder == string.Empty)
			{
				if (_Docs != null)
					ea.Result = _Docs.GetShortcutsDoc("", _Shortcuts, sortOrder);
			}
			else
			{
				if (_Docs != null && _RootFolder != null)
				{
					// locate the shortcuts folder
					CommandKeyFolder folderToDocument = _RootFolder.FindFolderByPath(folder);
					
					ea.Result = _Docs.GetShortcutsDoc(folder, folderToDocument.CommandBindings, sortOrder);
				}
			}
		}
		#endregion
		#endregion
		#region Private members
		private TutorialContentProvider contentAllShortcutsDoc;
		private TutorialContentProvider contentShortcutDoc;
		private CommandKeyFolder _RootFolder;
		private CommandKeyBindingCollection _Shortcuts;
		/// <summary>
		/// Holds the pending first key of a chord; it is non-null only between the first and second
		/// key presses.
		/// </summary>
		private Shortcut _NextFirstKey;
		private TutorialContentProvider cntShortcutsFolderDoc;
		private ShortcutsDoc _Docs;

		static bool _EnableActionExecuting = true;
		private Timer _ClearStatusBarTimer;
		#endregion
		#region Deprecated
		/// <summary>
		/// Wraps ActionToKeyNames, copying its array into a StringCollection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ShortcutsPlugIn.ActionToKeyNames")]
		public StringCollection CommandToKeyNames(string commandName)
		{
			string[] keyNames = ActionToKeyNames(commandName);
			StringCollection result = new StringCollection();
			result.AddRange(keyNames);
			return result;
		}
		#endregion
	}
}
