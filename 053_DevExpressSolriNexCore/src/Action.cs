/*
 * Wraps one command for the SolriNex host: a designer-built component holds the command's name, UI
 * text, image and state flags, registers itself on EndInit, and turns host requests into events.
 * Every execute overload funnels into the DoExecute that takes an exec option, which sends help
 * requests to ShowHelp and all others to Execute. Status requests go through OnQueryStatus, which
 * raises BeforeQueryStatus, builds a vsCommandStatus from the state flags and then lets
 * QueryStatus handlers override it. Plain buttons from CreateButton and buttons adopted by
 * AssignMenuButton get their Click wired to DoExecute(), and Dispose or DeleteMenuButton removes
 * the button. Event argument objects for execute, status and availability are cached per instance
 * and reused on every call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using DevExpress.SolriNex.Core.Design;
using EnvDTE;
using TextEditor = DevExpress.SolriNex.Core.Design.TextEditor;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Component that backs one command. A form's EndInit registers it with SolriNex. It then
	/// serves execute, help, status and availability requests for that command, and it can own one
	/// menu button.
	/// </summary>
	[DefaultEvent("Execute")]
	public class Action : Component, ISupportInitialize
	{
		/// <summary>
		/// Backing field for Registered; within this class it is only ever cleared, by
		/// DeleteMenuButton.
		/// </summary>
		private bool _Registered;
		private bool _RegisterInVS;
		/// <summary>
		/// _Invisible, _Latched and _Ninched, together with _Supported and _Enabled below, are the
		/// inputs that GetStatus combines into a vsCommandStatus.
		/// </summary>
		private bool _Invisible;
		private bool _Latched;
		private bool _Ninched;
		/// <summary>
		/// These three argument objects are created lazily on first use and reused by
		/// OnQueryStatus, OnExecute and GetAvailability; each call overwrites their values, so a
		/// handler must not keep one past its own invocation.
		/// </summary>
		private QueryStatusEventArgs _QueryStatusArgs;
		private ExecuteEventArgs _ExecuteEventArgs;
		private CheckActionAvailabilityEventArgs _AvailabilityEventArgs;
		/// <summary>
		/// The single button owned by this action, or null. It is set by CreateButton,
		/// CreateVsCommandButton, AssignMenuButton or MenuButtonObject.
		/// </summary>
		private IMenuButton _MenuButton;
		/// <summary>
		/// Filled from a string by the string DoExecute overloads and cleared by all the others
		/// before Execute runs.
		/// </summary>
		private ParameterCollection _Parameters = new ParameterCollection();
		private VsCommonBar _CommonMenu;

		private bool _RegisterInCR = true;
		private bool _RegisterMenuButton = true;
		protected string _ActionName = string.Empty;
		private string _ButtonText = string.Empty;
		private string _Description = string.Empty;
		/// <summary>
		/// Starts at 1 and is overwritten with the button's Index when a PositionMenuButton handler
		/// places the button.
		/// </summary>
		private int _Position = 1;
		private string _ParentMenu = string.Empty;
		private bool _Supported = true;
		private bool _Enabled = true;
		/// <summary>
		/// Never replaced, so Image, ImageBackColor and TransparentBitmap all read and write this
		/// same object.
		/// </summary>
		private TransparentBitmap _Image = new TransparentBitmap();
		private bool _VisibleToUsers = true;
		private bool _UseFeatureUI = true;
		private string _GroupName = string.Empty;
		public Action()
		{

		}

		public Action(System.ComponentModel.IContainer container)
		{
			// Once added, the container's disposal disposes this component, and Dispose then
			// removes any menu button.
			container.Add(this);
		}

		/// <summary>
		/// Nothing happens here; registration waits for EndInit so that the designer has already
		/// assigned ActionName and every other property.
		/// </summary>
		public void BeginInit()
		{
		}

		/// <summary>
		/// Registration happens only at run time and only for a named action. Any failure is logged
		/// and does not stop initialization.
		/// </summary>
		public void EndInit()
		{
			if (!DesignMode)
			{
				if (_ActionName != "")
				{
					try
					{
						// Register receives the whole component, so it sees every property value
						// set before EndInit.
						SolriNex.Command.Register(this);
					}
					catch (System.Exception exc)
					{
						DevExpress.SolriNex.Diagnostics.Commands.Log.SendException(string.Format("RegisterIfNeeded: Exception raised calling SolriNex.RegisterCommand for the {0} command.", _ActionName), exc);
					}
				}
			}
		}

		/// <summary>
		/// A click runs the parameterless DoExecute, so Parameters are cleared and varIn/varOut
		/// start as null.
		/// </summary>
		private void ehMenuButton_Click(object sender, MenuButtonClickEventArgs e)
		{
			DoExecute();
		}

		/// <summary>
		/// Callers have already caught the exception before calling this, so an override changes
		/// only how the failure is reported.
		/// </summary>
		protected virtual void HandleException(string aEventName, Exception aException)
		{
			DevExpress.SolriNex.Diagnostics.Commands.Log.SendException(string.Format("Exception thrown in a handler for the {0} event. Command: {1}.", aEventName, _ActionName), aException);
		}

		protected override void Dispose(bool disposing)
		{
			// Click is unsubscribed before Delete, so the removed button no longer holds a
			// delegate back to this component. This happens only on an explicit dispose.
			if (disposing && _MenuButton != null)
			{
				_MenuButton.Click -= new MenuButtonClickEventHandler(ehMenuButton_Click);
				_MenuButton.Delete();
				_MenuButton = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A button created for a Visual Studio command keeps its own action string and shortcut
		/// text. Only plain buttons get the "DX.Action." string and SolriNex shortcut text.
		/// </summary>
		private void SetMenuButtonProperties(bool isVsCommand)
		{
			// Returns quietly when there is no button, so callers need not check first.
			if (_MenuButton == null)
				return;

			_MenuButton.Caption = _ButtonText;
			// The tag is "DX." plus the action name; for ActionName "Foo" it is "DX.Foo".
			// AssignMenuButton compares against this same value.
			_MenuButton.Tag = GetTag();
			if (_Image != null && _Image.Bitmap != null)
			{
				// When a mask bitmap exists, the two-bitmap SetFace is used; otherwise only the
				// image is passed.
				if (_Image.MaskBitmap == null)
					_MenuButton.SetFace(_Image.Bitmap);
				else
					_MenuButton.SetFace(_Image.Bitmap, _Image.MaskBitmap);
			}

			if (!isVsCommand)
			{
				_MenuButton.OnAction = DXAction;
				_MenuButton.ShortcutText = GetShortcutText();
			}
		}

		private string GetShortcutText()
		{
			return SolriNex.StrUtil.SeparateValues(SolriNex.Key.ActionToKeyNames(_ActionName), ", ");
		}

		/// <summary>
		/// Returns null when there is no container. With a VS command, it first tries a
		/// command-bound control and falls back to a plain button; in this branch the fallback
		/// button is never moved. Without a command, it adds a plain button and either lets a
		/// PositionMenuButton handler place it, copying the resulting Index into Position, or moves
		/// it to the given position. The returned button can be null when creation failed and was
		/// logged.
		/// </summary>
		protected internal virtual IMenuButton CreateMenuButton(EnvDTE.Command command, IMenuContainer container, int position)
		{
			if (container == null)
				return null;
			if (command != null)
			{
				if (!(CreateVsCommandButton(command, container, position)))
					CreateButton(container);
				return _MenuButton;
			}

			CreateButton(container);
			if (PositionMenuButton != null)
			{
				PositionMenuButton(new PositionMenuButtonEventArgs(container, _MenuButton));
				_Position = _MenuButton.Index;
			}
			else
				_MenuButton.MoveTo(position);
			return _MenuButton;
		}

		/// <summary>
		/// The properties are set as for a plain button before Click is wired. Any failure is
		/// logged and not rethrown.
		/// </summary>
		private void CreateButton(IMenuContainer container)
		{
			try
			{
				_MenuButton = container.AddButton();
				SetMenuButtonProperties(false);
				_MenuButton.Click += new MenuButtonClickEventHandler(ehMenuButton_Click);
			}
			catch (System.Exception e)
			{
				DevExpress.SolriNex.Diagnostics.Commands.Log.SendException(e);
			}
		}

		/// <summary>
		/// The bar is taken from the container itself or from a popup's Bar. cmdName and barName
		/// are captured first so the log message names them if CreateControlForCommand fails.
		/// Returning false lets CreateMenuButton fall back to a plain button. Click is not wired
		/// here. If the control is not an IMenuButton, _MenuButton becomes null and true is still
		/// returned.
		/// </summary>
		private bool CreateVsCommandButton(EnvDTE.Command command, IMenuContainer container, int position)
		{
			string cmdName = string.Empty;
			string barName = string.Empty;
			MenuBar bar = container as MenuBar;
			if (bar == null && container is IMenuPopup)
				bar = (container as IMenuPopup).Bar;

			try
			{
				cmdName = command.Name;
				barName = bar.Name;
				IMenuControl cmd = Manager.Menus.CreateControlForCommand(command, bar, position);
				_MenuButton = cmd as IMenuButton;
				SetMenuButtonProperties(true);
			}
			catch (System.Exception exc)
			{
				string sMsg = string.Format("Can not create control for command: {0}, {1}, {2}", cmdName, barName, position);
				DevExpress.SolriNex.Diagnostics.Commands.Log.SendException(sMsg, exc);
				return false;
			}
			return true;
		}

		/// <summary>
		/// For ActionName "Foo" this gives "DX.Action.Foo". It is written to OnAction on plain
		/// buttons, and AssignMenuButton uses it to recognize them.
		/// </summary>
		private string DXAction
		{
			get { return "DX.Action." + _ActionName; }
		}

		/// <summary>
		/// The setter only stores the reference; it neither wires Click nor sets any button
		/// properties.
		/// </summary>
		internal IMenuButton MenuButtonObject
		{
			get { return _MenuButton; }
			set { _MenuButton = value; }
		}

		protected internal virtual IMenuButton MenuButton
		{
			get { return _MenuButton; }
		}

		/// <summary>
		/// Only the shortcut text is refreshed, so the button shows the current key bindings; the
		/// caption, tag and image stay as they are.
		/// </summary>
		internal virtual void ShortcutUpdated()
		{
			if (_MenuButton != null)
				_MenuButton.ShortcutText = GetShortcutText();
		}

		internal string GetTag()
		{
			return "DX." + _ActionName;
		}

		/// <summary>
		/// A button is adopted only if its caption, tag, OnAction and shortcut text all equal what
		/// SetMenuButtonProperties(false) would write; for "Foo" that means tag "DX.Foo" and
		/// OnAction "DX.Action.Foo". Any mismatch leaves the action without a button.
		/// </summary>
		internal void AssignMenuButton(IMenuButton button)
		{
			if (button == null)
				return;
			if ((button.Caption != ButtonText) || button.Tag != GetTag())
				return;
			if (button.OnAction != DXAction)
				return;
			if (button.ShortcutText != GetShortcutText())
				return;
			_MenuButton = button;
			_MenuButton.Click += new MenuButtonClickEventHandler(ehMenuButton_Click);
		}

		public virtual void DoQueryStatus(EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText)
		{
			OnQueryStatus(neededText, ref status, ref commandText);
		}

		public virtual void DoShowHelp(ref object aVarIn, ref object aVarOut, ref bool aHandled)
		{
			ShowHelpEventArgs ea = new ShowHelpEventArgs();
			ea.VarIn = aVarIn;
			ea.VarOut = aVarOut;
			// Handled starts as true, so the caller is told the request was handled even when no
			// ShowHelp handler exists, unless a handler sets it to false.
			ea.Handled = true;
			ea.Action = this;
			OnShowHelp(ea);
			aVarIn = ea.VarIn;
			aVarOut = ea.VarOut;
			aHandled = ea.Handled;
		}

		/// <summary>
		/// A ShowHelp exec option is answered by DoShowHelp; every other option goes to OnExecute.
		/// </summary>
		public virtual void DoExecute(EnvDTE.vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			if (executeOption == EnvDTE.vsCommandExecOption.vsCommandExecOptionShowHelp)
				DoShowHelp(ref varIn, ref varOut, ref handled);
			else
				OnExecute(executeOption, ref varIn, ref varOut, ref handled);
		}

		/// <summary>
		/// The overloads without a string clear the parameter values first, while the string
		/// overloads fill Parameters from the string and also pass it as varIn. All of them use
		/// vsCommandExecOptionDoDefault.
		/// </summary>
		public virtual void DoExecute(ref object aVarIn, ref object aVarOut, ref bool aHandled)
		{
			Parameters.ClearValues();
			DoExecute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref aVarIn, ref aVarOut, ref aHandled);
		}

		public virtual void DoExecute(ref object aVarIn, ref object aVarOut)
		{
			bool vHandled = false;
			Parameters.ClearValues();
			DoExecute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref aVarIn, ref aVarOut, ref vHandled);
		}

		public virtual void DoExecute(ref object aVarIn)
		{
			object vVarOut = null;
			bool vHandled = false;
			Parameters.ClearValues();
			DoExecute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref aVarIn, ref vVarOut, ref vHandled);
		}

		/// <summary>
		/// The caller's handled flag is passed by reference, so the Execute handler's verdict comes
		/// back to the caller.
		/// </summary>
		public virtual void DoExecute(string parameters, ref bool handled)
		{
			object aVarIn = parameters;
			Parameters.AssignValues(parameters);
			object aVarOut = null;
			DoExecute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref aVarIn, ref aVarOut, ref handled);
		}

		public virtual void DoExecute(string aParameters)
		{
			object aVarIn = aParameters;
			Parameters.AssignValues(aParameters);
			object aVarOut = null;
			bool aHandled = false;
			DoExecute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref aVarIn, ref aVarOut, ref aHandled);
		}

		public virtual void DoExecute(ref bool aHandled)
		{
			object aVarIn = null;
			object aVarOut = null;
			Parameters.ClearValues();
			DoExecute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref aVarIn, ref aVarOut, ref aHandled);
		}

		public virtual void DoExecute()
		{
			object aVarIn = null;
			object aVarOut = null;
			bool aHandled = false;
			Parameters.ClearValues();
			DoExecute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref aVarIn, ref aVarOut, ref aHandled);
		}

		/// <summary>
		/// The cached args are reset to Available = true and given the parameters for each call. A
		/// handler exception is not caught here or in OnCheckAvailability, so it reaches the
		/// caller, but the finally block still clears the args.
		/// </summary>
		public virtual bool GetAvailability(string parameters)
		{
			if (_AvailabilityEventArgs == null)
				_AvailabilityEventArgs = new CheckActionAvailabilityEventArgs(this);
			_AvailabilityEventArgs.Action = this;
			_AvailabilityEventArgs.Available = true;
			_AvailabilityEventArgs.SetParameters(parameters);
			try
			{
				return OnCheckAvailability(_AvailabilityEventArgs);
			}
			finally
			{
				_AvailabilityEventArgs.ClearValues();
			}
		}

		public void DeleteMenuButton()
		{
			if (_MenuButton == null)
				return;
			// Returns quietly without a button. Otherwise it deletes the button and marks the
			// action as not registered.
			_MenuButton.Delete();
			_MenuButton = null;
			Registered = false;
		}

		public override string ToString()
		{
			return _ActionName;
		}

		/// <summary>
		/// With no Execute subscriber nothing happens, and varIn, varOut and handled keep the
		/// caller's values.
		/// </summary>
		public virtual void OnExecute(EnvDTE.vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			if (Execute != null)
			{
				if (_ExecuteEventArgs == null)
					_ExecuteEventArgs = new ExecuteEventArgs();

				// Only the two prompt options are mapped; DoDefault and every other option give
				// ActionPromptOption.Default.
				ActionPromptOption promptOption = ActionPromptOption.Default;
				switch (executeOption)
				{
					case EnvDTE.vsCommandExecOption.vsCommandExecOptionPromptUser:
						promptOption = ActionPromptOption.PromptUser;
						break;
					case EnvDTE.vsCommandExecOption.vsCommandExecOptionDoPromptUser:
						promptOption = ActionPromptOption.DoNotPrompt;
						break;
				}

				// The values are copied in before the handler runs and copied back only after it
				// returns normally.
				_ExecuteEventArgs.SetValues(promptOption, this, varIn, varOut, true);
				try
				{
					Execute(_ExecuteEventArgs);
					varIn = _ExecuteEventArgs.VarIn;
					varOut = _ExecuteEventArgs.VarOut;
					handled = _ExecuteEventArgs.Handled;
				}
				catch (System.Exception e)
				{
					// After an exception, handled is set to false and varIn and varOut keep the
					// values they had before the handler ran.
					handled = false;
					HandleException("Execute", e);
				}
			}
		}

		/// <summary>
		/// A null argument gives false and no subscriber gives true; otherwise the result is
		/// whatever the handlers leave in Available, which GetAvailability presets to true.
		/// </summary>
		public virtual bool OnCheckAvailability(CheckActionAvailabilityEventArgs args)
		{
			if (args == null)
				return false;

			if (CheckAvailability != null)
			{
				CheckAvailability(args);
				return args.Available;
			}
			else
				return true;
		}

		public virtual void OnShowHelp(ShowHelpEventArgs ea)
		{
			if (ShowHelp != null)
			{
				try
				{
					ShowHelp(ea);
				}
				catch (System.Exception e)
				{
					HandleException("ShowHelp", e);
				}
			}
		}

		public virtual void OnBeforeQueryStatus(QueryStatusEventArgs ea)
		{
			if (BeforeQueryStatus != null)
			{
				try
				{
					BeforeQueryStatus(ea);
				}
				catch (System.Exception e)
				{
					HandleException("BeforeQueryStatus", e);
				}
			}
		}

		/// <summary>
		/// Defaults are computed first, then QueryStatus handlers may change them, and finally
		/// Status and ActionText are written back to the caller. A handler exception is logged and
		/// the defaults remain.
		/// </summary>
		public virtual void OnQueryStatus(EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText)
		{
			if (_QueryStatusArgs == null)
				_QueryStatusArgs = new QueryStatusEventArgs();
			_QueryStatusArgs.SetValues(this, neededText, status, commandText);
			DoDefaultQueryStatus(_QueryStatusArgs);
			if (QueryStatus != null)
			{
				try
				{
					QueryStatus(_QueryStatusArgs);
				}
				catch (System.Exception e)
				{
					HandleException("QueryStatus", e);
				}
			}

			status = _QueryStatusArgs.Status;
			commandText = _QueryStatusArgs.ActionText;
		}

		/// <summary>
		/// BeforeQueryStatus runs before GetStatus, so a handler that changes Enabled, Latched or
		/// the other flags affects the result. For the None and Status requests only Status is set.
		/// Any other text request gets ActionText from GetNeededText, and Status keeps its incoming
		/// value.
		/// </summary>
		protected virtual void DoDefaultQueryStatus(QueryStatusEventArgs ea)
		{
			OnBeforeQueryStatus(ea);

			if (ea.NeededText == EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
			{
				ea.Status = GetStatus();
				return;
			}

			if (ea.NeededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedStatus)
			{
				ea.Status = GetStatus();
				return;
			}

			ea.ActionText = GetNeededText();
		}

		protected virtual object GetNeededText()
		{
			return ActionName;
		}

		/// <summary>
		/// With the defaults (Supported and Enabled true, the rest false) the result is Supported |
		/// Enabled. With Supported false, the base is Unsupported, and the other flags are still
		/// added with OR.
		/// </summary>
		protected virtual EnvDTE.vsCommandStatus GetStatus()
		{
			EnvDTE.vsCommandStatus status;
			if (_Supported)
				status = EnvDTE.vsCommandStatus.vsCommandStatusSupported;
			else
				status = EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
			if (_Invisible)
				status |= EnvDTE.vsCommandStatus.vsCommandStatusInvisible;
			if (_Enabled)
				status |= EnvDTE.vsCommandStatus.vsCommandStatusEnabled;
			if (_Latched)
				status |= EnvDTE.vsCommandStatus.vsCommandStatusLatched;
			if (_Ninched)
				status |= EnvDTE.vsCommandStatus.vsCommandStatusNinched;
			return status;
		}

		#region Properties

		/// <summary>
		/// Hidden from the designer and not serialized, so its value exists only at run time.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Registered
		{
			get { return _Registered; }
			set { _Registered = value; }
		}

		[DefaultValue(false), Category("Registration")]
		[Description("Registers this action as a Visual Studio command. If false, you can still bind a keystroke to this action in the SolriNex Options dialog on the Shortcuts page. If true, this action will be available in the Visual Studio Options dialog on the Keyboard page. If you want to place this action in a menu or on a command bar, then you must set this property to true.")]
		public virtual bool RegisterInVS
		{
			get { return _RegisterInVS; }
			set { _RegisterInVS = value; }
		}

		[Category("Registration"), DefaultValue(true)]
		[Description("Registers this action with SolriNex. If false, this action may still be available in the Visual Studio Options dialog on the Keyboard page. If you want to place this action in a menu or on a command bar, then you must set this property to true. If true, you can bind a keystroke to this action in the SolriNex Options dialog on the Shortcuts page.")]
		public virtual bool RegisterInCR
		{
			get { return _RegisterInCR; }
			set { _RegisterInCR = value; }
		}

		[DefaultValue(true), Category("Registration")]
		[Description("Registers this menu button for Visual Studio command. It works only if option RegisterInVS is set to true.")]
		public virtual bool RegisterMenuButton
		{
			get { return _RegisterMenuButton; }
			set { _RegisterMenuButton = value; }
		}

		[RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("UI")]
		[Description("Sets the name of the parenting command bar. If you want to create a menu item for this action, specify the name of the parenting command bar here (e.g., \"Tools\"). Note, parent bar is created in CommonMenu.")]
		public virtual string ParentMenu
		{
			get { return _ParentMenu; }
			set
			{
				if (_ParentMenu == value)
					return;
				_ParentMenu = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("SolriNex")]
		[Description("Parameters for this action. Users can specify parameters on the SolriNex Shortcuts options page.")]
		public virtual ParameterCollection Parameters
		{
			// Read-only; Content serialization makes the designer write the items of the
			// collection rather than replace it.
			get { return _Parameters; }
		}

		[DefaultValue(1), Category("UI")]
		[Description("Sets the position for this action in the specified ParentMenu. The first position is one. If you specify zero for this value, the item will appended to the end of the menu. If you specify a negative number, the menu item position will be calculated from the end of the menu (e.g., if Position equals -1 then this menu item will be inserted before the last entry).")]
		public virtual int Position
		{
			get { return _Position; }
			set { _Position = value; }
		}

		[DefaultValue(false), Category("Default")]
		[Description("Sets the indeterminate state (neither checked nor cleared) for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
		public virtual bool Ninched
		{
			get { return _Ninched; }
			set { _Ninched = value; }
		}

		[DefaultValue(false), Category("Default")]
		[Description("Sets the latched (e.g., selected or checked) state for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
		public virtual bool Latched
		{
			get { return _Latched; }
			set { _Latched = value; }
		}

		[DefaultValue(true), Category("Default")]
		[Description("Sets the enabled state for this command in the current context. You can change this property in a BeforeQueryStatus event handler.")]
		public virtual bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}

		[Category("UI")]
		[Description("Sets the bitmap image for this action. Action images are optional, but can be useful for menu items and toolbar buttons inside the IDE.")]
		public virtual Bitmap Image
		{
			// The bitmap is stored inside _Image, whose mask and transparent colour
			// SetMenuButtonProperties also uses.
			get { return _Image.Bitmap; }
			set { _Image.Bitmap = value; }
		}

		[Category("UI")]
		[Description("Sets the image background color for this action. It is used to determine which color is to be treated as transparent in the bitmap assigned to the Image property.")]
		public virtual Color ImageBackColor
		{
			get { return _Image.TransparentColor; }
			set { _Image.TransparentColor = value; }
		}

		[DefaultValue(false), Category("Default")]
		[Description("Sets the visibility for this action.")]
		public virtual bool Invisible
		{
			get { return _Invisible; }
			set { _Invisible = value; }
		}

		[DefaultValue(true), Category("Default")]
		[Description("Indicates if this action is supported in the current context. You can change this property in a BeforeQueryStatus event handler.")]
		public virtual bool Supported
		{
			get { return _Supported; }
			set { _Supported = value; }
		}

		[DefaultValue(""), Category("Default")]
		[Description("The name of the action.")]
		public virtual string ActionName
		{
			get { return _ActionName; }
			set { _ActionName = value; }
		}

		[DefaultValue(""), Category("Default")]
		[Description("The name of the action group.")]
		public virtual string GroupName
		{
			get { return _GroupName; }
			set { _GroupName = value; }
		}

		[DefaultValue(""), Category("Default")]
		[Description("The text for buttons and menu items associated with this action.")]
		public virtual string ButtonText
		{
			get { return _ButtonText; }
			set { _ButtonText = value; }
		}

		[DefaultValue(""), Category("Default")]
		[Description("A hint associated with this action.")]
		[Editor(typeof(TextEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		/// <summary>
		/// Exposes the whole image object, including its mask, which no designer property sets
		/// directly.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual TransparentBitmap TransparentBitmap
		{
			get { return _Image; }
		}

		[Category("UI"), RefreshProperties(RefreshProperties.All)]
		[Description("")]
		public virtual VsCommonBar CommonMenu
		{
			get { return _CommonMenu; }
			set
			{
				if (_CommonMenu == value)
					return;
				_CommonMenu = value;
			}
		}

		[DefaultValue(true), Category("UI")]
		[Description("If true, this Action will be visible to users, and appear in the command list on the Shortcuts options page, and will also be documented in the user guide. Setting this property to false will prevent this Action from appearing in the command list, however bindings to this Action can still be established by typing in the Action name.")]
		public virtual bool VisibleToUsers
		{
			get { return _VisibleToUsers; }
			set { _VisibleToUsers = value; }
		}

		[DefaultValue(true), Category("UI")]
		[Description("Use Feature UI before execute this action.")]
		public virtual bool UseFeatureUI
		{
			get { return _UseFeatureUI; }
			set { _UseFeatureUI = value; }
		}

		#region Events

		/// <summary>
		/// The Synchronized attribute locks the add and remove accessors of these events, so
		/// subscriptions made from several threads are serialized.
		/// </summary>
		[Description("Occurs when this action is executed.")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event CommandExecuteEventHandler Execute;

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event ShowHelpEventHandler ShowHelp;

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event QueryStatusEventHandler QueryStatus;

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event QueryStatusEventHandler BeforeQueryStatus;

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event CheckActionAvailabilityEventHandler CheckAvailability;

		/// <summary>
		/// This event is raised only on CreateMenuButton's path without a VS command.
		/// </summary>
		[Description("Occurs when the menu button for this action is being positioned within its parent menu or toolbar. Handling this, allows precise positioning of the menu button.")]
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event PositionMenuButtonEventHandler PositionMenuButton;
		#endregion

		#endregion
	}
}
