/*
 * Keeps groups of linked text ranges in step inside the code editor, so that editing one range
 * rewrites its siblings and the group can be navigated, accepted or broken. Each document gets one
 * LinkedIdentifierStorage, and this plug-in follows the storage of the active document. Typing,
 * editor commands and IntelliSense buffer changes that land in the active link are cancelled and
 * replayed through InsertText, DeleteText or ExecuteCommand inside a parent undo unit.
 * PropogateLidChanges then copies the new text to the sibling links, and CheckActive works out
 * which links became active or inactive. Nesting counters mark the plug-in's own edits so that its
 * change handlers ignore them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Localization;

namespace ElmeLix
{
	/// <summary>
	/// Registered as the linked-identifier engine in InitializePlugIn and unregistered in
	/// FinalizePlugIn, so other code reaches this instance through the engine interface.
	/// </summary>
	public class LinkedIdentifiersPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn, DevExpress.SolriNex.Core.ILinkedIdentifierEngine
	{
		/// <summary>
		/// Description given to every parent undo unit opened by PrepareForTextInsertion, so each
		/// mirrored edit appears under this one label.
		/// </summary>
		private const string UNDO_DESCRIPTION = "Linked identifier change";
		/// <summary>
		/// Editor command names matched against CommandExecutingEventArgs.CommandName; these
		/// commands are intercepted while a link is active.
		/// </summary>
		private const string CMD_EditDelete = "Edit.Delete";
		private const string CMD_EditDeleteBackwards = "Edit.DeleteBackwards";
		private const string CMD_EditWordDeleteToStart = "Edit.WordDeleteToStart";
		private const string CMD_EditWordDeleteToEnd = "Edit.WordDeleteToEnd";
		private const string CMD_EditCut = "Edit.Cut";
		private const string CMD_EditCopy = "Edit.Copy";
		private const string CMD_EditPaste = "Edit.Paste";
		private const string CMD_EditCycleClipboardRing = "Edit.CycleClipboardRing";
		private const string CMD_EditMakeUppercase = "Edit.MakeUppercase";
		private const string CMD_EditMakeLowercase = "Edit.MakeLowercase";
		private const string CMD_EditBreakLine = "Edit.BreakLine";
		private const string CMD_EditInsertTab = "Edit.InsertTab";
		private const string CMD_EditCompleteWord = "Edit.CompleteWord";
		private const string CMD_EditIncreaseLineIndent = "Edit.IncreaseLineIndent";
		/// <summary>
		/// Select-all is matched by numeric command id rather than by name, with one id for the
		/// editor command and one for the context-menu command; either one breaks all links.
		/// </summary>
		private const int CMDID_EditSelectAll = 1550;
		private const int CMDID_CtxEditSelectAll = 452;
		/// <summary>
		/// Key under which a document's LinkedIdentifierStorage is attached to
		/// TextDocument.Storage; GetStorageFromTextDocument creates and attaches the storage the
		/// first time a document is asked for.
		/// </summary>
		private const string STORAGE_KEY = "#CR.LinkedIdentifiers#";

		DevExpress.SolriNex.Core.Action actSelectNextLID;
		DevExpress.SolriNex.Core.Action actSelectPreviousLID;
		DevExpress.SolriNex.Core.Action actBreakLID;
		DevExpress.SolriNex.Core.Action actBreakAllLIDs;
		DevExpress.SolriNex.Core.Action actNavLinkNext;
		DevExpress.SolriNex.Core.Action actNavLinkPrevious;
		DevExpress.SolriNex.Core.Action actNavLinkAccept;
		DevExpress.SolriNex.Core.Action actNavLinkAcceptAll;
		DevExpress.SolriNex.Core.Action actToggleNavTextLink;
		DevExpress.SolriNex.Core.TextCommand txtCmdLink;
		DevExpress.SolriNex.Core.TextCommand txtCmdTypeLink;
		ContextProvider ctxInLinkedIdentifier;
		ContextProvider ctxInNavLink;
		DevExpress.SolriNex.Extensions.TestProvider tpLinkedIdentifiers;
		/// <summary>
		/// Storage belonging to _ActiveTextDocument; the two fields are set together on activation
		/// and cleared together when the document deactivates or closes.
		/// </summary>
		private LinkedIdentifierStorage _ActiveStorage;
		private TextDocument _ActiveTextDocument;
		/// <summary>
		/// True from BeforeExpand to AfterExpand of the link text commands; the caret and selection
		/// handlers skip CheckActive while it is set, so half-built lists are not activated.
		/// </summary>
		private bool _IsExpanding;
		/// <summary>
		/// Maps a link name to its list during one template expansion, so several Link commands
		/// with the same name add their ranges to the same list.
		/// </summary>
		private Hashtable _AllExpansionLists;
		private IMenuButton _RemoveLinkBtn;
		private IMenuButton _RemoveAllLinksBtn;
		/// <summary>
		/// Active link captured by ehBeforeTextExpansion; ehAfterTextExpansion propagates its text
		/// after the expansion and then clears it.
		/// </summary>
		private LinkedIdentifier _ExpansionIdentifier;
		/// <summary>
		/// True when the expansion point equals the captured link's start, which tells
		/// ehAfterTextExpansion to adjust the link's range before propagating.
		/// </summary>
		private bool _ShiftExpansionIdentifier;
		/// <summary>
		/// Nesting count for LockDelete and UnlockDelete; while it is above zero, TextChanged does
		/// not remove deleted ranges from the storage.
		/// </summary>
		private int _DeleteLockCount;
		private LinkedIdentifierSettings _LinksSettings;
		private NavLinksSettings _NavLinksSettings;
		/// <summary>
		/// Set once a selection marker has been dropped for the current nav-field session; cleared
		/// by RemoveFieldMarker, cancel, Invalidate and container clearing so that the next
		/// navigation drops a new marker.
		/// </summary>
		private bool _MarkerWasDropped;

		private ISelectionMarker _LastFieldMarker;

		/// <summary>
		/// Set after a deferred IntelliSense edit has been replayed into a link; other code reads
		/// and resets it through the engine interface.
		/// </summary>
		private bool _IntellisenseWasPropogated;
		/// <summary>
		/// Becomes Active on IntellisenseActivated or on the CompleteWord command; the next buffer
		/// change seen while it is Active is cancelled and replayed through the link logic.
		/// </summary>
		private IntellisenseState _IntellisenseState;
		/// <summary>
		/// Link that was active when IntelliSense opened, so the completed text goes to that link
		/// even if GetActiveLid later returns another one.
		/// </summary>
		private LinkedIdentifier _IntellisenseLink;
		/// <summary>
		/// Set on a right mouse-down so that the following mouse-up rebuilds the context-menu link
		/// buttons only after a right click.
		/// </summary>
		private bool _RightMouseButtonClicked;
		/// <summary>
		/// Text of the active link when its list was activated; TriggerLinkedIdentifierCommitted
		/// compares the current text with it and only reports a commit when they differ.
		/// </summary>
		private string _OriginalText;
		/// <summary>
		/// Set by SetOriginalText so that the next Activate keeps the supplied original text
		/// instead of reading it from the link; cleared after a commit.
		/// </summary>
		private bool _OriginalTextOverriden;
		private DevExpress.SolriNex.Core.ShortcutsHint navLinkShortcuts;
		private System.ComponentModel.IContainer components;
		private NavFieldsSettings _NavFieldsSettings;
		private ShortcutsHint navFieldShortcuts;
		ContextProvider ctxInNavField;
		private DevExpress.SolriNex.Core.Action actNavFieldNext;
		private DevExpress.SolriNex.Core.Action actNavFieldPrevious;
		private DevExpress.SolriNex.Core.Action actCommitReferenceNav;
		private DevExpress.SolriNex.Core.Action actCancelReferenceNav;
		/// <summary>
		/// Delay timer for showing shortcut hints, set to 200 ms; its Tick handler disables it, so
		/// it fires once each time it is enabled.
		/// </summary>
		private System.Windows.Forms.Timer tmrShortcutsHint;
		private TextCommand txtCmdTextLink;
		
		/// <summary>
		/// Result of ExecuteCommand; CommandExecuting cancels the default command only on Executed.
		/// </summary>
		enum ExecuteCommandResult
		{
			Executed,
			NotExecuted
		}

		/// <summary>
		/// Tracks whether the next text-buffer change should be treated as an IntelliSense
		/// insertion.
		/// </summary>
		enum IntellisenseState
		{
			NotActive,
			Active
		}

		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to hint
		/// components that it creates.
		/// </summary>
		public LinkedIdentifiersPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the designer's English hint text with localized strings. The keys passed are
		/// the ActionName values of the hint rows built in InitializeComponent, so renaming an
		/// action there also means changing the key here.
		/// </summary>
		void LoadUserInterfaceText()
		{
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkAccept", Loc.GetString(412, "Accepts this NavLink and activates next one."));
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkAcceptAll", Loc.GetString(413, "Accepts all NavLinks."));
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkNext", Loc.GetString(414, "Activates the next NavLink."));
			navLinkShortcuts.ChangeBehaviorDescription("NavLinkPrevious", Loc.GetString(415, "Activates the previous NavLink."));
			navLinkShortcuts.Title = Loc.GetString(411, "Nav Link Active");
			navLinkShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
			navLinkShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
			navLinkShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
			navLinkShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;

			navFieldShortcuts.ChangeBehaviorDescription("NavFieldNext", Loc.GetString(407, "Highlights the next reference."));
			navFieldShortcuts.ChangeBehaviorDescription("NavFieldPrevious", Loc.GetString(408, "Highlights the previous reference."));
			navFieldShortcuts.ChangeBehaviorDescription("NavFieldCommit", Loc.GetString(409, "Closes all NavFields and removes the initial marker."));
			navFieldShortcuts.ChangeBehaviorDescription("NavFieldCancel", Loc.GetString(410, "Cancels reference navigation and collects the initial marker."));
			navFieldShortcuts.Title = Loc.GetString(406, "Nav Field Active");
			navFieldShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
			navFieldShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
			navFieldShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
			navFieldShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;
		}

		/// <summary>
		/// Registers the engine, loads settings and subscribes to expansion, undo-context and
		/// buffer-change events. A document that is already active when the plug-in loads gets its
		/// storage here.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			SolriNex.Interfaces.RegisterLinkedIdentifierEngine(this);
			LoadSettings();

			EventNexus.BeforeTextExpansion += new BeforeTextExpansionEventHandler(ehBeforeTextExpansion);
			EventNexus.TemplateUndoContextOpened += new DefaultHandler(ehTemplateUndoContextOpened);
			EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(ehAfterTextExpansion);
			EventNexus.TextBufferChanging += new DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventHandler(ehTextBufferChanging);

			_ActiveTextDocument = SolriNex.Documents.ActiveTextDocument;
			if (_ActiveTextDocument == null)
				return;

			// GetStorageFromTextDocument throws on null, which is why the null document returns
			// first.
			_ActiveStorage = GetStorageFromTextDocument(_ActiveTextDocument);

		}

		/// <summary>
		/// Unsubscribes using new delegate instances; this works because delegate removal compares
		/// the target and the method, not the instance.
		/// </summary>
		public override void FinalizePlugIn()
		{
			EventNexus.BeforeTextExpansion -= new BeforeTextExpansionEventHandler(ehBeforeTextExpansion);
			EventNexus.TemplateUndoContextOpened -= new DefaultHandler(ehTemplateUndoContextOpened);
			EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(ehAfterTextExpansion);
			EventNexus.TextBufferChanging -= new DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventHandler(ehTextBufferChanging);

			SolriNex.Interfaces.UnregisterLinkedIdentifierEngine();

			base.FinalizePlugIn();
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedIdentifiersPlugIn));
			DevExpress.SolriNex.Core.Parameter prmIdentifier = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter prmInProvider = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter prmOutProvider = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter prmTypeName = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.Parameter prmLink = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			this.txtCmdLink = new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.ctxInLinkedIdentifier = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.actBreakLID = new DevExpress.SolriNex.Core.Action(this.components);
			this.actBreakAllLIDs = new DevExpress.SolriNex.Core.Action(this.components);
			this.actSelectNextLID = new DevExpress.SolriNex.Core.Action(this.components);
			this.actSelectPreviousLID = new DevExpress.SolriNex.Core.Action(this.components);
			this.tpLinkedIdentifiers = new DevExpress.SolriNex.Extensions.TestProvider(this.components);
			this.txtCmdTypeLink = new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.actToggleNavTextLink = new DevExpress.SolriNex.Core.Action(this.components);
			this.actNavLinkNext = new DevExpress.SolriNex.Core.Action(this.components);
			this.actNavLinkPrevious = new DevExpress.SolriNex.Core.Action(this.components);
			this.actNavLinkAccept = new DevExpress.SolriNex.Core.Action(this.components);
			this.actNavLinkAcceptAll = new DevExpress.SolriNex.Core.Action(this.components);
			this.ctxInNavLink = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.navLinkShortcuts = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			this.navFieldShortcuts = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			this.ctxInNavField = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.actNavFieldNext = new DevExpress.SolriNex.Core.Action(this.components);
			this.actNavFieldPrevious = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCommitReferenceNav = new DevExpress.SolriNex.Core.Action(this.components);
			this.actCancelReferenceNav = new DevExpress.SolriNex.Core.Action(this.components);
			this.tmrShortcutsHint = new System.Windows.Forms.Timer(this.components);
			this.txtCmdTextLink = new DevExpress.SolriNex.Core.TextCommand(this.components);
			((System.ComponentModel.ISupportInitialize)(this.txtCmdLink)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInLinkedIdentifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actBreakLID)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actBreakAllLIDs)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectNextLID)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectPreviousLID)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpLinkedIdentifiers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeLink)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleNavTextLink)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkAcceptAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInNavLink)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInNavField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavFieldNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavFieldPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCommitReferenceNav)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCancelReferenceNav)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdTextLink)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// txtCmdLink
			// 
			this.txtCmdLink.CommandName = "Link";
			this.txtCmdLink.Description = ((string)(resources.GetObject("txtCmdLink.Description")));
			prmIdentifier.DefaultValue = "";
			prmIdentifier.Description = "The identifier to link";
			prmIdentifier.Name = "Identifier";
			prmIdentifier.Optional = false;
			prmInProvider.DefaultValue = "";
			prmInProvider.Description = "Name of StringProvider to format text with that is being altered due to a change " +
				"to another link.";
			prmInProvider.Name = "InProvider";
			prmInProvider.Optional = true;
			prmOutProvider.DefaultValue = "";
			prmOutProvider.Description = "Name of StringProvider to format text before changing other links.";
			prmOutProvider.Name = "OutProvider";
			prmOutProvider.Optional = true;
			this.txtCmdLink.Parameters.Add(prmIdentifier);
			this.txtCmdLink.Parameters.Add(prmInProvider);
			this.txtCmdLink.Parameters.Add(prmOutProvider);
			this.txtCmdLink.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdLink_Execute);
			this.txtCmdLink.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
			this.txtCmdLink.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
			// 
			// ctxInLinkedIdentifier
			// 
			this.ctxInLinkedIdentifier.Description = "Satisfied if a linked identifier is active.";
			this.ctxInLinkedIdentifier.ProviderName = "System\\In Linked Identifier";
			this.ctxInLinkedIdentifier.Register = true;
			this.ctxInLinkedIdentifier.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInLinkedIdentifier_ContextSatisfied);
			// 
			// actBreakLID
			// 
			this.actBreakLID.ActionName = "Break Linked Identifier";
			this.actBreakLID.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actBreakLID.Description = "Removes the currently active linked identifier. When bound to a shorcut, this Ac" +
				"tion should include the \"System\\In Linked Identifier\" context.";
			this.actBreakLID.Image = ((System.Drawing.Bitmap)(resources.GetObject("actBreakLID.Image")));
			this.actBreakLID.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actBreakLID.ParentMenu = null;
			this.actBreakLID.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actBreakLID_Execute);
			this.actBreakLID.UseFeatureUI = false;
			// 
			// actBreakAllLIDs
			// 
			this.actBreakAllLIDs.ActionName = "Break All Linked Identifiers";
			this.actBreakAllLIDs.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actBreakAllLIDs.Description = "Removes all linked identifiers in the currently active list. When bound to a shor" +
				"tcut, this Action should include the \"System\\In Linked Identifier\" context.";
			this.actBreakAllLIDs.Image = ((System.Drawing.Bitmap)(resources.GetObject("actBreakAllLIDs.Image")));
			this.actBreakAllLIDs.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actBreakAllLIDs.ParentMenu = null;
			this.actBreakAllLIDs.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actBreakAllLIDs_Execute);
			this.actBreakAllLIDs.UseFeatureUI = false;
			// 
			// actSelectNextLID
			// 
			this.actSelectNextLID.ActionName = "Select Next Linked Identifier";
			this.actSelectNextLID.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actSelectNextLID.Description = "Selects the next linked identifier in the file.";
			this.actSelectNextLID.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSelectNextLID.Image")));
			this.actSelectNextLID.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actSelectNextLID.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSelectNextLID_Execute);
			this.actSelectNextLID.UseFeatureUI = false;
			// 
			// actSelectPreviousLID
			// 
			this.actSelectPreviousLID.ActionName = "Select Previous Linked Identifier";
			this.actSelectPreviousLID.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actSelectPreviousLID.Description = "Selects the previous linked identifier in the file.";
			this.actSelectPreviousLID.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSelectPreviousLID.Image")));
			this.actSelectPreviousLID.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actSelectPreviousLID.UseFeatureUI = false;
			this.actSelectPreviousLID.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSelectPreviousLID_Execute);
			// 
			// tpLinkedIdentifiers
			// 
			this.tpLinkedIdentifiers.Description = "";
			this.tpLinkedIdentifiers.ProviderName = "Linked Identifiers";
			this.tpLinkedIdentifiers.Register = true;
			this.tpLinkedIdentifiers.Target = this;
			// 
			// txtCmdTypeLink
			// 
			this.txtCmdTypeLink.CommandName = "TypeLink";
			this.txtCmdTypeLink.Description = ((string)(resources.GetObject("txtCmdTypeLink.Description")));
			prmTypeName.DefaultValue = "";
			prmTypeName.Description = "The type name to link";
			prmTypeName.Name = "TypeName";
			prmTypeName.Optional = false;
			this.txtCmdTypeLink.Parameters.Add(prmTypeName);
			this.txtCmdTypeLink.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdTypeLink_Execute);
			this.txtCmdTypeLink.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
			this.txtCmdTypeLink.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
			// 
			// actToggleNavTextLink
			// 
			this.actToggleNavTextLink.ActionName = "ToggleNavTextLink";
			this.actToggleNavTextLink.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actToggleNavTextLink.Description = ((string)(resources.GetObject("actToggleNavTextLink.Description")));
			this.actToggleNavTextLink.Image = ((System.Drawing.Bitmap)(resources.GetObject("actToggleNavTextLink.Image")));
			this.actToggleNavTextLink.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actToggleNavTextLink.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actToggleNavTextLink_Execute);
			// 
			// actNavLinkNext
			// 
			this.actNavLinkNext.ActionName = "NavLinkNext";
			this.actNavLinkNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actNavLinkNext.Description = "Activates the next Nav Link in the chain.";
			this.actNavLinkNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("actNavLinkNext.Image")));
			this.actNavLinkNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actNavLinkNext.UseFeatureUI = false;
			this.actNavLinkNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNavLinkNext_Execute);
			// 
			// actNavLinkPrevious
			// 
			this.actNavLinkPrevious.ActionName = "NavLinkPrevious";
			this.actNavLinkPrevious.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actNavLinkPrevious.Description = "Activates the previous Nav Link in the chain.";
			this.actNavLinkPrevious.Image = ((System.Drawing.Bitmap)(resources.GetObject("actNavLinkPrevious.Image")));
			this.actNavLinkPrevious.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actNavLinkPrevious.UseFeatureUI = false;
			this.actNavLinkPrevious.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNavLinkPrevious_Execute);
			// 
			// actNavLinkAccept
			// 
			this.actNavLinkAccept.ActionName = "NavLinkAccept";
			this.actNavLinkAccept.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actNavLinkAccept.Description = "Accepts the text at the current Nav Link and removes this Nav \r\nLink from the ch" +
				"ain. The next Link, if available, is activated.\r\n";
			this.actNavLinkAccept.Image = ((System.Drawing.Bitmap)(resources.GetObject("actNavLinkAccept.Image")));
			this.actNavLinkAccept.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actNavLinkAccept.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNavLinkAccept_Execute);
			this.actNavLinkAccept.UseFeatureUI = false;
			// 
			// actNavLinkAcceptAll
			// 
			this.actNavLinkAcceptAll.ActionName = "NavLinkAcceptAll";
			this.actNavLinkAcceptAll.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actNavLinkAcceptAll.Description = "Accepts all Nav Links and Linked Identifiers in the active \r\nchain. All links are" +
				" cleared and the chain is removed.\r\n";
			this.actNavLinkAcceptAll.Image = ((System.Drawing.Bitmap)(resources.GetObject("actNavLinkAcceptAll.Image")));
			this.actNavLinkAcceptAll.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actNavLinkAcceptAll.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNavLinkAcceptAll_Execute);
			this.actNavLinkAcceptAll.UseFeatureUI = false;
			// 
			// ctxInNavLink
			// 
			this.ctxInNavLink.Description = "Satisfied if a navigation identifier is active.";
			this.ctxInNavLink.ProviderName = "System\\In Nav Link";
			this.ctxInNavLink.Register = true;
			this.ctxInNavLink.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInNavLink_ContextSatisfied);
			// 
			// navLinkShortcuts
			// 
			this.navLinkShortcuts.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Auto;
			this.navLinkShortcuts.Behavior = "Behavior";
			this.navLinkShortcuts.FeatureDetail = "NavLink";
			this.navLinkShortcuts.Key = "Key";
			shortcutsHintRow3.ActionName = "NavLinkAccept";
			shortcutsHintRow3.Behavior = "Accepts this NavLink and activates next one.";
			shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow3.RowName = "NavLinkAccept";
			shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "NavLinkAcceptAll";
			shortcutsHintRow4.Behavior = "Accepts all NavLinks.";
			shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow4.RowName = "NavLinkAcceptAll";
			shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow1.ActionName = "NavLinkNext";
			shortcutsHintRow1.Behavior = "Activates the next NavLink.";
			shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "NavLinkNext";
			shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.BeginGroup;
			shortcutsHintRow2.ActionName = "NavLinkPrevious";
			shortcutsHintRow2.Behavior = "Activates the previous NavLink.";
			shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "NavLinkPrevious";
			shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow3);
			this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow4);
			this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow1);
			this.navLinkShortcuts.Shortcuts.Add(shortcutsHintRow2);
			this.navLinkShortcuts.Title = "Nav Link Active";
			this.navLinkShortcuts.UserGuidePage = null;
			// 
			// navFieldShortcuts
			// 
			this.navFieldShortcuts.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Auto;
			this.navFieldShortcuts.Behavior = "Behavior";
			this.navFieldShortcuts.FeatureDetail = "NavField";
			this.navFieldShortcuts.Key = "Key";
			shortcutsHintRow5.ActionName = "NavFieldNext";
			shortcutsHintRow5.Behavior = "Highlights the next reference.";
			shortcutsHintRow5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow5.RowName = "NavFieldNext";
			shortcutsHintRow5.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow6.ActionName = "NavFieldPrevious";
			shortcutsHintRow6.Behavior = "Highlights the previous reference.";
			shortcutsHintRow6.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow6.RowName = "NavFieldPrevious";
			shortcutsHintRow6.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow7.ActionName = "NavFieldCommit";
			shortcutsHintRow7.Behavior = "Closes all NavFields and removes the initial marker.";
			shortcutsHintRow7.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow7.RowName = "CommitNavigation";
			shortcutsHintRow7.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow8.ActionName = "NavFieldCancel";
			shortcutsHintRow8.Behavior = "Cancels reference navigation and collects the initial marker.";
			shortcutsHintRow8.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
			shortcutsHintRow8.RowName = "CancelNavigation";
			shortcutsHintRow8.RowStyle = DevExpress.SolriNex.Core.RowStyle.BeginGroup;
			this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow5);
			this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow6);
			this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow7);
			this.navFieldShortcuts.Shortcuts.Add(shortcutsHintRow8);
			this.navFieldShortcuts.Title = "Nav Field Active";
			this.navFieldShortcuts.UserGuidePage = null;
			// 
			// ctxInNavField
			// 
			this.ctxInNavField.Description = "Satisfied if a navigation field is active.";
			this.ctxInNavField.ProviderName = "System\\In Nav Field";
			this.ctxInNavField.Register = true;
			this.ctxInNavField.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInNavField_ContextSatisfied);
			// 
			// actNavFieldNext
			// 
			this.actNavFieldNext.ActionName = "NavFieldNext";
			this.actNavFieldNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actNavFieldNext.Description = "Activates the next Nav Field in the chain.";
			this.actNavFieldNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("actNavFieldNext.Image")));
			this.actNavFieldNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actNavFieldNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNavFieldNext_Execute);
			this.actNavFieldNext.UseFeatureUI = false;
			// 
			// actNavFieldPrevious
			// 
			this.actNavFieldPrevious.ActionName = "NavFieldPrevious";
			this.actNavFieldPrevious.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actNavFieldPrevious.Description = "Activates the previous Nav Field in the chain.";
			this.actNavFieldPrevious.Image = ((System.Drawing.Bitmap)(resources.GetObject("actNavFieldPrevious.Image")));
			this.actNavFieldPrevious.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actNavFieldPrevious.UseFeatureUI = false;
			this.actNavFieldPrevious.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNavFieldPrevious_Execute);
			// 
			// actCommitReferenceNav
			// 
			this.actCommitReferenceNav.ActionName = "NavFieldCommit";
			this.actCommitReferenceNav.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actCommitReferenceNav.Description = "Removes all NavFields.";
			this.actCommitReferenceNav.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCommitReferenceNav.Image")));
			this.actCommitReferenceNav.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCommitReferenceNav.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCommitReferenceNav_Execute);
			this.actCommitReferenceNav.UseFeatureUI = false;
			// 
			// actCancelReferenceNav
			// 
			this.actCancelReferenceNav.ActionName = "NavFieldCancel";
			this.actCancelReferenceNav.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actCancelReferenceNav.Description = "Cancel and return to start.";
			this.actCancelReferenceNav.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCancelReferenceNav.Image")));
			this.actCancelReferenceNav.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actCancelReferenceNav.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actCancelReferenceNav_Execute);
			this.actCancelReferenceNav.UseFeatureUI = false;
			// 
			// tmrShortcutsHint
			// 
			this.tmrShortcutsHint.Interval = 200;
			this.tmrShortcutsHint.Tick += new System.EventHandler(this.tmrShortcutsHint_Tick);
			// 
			// txtCmdTextLink
			// 
			this.txtCmdTextLink.CommandName = "TextLink";
			this.txtCmdTextLink.Description = ((string)(resources.GetObject("txtCmdTextLink.Description")));
			prmLink.DefaultValue = "";
			prmLink.Description = "The text to link";
			prmLink.Name = "Text";
			prmLink.Optional = false;
			this.txtCmdTextLink.Parameters.Add(prmLink);
			this.txtCmdTextLink.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdTextLink_Execute);
			this.txtCmdTextLink.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtCmdLink_AfterExpand);
			this.txtCmdTextLink.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtCmdLink_BeforeExpand);
			// 
			// LinkedIdentifiersPlugIn
			// 
			this.EditorCharacterTyping += new DevExpress.SolriNex.Core.EditorCharacterTypingEventHandler(this.LinkedIdentifiersPlugIn_EditorCharacterTyping);
			this.EditorMouseDown += new DevExpress.SolriNex.Core.EditorMouseEventHandler(this.LinkedIdentifiersPlugIn_EditorMouseDown);
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.LinkedIdentifiersPlugIn_OptionsChanged);
			this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.LinkedIdentifiersPlugIn_DocumentClosing);
			this.CommandExecuted += new DevExpress.SolriNex.Core.CommandExecutedEventHandler(this.LinkedIdentifiersPlugIn_CommandExecuted);
			this.IntellisenseActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.LinkedIdentifiersPlugIn_IntellisenseActivated);
			this.EditorValidateClipRegion += new DevExpress.SolriNex.Core.EditorValidateClipRegionEventHandler(this.LinkedIdentifiersPlugIn_EditorValidateClipRegion);
			this.TextDocumentDeactivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.LinkedIdentifiersPlugIn_TextDocumentDeactivated);
			this.UndoExecuted += new DevExpress.SolriNex.Core.UndoExecutedEventHandler(this.LinkedIdentifiersPlugIn_UndoExecuted);
			this.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.LinkedIdentifiersPlugIn_TextDocumentActivated);
			this.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.LinkedIdentifiersPlugIn_CaretMoved);
			this.EditorPaint += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.LinkedIdentifiersPlugIn_EditorPaint);
			this.TextViewDeactivated += new DevExpress.SolriNex.Core.TextViewHandler(this.LinkedIdentifiersPlugIn_TextViewDeactivated);
			this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.LinkedIdentifiersPlugIn_CommandExecuting);
			this.TextViewActivated += new DevExpress.SolriNex.Core.TextViewHandler(this.LinkedIdentifiersPlugIn_TextViewActivated);
			this.DocumentSaved += new DevExpress.SolriNex.Core.DocumentEventHandler(this.LinkedIdentifiersPlugIn_DocumentSaved);
			this.EditorMouseUp += new DevExpress.SolriNex.Core.EditorMouseEventHandler(this.LinkedIdentifiersPlugIn_EditorMouseUp);
			this.SelectionChanged += new DevExpress.SolriNex.Core.SelectionChangedEventHandler(this.LinkedIdentifiersPlugIn_SelectionChanged);
			this.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.LinkedIdentifiersPlugIn_TextChanged);
			this.RedoExecuted += new DevExpress.SolriNex.Core.RedoExecutedEventHandler(this.LinkedIdentifiersPlugIn_RedoExecuted);
			this.IntellisenseDeactivated += new DevExpress.SolriNex.Core.DefaultHandler(this.LinkedIdentifiersPlugIn_IntellisenseDeactivated);
			((System.ComponentModel.ISupportInitialize)(this.txtCmdLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInLinkedIdentifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actBreakLID)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actBreakAllLIDs)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectNextLID)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectPreviousLID)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpLinkedIdentifiers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdTypeLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleNavTextLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavLinkAcceptAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInNavLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInNavField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavFieldNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actNavFieldPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCommitReferenceNav)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCancelReferenceNav)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdTextLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which owns every action, context provider, hint and
			// the timer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Breaks only ordinary links: false for considerNavLink filters out nav links, and false
		/// for selectNextLink leaves the selection where it is.
		/// </summary>
		private void actBreakLID_Execute(ExecuteEventArgs e)
		{
			BreakCurrentLID(false, false);
			EventNexus.OnFeatureInvoked("Navigation", "Break Active Link");
		}

		/// <summary>
		/// Does nothing while the refactoring menu is shown. After breaking, any open template
		/// field is also accepted so that no field remains active.
		/// </summary>
		private void actBreakAllLIDs_Execute(ExecuteEventArgs e)
		{
			if (SolriNex.Refactoring.IsMenuActive)
				return;

			BreakAllLIDs();
			EventNexus.OnFeatureInvoked("Navigation", "Break All Links");

			AcceptActiveField();
		}

		private void actSelectNextLID_Execute(ExecuteEventArgs e)
		{
			SelectNextLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Next Link");
		}

		private void actSelectPreviousLID_Execute(ExecuteEventArgs e)
		{
			SelectPrevLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Previous Link");
		}

		/// <summary>
		/// Accepting a nav link breaks only the active nav link and then selects the next link in
		/// the list or the next file, as BreakCurrentLID decides.
		/// </summary>
		private void actNavLinkAccept_Execute(ExecuteEventArgs ea)
		{
			BreakCurrentLID(true, true);
			EventNexus.OnFeatureInvoked("Navigation", "Break Active NavLink");
		}

		/// <summary>
		/// Same sequence as breaking all links: skipped while the refactoring menu is open, then
		/// the links are broken and any template field is accepted.
		/// </summary>
		private void actNavLinkAcceptAll_Execute(ExecuteEventArgs ea)
		{
			if (SolriNex.Refactoring.IsMenuActive)
				return;

			BreakAllLIDs();
			EventNexus.OnFeatureInvoked("Navigation", "Break All NavLinks");

			AcceptActiveField();
		}

		private void actNavLinkNext_Execute(ExecuteEventArgs ea)
		{
			SelectNextLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Next NavLink");
		}

		private void actNavLinkPrevious_Execute(ExecuteEventArgs ea)
		{
			SelectPrevLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Previous NavLink");
		}

		/// <summary>
		/// Switches whether the active link propagates its text, then pushes its current text out
		/// and repaints the active lists.
		/// </summary>
		private void actToggleNavTextLink_Execute(ExecuteEventArgs ea)
		{
			ToggleCurrentLID();
			EventNexus.OnFeatureInvoked("Navigation", "Toggle Active Link");
		}

		/// <summary>
		/// Drops one selection marker at the active link's range the first time nav fields are
		/// moved through, marking where navigation started. Later moves skip it until
		/// _MarkerWasDropped is cleared.
		/// </summary>
		private void DropFieldMarkerIfNeeded()
		{
			if (_MarkerWasDropped)
				return;

			LinkedIdentifier lid = GetActiveLid();
			if (lid == null)
				return;

			// Any earlier marker is removed first, so at most one field marker exists at a time.
			RemoveFieldMarker();

			_LastFieldMarker = SolriNex.Markers.DropSelection(_ActiveTextDocument,
				lid.Range.Start,
				lid.Range.End,
				MarkerStyle.SelectionMarker,
				true
			);

			_MarkerWasDropped = true;
		}
		
		/// <summary>
		/// Clears the flag even when no marker exists, so the next navigation always drops a
		/// marker.
		/// </summary>
		private void RemoveFieldMarker()
		{
			_MarkerWasDropped = false;
			if (_LastFieldMarker != null)
			{
				SolriNex.Markers.Remove(_LastFieldMarker);
				_LastFieldMarker = null;
			}
		}

		/// <summary>
		/// The marker is dropped before the selection moves, so it records the start position
		/// rather than the next field.
		/// </summary>
		private void actNavFieldNext_Execute(ExecuteEventArgs ea)
		{
			DropFieldMarkerIfNeeded();
			SelectNextLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Next NavField");
		}

		private void actNavFieldPrevious_Execute(ExecuteEventArgs ea)
		{
			DropFieldMarkerIfNeeded();
			SelectPrevLID();
			EventNexus.OnFeatureInvoked("Navigation", "Select Previous NavField");
		}

		/// <summary>
		/// Commit removes the navigation marker and then breaks every active link.
		/// </summary>
		private void actCommitReferenceNav_Execute(ExecuteEventArgs ea)
		{
			if (SolriNex.Refactoring.IsMenuActive)
				return;

			RemoveFieldMarker();

			BreakAllLIDs();
			EventNexus.OnFeatureInvoked("Navigation", "NavFieldCommit");
		}

		/// <summary>
		/// Unlike commit, this handler does not remove the marker; it breaks the links and only
		/// clears the flag, so a later navigation drops a new marker.
		/// </summary>
		private void actCancelReferenceNav_Execute(ExecuteEventArgs ea)
		{
			if (SolriNex.Refactoring.IsMenuActive)
				return;

			BreakAllLIDs();

			_MarkerWasDropped = false;

			EventNexus.OnFeatureInvoked("Navigation", "NavFieldCancel");
		}

		/// <summary>
		/// The three contexts exclude each other: this one requires an active link that is neither
		/// a nav link nor a nav field.
		/// </summary>
		private void ctxInLinkedIdentifier_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs e)
		{
			e.Satisfied = Active && LinkedIdentifierIsActive();
		}

		private void ctxInNavLink_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = Active && NavLinkIsActive();
		}

		private void ctxInNavField_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = Active && NavFieldIsActive();
		}

		/// <summary>
		/// Finishes a template expansion that happened inside the active link, then copies the
		/// link's text to its siblings.
		/// </summary>
		private void ehAfterTextExpansion(AfterTextExpansionEventArgs e)
		{
			if (_ExpansionIdentifier == null)
				return;

			// When the expansion started at the link's start, an empty link has its end moved to
			// the end of the expanded text so that it covers it, and a non-empty link has its
			// start moved there instead.
			if (_ShiftExpansionIdentifier)
			{
				if (_ExpansionIdentifier.Range.IsPoint)
					_ExpansionIdentifier.MoveEnd(e.Range.End);
				else
					_ExpansionIdentifier.MoveStart(e.Range.End);
			}

			// BeginChanges marks the propagated edits as the plug-in's own, so TextChanged only
			// invalidates ranges for them. The finally block clears the captured link so it is
			// never reused by a later expansion.
			BeginChanges();
			try
			{
				_ExpansionIdentifier.PropogateText();
			}
			finally
			{
				EndChanges();
				_ExpansionIdentifier = null;
			}
		}

		/// <summary>
		/// Records which link an upcoming expansion affects. The insertion point comes from the
		/// event, or from the caret when the event's location is empty.
		/// </summary>
		private void ehBeforeTextExpansion(BeforeTextExpansionEventArgs e)
		{
			if (_ActiveStorage == null || !_ActiveStorage.Active)
				return;

			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;

			SourcePoint insertionPoint = e.Location.IsEmpty ? textView.Caret.SourcePoint : e.Location;
			LinkedIdentifier[] activeLids = GetActiveLids();
			// GetActiveLids returns at most one link, so the loop captures that link, if any, and
			// returns.
			foreach (LinkedIdentifier lid in activeLids)
			{
				if (null == lid)
					continue;
				_ShiftExpansionIdentifier = lid.Range.Start == new SourcePoint(insertionPoint.Line, insertionPoint.Offset);
				_ExpansionIdentifier = lid;
				return;
			}
		}

		/// <summary>
		/// Adds a range-restore undo entry for the active link when a template undo context opens,
		/// so undoing the template also restores the link's range.
		/// </summary>
		private void ehTemplateUndoContextOpened()
		{
			if (!_ActiveStorage.Active)
				return;

			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;

			LinkedIdentifier[] activeLids = GetActiveLids();
			foreach (LinkedIdentifier lid in activeLids)
				lid.AddRangeRestoreUndo();
		}

		private void ehRemoveLinkBtn_Click(object sender, DevExpress.SolriNex.Menus.MenuButtonClickEventArgs e)
		{
			BreakCurrentLID(false, false);
		}

		private void ehRemoveAllLinksBtn_Click(object sender, DevExpress.SolriNex.Menus.MenuButtonClickEventArgs e)
		{
			BreakAllLIDs();
		}

		/// <summary>
		/// Returns while Changing is set, because ExecuteCommand replays commands through
		/// Command.Execute inside BeginChanges; without this check each replay would be intercepted
		/// again.
		/// </summary>
		private void LinkedIdentifiersPlugIn_CommandExecuting(CommandExecutingEventArgs ea)
		{
			bool changing = Changing;
			if (changing || _ActiveTextDocument == null)
				return;

			switch (ea.CommandName)
			{
				// Paired with EndLineIndenting in CommandExecuted; links are made pushable for the
				// length of the indent command.
				case CMD_EditIncreaseLineIndent:
					{
						BeginLineIndenting();
					} break;
				default:
					{
						if (!_ActiveStorage.Active)
							break;

						LinkedIdentifier[] activeLids = null;
						// Select-all breaks every link and accepts any active template field, and
						// the select-all command itself still runs.
						if (ea.CommandID == CMDID_EditSelectAll || ea.CommandID == CMDID_CtxEditSelectAll)
						{
							BreakAllLIDs();
							EventNexus.OnFeatureInvoked(
								"Navigation",
								"Break All Links"
							);
							AcceptActiveField();
							break;
						}

						switch (ea.CommandName)
						{
							// Delete and case commands are replayed inside the link undo unit. The
							// default command is cancelled only when ExecuteCommand ran it, which
							// it does not when no link is active or the active link is a nav
							// field.
							case CMD_EditDelete:
							case CMD_EditDeleteBackwards:
							case CMD_EditWordDeleteToStart:
							case CMD_EditWordDeleteToEnd:
							case CMD_EditMakeUppercase:
							case CMD_EditMakeLowercase:
								ea.CancelDefault = ExecuteCommand(ea.CommandName) == ExecuteCommandResult.Executed;
								break;
							// Copies first so the clipboard gets the selection, then turns the cut
							// into a replayed delete so that the removal is mirrored.
							case CMD_EditCut:
								SolriNex.Clipboard.Copy();
								ea.CancelDefault = ExecuteCommand(CMD_EditDelete) == ExecuteCommandResult.Executed;
								break;
							// After cycling, the clipboard text is inserted with keepSelection
							// true, so an insertion made with no selection is left selected. Nav
							// fields keep the default behavior.
							case CMD_EditCycleClipboardRing:
								SolriNex.Clipboard.Cycle();
								activeLids = GetActiveLids();
								if (ContainsNavFields(activeLids))
									break;

								InsertClipboardContents(true);
								ea.CancelDefault = true;
								break;
							case CMD_EditPaste:
								activeLids = GetActiveLids();
								if (ContainsNavFields(activeLids))
									break;

								InsertClipboardContents(false);
								ea.CancelDefault = true;
								break;
							// While the completion list is open, Enter is replaced by the tab
							// command. That command re-enters this handler with IntelliSense still
							// active, so its default runs.
							case CMD_EditBreakLine:
								if (SolriNex.Windows.IsIntellisenseActive)
								{
									SolriNex.Command.Execute(CMD_EditInsertTab);
									ea.CancelDefault = true;
								}
								break;
							// With a selection, Tab is swallowed. Otherwise it is swallowed unless
							// the caret sits at the active link's end, so Tab only goes through at
							// that end.
							case CMD_EditInsertTab:
								if (SolriNex.Windows.IsIntellisenseActive)
									break;

								if (SolriNex.Selection.Exists)
								{
									ea.CancelDefault = true;
									break;
								}

								SourcePoint caretPos = SolriNex.Caret.SourcePoint;
								foreach (LinkedIdentifier id in GetActiveLids())
								{
									if (id.Range.End != caretPos)
									{
										ea.CancelDefault = true;
										break;
									}
								}
								break;
							// The next buffer change is routed through the link logic as if it
							// came from IntelliSense.
							case CMD_EditCompleteWord:
								_IntellisenseState = IntellisenseState.Active;
								break;
						}
					} break;
			}
		}

		/// <summary>
		/// Ends the pushable phase begun in CommandExecuting for the indent command.
		/// </summary>
		private void LinkedIdentifiersPlugIn_CommandExecuted(CommandExecutedEventArgs ea)
		{
			bool changing = Changing;
			if (changing || _ActiveTextDocument == null)
				return;

			switch (ea.CommandName)
			{
				case CMD_EditIncreaseLineIndent:
					{
						EndLineIndenting();
					} break;
			}
		}

		/// <summary>
		/// Caret moves made by providers or by the plug-in's own edits are ignored; other moves
		/// re-evaluate which link is active.
		/// </summary>
		private void LinkedIdentifiersPlugIn_CaretMoved(DevExpress.SolriNex.Core.CaretMovedEventArgs ea)
		{
			bool changing = Changing;
			if (changing || _IsExpanding)
				return;

			if (ea.Reason == CaretMovedReason.FromProvider)
				return;

			if (_ActiveTextDocument == null)
				return;

			CheckActive();
		}

		/// <summary>
		/// Only the active document matters. Deactivate commits the active link's text and raises
		/// deactivation events before the references are dropped.
		/// </summary>
		private void LinkedIdentifiersPlugIn_DocumentClosing(DocumentEventArgs e)
		{
			if (_ActiveTextDocument != e.Document)
				return;

			_ActiveTextDocument = null;
			if (_ActiveStorage != null && _ActiveStorage.Active)
				Deactivate();
			_ActiveStorage = null;
		}

		/// <summary>
		/// Saving commits the active link's changes without deactivating its list; the commit
		/// resets _OriginalText, so a second save with no edits reports nothing.
		/// </summary>
		private void LinkedIdentifiersPlugIn_DocumentSaved(DocumentEventArgs ea)
		{
			if (_ActiveTextDocument != ea.Document)
				return;

			if (null != _ActiveStorage && _ActiveStorage.Active)
			{
				TriggerLinkedIdentifierCommitted(GetActiveLid());
			}
		}

		/// <summary>
		/// Signature used with BeginInvoke to defer reinserting a typed character until after the
		/// typing event returns.
		/// </summary>
		delegate void EditorCharacterTypingInvokeCallback(TextView textView, char ch, bool isValidChar);

		/// <summary>
		/// isValidChar false means the character cannot be part of the link, so it is inserted on
		/// the breaking path, which pushes it outside the link.
		/// </summary>
		void EditorCharacterTypingCallback(TextView textView, char ch, bool isValidChar)
		{
			InsertText(textView, ch.ToString(), !isValidChar, false);
		}

		/// <summary>
		/// Cancels a printable keystroke inside an ordinary link and replays it later through
		/// InsertText so that it is mirrored. Control characters, incremental search and nav fields
		/// are left to the editor.
		/// </summary>
		void LinkedIdentifiersPlugIn_EditorCharacterTyping(DevExpress.SolriNex.Core.EditorCharacterTypingEventArgs e)
		{
			if (_ActiveTextDocument == null)
				return;

			if (!_ActiveStorage.Active)
				return;

			if (SolriNex.Editor.IncrementalSearchActive)
				return;

			char ch = e.Character;
			if (Char.IsControl(ch))
				return;

			LinkedIdentifier activeLink = GetActiveLid();
			if (activeLink == null)
				return;

			if (SolriNex.Windows.IsIntellisenseActive)
				SolriNex.Windows.CloseIntellisense(false);

			if (!activeLink.IsNavField)
			{
				// IsValidChar gets the character, the link text and the caret's index within the
				// link; for example, a caret at offset 12 in a link starting at offset 8 gives
				// index 4.
				e.TextView.BeginInvoke(
					new EditorCharacterTypingInvokeCallback(EditorCharacterTypingCallback),
					e.TextView,
					ch,
					activeLink.IsValidChar(ch, activeLink.Text, SolriNex.Caret.Offset - activeLink.Range.Start.Offset)
				);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Signature for deferring an IntelliSense change; it carries the storage and link captured
		/// when the buffer change happened.
		/// </summary>
		delegate void IntellisensePropogationInvokeCallback(
			LinkedIdentifierStorage storage,
			LinkedIdentifier link,
			TextChangeType changeType,
			SourceRange deletion,
			string newText
		);

		/// <summary>
		/// Replays a cancelled IntelliSense buffer change into one link: a deletion runs
		/// DeleteText, a modification deletes and then inserts, and an insertion only inserts. None
		/// returns without setting _IntellisenseWasPropogated.
		/// </summary>
		void IntellisensePropogationCallback(
			LinkedIdentifierStorage storage,
			LinkedIdentifier link,
			TextChangeType changeType,
			SourceRange deletion,
			string newText
		)
		{
			if (storage == null || storage.TextDocument == null || link == null)
				return;
			
			TextDocument textDoc = storage.TextDocument;
			TextView textView = textDoc.LastActiveView;
			LinkedIdentifier[] activeLids = new LinkedIdentifier[] { link };

			switch (changeType)
			{
				case TextChangeType.None:
					return;
				case TextChangeType.TextDeleted:
					{
						DeleteText(textDoc, deletion, activeLids);
						break;
					}
				case TextChangeType.TextModified:
					{
						DeleteText(textDoc, deletion, activeLids);
						InsertText(textView, newText, false);
						break;
					}
				case TextChangeType.TextInserted:
					{
						InsertText(textView, newText, false);
						break;
					}
			}
			_IntellisenseWasPropogated = true;
		}

		/// <summary>
		/// Remembers the link active when IntelliSense opened, so the completion goes to that link.
		/// </summary>
		private void LinkedIdentifiersPlugIn_IntellisenseActivated()
		{
			_IntellisenseState = IntellisenseState.Active;
			_IntellisenseLink = GetActiveLid();
		}

		/// <summary>
		/// Only resets the state; _IntellisenseLink stays set until the next buffer change consumes
		/// it.
		/// </summary>
		private void LinkedIdentifiersPlugIn_IntellisenseDeactivated()
		{
			_IntellisenseState = IntellisenseState.NotActive;
		}

		/// <summary>
		/// Redirection needs an active link that is not a nav field and no undo, rollback,
		/// incremental search or edit by the plug-in itself in progress.
		/// </summary>
		private bool CanPropagateIntellisense()
		{
			return _ActiveTextDocument != null
				  && _ActiveStorage.Active
				  && !SolriNex.Editor.IncrementalSearchActive
				  && !SolriNex.UndoStack.IsUndoing
				  && !RollingBackLidChanges
				  && !Changing
				  && !NavFieldIsActive();
		}

		/// <summary>
		/// Cancels the first buffer change made while IntelliSense is Active and replays it after
		/// the event through IntellisensePropogationCallback. The new text is trimmed, so a
		/// completion inserting "Count " is replayed as "Count".
		/// </summary>
		private void ehTextBufferChanging(DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventArgs ea)
		{
			if (_IntellisenseState == IntellisenseState.NotActive || !CanPropagateIntellisense())
				return;

			if (_IntellisenseState == IntellisenseState.Active)
			{
				// The state is reset before anything else, so only one buffer change per
				// activation is redirected.
				_IntellisenseState = IntellisenseState.NotActive;
				if (SolriNex.Windows.IsIntellisenseActive)
					SolriNex.Windows.CloseIntellisense(false);

				string text = ea.NewText.Trim();
				LinkedIdentifier link = _IntellisenseLink;
				if (link == null)
					link = GetActiveLid();
				_IntellisenseLink = null;

				TextView textView = _ActiveTextDocument.LastActiveView;
				textView.BeginInvoke(new IntellisensePropogationInvokeCallback(IntellisensePropogationCallback),
					_ActiveStorage,
					link,
					ea.TextChangeType,
					ea.DeletionRange,
					text
				);

				ea.Cancel = true;
			}
		}

		private void LinkedIdentifiersPlugIn_EditorMouseDown(EditorMouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Right)
				return;
			_RightMouseButtonClicked = true;
		}

		/// <summary>
		/// Rebuilds the context-menu buttons after a right click: the old buttons are deleted every
		/// time, and new ones are added only when the storage has active lists. The finally block
		/// resets the flag even after the early return.
		/// </summary>
		private void LinkedIdentifiersPlugIn_EditorMouseUp(DevExpress.SolriNex.Core.EditorMouseEventArgs ea)
		{
			if (!_RightMouseButtonClicked)
				return;

			try
			{
				if (_RemoveLinkBtn != null)
				{
					_RemoveLinkBtn.Delete();
					_RemoveLinkBtn = null;
				}
				if (_RemoveAllLinksBtn != null)
				{
					_RemoveAllLinksBtn.Delete();
					_RemoveAllLinksBtn = null;
				}

				LinkedIdentifierList[] lists = _ActiveStorage.GetActiveLists();
				if (lists.Length == 0)
					return;

				MenuBar menuBar = SolriNex.Menus.Bars[VsCommonBar.EditorContextMenu];

				_RemoveLinkBtn = menuBar.AddButton();
				_RemoveLinkBtn.BeginGroup = true;
				_RemoveLinkBtn.Caption = "Break This Link";
				_RemoveLinkBtn.Click += new MenuButtonClickEventHandler(ehRemoveLinkBtn_Click);
				_RemoveAllLinksBtn = menuBar.AddButton();
				_RemoveAllLinksBtn.Caption = "Break All Links";
				_RemoveAllLinksBtn.Click += new MenuButtonClickEventHandler(ehRemoveAllLinksBtn_Click);
			}
			finally
			{
				_RightMouseButtonClicked = false;
			}
		}

		/// <summary>
		/// Skipped during rollback. Otherwise the storage paints every link using the fill and
		/// border colors from the link settings and the line colors from the nav-link and nav-field
		/// settings.
		/// </summary>
		private void LinkedIdentifiersPlugIn_EditorPaint(EditorPaintEventArgs ea)
		{
			if (RollingBackLidChanges)
				return;

			if (_ActiveTextDocument == null)
				return;

			Color bkgdColor = LinksSettings.FillColor;
			Color borderColor = LinksSettings.BorderColor;
			Color navLinkColor = NavLinksSettings.LineColor;
			Color navFieldColor = NavFieldsSettings.LineColor;

			_ActiveStorage.Paint(ea, borderColor, bkgdColor, navLinkColor, navFieldColor);
		}

		private void LinkedIdentifiersPlugIn_EditorValidateClipRegion(DevExpress.SolriNex.Core.EditorValidateClipRegionEventArgs ea)
		{
		}

		/// <summary>
		/// Reloads settings and repaints only when one of the plug-in's three options pages
		/// changed.
		/// </summary>
		private void LinkedIdentifiersPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains(typeof(OptLinkedIdentifiers)) ||
				ea.OptionsPages.Contains(typeof(OptNavLinks)) ||
				ea.OptionsPages.Contains(typeof(OptNavFields)))
			{
				LoadSettings();
				if (_ActiveTextDocument != null)
					_ActiveTextDocument.RefreshViews();
			}
		}

		/// <summary>
		/// Uses the same filters as CaretMoved: provider-driven changes and changes made by the
		/// plug-in itself do not re-run CheckActive.
		/// </summary>
		private void LinkedIdentifiersPlugIn_SelectionChanged(SelectionChangedEventArgs ea)
		{
			if (Changing || _IsExpanding)
				return;

			if (ea.Reason == SelectionChangedReason.FromProvider)
				return;

			if (_ActiveTextDocument == null)
				return;

			CheckActive();
		}

		/// <summary>
		/// Keeps link ranges in step with edits made outside the plug-in. Edits written by rollback
		/// or propagation are ignored; the plug-in's other edits only invalidate the recent ranges
		/// they touch.
		/// </summary>
		private void LinkedIdentifiersPlugIn_TextChanged(DevExpress.SolriNex.Core.TextChangedEventArgs ea)
		{
			if (RollingBackLidChanges || Propogating)
				return;

			// The storage of a changed document that is not active is looked up, or created, so
			// edits in background documents still update their links.
			LinkedIdentifierStorage storage = null;
			if (_ActiveTextDocument != null && _ActiveTextDocument == ea.TextDocument)
				storage = _ActiveStorage;
			else if (ea.TextDocument != null)
				storage = GetStorageFromTextDocument(ea.TextDocument);

			LinkedIdentifier activeLid = GetActiveLid();
			bool activeIdIsNavField = (activeLid != null) && activeLid.IsNavField;
			// Any text change while a nav field is active runs CheckActive with clearOnTyping,
			// which treats every link as deactivated.
			if (activeIdIsNavField)
			{
				CheckActive(activeIdIsNavField, true);
				return;
			}

			if (Changing)
			{
				InvalidateLinksAfterChanges(storage, ea.Insertion, ea.Deletion);
				return;
			}

			if (storage == null)
				return;

			switch (ea.ChangeType)
			{
				case TextChangeType.TextDeleted:
				case TextChangeType.TextModified:
					// Deletions are skipped while a delete lock is held. The second argument is
					// false during undo, so undo does not record deletions again.
					if (DeleteLocked)
						return;
					storage.DeleteRange(ea.Deletion, !SolriNex.UndoStack.IsUndoing);
					break;
				case TextChangeType.TextInserted:
					{
						if (SolriNex.TextExpansions.IsExpanding)
							return;

						// Text inserted exactly at the active link's previous start is kept
						// outside it by moving the start to the insertion's end; for example,
						// inserting two characters at a link's start offset 10 moves the start to
						// offset 12.
						LinkedIdentifier[] activeLids = GetActiveLids(storage);
						for (int i = 0; i < activeLids.Length; i++)
						{
							if (activeLids[i].RecentRange.Start == ea.Insertion.Start)
								activeLids[i].MoveStart(ea.Insertion.End);
						}
					}
					break;
			}

			CheckActive();
		}

		/// <summary>
		/// Switches to the new document's storage. prevActive is read before CheckActive, which
		/// runs only for code windows and without hint updates. Activate runs again when the
		/// storage was active before and after the check.
		/// </summary>
		private void LinkedIdentifiersPlugIn_TextDocumentActivated(TextDocumentEventArgs e)
		{
			_ActiveTextDocument = e.TextDocument;
			if (_ActiveTextDocument == null)
				return;

			_ActiveStorage = GetStorageFromTextDocument(e.TextDocument);
			bool prevActive = _ActiveStorage.Active;

			if (_ActiveTextDocument.ActiveWindow != null && SolriNex.Windows.IsCodeWindow(_ActiveTextDocument.ActiveWindow))
				CheckActive(false, false);

			if (prevActive && _ActiveStorage.Active)
				Activate();
		}

		/// <summary>
		/// Commits and deactivates the old storage's links before both references are cleared.
		/// </summary>
		private void LinkedIdentifiersPlugIn_TextDocumentDeactivated(TextDocumentEventArgs e)
		{
			_ActiveTextDocument = null;
			if (_ActiveStorage != null && _ActiveStorage.Active)
				Deactivate();
			_ActiveStorage = null;
		}

		void LinkedIdentifiersPlugIn_TextViewActivated(TextViewEventArgs ea)
		{
			if (_ActiveStorage == null)
				return;

			// Hints are shown after the timer delay rather than immediately.
			UpdateShortcutHints(true);
		}
		void LinkedIdentifiersPlugIn_TextViewDeactivated(TextViewEventArgs ea)
		{
			if (_ActiveStorage == null)
				return;
			
			// The hint stays visible when the hint window itself has focus.
			if (!SolriNex.Hints.ShortcutsHintIsFocused)
				HideShortcutHints();
		}

		void tmrShortcutsHint_Tick(object sender, EventArgs e)
		{
			// The timer is disabled first, so each enable produces one update.
			tmrShortcutsHint.Enabled = false;
			UpdateShortcutHints(false);
		}

		void LinkedIdentifiersPlugIn_UndoExecuted(UndoExecutedEventArgs ea)
		{
			CheckActive();
		}

		void LinkedIdentifiersPlugIn_RedoExecuted(RedoExecutedEventArgs ea)
		{
			CheckActive();
		}
		#region Expansion Handlers

		/// <summary>
		/// Closes the expansion scope; the table from BeforeExpand is dropped, so lists cannot be
		/// joined across two expansions.
		/// </summary>
		private void txtCmdLink_AfterExpand(AfterTextExpansionEventArgs ea)
		{
			_AllExpansionLists = null;
			_IsExpanding = false;
		}

		/// <summary>
		/// GetExpansionList reads this table, so link commands depend on this handler having run
		/// first.
		/// </summary>
		private void txtCmdLink_BeforeExpand(BeforeTextExpansionEventArgs ea)
		{
			_IsExpanding = true;
			_AllExpansionLists = new Hashtable();
		}

		private void txtCmdLink_Execute(ExecuteTextCommandEventArgs ea)
		{
			string strIdentifier = txtCmdLink.Parameters.GetString("Identifier");
			string strProvider = txtCmdLink.Parameters["InProvider"].Value as string;
			string strOut = txtCmdLink.Parameters["OutProvider"].Value as string;

			if (SolriNex.StrUtil.IsNullOrEmpty(strIdentifier))
				return;

			ILinkedIdentifierList list = GetExpansionList(strIdentifier);

			if (strProvider != null && strProvider != String.Empty)
				strIdentifier = SolriNex.Strings.Get(strProvider, strIdentifier);

			SourcePoint start = ea.InsertionPoint.ToSourcePoint();
			ea.InsertionPoint.Insert(strIdentifier);
			SourcePoint end = ea.InsertionPoint.ToSourcePoint();
			list.Add(new SourceRange(start, end), strProvider, strOut);
		}

		private void txtCmdTypeLink_Execute(ExecuteTextCommandEventArgs ea)
		{
			string strTypeName = txtCmdTypeLink.Parameters.GetString("TypeName");
			AdvancedLinkCmdExecute(ea, strTypeName, LinkType.Type);
		}

		private void txtCmdTextLink_Execute(ExecuteTextCommandEventArgs ea)
		{
			string linkText = txtCmdTextLink.Parameters.GetString("Text");
			AdvancedLinkCmdExecute(ea, linkText, LinkType.Text);
		}

		/// <summary>
		/// Same insertion as the Link command, but the list gets the language service's text-link
		/// or type-link client instead of string providers.
		/// </summary>
		private void AdvancedLinkCmdExecute(ExecuteTextCommandEventArgs ea, string text, LinkType linkType)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(text))
				return;

			LinkedIdentifierList list = GetExpansionList(text);

			SourcePoint start = ea.InsertionPoint.ToSourcePoint();
			ea.InsertionPoint.Insert(text);
			SourcePoint end = ea.InsertionPoint.ToSourcePoint();
			if (linkType == LinkType.Text)
				list.Add(new SourceRange(start, end), SolriNex.Language.GetTextLinkClient());
			else if (linkType == LinkType.Type)
				list.Add(new SourceRange(start, end), SolriNex.Language.GetTypeLinkClient());
			else if (linkType == LinkType.General)
				list.Add(new SourceRange(start, end), LinkType.General, Propagation.ToAllClients, false);
		}

		#endregion

		#region Context Helpers

		private bool LinkedIdentifierIsActive()
		{
			LinkedIdentifier activeLid = GetActiveLid();
			return (activeLid != null) && (!(activeLid.IsNavLink)) && (!(activeLid.IsNavField));
		}

		private bool NavLinkIsActive()
		{
			LinkedIdentifier activeLid = GetActiveLid();
			return (activeLid != null) && activeLid.IsNavLink;
		}

		private bool NavFieldIsActive()
		{
			LinkedIdentifier activeLid = GetActiveLid();
			return (activeLid != null) && activeLid.IsNavField;
		}
		#endregion

		#region IArrayHelper
		/// <summary>
		/// Treats a null array and an empty array alike.
		/// </summary>
		private bool ArrayIsNullOrEmpty(Array array)
		{
			return (array == null) || (array.Length == 0);
		}
		#endregion

		/// <summary>
		/// Runs FieldAccept only when the active document has a last active field.
		/// </summary>
		void AcceptActiveField()
		{
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			if (doc != null && doc.LastActiveField != null)
				SolriNex.Command.Execute("FieldAccept");
		}

		/// <summary>
		/// Starts a source update that Deactivate ends, records the original text from the first
		/// active link unless SetOriginalText overrode it, and raises activation events.
		/// </summary>
		private void Activate()
		{
			// Grab the original text
			SolriNex.Source.BeginUpdate();
			LinkedIdentifier[] activeLids = GetActiveLids();
			if (activeLids.Length == 0)
				return;

			if (!_OriginalTextOverriden)
				_OriginalText = activeLids[0].Text;

			for (int i = 0; i < activeLids.Length; i++)
			{
				EventNexus.OnLinkedIdentifierActivated(new LinkedIdentifierEventArgs(activeLids[i]));
			}
		}

		private void Deactivate(LinkedIdentifier[] deactivatedLIDs)
		{
			HandleDeactivatedLids(deactivatedLIDs);
			SolriNex.Source.EndUpdate();
		}

		private void Deactivate()
		{
			LinkedIdentifier[] deactivatedIds = GetPreviouslyActiveIdentifiers();
			Deactivate(deactivatedIds);
		}

		/// <summary>
		/// The commit uses the first link that is not being disposed. If every link is, lid stays
		/// null and the commit is skipped, but each link still gets a deactivation event.
		/// </summary>
		private void HandleDeactivatedLids(LinkedIdentifier[] deactivatedLIDs)
		{

			if (ArrayIsNullOrEmpty(deactivatedLIDs))
				return;

			LinkedIdentifier lid = null;
			foreach (LinkedIdentifier candidate in deactivatedLIDs)
			{
				if (!candidate.IsDisposing && !candidate.IsDisposed)
				{
					lid = candidate;
					break;
				}
			}

			TriggerLinkedIdentifierCommitted(lid);

			for (int i = 0; i < deactivatedLIDs.Length; i++)
			{
				EventNexus.OnLinkedIdentifierDeactivated(new LinkedIdentifierEventArgs(deactivatedLIDs[i]));
			}
		}

		/// <summary>
		/// Reports a commit only when the link's text differs from _OriginalText. _IsCommiting
		/// blocks re-entry while the affix edit runs, and the delete lock stops TextChanged from
		/// removing ranges during that edit.
		/// </summary>
		private void TriggerLinkedIdentifierCommitted(LinkedIdentifier lid)
		{
			if (lid == null)
				return;

			if (lid.Text == _OriginalText)
				return;

			if (_IsCommiting)
				return;

			_IsCommiting = true;

			LockDelete();
			try
			{
				InsertAffix(lid);
				string newText = lid.Text;
				// For example, an original "item" edited to "items" raises the event with both
				// strings, and "items" becomes the new original.
				EventNexus.OnLinkedIdentifierCommitted(new LinkedIdentifierCommittedEventArgs(lid, _OriginalText, newText));
				_OriginalText = newText;
				_OriginalTextOverriden = false;
			}
			finally
			{
				UnlockDelete();
				_IsCommiting = false;
			}
		}

		/// <summary>
		/// Skipped during undo and redo. The multi-document plug-in inserts the affix first; if it
		/// reports it handled the link, the list-level insertion is skipped.
		/// </summary>
		private void InsertAffix(LinkedIdentifier id)
		{
			if (id == null)
				return;

			bool undoing = SolriNex.UndoStack.IsUndoing;
			bool redoing = SolriNex.UndoStack.IsRedoing;

			if (undoing || redoing)
				return;

			MultiDocumentLidEnginePlugIn plugInInstance = MultiDocumentLidEnginePlugIn.Instance;
			if (plugInInstance == null)
				return;

			// Every affix edit goes into one multi-file compound action. The finally block closes
			// it even after the early return or a logged exception.
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction("Insert LID Affix on Commit");
			try
			{
				if (plugInInstance.InsertAffix(id))
					return;

				LinkedIdentifierList list = id.List as LinkedIdentifierList;
				list.InsertAffix(); // Single file (legacy) scenario
			}
			catch (Exception ex)
			{
				Log.SendException("Exception occured while adding affix text on commit", ex);
			}
			finally
			{
				compoundAction.Close();
			}
		}

		/// <summary>
		/// Brings a link into view. Its file is activated when its view is not the current one, and
		/// the finally block still scrolls and selects the link range if activation throws. The
		/// storage is then invalidated to repaint.
		/// </summary>
		private void MakeLinkVisible(ILinkedIdentifier lid)
		{
			if (lid == null || lid.List == null)
				return;

			TextDocument textDoc = lid.List.TextDocument;
			if (textDoc == null)
				return;

			TextView textViewPrev = lid.List.TextDocument.ActiveView;
			TextView textViewActive = SolriNex.Documents.ActiveTextView;

			try
			{
				if (textViewPrev != textViewActive)
				{
					SolriNex.File.Activate(textDoc.FullName);
					textViewActive = SolriNex.Documents.ActiveTextView;
				}
			}
			finally
			{
				if (textViewActive != null)
				{
					textViewActive.MakeVisible(lid.Range);
					textViewActive.Selection.Set(lid.Range); // Sets the selection
					lid.List.Storage.Invalidate();
				}
			}
		}

		/// <summary>
		/// Returns the first link at the caret position, or null when there is no position,
		/// document, storage or link.
		/// </summary>
		private ILinkedIdentifier FindLink(CaretPosition position)
		{
			if (position == null || position.TextDocument == null)
				return null;

			LinkedIdentifierStorage storage = GetStorageFromTextDocument(position.TextDocument);
			if (storage == null)
				return null;

			ILinkedIdentifier[] ids = storage.GetLinksAtPoint(position.SourcePoint);
			if (ArrayIsNullOrEmpty(ids))
				return null;

			return ids[0];
		}

		private void VisitLink(CaretPosition pos)
		{
			VisitLink(FindLink(pos) as LinkedIdentifier);
		}

		private void VisitLink(LinkedIdentifier link)
		{
			if (link == null)
				return;

			link.Visit();
		}

		/// <summary>
		/// Repaints both links only when the caret moved from one link to another.
		/// </summary>
		private void InvalidateActiveLink(CaretPosition oldPosition, CaretPosition newPosition)
		{
			ILinkedIdentifier oldLink = FindLink(oldPosition);
			ILinkedIdentifier newLink = FindLink(newPosition);

			if (oldLink == newLink)
				return;

			if (oldLink != null)
				oldLink.Invalidate();
			if (newLink != null)
				newLink.Invalidate();
		}

		/// <summary>
		/// Creates the list in the active storage on first use of a name and reuses it afterwards
		/// within the same expansion.
		/// </summary>
		LinkedIdentifierList GetExpansionList(string name)
		{
			LinkedIdentifierList list = _AllExpansionLists[name] as LinkedIdentifierList;
			if (list == null)
			{
				list = (LinkedIdentifierList)_ActiveStorage.NewList();
				_AllExpansionLists.Add(name, list);
			}
			return list;
		}

		/// <summary>
		/// Moves to the link after the caret in the active link's list; nothing happens when no
		/// link is active or no next link is found.
		/// </summary>
		private void SelectNextLID()
		{
			if (_ActiveStorage == null)
				return;

			ILinkedIdentifier[] activeLids = GetActiveLids();
			if (ArrayIsNullOrEmpty(activeLids))
				return;

			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;

			ILinkedIdentifier nextLID = ((LinkedIdentifierList)activeLids[0].List).GetNextIdentifier(textView.Caret.SourcePoint);
			if (nextLID == null)
				return;

			MakeLinkVisible(nextLID);
		}

		private void SelectPrevLID()
		{
			if (_ActiveStorage == null)
				return;

			ILinkedIdentifier[] activeLids = GetActiveLids();
			if (ArrayIsNullOrEmpty(activeLids))
				return;

			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;

			ILinkedIdentifier prevLID = ((LinkedIdentifierList)activeLids[0].List).GetPreviousIdentifier(textView.Caret.SourcePoint);
			if (prevLID == null)
				return;

			MakeLinkVisible(prevLID);
		}

		/// <summary>
		/// Returns the link's zero-based position, found by reference while enumerating its list;
		/// for example, the third item gives 2. It returns -1 when the link or its list is missing
		/// or the link is not found.
		/// </summary>
		private int GetLinkIndex(LinkedIdentifier link)
		{
			if ((link == null) || (link.List == null))
				return -1;

			int result = -1;
			foreach (ILinkedIdentifier listItem in link.List)
			{
				result++;
				if (listItem == link)
					return result;
			}
			return -1;
		}

		/// <summary>
		/// Returns null for no links; otherwise one index per link, in the same order.
		/// </summary>
		private int[] GetLinkIndexes(LinkedIdentifier[] links)
		{
			if (links == null || links.Length == 0)
				return null;

			int[] result = new int[links.Length];
			for (int i = 0; i < links.Length; i++)
			{
				result[i] = GetLinkIndex(links[i]);
			}
			return result;
		}

		/// <summary>
		/// Breaks every cross-document link held in the lists' multi-document containers.
		/// </summary>
		private void BreakCrossDocumentLinks(LinkedIdentifierList[] lists)
		{
			if (lists == null)
				return;
			LinkedIdentifierList list = null;

			int listCount = lists.Length;
			for (int i = 0; i < listCount; i++)
			{
				list = lists[i];
				if (list.MultiDocumentContainer != null)
					list.MultiDocumentContainer.BreakAllLinks();
			}
		}

		/// <summary>
		/// Breaks each link in its multi-document container, passing the index captured before
		/// disposal, or -1 when no index is available.
		/// </summary>
		private void BreakCrossDocumentLinks(LinkedIdentifier[] links, int[] indexes)
		{
			if (links == null)
				return;
			LinkedIdentifier link = null;

			int linkCount = links.Length;
			for (int i = 0; i < linkCount; i++)
			{
				link = links[i];
				ILinkedIdentifierList list = link.List;
				if (list != null && list.MultiDocumentContainer != null)
				{
					int index = -1;
					if (indexes != null && i < indexes.Length)
						index = indexes[i];

					list.MultiDocumentContainer.BreakLink(link, index);
				}
			}
		}

		/// <summary>
		/// Logs a warning and returns when no link is active.
		/// </summary>
		private void ToggleCurrentLID()
		{
			LinkedIdentifier activeLink = GetActiveLid();
			if (activeLink == null)
			{
				Log.SendWarning("Attempted to toggle current linked identifier but none was active.");
				return;
			}
			activeLink.TogglePropagationState();
			PropagateLidChanges(activeLink);
			RefreshActiveIdentifiers();
		}

		/// <summary>
		/// Keeps links whose nav-link flag equals isNavLink and returns an empty array for null
		/// input.
		/// </summary>
		private LinkedIdentifier[] FilterLinks(LinkedIdentifier[] links, bool isNavLink)
		{
			if (ArrayIsNullOrEmpty(links))
				return new LinkedIdentifier[0];

			ArrayList results = new ArrayList();

			for (int i = 0; i < links.Length; i++)
			{
				if (links[i].IsNavLink == isNavLink)
					results.Add(links[i]);
			}

			return (LinkedIdentifier[])results.ToArray(typeof(LinkedIdentifier));
		}

		/// <summary>
		/// Disposes every active list in this document, then breaks their cross-document
		/// counterparts. Both missing storage and no active lists are logged and ignored.
		/// </summary>
		private void BreakAllLIDs()
		{
			if (_ActiveStorage == null)
			{
				Log.SendWarning("Attempted to break all linked identifiers but active linked identifiers storage is null.");
				return;
			}

			LinkedIdentifierList[] lists = _ActiveStorage.GetActiveLists();
			if (lists.Length == 0)
			{
				Log.SendWarning("Attempted to break all linked identifiers but none were active.");
				return;
			}
			BreakLIDsOrLIDLists(lists);
			BreakCrossDocumentLinks(lists);
		}

		private void BreakAllLIDs(MultiDocumentLidContainer container)
		{
			if (container == null)
				return;

			container.Clear();
		}

		/// <summary>
		/// Breaks the active link and picks the next one to select. The next file path, container
		/// and indexes are read before disposal, while the list still holds the link.
		/// </summary>
		private void BreakCurrentLID(bool considerNavLink, bool selectNextLink)
		{
			LinkedIdentifier[] activeLinks = GetActiveLids();
			if (activeLinks.Length == 0)
			{
				Log.SendWarning("Attempted to break current linked identifier but none was active.");
				return;
			}

			if (considerNavLink)
				activeLinks = FilterLinks(activeLinks, true);
			else
				activeLinks = FilterLinks(activeLinks, false);

			if (activeLinks.Length == 0)
				return;

			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;

			LinkedIdentifierList activeLIDList = (LinkedIdentifierList)activeLinks[0].List;
			string nextId = activeLIDList.GetNextFilePath();
			MultiDocumentLidContainer container = activeLIDList.MultiDocumentContainer as MultiDocumentLidContainer;
			int[] indexes = GetLinkIndexes(activeLinks);

			BreakLIDsOrLIDLists(activeLinks);
			BreakCrossDocumentLinks(activeLinks, indexes);

			ILinkedIdentifier bestNextLID = null;
			
			if (activeLIDList != null)
			{
				// The next link after the caret is tried first, then the first link in the next
				// file.
				bestNextLID = activeLIDList.GetNextIdentifier(textView.Caret.SourcePoint, true);
			}
			if (bestNextLID == null)
			{
				bestNextLID = activeLIDList.GetFirstIdentifier(nextId, true);
			}

			// A nav link with no next link left clears its whole multi-document container.
			if (considerNavLink && bestNextLID == null)
			{
				BreakAllLIDs(container);
				return;
			}

			if (bestNextLID != null)
			{
				if (selectNextLink)
					MakeLinkVisible(bestNextLID);
			}
		}

		/// <summary>
		/// Commits the active link before disposing anything, and collects the visible rectangles
		/// beforehand so that the areas of disposed links can still be repainted.
		/// </summary>
		private void BreakLIDsOrLIDLists(IDisposable[] lids)
		{
			if (ArrayIsNullOrEmpty(lids))
				return;
			HandleDeactivatedLids(GetActiveLids());

			TextView[] textViews = _ActiveTextDocument.GetTextViews(false);
			Rectangle[][] rects = GetAllActiveRects(textViews);

			// Dispose of each item in reverse order
			for (int i = lids.Length - 1; i >= 0; i--)
			{
				lids[i].Dispose();
			}

			// Cause repaint anywhere LinkedIdentifiers were visible
			for (int viewsIndex = 0; viewsIndex < rects.Length; viewsIndex++)
			{
				int count = rects[viewsIndex].Length;
				for (int i = 0; i < count; i++)
				{
					textViews[viewsIndex].Invalidate(rects[viewsIndex][i]);
				}
			}
			CheckActive();
		}

		/// <summary>
		/// Returns the one active link, or null.
		/// </summary>
		private LinkedIdentifier GetActiveLid()
		{
			LinkedIdentifier[] lids = GetActiveLids();
			if (ArrayIsNullOrEmpty(lids))
				return null;

			return lids[0];
		}

		private LinkedIdentifier[] GetActiveLids()
		{
			return GetActiveLids(_ActiveStorage);
		}

		/// <summary>
		/// Returns an array holding zero or one link: the storage's current active link.
		/// </summary>
		private LinkedIdentifier[] GetActiveLids(LinkedIdentifierStorage storage)
		{
			LinkedIdentifier[] noLids = new LinkedIdentifier[0];
			if (storage == null)
				return noLids;

			LinkedIdentifier activeLink = storage.GetActiveLink();
			if (activeLink == null)
				return noLids;

			return new LinkedIdentifier[] { activeLink };
		}

		/// <summary>
		/// Combines the previously active links of all the given lists in list order.
		/// </summary>
		private LinkedIdentifier[] GetPreviouslyActiveIdentifiers(LinkedIdentifierList[] lists)
		{
			if (ArrayIsNullOrEmpty(lists))
				return new LinkedIdentifier[0];

			ArrayList results = new ArrayList();
			int count = lists.Length;

			for (int i = 0; i < count; i++)
				results.AddRange(lists[i].GetPreviouslyActiveIdentifiers());

			return (LinkedIdentifier[])results.ToArray(typeof(LinkedIdentifier));
		}

		private LinkedIdentifier[] GetPreviouslyActiveIdentifiers()
		{
			if (_ActiveStorage == null)
				return new LinkedIdentifier[0];

			return GetPreviouslyActiveIdentifiers(_ActiveStorage.GetActiveLists());
		}

		/// <summary>
		/// For each view, collects the rectangles of active-list links whose start line is visible.
		/// The shared list is copied and then cleared for each view.
		/// </summary>
		private Rectangle[][] GetAllActiveRects(TextView[] views)
		{
			LinkedIdentifierList[] activeLists = _ActiveStorage.GetActiveLists();
			Rectangle[][] visibleRects = new Rectangle[views.Length][];
			ArrayList all = new ArrayList();

			for (int i = 0; i < views.Length; i++)
			{
				int listLength = activeLists.Length;
				for (int listIndex = 0; listIndex < listLength; listIndex++)
				{
					TextView view = views[i];
					foreach (LinkedIdentifier link in activeLists[listIndex])
					{
						if (view.Lines.IsVisible(link.Range.Start.Line))
						{
							Rectangle rect = link.GetRect(view, true);
							all.Add(rect);
						}
					}

				}
				visibleRects[i] = new Rectangle[all.Count];
				all.CopyTo(visibleRects[i]);
				all.Clear();
			}

			return visibleRects;
		}

		/// <summary>
		/// Throws on null. Otherwise returns the storage attached under STORAGE_KEY, creating and
		/// attaching one if there is none.
		/// </summary>
		private LinkedIdentifierStorage GetStorageFromTextDocument(TextDocument textDoc)
		{
			if (textDoc == null)
				throw new ArgumentNullException("textDoc");

			LinkedIdentifierStorage storage;
			if (textDoc.Storage.Contains(STORAGE_KEY))
				storage = (LinkedIdentifierStorage)textDoc.Storage[STORAGE_KEY];
			else
			{
				storage = new LinkedIdentifierStorage(textDoc);
				textDoc.Storage.AttachObject(STORAGE_KEY, storage);
			}
			return storage;
		}

		/// <summary>
		/// Pasted text counts as breaking when any character would be invalid once spliced into the
		/// active link at the caret.
		/// </summary>
		private void InsertClipboardContents(bool keepSelection)
		{
			string clipboardText = SolriNex.Clipboard.AsString;
			if (SolriNex.StrUtil.IsNullOrEmpty(clipboardText))
				return;

			bool breakingText = GetFirstBreakingCharIndex(clipboardText) >= 0;
			InsertText(SolriNex.TextViews.Active, clipboardText, breakingText, keepSelection);
		}

		/// <summary>
		/// Returns no links for buffers that are not text documents.
		/// </summary>
		private LinkedIdentifier[] GetLids(DevExpress.ZenmeRix.TextBuffers.ITextBuffer textBuffer)
		{
			TextDocument textDoc = textBuffer as TextDocument;
			if (textDoc == null)
				return new LinkedIdentifier[0];

			return GetStorageFromTextDocument(textDoc).GetLids();
		}

		/// <summary>
		/// Inserts text that cannot be part of the link. The links are deactivated first, their
		/// original ranges are saved in range-restore undo units, and the ranges are then moved so
		/// the inserted text stays outside them.
		/// </summary>
		private void InsertBreakingText(TextView textView, string text, bool keepSelection)
		{
			if (textView == null)
				return;
			if (text == null || text.Length == 0)
				return;

			BeginChanges();
			try
			{
				TextViewSelection selection = textView.Selection;
				SourceRange targetRange = selection.LogicalRange;
				SourcePoint caretPos = textView.Caret.SourcePoint;
				bool selectionExists = selection.Exists;
				LinkedIdentifier[] activeLids = GetActiveLids();
				int lidCount = activeLids.Length;
				bool[] caretAtEnd = new bool[lidCount];
				bool[] caretAtStart = new bool[lidCount];
				if (!selectionExists)
				{
					for (int i = 0; i < lidCount; i++)
					{
						SourceRange lidRange = activeLids[i].Range;
						if (lidRange.End == caretPos)
							caretAtEnd[i] = true;
						if (lidRange.Start == caretPos)
							caretAtStart[i] = true;
					}
				}

				SourceRange[] originalRanges = new SourceRange[lidCount];
				for (int i = 0; i < lidCount; i++)
					originalRanges[i] = activeLids[i].Range;

				Deactivate(activeLids);
				DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit undoUnit = PrepareForTextInsertion();
				try
				{
					for (int i = 0; i < lidCount; i++)
						SolriNex.UndoStack.Add(new RangeRestoreUndoUnit(activeLids[i], originalRanges[i]));

					SourcePoint start = targetRange.Start;
					// In overtype mode the target range is widened by one character on its end
					// line, capped at the line length; for example, the caret at offset 5 on a
					// 20-character line replaces 5 to 6.
					if (SolriNex.VSSettings.OverType)
					{
						SourcePoint end = targetRange.End;
						targetRange = new SourceRange(start.Line, start.Offset, end.Line, Math.Min(end.Offset + 1, textView.LengthOfLine(end.Line)));
					}

					int insertPosition;
					if (selectionExists)
						insertPosition = selection.StartPosition;
					else
						insertPosition = textView.Caret.Position;

					SourceRange insertedRange = _ActiveTextDocument.SetText(targetRange, text);
					int textLength = text.Length;
					textView.Caret.MoveTo(insertPosition + textLength);
					// With keepSelection, an insertion made with no selection is left selected;
					// otherwise an existing selection is collapsed after swapping its anchor to
					// the start.
					if (keepSelection)
					{
						if (!selectionExists)
							selection.Set(insertedRange);
					}
					else if (selectionExists)
					{
						if (selection.AnchorIsAtEnd)
							selection.SwapPoints();
						selection.Clear();
					}

					for (int i = 0; i < lidCount; i++)
					{
						if (caretAtEnd[i])
							activeLids[i].MoveEnd(textLength);
					}

					// A link with the caret inside has its start moved by the distance to just
					// past the inserted text; for example, a link at 4 with one character inserted
					// at 7 moves by 4, to offset 8. At the end, the earlier extension is undone;
					// at the start, the start moves by the text length.
					for (int i = 0; i < lidCount; i++)
					{
						LinkedIdentifier lid = activeLids[i];
						if (!caretAtEnd[i] && !caretAtStart[i])
							lid.MoveStart(start.Offset - lid._Start.Offset + textLength);
						else if (caretAtEnd[i])
							lid.MoveEnd(-textLength);
						else
							lid.MoveStart(textLength);
					}
					CheckActive();
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Inserts text into the active link and then mirrors it. A link whose end was at the caret
		/// is extended by the inserted length so that the new text falls inside it.
		/// </summary>
		private void InsertText(TextView textView, string text, bool keepSelection)
		{
			if (textView == null)
				return;
			if (text == null || text.Length == 0)
				return;

			LinkedIdentifier[] activeLids = GetActiveLids();
			if (ArrayIsNullOrEmpty(activeLids))
				return;

			BeginChanges();
			try
			{
				TextViewSelection selection = textView.Selection;
				SourceRange targetRange = selection.LogicalRange;
				SourcePoint caretPos = textView.Caret.SourcePoint;
				bool selectionExists = selection.Exists;
				int lidCount = activeLids.Length;
				bool[] caretAtEnd = new bool[lidCount];
				if (!selectionExists)
				{
					for (int i = 0; i < lidCount; i++)
					{
						if (activeLids[i].Range.End == caretPos)
							caretAtEnd[i] = true;
					}
				}

				DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit undoUnit = PrepareForTextInsertion(activeLids);
				try
				{
					AddLidRangeRestoreUndo(activeLids);
					SourcePoint start = targetRange.Start;
					if (SolriNex.VSSettings.OverType)
					{
						SourcePoint end = targetRange.End;
						targetRange = new SourceRange(start.Line, start.Offset, end.Line, Math.Min(end.Offset + 1, textView.LengthOfLine(end.Line)));
					}

					int insertPosition;
					if (selectionExists)
						insertPosition = selection.StartPosition;
					else
						insertPosition = textView.Caret.Position;

					SourceRange insertedRange = _ActiveTextDocument.SetText(targetRange, text);
					int textLength = text.Length;
					textView.Caret.MoveTo(insertPosition + textLength);
					if (keepSelection)
					{
						if (!selectionExists)
							selection.Set(insertedRange);
					}
					else if (selectionExists)
					{
						if (selection.AnchorIsAtEnd)
							selection.SwapPoints();
						selection.Clear();
					}

					for (int i = 0; i < lidCount; i++)
					{
						if (caretAtEnd[i])
							activeLids[i].MoveEnd(textLength);
					}

					PropogateLidChanges(activeLids);
					CheckActive();
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Chooses the breaking or the normal insertion path.
		/// </summary>
		private void InsertText(TextView textView, string text, bool breakingtext, bool keepSelection)
		{
			if (!breakingtext)
			{
				InsertText(textView, text, keepSelection);
				return;
			}
			InsertBreakingText(textView, text, keepSelection);
		}

		/// <summary>
		/// Deletes a range inside the link undo unit and then propagates; nothing happens for a
		/// null document or an empty range.
		/// </summary>
		private void DeleteText(TextDocument document, SourceRange deletion, LinkedIdentifier[] lids)
		{
			if (document == null || deletion.IsEmpty)
				return;

			BeginChanges();
			try
			{
				DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit undoUnit = PrepareForTextInsertion(lids);
				try
				{
					AddLidRangeRestoreUndo(lids);
					document.DeleteText(deletion);
					PropogateLidChanges(lids);
					CheckActive();
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Each options storage is disposed by its using block after its settings load.
		/// </summary>
		private void LoadSettings()
		{
			using (DecoupledStorage linksStorage = OptLinkedIdentifiers.Storage)
			{
				LinksSettings.Load(linksStorage);
			}
			using (DecoupledStorage navLinksStorage = OptNavLinks.Storage)
			{
				NavLinksSettings.Load(navLinksStorage);
			}
			using (DecoupledStorage navFieldsStorage = OptNavFields.Storage)
			{
				NavFieldsSettings.Load(navFieldsStorage);
			}
		}

		/// <summary>
		/// Repaints every visible link of the given lists in every view of the active document.
		/// </summary>
		private void RefreshIdentifiers(LinkedIdentifierList[] lists)
		{
			if (lists.Length == 0)
				return;

			TextView[] textViews = _ActiveTextDocument.GetTextViews(false);
			for (int listIndex = 0; listIndex < lists.Length; listIndex++)
			{
				foreach (LinkedIdentifier link in lists[listIndex])
				{
					for (int viewIndex = 0; viewIndex < textViews.Length; viewIndex++)
					{
						TextView view = textViews[viewIndex];
						if (link.IsVisible)
							view.Invalidate(link.GetRect(view, true));
					}
				}
			}
		}

		private void RefreshActiveIdentifiers()
		{
			LinkedIdentifierList[] activeLists = _ActiveStorage.GetActiveLists();
			RefreshIdentifiers(activeLists);
		}

		/// <summary>
		/// Maps a command's GUID and id to its name through the shell; returns an empty string for
		/// null or on failure.
		/// </summary>
		private string GetCommandName(EnvDTE.Command command)
		{
			if (command == null)
				return String.Empty;

			Guid commandGuid = new Guid(command.Guid);
			uint commandId = (uint)command.ID;
			string commandName;
			int hr = DevExpress.SolriNex.Interop.Services.VsCmdNameMapping.MapGUIDIDToName(ref commandGuid, commandId, default(Microsoft.VisualStudio.Shell.Interop.VSCMDNAMEOPTS), out commandName);
			if (!DevExpress.SolriNex.Win32.HRESULT.Succeeded(hr))
				return String.Empty;

			return commandName;
		}

		private bool ContainsNavFields(LinkedIdentifier[] lids)
		{
			if (lids == null)
				return false;

			for (int i = 0; i < lids.Length; i++)
			{
				if (lids[i].IsNavField)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Replays a command inside the link undo unit and propagates the result. Nav fields and
		/// the absence of an active link return NotExecuted, so the default command runs.
		/// </summary>
		private ExecuteCommandResult ExecuteCommand(string commandName)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(commandName))
				return ExecuteCommandResult.NotExecuted;

			LinkedIdentifier[] activeLids = GetActiveLids();
			if (ArrayIsNullOrEmpty(activeLids))
				return ExecuteCommandResult.NotExecuted;

			if (ContainsNavFields(activeLids))
				return ExecuteCommandResult.NotExecuted;

			BeginChanges();
			try
			{
				DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit undoUnit = PrepareForTextInsertion(activeLids);
				try
				{
					AddLidRangeRestoreUndo(activeLids);
					SolriNex.Command.Execute(commandName);
					PropogateLidChanges(activeLids);
					CheckActive();
					return ExecuteCommandResult.Executed;
				}
				finally
				{
					WrapupTextInsertion(undoUnit);
				}
			}
			finally
			{
				EndChanges();
			}
		}

		/// <summary>
		/// Splices the text into the active link at the caret and reports the first invalid index
		/// relative to the caret; for example, "abc" with the caret at 1 and "X" tests "aXbc". A
		/// result of 0 or more means an invalid character at or after the insertion point.
		/// </summary>
		private int GetFirstBreakingCharIndex(string text)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(text))
				return -1;

			LinkedIdentifier activeLid = GetActiveLid();
			if (activeLid == null)
				return -1;

			int caretIndex = SolriNex.Caret.Offset - activeLid.Range.Start.Offset;
			string lidText = activeLid.Text;
			text = lidText.Substring(0, caretIndex) + text + lidText.Substring(caretIndex);
			return activeLid.GetFirstInvaldCharIndex(text) - caretIndex;
		}

		private void AddLidRangeRestoreUndo(LinkedIdentifier lid)
		{
			if (lid == null)
				return;

			lid.AddRangeRestoreUndo();
		}

		private void AddLidRangeRestoreUndo(LinkedIdentifier[] lids)
		{
			if (lids == null || lids.Length == 0)
				return;

			foreach (LinkedIdentifier lid in lids)
				AddLidRangeRestoreUndo(lid);
		}

		/// <summary>
		/// Only when the setting is on: puts a warning hint on the list when the first link's text
		/// is already declared as a local or a member, and clears it otherwise.
		/// </summary>
		private void AddLidWarningIfNecessary(LinkedIdentifier[] lids)
		{
			if (!LinksSettings.CheckForDeclaredMembers)
				return;

			LinkedIdentifier lid = lids[0];
			string lidText = lid.Text;
			bool isDeclared = SolriNex.Source.DeclaresLocal(lidText);
			if (!isDeclared)
				isDeclared = SolriNex.Source.DeclaresMember(lidText);

			if (isDeclared)
			{
				lid.List.Hint = new LidWarningHint();
				return;
			}
			lid.List.Hint = null;
		}

		/// <summary>
		/// Resets the link text, raises the changed event and writes the text to the siblings. The
		/// propagation count makes TextChanged ignore those writes.
		/// </summary>
		private void PropagateLidChanges(LinkedIdentifier lid)
		{
			if (lid == null)
				return;

			lid.ResetText();
			EventNexus.OnLinkedIdentifierChanged(new LinkedIdentifierEventArgs(lid));
			BeginPropogation();
			try
			{
				lid.PropogateText();
			}
			finally
			{
				EndPropogation();
			}
		}

		/// <summary>
		/// Checks for the declaration warning once, using the first link, then propagates each
		/// link.
		/// </summary>
		private void PropogateLidChanges(LinkedIdentifier[] lids)
		{
			if (lids == null || lids.Length == 0)
				return;

			AddLidWarningIfNecessary(lids);
			foreach (LinkedIdentifier lid in lids)
				PropagateLidChanges(lid);
		}

		/// <summary>
		/// Returns the distinct lists of the links in first-seen order; the Hashtable is used as a
		/// set keyed by reference.
		/// </summary>
		private ILinkedIdentifierList[] GetLinkedIdentifierLists(ILinkedIdentifier[] links)
		{
			if (links == null)
				return null;

			Hashtable seenLists = new Hashtable();
			ArrayList results = new ArrayList();
			foreach (ILinkedIdentifier link in links)
			{
				ILinkedIdentifierList list = link.List;
				if (list != null && !seenLists.ContainsKey(list))
				{
					seenLists.Add(list, list);
					results.Add(list);
				}
			}
			return (ILinkedIdentifierList[])results.ToArray(typeof(ILinkedIdentifierList));
		}

		/// <summary>
		/// Suppresses VB pretty listing and opens a parent undo unit that knows the affected lists;
		/// WrapupTextInsertion must follow to commit it and restore listing.
		/// </summary>
		private DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit PrepareForTextInsertion(LinkedIdentifier[] activeLids)
		{
			SolriNex.VSSettings.SuppressVBPrettyListing();
			ILinkedIdentifierList[] lists = GetLinkedIdentifierLists(activeLids);
			DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit undoUnit = new PropogatingLidChangeUndoUnit(this, lists, UNDO_DESCRIPTION);
			SolriNex.UndoStack.OpenParentUnit(undoUnit);
			return undoUnit;
		}

		/// <summary>
		/// Used on the breaking path, where links were deactivated beforehand, so the unit is not
		/// given any lists.
		/// </summary>
		private DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit PrepareForTextInsertion()
		{
			SolriNex.VSSettings.SuppressVBPrettyListing();
			DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit undoUnit = new SimpleLidChangeUndoUnit(this, UNDO_DESCRIPTION);
			SolriNex.UndoStack.OpenParentUnit(undoUnit);
			return undoUnit;
		}

		private void WrapupTextInsertion(DevExpress.SolriNex.Interop.OLE.Helpers.IParentUndoUnit undoUnit)
		{
			if (undoUnit != null)
				SolriNex.UndoStack.CommitParentUnit(undoUnit);
			SolriNex.VSSettings.RestoreVBPrettyListing();
		}

		/// <summary>
		/// Returns null for no storage, an empty range or no active lists; otherwise all recent
		/// links that each list finds in the range.
		/// </summary>
		private LinkedIdentifier[] GetRecentIdentifiers(LinkedIdentifierStorage storage, SourceRange range)
		{
			if (storage == null || range.IsEmpty)
				return null;

			LinkedIdentifierList[] activeLists = storage.GetActiveLists();
			if (ArrayIsNullOrEmpty(activeLists))
				return null;

			ArrayList results = new ArrayList();
			int count = activeLists.Length;
			for (int i = 0; i < count; i++)
			{
				LinkedIdentifier[] recentLinks = activeLists[i].FindRecentLinks(range);
				if (recentLinks != null)
					results.AddRange(recentLinks);
			}
			return (LinkedIdentifier[])results.ToArray(typeof(LinkedIdentifier));
		}

		/// <summary>
		/// Uses the insertion range, or the deletion range when the insertion is empty or a point,
		/// so that deletions still invalidate the links they touched.
		/// </summary>
		private void InvalidateLinksAfterChanges(LinkedIdentifierStorage storage, SourceRange insertion, SourceRange deletion)
		{
			if (storage == null)
				return;

			SourceRange changedRange = insertion;
			if (changedRange.IsEmpty || changedRange.IsPoint)
				changedRange = deletion;

			LinkedIdentifier[] recentLids = GetRecentIdentifiers(storage, changedRange);
			if (ArrayIsNullOrEmpty(recentLids))
				return;

			int count = recentLids.Length;
			for (int i = 0; i < count; i++)
				recentLids[i].InvalidateRecentRange(true);
		}

		#region ILinkedIdentifierEngine Members

		public ILinkedIdentifierStorage ActiveStorage
		{
			get { return _ActiveStorage; }
		}

		public TextDocument ActiveTextDocument
		{
			get { return _ActiveTextDocument; }
		}

		/// <summary>
		/// Throws on a null document; the storage is created if missing.
		/// </summary>
		public ILinkedIdentifier[] Find(DevExpress.SolriNex.Core.TextDocument textDoc, SourceRange range, DevExpress.SolriNex.Core.LinkedIdentifierFindOptions options)
		{
			if (textDoc == null)
				throw new ArgumentNullException("textDoc");

			ILinkedIdentifierStorage storage = GetStorageFromTextDocument(textDoc);
			if (storage == null)
				return new ILinkedIdentifier[0];

			return storage.Find(range, options);
		}

		public ILinkedIdentifier[] Find(DevExpress.SolriNex.Core.TextDocument textDoc, SourceRange range)
		{
			return Find(textDoc, range, LinkedIdentifierFindOptions.None);
		}

		public ILinkedIdentifierStorage GetStorage(DevExpress.SolriNex.Core.TextDocument textDoc)
		{
			return GetStorageFromTextDocument(textDoc);
		}

		/// <summary>
		/// Only the active document is re-checked, and the marker flag is cleared so that the next
		/// navigation drops a new marker.
		/// </summary>
		public void Invalidate(TextDocument textDoc)
		{
			if (textDoc != _ActiveTextDocument)
				return;

			_MarkerWasDropped = false;
			CheckActive();
		}

		/// <summary>
		/// Calls must pair with UnlockDelete; the counter allows nesting.
		/// </summary>
		public void LockDelete()
		{
			_DeleteLockCount++;
		}

		public void UnlockDelete()
		{
			_DeleteLockCount--;
		}

		/// <summary>
		/// Breaks links in the given document's range, but re-checks the active storage.
		/// </summary>
		public void BreakAllLinksInRange(TextDocument document, DevExpress.SolriNex.StructuralParser.SourceRange range)
		{
			LinkedIdentifierStorage storage = GetStorageFromTextDocument(document);
			if (storage != null)
				storage.BreakLinksInRange(range);
			CheckActive();
		}

		/// <summary>
		/// Collects the links in all ranges, groups them by text into one new list per distinct
		/// text, with options taken from the first list seen for that text, and then disposes the
		/// old links. For example, "a", "b", "a" produce two lists.
		/// </summary>
		public void ConsolidateLinks(TextDocument document, params SourceRange[] ranges)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (ranges == null)
				throw new ArgumentNullException("ranges");

			ILinkedIdentifierStorage storage = GetStorage(document);
			if (storage == null)
				return;

			// Find all linked identifiers in all specified ranges
			ArrayList allIdentifiers = new ArrayList();
			for(int i = 0; i < ranges.Length; i++)
				allIdentifiers.AddRange(Find(document, ranges[i]));

			// Move each list into a single list
			Hashtable lists = new Hashtable();
			foreach (ILinkedIdentifier identifier in allIdentifiers)
			{
				string text = identifier.Text;
				if (!lists.ContainsKey(text))
					lists.Add(text, storage.NewList(identifier.List.Options));

				ILinkedIdentifierList list = (ILinkedIdentifierList)lists[text];
				list.Add(identifier.Range);
			}

			// Dispose of all old identifiers
			foreach (LinkedIdentifier identifier in allIdentifiers)
			{
				if (!identifier.IsDisposed && !identifier.IsDisposing)
					identifier.Dispose();
			}

			CheckActive();
		}

		/// <summary>
		/// The next Activate keeps this text as the original instead of reading the link.
		/// </summary>
		void DevExpress.SolriNex.Core.ILinkedIdentifierEngine.SetOriginalText(string text)
		{
			_OriginalText = text;
			_OriginalTextOverriden = true;
		}

		/// <summary>
		/// Nesting count for rollback; only the outermost Begin suspends the idle timer,
		/// subclasses, navigation monitor and source updates.
		/// </summary>
		private int m_RollingBackLidChangesCount = 0;
		void DevExpress.SolriNex.Core.ILinkedIdentifierEngine.BeginLidChangeRollback()
		{
			m_RollingBackLidChangesCount++;
			if (m_RollingBackLidChangesCount == 1)
			{
				SolriNex.DisableIdleTimer();
				SolriNex.TextViews.DisableSubClasses();
				SolriNex.DisableNavigationMonitor();
				SolriNex.Source.BeginUpdate();
			}
		}

		/// <summary>
		/// An unbalanced End is logged and ignored. The outermost End resumes the services in
		/// reverse order.
		/// </summary>
		void DevExpress.SolriNex.Core.ILinkedIdentifierEngine.EndLidChangeRollback()
		{
			if (m_RollingBackLidChangesCount == 0)
			{
				Log.SendWarningWithStackTrace("Unbalanced call to ILinkedIdentifierEngine.BeginLidChangesRollback()/EndLidChangesRollback()");
				return;
			}
			m_RollingBackLidChangesCount--;
			if (m_RollingBackLidChangesCount == 0)
			{
				SolriNex.Source.EndUpdate();
				SolriNex.EnableNavigationMonitor();
				SolriNex.TextViews.EnableSubClasses();
				SolriNex.ResumeIdleTimer();
			}
		}

		/// <summary>
		/// True only with an active document, its storage, and a storage that reports itself
		/// active.
		/// </summary>
		public bool Active
		{
			get { return (_ActiveTextDocument != null && _ActiveStorage != null && _ActiveStorage.Active); }
		}

		public bool DeleteLocked
		{
			get { return _DeleteLockCount > 0; }
		}

		public bool RollingBackLidChanges
		{
			get { return m_RollingBackLidChangesCount > 0; }
		}

		bool ILinkedIdentifierEngine.IntellisenseWasPropogated
		{
			get { return _IntellisenseWasPropogated; }
			set { _IntellisenseWasPropogated = value; }
		}

		bool ILinkedIdentifierEngine.Changing
		{
			get { return Changing; }
		}

		#endregion

		#region Access Helpers
		/// <summary>
		/// True between BeginChanges and the matching EndChanges, at any depth.
		/// </summary>
		private bool Changing { get { return _ChangesCount > 0; } }

		/// <summary>
		/// Settings objects are created lazily on first access and filled by LoadSettings.
		/// </summary>
		private LinkedIdentifierSettings LinksSettings
		{
			get
			{
				if (_LinksSettings == null)
					_LinksSettings = new LinkedIdentifierSettings();
				return _LinksSettings;
			}
		}

		private NavLinksSettings NavLinksSettings
		{
			get
			{
				if (_NavLinksSettings == null)
					_NavLinksSettings = new NavLinksSettings();
				return _NavLinksSettings;
			}
		}

		private NavFieldsSettings NavFieldsSettings
		{
			get
			{
				if (_NavFieldsSettings == null)
					_NavFieldsSettings = new NavFieldsSettings();
				return _NavFieldsSettings;
			}
		}

		#endregion

		#region ShortcutHints

		/// <summary>
		/// Compares the hint's bounds with the range's rectangle converted to screen coordinates;
		/// an empty range or empty bounds gives false.
		/// </summary>
		private bool HintIntersectsRange(SourceRange range)
		{
			if (range.IsEmpty)
				return false;

			Rectangle hintRect = SolriNex.Hints.ShortcutsHintBounds;
			if (hintRect.IsEmpty)
				return false;

			TextView textView = SolriNex.Documents.ActiveTextView;
			if (textView == null)
				return false;

			Rectangle actualRect = textView.GetRectangleFromRange(range);
			actualRect = textView.ToScreenRect(actualRect);

			return hintRect.IntersectsWith(actualRect);
		}

		/// <summary>
		/// A hint that is already visible is left alone unless it overlaps the link's range, in
		/// which case Show is called again.
		/// </summary>
		private void ShowShortcutHints(bool isNavField, SourceRange linkRange)
		{
			if (isNavField)
			{
				if (SolriNex.Hints.IsShortcutsHintVisible(navFieldShortcuts) && !HintIntersectsRange(linkRange))
					return;
				navFieldShortcuts.Show();
				return;
			}
			else
			{
				if (SolriNex.Hints.IsShortcutsHintVisible(navLinkShortcuts) && !HintIntersectsRange(linkRange))
					return;
				navLinkShortcuts.Show();
			}
		}

		/// <summary>
		/// Hides either hint only when it is visible and the host has initialized.
		/// </summary>
		private void HideShortcutHints()
		{
			if (!SolriNex.Initialized)
				return;
			if (navLinkShortcuts.Visible)
				SolriNex.Hints.HideShortcutsHint(navLinkShortcuts);
			if (navFieldShortcuts.Visible)
				SolriNex.Hints.HideShortcutsHint(navFieldShortcuts);
		}

		/// <summary>
		/// useDelay only starts the timer; its tick calls back here with false.
		/// </summary>
		private void UpdateShortcutHints(bool useDelay)
		{
			if (useDelay)
			{
				tmrShortcutsHint.Enabled = true;
				return;
			}

			LinkedIdentifier[] lids = GetActiveLids();
			UpdateShortcutHints(lids);
		}

		/// <summary>
		/// Shows the nav-link or nav-field hint for the first link when the editor has focus; an
		/// ordinary link, no link or lost focus hides both hints.
		/// </summary>
		private void UpdateShortcutHints(LinkedIdentifier[] links)
		{
			if (!SolriNex.Initialized)
				return;

			if (ArrayIsNullOrEmpty(links) || !SolriNex.Editor.HasFocus)
			{
				HideShortcutHints();
				return;
			}

			LinkedIdentifier lid = links[0];
			bool navLink = lid.IsNavLink;
			bool navField = lid.IsNavField;

			if (navLink || navField)
				ShowShortcutHints(navField, lid.Range);
			else
				HideShortcutHints();
		}
		#endregion

		#region Processing

		/// <summary>
		/// Raises item events, visits each newly active link and repaints both sets.
		/// </summary>
		internal void CheckActiveLink(LinkedIdentifier[] deactivatedLinks, LinkedIdentifier[] activatedLinks)
		{
			if (deactivatedLinks != null)
				for (int i = 0; i < deactivatedLinks.Length; i++)
				{
					EventNexus.OnLinkedIdentifierItemDeactivated(new LinkedIdentifierEventArgs(deactivatedLinks[i]));
					deactivatedLinks[i].Invalidate(true);
				}

			if (activatedLinks != null)
				for (int i = 0; i < activatedLinks.Length; i++)
				{
					EventNexus.OnLinkedIdentifierItemActivated(new LinkedIdentifierEventArgs(activatedLinks[i]));
					VisitLink(activatedLinks[i]);
					activatedLinks[i].Invalidate(true);
				}
		}

		/// <summary>
		/// Returns the links active now that were not active before, minus disposed ones; for
		/// example, a previous set A, B and a current set B, C give C.
		/// </summary>
		internal LinkedIdentifier[] GetActivatedIdentifiers(LinkedIdentifier[] activeLinks, LinkedIdentifier[] prevActiveLinks)
		{
			ArrayList result = new ArrayList(activeLinks);
			int count = prevActiveLinks.Length;
			for (int i = 0; i < count; i++)
			{
				int index = result.IndexOf(prevActiveLinks[i]);
				if (index >= 0)
					result.RemoveAt(index);
			}
			for (int i = result.Count - 1; i >= 0; i--)
			{
				if (((LinkedIdentifier)result[i]).IsDisposed)
					result.RemoveAt(i);
			}
			return (LinkedIdentifier[])result.ToArray(typeof(LinkedIdentifier));
		}

		/// <summary>
		/// Returns the mirror difference: the links active before that are not active now, minus
		/// disposed ones; for the same example, A.
		/// </summary>
		internal LinkedIdentifier[] GetDeactivatedIdentifiers(LinkedIdentifier[] activeLinks, LinkedIdentifier[] prevActiveLinks)
		{
			ArrayList result = new ArrayList(prevActiveLinks);
			int count = activeLinks.Length;
			for (int i = 0; i < count; i++)
			{
				int index = result.IndexOf(activeLinks[i]);
				if (index >= 0)
					result.RemoveAt(index);
			}
			for (int i = result.Count - 1; i >= 0; i--)
			{
				if (((LinkedIdentifier)result[i]).IsDisposed)
					result.RemoveAt(i);
			}
			return (LinkedIdentifier[])result.ToArray(typeof(LinkedIdentifier));
		}

		/// <summary>
		/// Returns null when the link has no concrete list or container.
		/// </summary>
		private MultiDocumentLidContainer GetContainer(LinkedIdentifier lid)
		{
			if (lid == null)
				return null;
			LinkedIdentifierList list = lid.List as LinkedIdentifierList;
			if (list == null)
				return null;
			return list.MultiDocumentContainer as MultiDocumentLidContainer;
		}

		private MultiDocumentLidContainer[] GetContainers(LinkedIdentifier[] lids)
		{
			if (lids == null || lids.Length == 0)
				return null;
			ArrayList results = new ArrayList();
			int count = lids.Length;
			for (int i = 0; i < count; i++)
			{
				MultiDocumentLidContainer item = GetContainer(lids[i]);
				if (item != null && !results.Contains(item))
					results.Add(item);
			}
			return (MultiDocumentLidContainer[])results.ToArray(typeof(MultiDocumentLidContainer));
		}

		/// <summary>
		/// Returns the containers of deactivated links that hold no activated link, or null when
		/// the deactivated links have no containers.
		/// </summary>
		private MultiDocumentLidContainer[] GetDeactivatedContainers(LinkedIdentifier[] deactivated, LinkedIdentifier[] activated)
		{
			MultiDocumentLidContainer[] deactivatedContainers = GetContainers(deactivated);
			if (deactivatedContainers == null || deactivatedContainers.Length == 0)
				return null;
			MultiDocumentLidContainer[] activatedContainers = GetContainers(activated);
			var result = new ArrayList(deactivatedContainers);
			if (activatedContainers != null && activatedContainers.Length > 0)
			{
				for (int i = 0; i < activatedContainers.Length; i++)
				{
					if (result.Contains(activatedContainers[i]))
						result.Remove(activatedContainers[i]);
				}
			}
			return (MultiDocumentLidContainer[])result.ToArray(typeof(MultiDocumentLidContainer));
		}

		/// <summary>
		/// Clears nav fields in each container and resets the marker flag when there is at least
		/// one.
		/// </summary>
		private void ClearDeactivatedContainersIfNeeded(MultiDocumentLidContainer[] containers)
		{
			if (containers == null)
				return;

			int count = containers.Length;
			if(count > 0)
				_MarkerWasDropped = false;

			for (int i = 0; i < count; i++)
				containers[i].ClearNavFields();
		}

		internal void CheckActive()
		{
			CheckActive(false, true);
		}

		/// <summary>
		/// Compares the links active before and after the storage's own check, raises item events,
		/// and on a state change repaints and runs Deactivate and Activate. It then updates hints
		/// and clears containers that were left.
		/// </summary>
		internal void CheckActive(bool clearOnTyping, bool updateHints)
		{
			if (_ActiveStorage == null)
				return;

			LinkedIdentifierList[] activeLists = _ActiveStorage.GetActiveLists();
			LinkedIdentifier[] prevActive = GetPreviouslyActiveIdentifiers(activeLists);
			bool prevActiveChanged = _ActiveStorage.CheckActive() == CheckActiveResult.ActiveStateChanged || clearOnTyping;
			LinkedIdentifier[] active = GetActiveLids();
			// clearOnTyping empties the current set, so every previously active link counts as
			// deactivated.
			if (clearOnTyping)
				active = new LinkedIdentifier[0];

			LinkedIdentifier[] deactivated = GetDeactivatedIdentifiers(active, prevActive);
			LinkedIdentifier[] activated = GetActivatedIdentifiers(active, prevActive);
			CheckActiveLink(deactivated, activated);

			if (prevActiveChanged)
			{
				RefreshIdentifiers(activeLists);
				if (_ActiveStorage.Active)
				{
					if (activeLists.Length > 0)
						Deactivate(deactivated);

					Activate();
				}
				else
				{
					Deactivate(deactivated);
				}

				RefreshActiveIdentifiers();
			}

			if (updateHints)
				UpdateShortcutHints(active);

			MultiDocumentLidContainer[] deactivatedContainers = GetDeactivatedContainers(deactivated, activated);
			ClearDeactivatedContainersIfNeeded(deactivatedContainers);
		}
		#endregion Processing

		#region Changing helpers
		/// <summary>
		/// Nesting counters for propagation, indent commands and the plug-in's own edits; each
		/// Begin must pair with its End.
		/// </summary>
		private int _PropogationsCount;
		private int _IndentingsCount;
		private int _ChangesCount;
		/// <summary>
		/// Guards TriggerLinkedIdentifierCommitted against re-entry while an affix is inserted.
		/// </summary>
		private bool _IsCommiting;

		private bool Propogating { get { return _PropogationsCount > 0; } }

		/// <summary>
		/// Returns true on the outermost call.
		/// </summary>
		private bool BeginPropogation()
		{
			_PropogationsCount++;
			return _PropogationsCount == 1;
		}

		private bool EndPropogation()
		{
			_PropogationsCount--;
			return _PropogationsCount == 0;
		}

		/// <summary>
		/// The outermost call makes every link pushable; EndLineIndenting restores them when the
		/// count returns to zero.
		/// </summary>
		private bool BeginLineIndenting()
		{
			if (_IndentingsCount == 0)
				MakeLinksPushable();

			_IndentingsCount++;
			return _IndentingsCount == 1;
		}

		private bool EndLineIndenting()
		{
			_IndentingsCount--;
			if (_IndentingsCount == 0)
				RestoreLinksPushableState();
			return _IndentingsCount == 0;
		}

		private void MakeLinksPushable()
		{
			if (_ActiveStorage == null)
				return;
			LinkedIdentifier[] ids = _ActiveStorage.GetLids();
			if (ids == null)
				return;

			int count = ids.Length;
			for (int i = 0; i < count; i++)
				if (ids[i] != null)
					ids[i].MakePushable();
		}

		private void RestoreLinksPushableState()
		{
			if (_ActiveStorage == null)
				return;
			LinkedIdentifier[] ids = _ActiveStorage.GetLids();
			if (ids == null)
				return;

			int count = ids.Length;
			for (int i = 0; i < count; i++)
				if (ids[i] != null)
					ids[i].RestorePushableState();
		}

		/// <summary>
		/// Returns true on the outermost call; Changing stays true until the matching EndChanges.
		/// </summary>
		internal bool BeginChanges()
		{
			_ChangesCount++;
			return _ChangesCount == 1;
		}

		internal bool EndChanges()
		{
			_ChangesCount--;
			return _ChangesCount == 0;
		}

		#endregion Changing helpers
	}
}
