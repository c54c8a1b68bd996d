/*
 * Inline auto-completion engine that suggests a completion while the user types identifiers, and
 * is registered with the host in InitializePlugIn. An identifier keystroke starts tmrActivate. Its
 * tick calls Activate, which runs DoAutoCompleteLookup. The lookup computes Match around the
 * caret, fills Suggestions from the registered extensions, or from the list a text command
 * supplied through EventNexus_AfterTextExpansion, and inserts the untyped rest of the current
 * suggestion as selected text. Further typing, cycling, accepting or accepting up to the next
 * uppercase letter all edit that selected text. Caret moves, clicks, undo, view switches,
 * IntelliSense and builds call Deactivate, which clears the shared session state. Suspend and
 * Resume keep a nesting count that blocks activation while it is above zero.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using DevExpress.SolriNex.Diagnostics.Intellassist;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.Win32;

namespace DX_IntellassistEngine {
	/// <summary>
	/// Implements IIntellassistEngine and registers itself as the engine in InitializePlugIn, so
	/// the engine's public members (Cancel, Suspend, Resume, Suggestions, ShowShortcutsHint) can be
	/// reached through that registration.
	/// </summary>
	public class IntellassistEnginePlugIn : StandardPlugIn, IIntellassistEngine {

		/// <summary>
		/// Storage section that LoadActivationSettings reads the default activation lengths from;
		/// per-extension overrides use the extension name as the section instead.
		/// </summary>
		const string STR_Defaults = "Defaults";
		/// <summary>
		/// Indices into shIntellassist.Shortcuts; they must match the order in which
		/// InitializeComponent adds the rows (cycle forward, cycle back, accept, next uppercase),
		/// or ShowShortcutsHint will hide the wrong rows.
		/// </summary>
		const int INT_IntellassistCycleForwardIndex = 0;
		const int INT_IntellassistCycleBackIndex = 1;
		const int INT_IntellassistAcceptIndex = 2;
		const int INT_IntellassistNextUppercaseIndex = 3;

		private DevExpress.SolriNex.Core.Action actIntellassistNextUppercase;
		private DevExpress.SolriNex.Core.Action actTriggerIntellassist;
		private DevExpress.SolriNex.Core.Action actIntellassistCycleBack;
		private DevExpress.SolriNex.Core.Action actIntellassistCycleForward;
		private DevExpress.SolriNex.Core.Action actIntellassistAccept;
		private DevExpress.SolriNex.PlugInCore.BigHint bhIntellassist;
		private DevExpress.SolriNex.Core.Action actIntellassistCancel;
		private System.Windows.Forms.Timer tmrActivate;
		private System.Windows.Forms.Timer tmrDeactivate;
		private System.Windows.Forms.Timer tmrBigHint;
		private System.ComponentModel.IContainer components;
		private DevExpress.SolriNex.Extensions.ContextProvider ctxIntellassistSuspended;
		private DevExpress.SolriNex.Core.TextCommand txtCmdIntellassist;
		private DevExpress.SolriNex.Core.ShortcutsHint shIntellassist;
		private MessageHintBase _BigHint;

		/// <summary>
		/// Set to true only at the end of a successful Activate and cleared by Deactivate; most
		/// event handlers do nothing while it is false.
		/// </summary>
		private bool _Active = false;
		/// <summary>
		/// Nesting count for Suspend/Resume; Suspended is true while it is above zero, so two
		/// suspenders need two resumes.
		/// </summary>
		private int _SuspendCount = 0;
		/// <summary>
		/// Written by CollectSuggestions and read by ProcessRightText, which trims right text only
		/// when the last lookup ran in code.
		/// </summary>
		private ActivationType _LastActivationType = ActivationType.InCode;
		/// <summary>
		/// Text of the last insertion made with select set to true, and empty after a non-selecting
		/// insertion; ShowShortcutsHint treats any uppercase letter in it as a case mismatch.
		/// </summary>
		private string _LastInsertedText;
		/// <summary>
		/// View and document captured by Activate and cleared by Deactivate; InsertText,
		/// DeleteSelectedText and the selection adjusters work on them instead of on whatever view
		/// is active later.
		/// </summary>
		private TextView _ActiveView;
		private TextDocument _ActiveTextDocument;
		private IntellassistMatch _Match;
		private IntellassistSuggestions _Suggestions;
		/// <summary>
		/// Non-null only from EventNexus_AfterTextExpansion until Deactivate. While set,
		/// DoAutoCompleteLookup filters this list instead of querying extensions, and tmrDeactivate
		/// does not end the session.
		/// </summary>
		private IntellassistSuggestions _AlternateSuggestions;
		/// <summary>
		/// Selection saved before a text-command list is shown; Deactivate restores it only when
		/// the session ends by acceptance and this is still set.
		/// </summary>
		private SelectionState _SelectionState;
		/// <summary>
		/// Comma-joined texts of the command-supplied suggestions, used as the history key that
		/// records which of them was last accepted.
		/// </summary>
		private string _AlternateSuggestionId;
		private IntellassistUI _UI;
		/// <summary>
		/// Counts consecutive lookups whose top suggestion equals _LastSuggestion, that is, how
		/// often the user typed on without taking the same offer.
		/// </summary>
		private int _IgnoreCount;
		private IntellassistSuggestion _LastAcceptedSuggestion;
		private IntellassistSettings _Settings;
		private GetIntellassistSuggestionsEventArgs _GetSuggestionArgs;
		bool _HighlightCaseMismatches = true;
		/// <summary>
		/// _LastSuggestion is the suggestion last offered. _LastDeletedSuggestion is the one
		/// removed with Edit.Delete; DoAutoCompleteLookup will not offer it again until a different
		/// suggestion comes up.
		/// </summary>
		string _LastSuggestion = string.Empty;
		string _LastDeletedSuggestion = string.Empty;
		/// <summary>
		/// Prefixes recognized in the text command's comma-separated parameters: the first two set
		/// an image index or a hint for following items, and the third asks for a leading space.
		/// </summary>
		string STR_ImageIndexPrefix = "$ImageIndex.";
		string STR_HintPrefix = "$Hint.";
		string STR_AddSpace = "$AddSpace";
		string STR_IntellassistStorageCategory = "Editor\\Auto Complete\\Intellassist";
		string STR_AlternateSuggestionStoragePage = "Alternate Suggestions";
		string STR_History = "History";

		public IntellassistEnginePlugIn() : base() {
			InitializeComponent();
		}

		/// <summary>
		/// Registration comes first, then settings are loaded so the timer intervals are set before
		/// any typing event can start a timer. The after-expansion handler subscribed here also
		/// unsubscribes itself the first time it runs.
		/// </summary>
		public override void InitializePlugIn() {
			SolriNex.Interfaces.RegisterIntellassistEngine(this);
			LoadSettings();
			EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
			EventNexus.SolutionBuildStarting += new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone += new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
		}
		private void LoadSettings() {
			LoadSetupSettings();
			LoadActivationSettings();
		}
		/// <summary>
		/// Detaches the same handlers that InitializePlugIn attached and unregisters the engine.
		/// </summary>
		public override void FinalizePlugIn() {
			EventNexus.SolutionBuildStarting -= new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone -= new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
			SolriNex.Interfaces.UnregisterIntellassistEngine();
		}

		#region Component Designer generated code
		/// <summary>
		/// Designer-built wiring. Each action's Execute maps to a handler below, tmrBigHint gets a
		/// 1500 ms interval, and the five shortcut rows are added in the order the INT_ index
		/// constants expect. The host editor events are routed to the IntellassistEnginePlugIn_
		/// handlers.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.Parameter acceptKeyParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(IntellassistEnginePlugIn));
			DevExpress.SolriNex.Core.ShortcutsHintRow cycleForwardRow = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow cycleBackRow = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow acceptRow = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow nextUppercaseRow = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow anyOtherKeyRow = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			this.tmrActivate = new System.Windows.Forms.Timer(this.components);
			this.tmrDeactivate = new System.Windows.Forms.Timer(this.components);
			this.actIntellassistNextUppercase = new DevExpress.SolriNex.Core.Action(this.components);
			this.actIntellassistCycleBack = new DevExpress.SolriNex.Core.Action(this.components);
			this.actTriggerIntellassist = new DevExpress.SolriNex.Core.Action(this.components);
			this.actIntellassistCycleForward = new DevExpress.SolriNex.Core.Action(this.components);
			this.actIntellassistAccept = new DevExpress.SolriNex.Core.Action(this.components);
			this.bhIntellassist = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
			this.tmrBigHint = new System.Windows.Forms.Timer(this.components);
			this.actIntellassistCancel = new DevExpress.SolriNex.Core.Action(this.components);
			this.ctxIntellassistSuspended = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.txtCmdIntellassist = new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.shIntellassist = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistNextUppercase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleBack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actTriggerIntellassist)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleForward)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bhIntellassist)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistCancel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxIntellassistSuspended)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdIntellassist)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// tmrActivate
			// 
			this.tmrActivate.Tick += new System.EventHandler(this.tmrActivate_Tick);
			// 
			// tmrDeactivate
			// 
			this.tmrDeactivate.Tick += new System.EventHandler(this.tmrDeactivate_Tick);
			// 
			// actIntellassistNextUppercase
			// 
			this.actIntellassistNextUppercase.ActionName = "IntellassistNextUppercase";
			this.actIntellassistNextUppercase.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actIntellassistNextUppercase.Description = "Accepts a portion of the suggestion provided by Intellassist, up to the next uppercase letter.";
			this.actIntellassistNextUppercase.Image = null;
			this.actIntellassistNextUppercase.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			this.actIntellassistNextUppercase.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actIntellassistNextUppercase_Execute);
			// 
			// actIntellassistCycleBack
			// 
			this.actIntellassistCycleBack.ActionName = "IntellassistCycleBack";
			this.actIntellassistCycleBack.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actIntellassistCycleBack.Description = "Cycles back to the previous Intellassist suggestion, and wraps around to the end if the first suggestion is already displayed.";
			this.actIntellassistCycleBack.Image = null;
			this.actIntellassistCycleBack.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			this.actIntellassistCycleBack.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actIntellassistCycleBack_Execute);
			// 
			// actTriggerIntellassist
			// 
			this.actTriggerIntellassist.ActionName = "Intellassist";
			this.actTriggerIntellassist.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTriggerIntellassist.Description = "Invokes Intellassist at the caret.";
			this.actTriggerIntellassist.Image = null;
			this.actTriggerIntellassist.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			this.actTriggerIntellassist.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actTriggerIntellassist_Execute);
			// 
			// actIntellassistCycleForward
			// 
			this.actIntellassistCycleForward.ActionName = "IntellassistCycleForward";
			this.actIntellassistCycleForward.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actIntellassistCycleForward.Description = "Cycles forward to the next Intellassist suggestion, and wraps around to the beginning if the last suggestion is already displayed.";
			this.actIntellassistCycleForward.Image = null;
			this.actIntellassistCycleForward.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			this.actIntellassistCycleForward.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actIntellassistCycleForward_Execute);
			// 
			// actIntellassistAccept
			// 
			this.actIntellassistAccept.ActionName = "IntellassistAccept";
			this.actIntellassistAccept.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actIntellassistAccept.Description = "Accepts the current suggestion provided by Intellassist.";
			this.actIntellassistAccept.Image = null;
			this.actIntellassistAccept.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			acceptKeyParameter.DefaultValue = "";
			acceptKeyParameter.Description = "Optional parameter describing the key pressed to accept Intellassist. One of \"enter\", \"dot\", or \"paren\".";
			acceptKeyParameter.Name = "AcceptKey";
			acceptKeyParameter.Optional = true;
			this.actIntellassistAccept.Parameters.Add(acceptKeyParameter);
			this.actIntellassistAccept.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actIntellassistAccept_Execute);
			this.actIntellassistAccept.UseFeatureUI = false;
			// 
			// bhIntellassist
			// 
			this.bhIntellassist.Color = System.Drawing.Color.DarkGray;
			this.bhIntellassist.DisableOnDismiss = false;
			this.bhIntellassist.DisplayLimit = 1;
			this.bhIntellassist.Feature = "Intellassist";
			this.bhIntellassist.IsSingleton = false;
			this.bhIntellassist.OptionsPath = null;
			this.bhIntellassist.ResetDisplayCountOnStartup = true;
			this.bhIntellassist.Text = "This is Intellassist. Press Enter to accept the suggestion, or keep typing to ignore it. You can also press Delete to remove the suggestion.";
			this.bhIntellassist.Title = "Intellassist";
			this.bhIntellassist.UserGuidePage = "Create\\Auto Completion\\Intellassist";
			// 
			// tmrBigHint
			// 
			this.tmrBigHint.Interval = 1500;
			this.tmrBigHint.Tick += new System.EventHandler(this.tmrBigHint_Tick);
			// 
			// actIntellassistCancel
			// 
			this.actIntellassistCancel.ActionName = "IntellassistCancel";
			this.actIntellassistCancel.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actIntellassistCancel.Description = "Cancels Intellassist if it is currently active.";
			this.actIntellassistCancel.Image = ((System.Drawing.Bitmap)(resources.GetObject("actIntellassistCancel.Image")));
			this.actIntellassistCancel.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actIntellassistCancel.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actIntellassistCancel_Execute);
			this.actIntellassistCancel.UseFeatureUI = false;
			// 
			// ctxIntellassistSuspended
			// 
			this.ctxIntellassistSuspended.Description = "Detemines whether or not Intellassist is suspended.";
			this.ctxIntellassistSuspended.ProviderName = "System\\Intellassist Suspended";
			this.ctxIntellassistSuspended.Register = true;
			this.ctxIntellassistSuspended.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIntellassistSuspended_ContextSatisfied);
			// 
			// txtCmdIntellassist
			// 
			this.txtCmdIntellassist.CommandName = "Intellassist";
			this.txtCmdIntellassist.Description = "Presents a list of Intellassist suggestions after text expansion has completed. Pass the suggestions as a comma-separated list of strings to this command. The first parameter can be an optional index into the code structure images included with SolriNex. To specify an image index, make the first parameter \"$ImageIndex.\", followed by the name of the image constant (e.g., \"$ImageIndex.Namespace\", or \"$ImageIndex.Class\").";
			this.txtCmdIntellassist.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdIntellassist_Execute);
			this.txtCmdIntellassist.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtCmdIntellassist_BeforeExpand);
			// 
			// shIntellassist
			// 
			this.shIntellassist.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Normal;
			this.shIntellassist.Behavior = "Behavior";
			this.shIntellassist.FeatureDetail = "Full";
			this.shIntellassist.Key = "Key";
			cycleForwardRow.ActionName = "IntellassistCycleForward";
			cycleForwardRow.Behavior = "Show next suggestion";
			cycleForwardRow.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			cycleForwardRow.RowName = "";
			cycleForwardRow.RowStyle = DevExpress.SolriNex.Core.RowStyle.Top;
			cycleBackRow.ActionName = "IntellassistCycleBack";
			cycleBackRow.Behavior = "Show previous suggestion";
			cycleBackRow.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			cycleBackRow.RowName = "";
			cycleBackRow.RowStyle = DevExpress.SolriNex.Core.RowStyle.Bottom;
			acceptRow.ActionName = "IntellassistAccept";
			acceptRow.Behavior = "Accept the suggestion";
			acceptRow.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Check;
			acceptRow.RowName = "";
			acceptRow.RowStyle = DevExpress.SolriNex.Core.RowStyle.Top;
			nextUppercaseRow.ActionName = "IntellassistNextUppercase";
			nextUppercaseRow.Behavior = "Accept to next uppercase";
			nextUppercaseRow.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Check;
			nextUppercaseRow.RowName = "";
			nextUppercaseRow.RowStyle = DevExpress.SolriNex.Core.RowStyle.Bottom;
			anyOtherKeyRow.ActionName = "$(any other key)";
			anyOtherKeyRow.Behavior = "Replace the selection";
			anyOtherKeyRow.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			anyOtherKeyRow.RowName = "";
			anyOtherKeyRow.RowStyle = DevExpress.SolriNex.Core.RowStyle.Single;
			this.shIntellassist.Shortcuts.Add(cycleForwardRow);
			this.shIntellassist.Shortcuts.Add(cycleBackRow);
			this.shIntellassist.Shortcuts.Add(acceptRow);
			this.shIntellassist.Shortcuts.Add(nextUppercaseRow);
			this.shIntellassist.Shortcuts.Add(anyOtherKeyRow);
			this.shIntellassist.Title = "Intellassist";
			this.shIntellassist.UserGuidePage = "SolriNex\\Create\\Auto Completion\\Intellassist";
			// 
			// IntellassistEnginePlugIn
			// 
			this.IntellisenseDeactivated += new DevExpress.SolriNex.Core.DefaultHandler(this.IntellassistEnginePlugIn_IntellisenseDeactivated);
			this.EditorPaintBackground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.IntellassistEnginePlugIn_EditorPaintBackground);
			this.TextViewActivated += new DevExpress.SolriNex.Core.TextViewHandler(this.IntellassistEnginePlugIn_TextViewActivated);
			this.EditorCharacterTyping += new DevExpress.SolriNex.Core.EditorCharacterTypingEventHandler(this.IntellassistEnginePlugIn_EditorCharacterTyping);
			this.IntellisenseActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.IntellassistEnginePlugIn_IntellisenseActivated);
			this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.IntellassistEnginePlugIn_CommandExecuting);
			this.EditorScrolled += new DevExpress.SolriNex.Core.EditorScrolledEventHandler(this.IntellassistEnginePlugIn_EditorScrolled);
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.IntellassistEnginePlugIn_OptionsChanged);
			this.TipWindowActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.IntellassistEnginePlugIn_TipWindowActivated);
			this.EditorPaint += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.IntellassistEnginePlugIn_EditorPaint);
			this.EditorMouseDown += new DevExpress.SolriNex.Core.EditorMouseEventHandler(this.IntellassistEnginePlugIn_EditorMouseDown);
			this.TipWindowDeactivated += new DevExpress.SolriNex.Core.DefaultHandler(this.IntellassistEnginePlugIn_TipWindowDeactivated);
			this.CommandExecuted += new DevExpress.SolriNex.Core.CommandExecutedEventHandler(this.IntellassistEnginePlugIn_CommandExecuted);
			this.TextViewDeactivated += new DevExpress.SolriNex.Core.TextViewHandler(this.IntellassistEnginePlugIn_TextViewDeactivated);
			this.UndoExecuting += new DevExpress.SolriNex.Core.UndoExecutingEventHandler(this.IntellassistEnginePlugIn_UndoExecuting);
			this.EditorCharacterTyped += new DevExpress.SolriNex.Core.EditorCharacterTypedEventHandler(this.IntellassistEnginePlugIn_EditorCharacterTyped);
			this.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.IntellassistEnginePlugIn_CaretMoved);
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistNextUppercase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleBack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actTriggerIntellassist)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistCycleForward)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bhIntellassist)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actIntellassistCancel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxIntellassistSuspended)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdIntellassist)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Menu Handlers
		/// <summary>
		/// _SelectionState is cleared before Deactivate, so Deactivate deletes the current
		/// selection instead of restoring a saved one. AcceptCurrentSuggestion inserted without
		/// selecting, leaving the caret at the end of the accepted text.
		/// </summary>
		private void actIntellassistAccept_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			AcceptCurrentSuggestion();
			_SelectionState = null;
			Deactivate(false, true);
		}
		private void actIntellassistCancel_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			Cancel();
		}
		private void actIntellassistCycleBack_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			CycleSuggestions(CycleDirection.Back);
		}

		private void actIntellassistCycleForward_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			CycleSuggestions(CycleDirection.Forward);
		}

		/// <summary>
		/// Accepts the suggestion only up to its next lowercase-to-non-lowercase boundary after the
		/// typed prefix. Example: typed "Ge" and suggestion "GetValueCount" give searchChar 2. 't'
		/// is lowercase and 'V' is not, so "Get" is inserted (case taken from the suggestion) and
		/// "ValueCount" becomes the remainder, which is inserted selected, while the suggestion
		/// list is rebuilt around the new left text.
		/// </summary>
		private void actIntellassistNextUppercase_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			if (!Active) return;
			StopAllTimers();

			// save offsets
			TextSelection textSelection = SolriNex.Selection.Active;

			// Extends the selection leftwards over the typed prefix so the insertion replaces it
			// with the suggestion's casing.
			AdjustSelectionLeft(Match.Left.Length);
			string suggestionText = Suggestions.Current.Text;
			_LastSuggestion = suggestionText;
			int searchChar = Match.Left.Length;
			string remainderText = string.Empty;
			string replacementText = string.Empty;
			if ((searchChar > 0) && (searchChar <= suggestionText.Length)) {
				bool lastCharWasLower = char.IsLower(suggestionText, searchChar);
				bool foundBreak = false;
				for (int i = searchChar + 1; i < suggestionText.Length; ++i) {
					bool nextCharIsLower = char.IsLower(suggestionText, i);
					if (nextCharIsLower == false) {
						if (lastCharWasLower) {
							remainderText = suggestionText.Substring(i);
							suggestionText = suggestionText.Substring(0, i);
							foundBreak = true;
							break;
						}
					}
					lastCharWasLower = nextCharIsLower;
				}
				if (foundBreak) {
					replacementText = suggestionText.Substring(0, Match.Left.Length);
					suggestionText = replacementText + suggestionText.Remove(0, Match.Left.Length);
				}
			}
			InsertSuggestion(suggestionText, true);
			Match.SetLeft(suggestionText);

			// restore offsets
			textSelection.MoveToPoint(textSelection.BottomPoint);
			// Nothing left to offer, or what is left already matches the text to the right
			// ignoring case, so the partial acceptance ends the session.
			if (remainderText == string.Empty || (string.Compare(remainderText, Match.Right, true) == 0)) {
				ResetDeactivateOnIgnore();
				AddSuggestionToRecentHistoryList(Suggestions.Current);
				Deactivate(false, false);
			} else {
				InsertSuggestion(remainderText, true);
				Match.SetRight(ProcessRightText(SolriNex.Caret.RightText, remainderText));
				Suggestions.SetSuggestions(CollectSuggestions(Match));
				// Keeps the same suggestion current in the rebuilt list, because the whole
				// suggestion text still starts with the new, longer left text.
				Suggestions.SetSuggestion(_LastSuggestion);
				UI.Update(Suggestions);
				StartDeactivateTimer();
			}
		}

		private void actTriggerIntellassist_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			Activate(true);
		}

		private void ctxIntellassistSuspended_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea) {
			ea.Satisfied = Suspended;
		}
		/// <summary>
		/// Detaches itself and drops the reference so ShowBigHint can show a new hint later.
		/// </summary>
		void ehBigHint_Closing(object sender, CancelEventArgs e) {
			if (_BigHint != null)
				_BigHint.Closing -= ehBigHint_Closing;
			_BigHint = null;
		}

		/// <summary>
		/// Edit.Delete while active removes the offered text without running the normal delete and
		/// remembers it, so the next lookup will not re-offer it. DeleteBackwards first removes the
		/// selected suggestion so that backspace deletes a typed character; CommandExecuted then
		/// looks up again.
		/// </summary>
		private void IntellassistEnginePlugIn_CommandExecuting(CommandExecutingEventArgs ea) {
			switch (ea.CommandName) {
				case "Edit.Delete":
					if (!Active) break;
					_LastDeletedSuggestion = _LastSuggestion;
					_SelectionState = null;
					Deactivate(false, false);
					ea.CancelDefault = true;
					break;
				case "Edit.Paste":
					if (!Active) break;
					Deactivate(false, false);
					break;
				case "Edit.DeleteBackwards":
					if (!_Active) break;
					DeleteSelectedText();
					break;
				case "Edit.CompleteWord":
					Deactivate(false, false);
					break;
				// Paired with the Resume in CommandExecuted, so the suspend count returns to its
				// prior value.
				case "Build.BuildSolution":
					Suspend();
					break;
			}
		}
		private void IntellassistEnginePlugIn_CommandExecuted(CommandExecutedEventArgs ea) {
			switch (ea.CommandName) {
				case "Edit.DeleteBackwards":
					if (!_Active) break;
					// fromDelete keeps this lookup from counting as an ignored suggestion.
					DoAutoCompleteLookup(false, true);
					break;
				case "Build.BuildSolution":
					Resume();
					break;
			}
		}
		/// <summary>
		/// Build events suspend independently of the BuildSolution command, so the count can reach
		/// two during one build and returns to zero only after both resumes.
		/// </summary>
		void ehSolutionBuildStarting(SolutionBuildStartingEventArgs ea) {
			if (Active) Deactivate(true, false);
			Suspend();
		}
		void ehSolutionBuildDone(SolutionBuildDoneEventArgs ea) {
			Resume();
		}
		private void IntellassistEnginePlugIn_CaretMoved(CaretMovedEventArgs e) {
			if (!Active) return;
			// Deletions and new selections are left alone because the engine's own
			// insert-and-select and delete steps move the caret in these ways during a session.
			if ((e.Reason == CaretMovedReason.DeleteText) || (e.Reason == CaretMovedReason.NewSelection)) return;
			Deactivate(true, false);
		}
		/// <summary>
		/// Runs after the character is in the document. Every keystroke stops the timers, so
		/// activation fires only after ActivateInterval without typing; non-identifier characters
		/// leave both timers stopped.
		/// </summary>
		private void IntellassistEnginePlugIn_EditorCharacterTyped(EditorCharacterTypedEventArgs ea) {
			if (!Active && !Settings.Enabled) return;
			if (CannotBeActive()) return;
			StopAllTimers();
			if (!IsIdentifierChar(ea.Character)) return;
			if (Active) {
				DoAutoCompleteLookup(false, false);
			}
			else {
				StartActivateTimer();
			}
		}
		/// <summary>
		/// Runs before the character is inserted. An identifier character first deletes the
		/// selected suggestion text so the typed character takes its place; any other character
		/// resets ignore tracking and ends the session.
		/// </summary>
		private void IntellassistEnginePlugIn_EditorCharacterTyping(EditorCharacterTypingEventArgs ea) {
			StopAllTimers();
			if (!Active && !Activating) return;
			if (IsIdentifierChar(ea.Character)) {
				TextView textView = ea.TextView;
				TextDocument doc = textView.TextDocument;
				TextViewSelection sel = textView.Selection;
				SourceRange inRange = sel.LogicalRange;
				if (!inRange.IsEmpty)
					doc.DeleteText(inRange);
			}
			else {
				ResetDeactivateOnIgnore();
				Deactivate(false, false);
			}
		}
		private void IntellassistEnginePlugIn_EditorMouseDown(EditorMouseEventArgs ea) {
			if (!Active) return;
			Deactivate(true, false);
		}
		private void IntellassistEnginePlugIn_EditorPaint(EditorPaintEventArgs ea) {
			UI.Paint(ea);
		}
		/// <summary>
		/// Draws a one-pixel bevel around a single-line selection (lighter top and left, darker
		/// bottom and right), swapping the columns so that drawing runs left to right.
		/// </summary>
		private void IntellassistEnginePlugIn_EditorPaintBackground(EditorPaintEventArgs ea) {
			if (!Active) return;
			if (!ea.SelectionExists) return;
			if (ea.SelectionAnchorLine != ea.CaretLine) return;

			// adjust offsets
			Point Anchor = ea.GetPoint(ea.SelectionAnchorLine, ea.SelectionAnchorViewColumn);
			Point Caret = ea.GetPoint(ea.CaretLine, ea.CaretViewColumn);

			int startViewColumn = Caret.X;
			int endViewColumn = Anchor.X;

			int top = Caret.Y;
			if (startViewColumn > endViewColumn) {
				int swap = endViewColumn;
				endViewColumn = startViewColumn;
				startViewColumn = swap;
			}

			// draw area
			using (Pen pen = new Pen(SolriNex.Color.AdjustBrightness(ea.SelectedTextBackgroundColor, 60), 1f)) {
				using (Pen pen2 = new Pen(SolriNex.Color.AdjustBrightness(ea.SelectedTextBackgroundColor, -40), 1f)) {
					ea.Graphics.DrawLine(pen, startViewColumn, top, endViewColumn, top);
					ea.Graphics.DrawLine(pen, startViewColumn, top, startViewColumn, top + ea.LineHeight);

					ea.Graphics.DrawLine(pen2, endViewColumn, top, endViewColumn, top + ea.LineHeight);
					ea.Graphics.DrawLine(pen2, startViewColumn, top + ea.LineHeight, endViewColumn, top + ea.LineHeight);
				}
			}
			// Case mismatch overlay: typed "getv" against suggestion "GetValue" compares with
			// "GetV" and redraws 'G' and 'V' in InexactMatchHighlightColor. The right side
			// compares Match.Right with the suggestion's last characters, starting at the anchor
			// column.
			if (_HighlightCaseMismatches) {
				int lineToOverlay = ea.CaretLine;
				// highlight case mismatches on left side
				if (Match.Left.Length > 0) {
					string CaseCorrectLeft = _LastSuggestion.Substring(0, Match.Left.Length);
					if (CaseCorrectLeft != Match.Left) {
						int startOfLeftText = ea.CaretOffset - Match.Left.Length;
						for (int i = 0; i < Match.Left.Length; ++i) {
							if (CaseCorrectLeft[i] != Match.Left[i]) {
								ea.OverlayText(CaseCorrectLeft[i].ToString(), lineToOverlay, startOfLeftText + i, Settings.InexactMatchHighlightColor, SolriNex.VSSettings.BackgroundColor);
							}
						}
					}
				}
				// highlight case mismatches on right side
				if (Match.Right.Length > 0) {
					string CaseCorrectRight = _LastSuggestion.Substring(_LastSuggestion.Length - Match.Right.Length, Match.Right.Length);
					if (CaseCorrectRight != Match.Right) {
						int startOfRightText = ea.SelectionAnchorViewColumn;
						for (int i = 0; i < Match.Right.Length; ++i) {
							if (CaseCorrectRight[i] != Match.Right[i]) {
								ea.OverlayText(CaseCorrectRight[i].ToString(), lineToOverlay, startOfRightText + i, Settings.InexactMatchHighlightColor, SolriNex.VSSettings.BackgroundColor);
							}
						}
					}
				}
			}
		}
		private void IntellassistEnginePlugIn_EditorScrolled(EditorScrolledEventArgs ea) {
			if (!Active) return;
			UI.Reposition(false);
		}
		private void IntellassistEnginePlugIn_IntellisenseActivated() {
			Suspend();
		}
		private void IntellassistEnginePlugIn_IntellisenseDeactivated() {
			Resume();
		}
		/// <summary>
		/// Reloads only the settings pages listed in the change, so the timer intervals are reset
		/// only when the setup page changed.
		/// </summary>
		private void IntellassistEnginePlugIn_OptionsChanged(OptionsChangedEventArgs e) {
			if (e.OptionsPages.Contains(typeof(OptIntellassistSetup)))
				LoadSetupSettings();
			if (e.OptionsPages.Contains(typeof(OptIntellassistActivation)))
				LoadActivationSettings();
		}
		/// <summary>
		/// Current values serve as the defaults for missing keys, so a missing storage entry keeps
		/// what was already loaded; overrides are stored under each extension's name.
		/// </summary>
		private void LoadActivationSettings() {
			using (DecoupledStorage storage = OptIntellassistActivation.Storage) {
				Settings.ActivateLengthInCode = storage.ReadInt32(STR_Defaults, "InCode", Settings.ActivateLengthInCode);
				Settings.ActivateLengthInComments = storage.ReadInt32(STR_Defaults, "InComments", Settings.ActivateLengthInComments);
				Settings.ActivateLengthInStrings = storage.ReadInt32(STR_Defaults, "InStrings", Settings.ActivateLengthInStrings);
				foreach (PlugInExtension plugInExtension in SolriNex.PlugInExtensions["Intellassist"]) {
					IntellassistExtension intellassistExtension = plugInExtension as IntellassistExtension;
					if (intellassistExtension != null) {
						intellassistExtension.ActivationOverrides.InCode = storage.ReadInt32(intellassistExtension.ExtensionName, "InCode", intellassistExtension.ActivationOverrides.InCode);
						intellassistExtension.ActivationOverrides.InStrings = storage.ReadInt32(intellassistExtension.ExtensionName, "InStrings", intellassistExtension.ActivationOverrides.InStrings);
						intellassistExtension.ActivationOverrides.InComments = storage.ReadInt32(intellassistExtension.ExtensionName, "InComments", intellassistExtension.ActivationOverrides.InComments);
					}
				}
			}
		}
		private void IntellassistEnginePlugIn_TextViewDeactivated(TextViewEventArgs e) {
			if (!Active) return;
			// Focus moving to the shortcuts hint also deactivates the view but must not end the
			// session.
			if (SolriNex.Hints.ShortcutsHintIsFocused) return;
			Deactivate(true, false);
		}
		private void IntellassistEnginePlugIn_TextViewActivated(TextViewEventArgs e) {
			if (!Active) return;
			// Re-activating the same view keeps the session; any other view ends it.
			if (_ActiveView == e.TextView) return;
			Deactivate(true, false);
		}
		private void IntellassistEnginePlugIn_TipWindowActivated() {
			UI.Reposition(false);
		}
		private void IntellassistEnginePlugIn_TipWindowDeactivated() {
			UI.Reposition(false);
		}
		private void IntellassistEnginePlugIn_UndoExecuting(UndoExecutingEventArgs e) {
			if (!Active) return;
			// Undo is cancelled while a suggestion is shown so it does not act on the engine's
			// uncommitted insertion; the session just ends.
			e.Cancel = true;
			Deactivate(true, false);
		}
		/// <summary>
		/// One-shot: stopped before Activate so it cannot fire again during that call.
		/// </summary>
		private void tmrActivate_Tick(object sender, System.EventArgs e) {
			tmrActivate.Stop();
			Activate();
		}
		/// <summary>
		/// Delayed cleanup started by HideBigHint(false).
		/// </summary>
		private void tmrBigHint_Tick(object sender, System.EventArgs e) {
			tmrBigHint.Stop();
			shIntellassist.Hide();
			if (_BigHint != null) {
				_BigHint.Closing -= ehBigHint_Closing;
				_BigHint.Close();
				_BigHint = null;
			}
		}
		private void tmrDeactivate_Tick(object sender, System.EventArgs e) {
			tmrDeactivate.Stop();
			// A list supplied by the text command stays up until the user acts on it.
			if (_AlternateSuggestions == null) Deactivate(false, false);
		}
		/// <summary>
		/// Marks the caret position in the expansion; EventNexus_AfterTextExpansion looks for this
		/// same name to place the list.
		/// </summary>
		private void txtCmdIntellassist_Execute(ExecuteTextCommandEventArgs ea) {
			ea.StorePosition("$Intellassist$");
		}
		/// <summary>
		/// Strips every leading and trailing double quote, so "\"\"abc\"" becomes "abc"; text in
		/// the middle is kept.
		/// </summary>
		private void RemoveOuterQuotes(ref string text) {
			if (text == null) return;
			while (text.StartsWith("\"")) text = text.Remove(0, 1);
			while (text.EndsWith("\"")) text = text.Remove(text.Length - 1, 1);
		}

		#endregion

		#region Library Methods
		private void DecCurrentSuggestionIndex() {
			if (!Active) return;
			Suggestions.Previous();
			UI.Update(Suggestions);
		}

		private void IncCurrentSuggestionIndex() {
			if (!Active) return;
			Suggestions.Next();
			UI.Update(Suggestions);
		}

		/// <summary>
		/// One parent undo unit wraps the acceptance and is committed in the finally block even on
		/// early return. The selection is widened left over the typed prefix and right over
		/// Match.Right, then replaced without selecting by the full suggestion text, which fixes
		/// the casing of the typed characters too.
		/// </summary>
		private void AcceptCurrentSuggestion() {
			ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit("Intellassist suggestion accepted");
			try {
				IntellassistSuggestion intellassistSuggestion = Suggestions.Current;
				if (intellassistSuggestion == null) {
					Log.SendErrorWithStackTrace(string.Format("Intellassist: active suggestion is null. There are {0} suggestions, but suggestion with an index {1} is not accessible", Suggestions.Count, Suggestions.Index));
					return;
				}
				string suggestionText = intellassistSuggestion.Text;
				// Only suggestions from a text command list are remembered per list, so that list
				// can open with the same choice next time.
				if (_AlternateSuggestions != null)
					PersistLastAcceptedSuggestion(suggestionText);
				IntellassistExtension Provider = intellassistSuggestion.Owner;
				AdjustSelectionLeft(Match.Left.Length);
				AdjustSelectionRight(Match.Right.Length);
				InsertSuggestion(suggestionText, false);
				ResetDeactivateOnIgnore();
				AddSuggestionToRecentHistoryList(intellassistSuggestion);
				if (Provider != null)
					Provider.OnSuggestionAccepted(new SuggestionAcceptedEventArgs(intellassistSuggestion, GetAcceptKey()));
			}
			finally {
				SolriNex.UndoStack.CommitParentUnit(undoUnit);
			}
		}
		/// <summary>
		/// Any one of these conditions blocks both activation and the lookups that Activate
		/// triggers.
		/// </summary>
		private bool CannotBeActive() {
			return Suspended ||
				SolriNex.Windows.IsIntellisenseActive ||
				SolriNex.Editor.IncrementalSearchActive ||
				SolriNex.LinkedIdentifiers.Active;
		}
		private void Activate() {
			Activate(false);
		}
		/// <summary>
		/// The view and document must be captured before the lookup because InsertText writes
		/// through them. _Active is set only after the lookup inserted text; failed lookups have
		/// already called Deactivate, which clears the view again.
		/// </summary>
		private void Activate(bool fromCommand) {
			if (Active || CannotBeActive()) return;
			StopAllTimers();
			_ActiveView = SolriNex.TextViews.Active;
			if (_ActiveView == null) return;
			_ActiveTextDocument = _ActiveView.TextDocument;

			if (!DoAutoCompleteLookup(fromCommand, false)) return;

			UI.Show(Suggestions);
			_Active = true;
			if (!fromCommand) EventNexus.OnFeatureInvoked("Code Creation", "Intellassist");

			ShowBigHint();
			StartDeactivateTimer();

		}
		/// <summary>
		/// Safe to call when inactive: the text deletion and hint hiding run only while active, but
		/// the UI, timers and all session fields are cleared every time.
		/// </summary>
		private void Deactivate(bool killHint, bool wasAccepted) {
			StopAllTimers();
			if (Active) {
				// Without a saved selection, the offered selected text is removed so that only
				// what the user typed remains.
				if (_SelectionState == null)
					DeleteSelectedText();
				HideBigHint(killHint);
			}
			UI.Hide();
			_Active = false;
			_ActiveView = null;
			_ActiveTextDocument = null;
			_AlternateSuggestions = null;
			if (wasAccepted && (_SelectionState != null)) {
				_SelectionState.Restore();
				_SelectionState = null;
			}
			_SelectionState = null;
			_AlternateSuggestionId = string.Empty;
			shIntellassist.Hide();
		}
		/// <summary>
		/// InWhiteSpace and any other type give 0, so there is no length threshold there.
		/// </summary>
		private int GetDefaultActivationCharCount(ActivationType activationType) {
			switch (activationType) {
				case ActivationType.InString:
					return Settings.ActivateLengthInStrings;
				case ActivationType.InComment:
					return Settings.ActivateLengthInComments;
				case ActivationType.InCode:
					return Settings.ActivateLengthInCode;
				default:
					return 0;
			}
		}
		/// <summary>
		/// Order matters: a string or comment wins over the whitespace test, and a caret at the
		/// very start (left char '\0') counts as whitespace.
		/// </summary>
		private ActivationType GetCurrentActivationType() {
			if (SolriNex.Caret.InsideString) return ActivationType.InString;
			if (SolriNex.Context.Satisfied("Editor\\Code\\InComment") == ContextResult.True) return ActivationType.InComment;
			char leftChar = SolriNex.Caret.LeftChar;
			if ((leftChar == '\0') || (char.IsWhiteSpace(leftChar))) return ActivationType.InWhiteSpace;
			return ActivationType.InCode;
		}
		private int GetMinActivationCharCount() {
			ActivationType activationType = GetCurrentActivationType();
			return GetMinActivationCharCount(activationType);
		}
		/// <summary>
		/// The smallest positive extension override below the default wins. Example: default 3 with
		/// overrides 0, 2 and 5 gives 2; an override of 0 means "use the default".
		/// </summary>
		private int GetMinActivationCharCount(ActivationType activationType) {
			int minCharCount = GetDefaultActivationCharCount(activationType);
			foreach (PlugInExtension plugInExtension in SolriNex.PlugInExtensions["Intellassist"]) {
				IntellassistExtension intellassistExtension = plugInExtension as IntellassistExtension;
				if (intellassistExtension != null) {
					int extensionActivationCharCount = IntellassistSettings.GetActivationCharCount(activationType, intellassistExtension);
					if ((extensionActivationCharCount > 0) && (extensionActivationCharCount < minCharCount))
						minCharCount = extensionActivationCharCount;
				}
			}
			return minCharCount;
		}
		private void AddSuggestionToRecentHistoryList(IntellassistSuggestion aSuggestion) {
			_LastAcceptedSuggestion = aSuggestion;
		}
		/// <summary>
		/// With ExactMatchesOnlyWhenUppercaseCharsExist, typing "getV" makes the match case
		/// sensitive because lowering it changes it, while "getv" stays insensitive.
		/// </summary>
		private bool MatchIsCaseSensitive(IntellassistMatch match) {
			bool isSensitive = Settings.ExactMatchesOnly;
			if (!isSensitive && Settings.ExactMatchesOnlyWhenUppercaseCharsExist) {
				if (match.Left.ToLower() != match.Left)
					isSensitive = true;
			}
			return isSensitive;
		}
		private IntellassistSuggestionCollection CollectSuggestions(IntellassistMatch match) {
			return CollectSuggestions(match, GetCurrentActivationType(), false);
		}
		/// <summary>
		/// From a command both thresholds are 0, so every usable extension is asked. One
		/// extension's exception is logged and the others still run. High-priority suggestions come
		/// before the sorted standard list, and the recently accepted suggestion can be moved to
		/// the top.
		/// </summary>
		private IntellassistSuggestionCollection CollectSuggestions(IntellassistMatch match, ActivationType activationType, bool fromCommand) {
			_LastActivationType = activationType;
			CaretContext caretContext = new CaretContext(SolriNex.Caret.Location);
			GetSuggestionArgs.SetValues(match.Left, match.FarLeft, match.Right, MatchIsCaseSensitive(match), caretContext);
			PlugInExtension[] intellassistExtensions = SolriNex.PlugInExtensions["Intellassist"];
			int minCharCount = (fromCommand) ? 0 : GetMinActivationCharCount(activationType);
			int defaultCharCount = (fromCommand) ? 0 : GetDefaultActivationCharCount(activationType);
			int leftLen = match.Left.Length;
			if (leftLen >= minCharCount)
				for (int i = 0; i < intellassistExtensions.Length; i++) {
					IntellassistExtension intellassistExtension = intellassistExtensions[i] as IntellassistExtension;
					if (intellassistExtension != null && intellassistExtension.Useable.ContextSatisfied(caretContext)) {
						int minForThisExtension = IntellassistSettings.GetActivationCharCount(activationType, intellassistExtension);
						if (minForThisExtension == 0)
							minForThisExtension = defaultCharCount;
						if (leftLen >= minForThisExtension) {
							try {
								intellassistExtension.OnGetSuggestions(GetSuggestionArgs);
							}
							catch (Exception ex) {
								Log.SendException(ex);
							}
						}
					}
				}
			IntellassistSuggestionCollection combinedList = new IntellassistSuggestionCollection();
			GetSuggestionArgs.StandardPriorityList.Sort(Settings.SortOrder, match.Left);
			combinedList.AddRange(GetSuggestionArgs.HighPriorityList);
			combinedList.AddRange(GetSuggestionArgs.StandardPriorityList);

			// The flag must be read before ClearValues, because the same args object is reused for
			// every lookup.
			bool suppressLastSuggestion = GetSuggestionArgs.SuppressLastSuggestion;
			GetSuggestionArgs.ClearValues();
			if (Settings.SortRecentFirst && _LastAcceptedSuggestion != null && !suppressLastSuggestion)
				combinedList.MoveToTop(_LastAcceptedSuggestion);
			return combinedList;
		}
		/// <summary>
		/// Cycling resets ignore tracking, so moving through the list never counts as ignoring. The
		/// finally block restarts the deactivate timer on every exit, including the
		/// single-suggestion early return.
		/// </summary>
		private bool CycleSuggestions(CycleDirection rotate) {
			StopAllTimers();
			try {
				if (Suggestions.Count == 1) return false;
				_IgnoreCount = 0;
				_LastSuggestion = string.Empty;
				_LastDeletedSuggestion = string.Empty;
				if (rotate == CycleDirection.Forward) IncCurrentSuggestionIndex(); else DecCurrentSuggestionIndex();
				_LastSuggestion = Suggestions.Current.Text;
				// Only the part after the typed prefix is inserted and selected.
				string suggestionText = _LastSuggestion.Remove(0, Match.Left.Length);
				InsertSuggestion(suggestionText, true);
				return true;
			}
			finally {
				StartDeactivateTimer();
			}
		}
		/// <summary>
		/// Returns true only when a suggestion was inserted; Activate uses this to decide whether
		/// to show the UI. Most failures deactivate before returning false, but a re-offered
		/// deleted suggestion or a blocked feature return false with the session left as it is.
		/// </summary>
		private bool DoAutoCompleteLookup(bool fromCommand, bool fromDelete) {
			try {
				Match.Calculate();
				if (_AlternateSuggestions != null) {
					// An empty prefix shows the whole command list; otherwise the list is filtered
					// with a case-sensitive prefix test, and an empty result ends the session.
					if (Match.Left.Length == 0) _Suggestions = _AlternateSuggestions;
					else {
						string text = Match.Left;
						_Suggestions = new IntellassistSuggestions();

						IntellassistSuggestionCollection validSuggestions = new IntellassistSuggestionCollection();
						for (int i = 0; i < _AlternateSuggestions.Count; i++) {
							IntellassistSuggestion suggestion = _AlternateSuggestions[i];
							if (suggestion.Text.StartsWith(text)) validSuggestions.Add(suggestion);
						}
						if (validSuggestions.Count == 0) {
							Deactivate(false, false);
							return false;
						}
						_Suggestions.SetSuggestions(validSuggestions);

					}
				}
				else {
					ActivationType activationType = GetCurrentActivationType();
					if (Match.Left.Length == 0 && !fromCommand) {
						Deactivate(false, false);
						return false;
					}
					// From a command, a prefix that is too short gives visible "not found"
					// feedback; typed activation fails silently.
					if (Match.Left.Length < GetMinActivationCharCount(activationType)) {
						if (fromCommand)
							NotifyNoSuggestions();
						Deactivate(false, false);
						return false;
					}
					Suggestions.SetSuggestions(CollectSuggestions(Match, activationType, fromCommand));
				}
				if (Suggestions.Count == 0) {
					if (fromCommand) NotifyNoSuggestions();
					Deactivate(false, false);
					return false;
				}
				if (Suggestions.Current.Text == _LastDeletedSuggestion)
					return false;
				_LastDeletedSuggestion = string.Empty;
				bool showPicker = false;
				if (!fromDelete) {
					// Example: with DeactivateIgnoreCount 3, three more lookups that each offer
					// the same suggestion end the session, while a different top suggestion resets
					// the count to 0.
					if (_LastSuggestion == Suggestions.Current.Text) {
						++_IgnoreCount;
						if (Settings.DeactivateOnIgnore && _IgnoreCount >= Settings.DeactivateIgnoreCount) {
							Deactivate(false, false);
							return false;
						}
						if (Settings.IgnoreCountToShowPicker != 0 && _IgnoreCount >= Settings.IgnoreCountToShowPicker) {
							showPicker = true;
						}
					}
					else {
						_IgnoreCount = 0;
						_LastSuggestion = Suggestions.Current.Text;
					}
				}
				StandardFeature intellassistStandardFeature = new StandardFeature("Intellassist", "Intellassist completes text at the caret with an in-scope identifier and may include other suggestions.", SolriNex.Options.GetFullName(typeof(OptIntellassistSetup)));
				if (!fromCommand && !SolriNex.Feature.CanExecuteFeature(intellassistStandardFeature))
					return false;
				string suggestionText = Suggestions.Current.Text.Substring(Match.Left.Length);
				InsertSuggestion(suggestionText, true);
				UI.Update(Suggestions);
				if (showPicker) ShowPicker();
				return true;
			}
			catch (Exception ex) {
				Log.SendException(ex);
				return false;
			}
		}
		/// <summary>
		/// Reads the optional AcceptKey parameter without regard to case; null or any unknown value
		/// gives AcceptKey.None.
		/// </summary>
		private DevExpress.SolriNex.Extensions.AcceptKey GetAcceptKey() {
			string acceptKeyName = actIntellassistAccept.Parameters["AcceptKey"].ValueAsStr;
			if (acceptKeyName == null) return AcceptKey.None;
			acceptKeyName = acceptKeyName.ToLower();
			switch (acceptKeyName) {
				case "dot":
					return AcceptKey.Dot;
				case "paren":
					return AcceptKey.Paren;
				case "enter":
					return AcceptKey.Enter;
				default:
					return AcceptKey.None;
			}
		}
		/// <summary>
		/// killHint hides everything at once; otherwise tmrBigHint hides it after 1500 ms.
		/// </summary>
		private void HideBigHint(bool killHint) {
			if (killHint) {
				shIntellassist.Hide();
				if (_BigHint == null) return;
				_BigHint.Closing -= ehBigHint_Closing;
				_BigHint.Close();
				_BigHint = null;
			}
			else {
				tmrBigHint.Start();
			}
		}
		/// <summary>
		/// Letters, digits and underscore count as identifier characters.
		/// </summary>
		private bool IsIdentifierChar(char ch) {
			return char.IsLetterOrDigit(ch) || ch == '_';
		}
		private void LoadSetupSettings() {
			Settings.Load();
			tmrActivate.Interval = Settings.ActivateInterval;
			tmrDeactivate.Interval = Settings.DeactivateInterval;
		}
		private void NotifyNoSuggestions() {
			SolriNex.Hints.ShowBigFeedback("Intellassist entries\nnot found");
		}
		/// <summary>
		/// In code, right text is cut at the first non-identifier character, so "Count);" becomes
		/// "Count"; in strings and comments it is kept whole.
		/// </summary>
		private string ProcessRightText(string rightText) {
			if (rightText == null) throw new ArgumentNullException("rightText");
			for (int i = 0; i < rightText.Length; ++i) {
				if ((_LastActivationType == ActivationType.InCode) && !IsIdentifierChar(rightText[i])) {
					return rightText.Substring(0, i);
				}
			}
			return rightText;
		}

		/// <summary>
		/// Skips the characters just inserted, minus the part already counted in Match.Right.
		/// Example: processed "ValueCount", selected length 10 and Match.Right "Count" give
		/// skipChars 5, leaving "Count".
		/// </summary>
		private string ProcessRightText(string rightText, string selectedText) {
			if (selectedText == null) throw new ArgumentNullException("selectedText");
			string processed = ProcessRightText(rightText);
			if (selectedText != null && selectedText.Length > 0) {
				int skipChars = selectedText.Length;
				if ((Match.Right != null) && (Match.Right.Length > 0))
					skipChars -= Match.Right.Length;
				processed = processed.Substring(skipChars);
			}
			return processed;
		}

		/// <summary>
		/// Clears all ignore tracking, including the deleted-suggestion block.
		/// </summary>
		private void ResetDeactivateOnIgnore() {
			_IgnoreCount = 0;
			_LastSuggestion = string.Empty;
			_LastDeletedSuggestion = string.Empty;
		}
		/// <summary>
		/// Shows the shortcuts hint.
		/// </summary>
		public void ShowShortcutsHint() {
			// The cycle rows appear only with more than one suggestion, and the next-uppercase row
			// only when the inserted text has an uppercase letter. FeatureDetail is "Full",
			// "Cycle", "Case" or "Min" depending on which of the two applies.
			bool canCycle = Suggestions.Count > 1;
			bool caseMismatches = ((_LastInsertedText != null) && (_LastInsertedText != _LastInsertedText.ToLower()));

			shIntellassist.Shortcuts[INT_IntellassistCycleBackIndex].Visible = canCycle;
			shIntellassist.Shortcuts[INT_IntellassistCycleForwardIndex].Visible = canCycle;
			shIntellassist.Shortcuts[INT_IntellassistNextUppercaseIndex].Visible = caseMismatches;
			if (canCycle) {
				if (caseMismatches)
					shIntellassist.FeatureDetail = "Full";
				else
					shIntellassist.FeatureDetail = "Cycle";
			} else if (caseMismatches)
				shIntellassist.FeatureDetail = "Case";
			else shIntellassist.FeatureDetail = "Min";
			shIntellassist.Show();
		}
		/// <summary>
		/// Does nothing while a big hint reference exists or when no text view is active.
		/// </summary>
		private void ShowBigHint() {
			if (_BigHint != null) return;
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null) return;
			if (!SolriNex.Hints.ShortcutsHintIsUp)
				ShowShortcutsHint();
			POINT p = (POINT)SolriNex.Caret.ScreenPosition;
			p.Y += textView.LineHeight + UI.Height;
			p.Y += 4;
			if (_BigHint != null)
				_BigHint.Closing += ehBigHint_Closing;
		}
		private void StartActivateTimer() {
			tmrActivate.Start();
		}
		/// <summary>
		/// While the shortcuts hint is up the delay is five times longer, so a 2000 ms setting
		/// becomes 10000 ms; nothing starts unless the session is active and time-based
		/// deactivation is on.
		/// </summary>
		private void StartDeactivateTimer() {
			if (Active && Settings.DeactivateByTime) {
				if (SolriNex.Hints.ShortcutsHintIsUp)
					tmrDeactivate.Interval = Settings.DeactivateInterval * 5;
				else
					tmrDeactivate.Interval = Settings.DeactivateInterval;
				tmrDeactivate.Start();
			}
		}
		private void StopAllTimers() {
			tmrActivate.Stop();
			tmrDeactivate.Stop();
		}
		/// <summary>
		/// View columns start at 1, so the shift is clamped. Example: column 3 and numChars 5 give
		/// min(5, 2) = 2, which moves the start to column 1.
		/// </summary>
		private void AdjustSelectionLeft(int numChars) {
			if (numChars == 0) return;

			int line = _ActiveView.Selection.StartLine;
			int viewColumn = _ActiveView.Selection.StartViewColumn;

			numChars = Math.Min(numChars, viewColumn - 1);
			viewColumn -= numChars;

			_ActiveView.Selection.SetStart(line, viewColumn);
		}

		/// <summary>
		/// Extends the end rightwards with no clamp against the line length.
		/// </summary>
		private void AdjustSelectionRight(int numChars) {
			if (numChars == 0) return;

			int line = _ActiveView.Selection.EndLine;
			int viewColumn = _ActiveView.Selection.EndViewColumn;

			viewColumn += numChars;

			_ActiveView.Selection.SetEnd(line, viewColumn);
		}
		/// <summary>
		/// Removes the copy of the right-hand text from the end of the suggestion, ignoring case:
		/// "ValueCount" with right text "Count" gives "Value". If the suggestion does not end with
		/// it, the result is empty and nothing gets inserted.
		/// </summary>
		private string RemoveDuplicationOnRight(string text, string rightText) {
			if (text == null)
				return text;
			if ((rightText == null) || (rightText.Length == 0))
				return text;
			string lowerRight = rightText.ToLower();
			string lowerText = text.ToLower();

			if (lowerText.EndsWith(lowerRight)) {
				int pos = lowerText.LastIndexOf(lowerRight);
				return text.Substring(0, pos);
			}
			return string.Empty;
		}

		/// <summary>
		/// Replaces the selection with nothing and leaves the caret where the selection began.
		/// </summary>
		private void DeleteSelectedText() {
			SourceRange range = _ActiveView.Selection.LogicalRange;
			_ActiveTextDocument.SetText(range, string.Empty);
			_ActiveView.Caret.MoveTo(range.Start);
		}
		/// <summary>
		/// Returns false when the text is null or de-duplication left nothing; only selected
		/// insertions are de-duplicated and recorded in _LastInsertedText.
		/// </summary>
		private bool InsertSuggestion(string text, bool select) {
			if (text == null) return false;
			if (select) text = RemoveDuplicationOnRight(text, Match.Right);
			if (text.Length == 0) return false;
			if (select)
				_LastInsertedText = text;
			else
				_LastInsertedText = string.Empty;
			InsertText(text, select);
			return true;
		}
		/// <summary>
		/// Replaces the captured view's selection with the text. When selecting, the inserted range
		/// becomes the selection with its points swapped; otherwise the caret moves to the end of
		/// the inserted text.
		/// </summary>
		private void InsertText(string text, bool select) {
			if (text == null) {
				Log.SendErrorWithStackTrace("Cannot insert text because 'text' is null.");
				return;
			}
			if (_ActiveTextDocument == null) {
				Log.SendErrorWithStackTrace("Cannot insert text because '_ActiveTextDocument' is null.");
				return;
			}
			if (_ActiveView == null) {
				Log.SendErrorWithStackTrace("Cannot insert text because '_ActiveView' is null.");
				return;
			}
			SourceRange insertedRange = _ActiveTextDocument.SetText(_ActiveView.Selection.LogicalRange, text);
			if (select && (text.Length > 0)) {
				if (_ActiveView.Selection != null) {
					_ActiveView.Selection.Set(insertedRange);
					_ActiveView.Selection.SwapPoints();
				}
				else Log.SendErrorWithStackTrace("Cannot insert text because 'TextViewSelection' is null.");
			}
			else
				_ActiveView.Caret.MoveTo(insertedRange.End);
		}

		#endregion

		#region Properties
		/// <summary>
		/// True while an activation is pending on the timer.
		/// </summary>
		bool Activating {
			get { return tmrActivate.Enabled; }
		}

		/// <summary>
		/// One args object is created lazily and reused; CollectSuggestions clears it after each
		/// lookup.
		/// </summary>
		GetIntellassistSuggestionsEventArgs GetSuggestionArgs {
			get {
				if (_GetSuggestionArgs == null)
					_GetSuggestionArgs = new GetIntellassistSuggestionsEventArgs();
				return _GetSuggestionArgs;
			}
		}
		IntellassistMatch Match {
			get {
				if (_Match == null)
					_Match = new IntellassistMatch();
				return _Match;
			}
		}
		IntellassistSettings Settings {
			get {
				if (_Settings == null)
					_Settings = new IntellassistSettings();
				return _Settings;
			}
		}
		public IntellassistSuggestions Suggestions {
			get {
				if (_Suggestions == null)
					_Suggestions = new IntellassistSuggestions();
				return _Suggestions;
			}
		}
		IntellassistUI UI {
			get {
				if (_UI == null)
					_UI = new IntellassistUI();
				return _UI;
			}
		}
		#endregion

		#region Implementation
		void ShowPicker() {
		}
		/// <summary>
		/// Ends the session without accepting and without forcing the big hint closed.
		/// </summary>
		public void Cancel() {
			Deactivate(false, false);
		}
		/// <summary>
		/// Only the first nested suspend ends the session; Resume never drops the count below zero.
		/// </summary>
		public void Suspend() {
			_SuspendCount++;
			if (_SuspendCount == 1)
				Deactivate(true, false);
		}
		public void Resume() {
			if (_SuspendCount > 0) _SuspendCount--;
		}
		/// <summary>
		/// Accepts a number or the name of a public field of ImageIndex. "Class" gives that field's
		/// value, and an unknown name gives 0, which also means no image-driven hint in
		/// EventNexus_AfterTextExpansion.
		/// </summary>
		public int GetImageIndex(string indexName) {
			int imageIndex;

			// Try to parse a hard-coded value
			try {
				imageIndex = Convert.ToInt32(indexName);
			}
			catch {
				// Try to find a field matching the name of this image index, by name
				imageIndex = 0;
				Type imageIndexType = typeof(ImageIndex);
				FieldInfo[] imageFields = imageIndexType.GetFields();
				foreach (FieldInfo imageField in imageFields) {
					// If we found a matching image index by name
					if (imageField.Name == indexName) {
						// Give it the actual value of that named image index
						imageIndex = (int)imageField.GetValue(null);
						break;
					}
				}
			}
			return imageIndex;
		}

		private DecoupledStorage GetAlternateSuggestionStorage() {
			return SolriNex.Options.GetStorage(STR_IntellassistStorageCategory, STR_AlternateSuggestionStoragePage);
		}
		/// <summary>
		/// History is read and written under the list's comma-joined identity, and both methods do
		/// nothing without one.
		/// </summary>
		private string GetLastAcceptedSuggestion() {
			if (SolriNex.StrUtil.IsNullOrEmpty(_AlternateSuggestionId))
				return string.Empty;
			using (DecoupledStorage storage = GetAlternateSuggestionStorage())
				return storage.ReadString(STR_History, _AlternateSuggestionId, string.Empty);
		}
		private void PersistLastAcceptedSuggestion(string suggestion) {
			if (SolriNex.StrUtil.IsNullOrEmpty(_AlternateSuggestionId))
				return;
			using (DecoupledStorage storage = GetAlternateSuggestionStorage())
				storage.WriteString(STR_History, _AlternateSuggestionId, suggestion);
		}
		/// <summary>
		/// Removing before adding leaves exactly one subscription, whether or not the handler was
		/// already attached.
		/// </summary>
		private void txtCmdIntellassist_BeforeExpand(BeforeTextExpansionEventArgs ea) {
			EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
			EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
		}
		public bool Active {
			get { return _Active; }
		}
		public bool Suspended {
			get { return _SuspendCount > 0; }
		}
		/// <summary>
		/// One-shot handler that builds the command's list. Example: parameters
		/// "$ImageIndex.Class,$Hint.Type name,Foo,Bar" set the image from Class; Foo gets hint
		/// "Type name", which is then cleared, and Bar gets hint "Bar" because an image index is
		/// set. The list identity becomes "Foo,Bar".
		/// </summary>
		void EventNexus_AfterTextExpansion(AfterTextExpansionEventArgs ea) {
			EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
			EditPoint position = ea.GetPosition("$Intellassist$");
			if (position == null) return;
			ea.RemovePosition("$Intellassist$");
			_IgnoreCount = 0;
			_SelectionState = SolriNex.Selection.Save();
			SolriNex.Caret.MoveTo(position.ToSourcePoint());
			_AlternateSuggestions = new IntellassistSuggestions();
			IntellassistSuggestionCollection variations = new IntellassistSuggestionCollection();
			string parameters = txtCmdIntellassist.Parameters.All;
			RemoveOuterQuotes(ref parameters);
			string[] names = parameters.Split(',');
			int imageIndex = 0;
			_AlternateSuggestionId = string.Empty;
			string hint = string.Empty;
			bool addSpace = false;
			foreach (string name in names) {
				string itemText = name;
				string itemHint = hint;
				RemoveOuterQuotes(ref itemText);
				if (itemText.StartsWith(STR_ImageIndexPrefix)) {
					string indexName = itemText.Remove(0, STR_ImageIndexPrefix.Length);
					imageIndex = GetImageIndex(indexName);
				}
				else if (itemText.StartsWith(STR_HintPrefix)) {
					hint = itemText.Remove(0, STR_HintPrefix.Length);
				}
				else if (itemText.StartsWith(STR_AddSpace)) {
					addSpace = true;
				}
				else {
					if (hint != string.Empty)
						itemHint = hint;
					else if (imageIndex > 0)
						itemHint = itemText;
					hint = string.Empty;
					IntellassistSuggestion intellassistSuggestion = new IntellassistSuggestion(itemText, itemHint, imageIndex, null);
					variations.Add(intellassistSuggestion);
					_AlternateSuggestionId = _AlternateSuggestionId + itemText + ",";
				}

			}
			while (_AlternateSuggestionId.EndsWith(",")) _AlternateSuggestionId = _AlternateSuggestionId.Remove(_AlternateSuggestionId.Length - 1, 1);
			// The suggestion last accepted from this same list moves to the top so it is offered
			// first.
			string lastSuggestion = GetLastAcceptedSuggestion();
			if (!SolriNex.StrUtil.IsNullOrEmpty(lastSuggestion)) {
				int index = variations.IndexOf(lastSuggestion);
				if (index >= 0)
					variations.MoveToTop(variations[index]);
			}
			_AlternateSuggestions.SetSuggestions(variations);
			// With $AddSpace, a space goes in before the list unless one is already to the left of
			// the caret.
			if (addSpace && (SolriNex.Caret.LeftChar != ' '))
				SolriNex.Caret.Insert(" ");
			Activate(true);
		}
		#endregion
	}
}
