/*
 * Manages editable text fields and jump targets that text expansions place in an editor document,
 * and draws them in the editor. The Field, FieldStart/FieldEnd, Target, FinalTarget and
 * ClearFields text commands create fields and targets while a template expands, and each creation
 * is recorded on the undo stack. Caret, text, view and IDE events then go through
 * FieldActivationCheck, which works out which field holds the caret. It records that field as the
 * document's LastActiveField, repaints borders and shows or hides the shortcut hint and
 * description tip. The accept, next, previous, break and escape actions remove or move between
 * fields. When the last field is accepted, control moves on to the document's target or final
 * target. The delete flags, the FieldStart point and the tip window are instance state that these
 * handlers share across calls.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.Interop.OLE;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Diagnostics.Templates;
using DevExpress.SolriNex.Controls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.SolriNex;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.SolriNex.VSCore;
using DevExpress.ZenmeRix.TextBuffers;
using LorveNor.Undo;
using DevExpress.ZenmeRix.Localization;

namespace LorveNor
{
  public partial class TextFieldEnginePlugIn : StandardPlugIn
  {
    /// <summary>
    /// Chooses how FieldActivationCheck treats tips when the caret is outside every field: hide
    /// after the timer's delay, or hide at once.
    /// </summary>
    private enum HideTipTime
    {
      /// <summary>
      /// Shows the tip for a newly entered field, or starts the hide timer when no field holds the
      /// caret.
      /// </summary>
      Later,
      /// <summary>
      /// Hides tips immediately, and when the caret stays outside fields it raises the deactivated
      /// event for the field at the old caret position.
      /// </summary>
      Now,
    }

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private Container components = null;

    /// <summary>
    /// Colours read from the options storage by LoadSettings, both at plug-in start and whenever
    /// the text-field options page changes.
    /// </summary>
    TextFieldSettings _TextFieldSettings = new TextFieldSettings();
    /// <summary>
    /// ShowTipForField appends the accept-key reminder only while _NumTimesAcceptKeysMessageShown
    /// is below this cap, so the reminder appears for the first nine field tips of this instance.
    /// </summary>
    const int INT_MaxAcceptKeysMessageCount = 9;
    /// <summary>
    /// Static format strings are overwritten with localized text by LoadUserInterfaceText, so every
    /// instance shares whichever text was loaded last.
    /// </summary>
    static string STR_PressKeyToAccept = "(press {0} to accept this value)";
    static string STR_KeysOrKey = "{0} or {1}";

    /// <summary>
    /// Counts accept-key reminders shown so far and is never reset in this class, so once the cap
    /// is reached only fields with a description still get a tip window.
    /// </summary>
    int _NumTimesAcceptKeysMessageShown;
    /// <summary>
    /// Set by TextChanged on a delete or replacement outside an expansion, then cleared by the next
    /// EditorIdle or clip-region validation, each of which runs one deferred FieldActivationCheck.
    /// </summary>
    bool _JustPerformedADeleteOperation;
    /// <summary>
    /// True while the latest deletion removed exactly one character on one line. It stops
    /// CaretMoved and DeleteFieldsInRange from re-checking activation until EditorIdle clears it.
    /// </summary>
    bool _DeletedOneSymbol;
    /// <summary>
    /// Position stored by FieldStart and consumed by FieldEnd. It is null outside a
    /// FieldStart/FieldEnd pair, and FieldEnd logs an error when it is null.
    /// </summary>
    EditPoint _StartPoint;
    string _StartDescription;
    bool _ClearField;
    /// <summary>
    /// A single reusable tip window. It is created on demand by ShowTipForField and closed and
    /// nulled by HideDescriptionWindow.
    /// </summary>
    HintWindow _FieldDescriptionWindow;
    /// <summary>
    /// Caret position before the latest move. FieldActivationCheck uses it to find which field the
    /// caret has just left.
    /// </summary>
    SourcePoint _CaretOldPosition;

    private DevExpress.SolriNex.Core.TextCommand txtCmdField;
    private DevExpress.SolriNex.Core.Action actFieldAccept;
    private DevExpress.SolriNex.Extensions.ContextProvider ctxFieldActive;
    private DevExpress.SolriNex.Core.Action actFieldNext;
    private DevExpress.SolriNex.Core.Action actFieldPrevious;
    private DevExpress.SolriNex.Core.Action actFieldAcceptAll;
    private DevExpress.SolriNex.Core.Action actFieldBreak;
    private DevExpress.SolriNex.Core.TextCommand txtCmdTarget;
    private DevExpress.SolriNex.Core.ShortcutsHint fieldShortcuts;
    private DevExpress.SolriNex.Core.TextCommand txtCmdFieldStart;
    private DevExpress.SolriNex.Core.TextCommand txtFieldEnd;
    private System.Windows.Forms.Timer tmrHideShortcutsHint;
    private DevExpress.SolriNex.Extensions.ContextProvider ctxCanActivateNextField;
    private DevExpress.SolriNex.Core.Action actFieldEscape;
    private DevExpress.SolriNex.Core.TextCommand txtCmdClearFields;
    private DevExpress.SolriNex.Core.Action actFieldBreakAllBefore;
    private DevExpress.SolriNex.Core.TextCommand txtCmdFinalTarget;
    private DevExpress.SolriNex.Core.ShortcutsHint lastActiveFieldShortcuts;
    private DevExpress.SolriNex.Core.TextCommand txtFinalTargetStart;
    private DevExpress.SolriNex.Core.TextCommand txtFinalTargetEnd;

    /// <summary>
    /// Host command names compared against in CommandExecuting and run in its place.
    /// </summary>
    private const string CMD_EditBreakLine = "Edit.BreakLine";
    private const string CMD_EditInsertTab = "Edit.InsertTab";
    private const string CMD_EditCompleteWord = "Edit.CompleteWord";
    /// <summary>
    /// Keys under which the FinalTargetStart and FinalTargetEnd commands store expansion positions
    /// for txtFinalTargetEnd_AfterExpand to read back.
    /// </summary>
    private const string STR_FinalTargetStart = "FinalTargetStart";
    private const string STR_FinalTargetEnd = "FinalTargetEnd";

    /// <summary>
    /// The components must exist before their descriptions and hint rows can be localized, so
    /// InitializeComponent has to run first.
    /// </summary>
    public TextFieldEnginePlugIn()
    {
      InitializeComponent();
      LoadUserInterfaceText();
    }
    /// <summary>
    /// Replaces the designer's English descriptions and shortcut-hint texts with localized strings,
    /// keyed by the numeric ids passed to Loc.GetString with the English text as fallback.
    /// </summary>
    private void LoadUserInterfaceText()
    {
      STR_PressKeyToAccept = Loc.GetString(586, "(press {0} to accept this value)");
      STR_KeysOrKey = Loc.GetString(587, "{0} or {1}");

      actFieldAccept.Description = Loc.GetString(568, "Accepts the contents of the current field and activates the next field if one exists in the current file.");
      actFieldNext.Description = Loc.GetString(569, "Activates the next field in the document, or the first field if there are no more fields after the caret in the current file.");
      actFieldPrevious.Description = Loc.GetString(570, "Activates the previous field in the document, or the first field if there are no more fields after the caret in the current file.");
      actFieldAcceptAll.Description = Loc.GetString(571, "Accepts the contents of all TextFields in the current file.");

      // Column captions of both shortcut hints come from the shared localization; only the titles
      // and row texts are specific to text fields.
      fieldShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
      fieldShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
      fieldShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;
      fieldShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
      fieldShortcuts.Title = Loc.GetString(578, "Text Field Active");
      fieldShortcuts.ChangeBehaviorDescription(actFieldAccept.ActionName, Loc.GetString(572, "Accepts this field and activates the next."));
      fieldShortcuts.ChangeBehaviorDescription(actFieldBreak.ActionName, Loc.GetString(573, "Accepts this field without moving the caret."));
      fieldShortcuts.ChangeBehaviorDescription(actFieldAcceptAll.ActionName, Loc.GetString(574, "Accepts all fields."));
      fieldShortcuts.ChangeBehaviorDescription(actFieldEscape.ActionName, Loc.GetString(575, "Cancels the active field."));
      fieldShortcuts.ChangeBehaviorDescription(actFieldNext.ActionName, Loc.GetString(576, "Activates the next text field."));
      fieldShortcuts.ChangeBehaviorDescription(actFieldPrevious.ActionName, Loc.GetString(577, "Activates the previous text field."));

      actFieldEscape.Description = Loc.GetString(579, "Moves the caret to the right of the Field and deactivates the field. This allows characters to be added to the right of the Field without expanding it.");
      actFieldBreak.Description = Loc.GetString(580, "Removes the active field without changing the caret or selection.");
      actFieldBreakAllBefore.Description = Loc.GetString(581, "Breaks all text fields before a specified line and character-offset in the current document.");

      lastActiveFieldShortcuts.Behavior = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior;
      lastActiveFieldShortcuts.Key = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key;
      lastActiveFieldShortcuts.OrText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText;
      lastActiveFieldShortcuts.UndefinedText = DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText;
      lastActiveFieldShortcuts.Title = Loc.GetString(585, "Last Text Field Active");
      lastActiveFieldShortcuts.ChangeBehaviorDescription(actFieldAccept.ActionName, Loc.GetString(582, "Accepts this field and activates the target."));
      lastActiveFieldShortcuts.ChangeBehaviorDescription(actFieldBreak.ActionName, Loc.GetString(583, "Accepts this field without moving the caret."));
      lastActiveFieldShortcuts.ChangeBehaviorDescription(actFieldEscape.ActionName, Loc.GetString(584, "Cancels the active field."));
    }
    /// <summary>
    /// Subscribes to the global expansion-finished and buffer-changing events, then loads colours
    /// from the options storage.
    /// </summary>
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();

      EventNexus.AfterTextExpansion += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
      EventNexus.TextBufferChanging += new TextBufferChangingEventHandler(EventNexus_TextBufferChanging);

      LoadSettings();
    }
    public override void FinalizePlugIn()
    {
      // Removing a freshly created delegate works because C# delegate equality compares target and
      // method, so these lines detach the handlers added in InitializePlugIn.
      EventNexus.AfterTextExpansion -= new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(EventNexus_AfterTextExpansion);
      EventNexus.TextBufferChanging -= new TextBufferChangingEventHandler(EventNexus_TextBufferChanging);

      base.FinalizePlugIn();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    void InitializeComponent()
    {
      components = new System.ComponentModel.Container();

      Parameter parameter1 = new Parameter(new StringParameterType());
      Parameter parameter2 = new Parameter(new StringParameterType());
      Parameter parameter3 = new Parameter(new BooleanParameterType());
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextFieldEnginePlugIn));
      Parameter parameter4 = new Parameter(new StringParameterType());
      ShortcutsHintRow shortcutsHintRow1 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow2 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow3 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow4 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow5 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow6 = new ShortcutsHintRow();
      Parameter parameter5 = new Parameter(new StringParameterType());
      Parameter parameter6 = new Parameter(new BooleanParameterType());
      Parameter parameter7 = new Parameter(new StringParameterType());
      Parameter parameter8 = new Parameter(new StringParameterType());
      Parameter parameter9 = new Parameter(new IntegerParameterType());
      Parameter parameter10 = new Parameter(new IntegerParameterType());
      Parameter parameter11 = new Parameter(new StringParameterType());
      ShortcutsHintRow shortcutsHintRow7 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow8 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow9 = new ShortcutsHintRow();
      this.txtCmdField = new DevExpress.SolriNex.Core.TextCommand(this.components);
      this.actFieldAccept = new DevExpress.SolriNex.Core.Action(this.components);
      this.ctxFieldActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
      this.actFieldNext = new DevExpress.SolriNex.Core.Action(this.components);
      this.actFieldPrevious = new DevExpress.SolriNex.Core.Action(this.components);
      this.actFieldAcceptAll = new DevExpress.SolriNex.Core.Action(this.components);
      this.txtCmdTarget = new DevExpress.SolriNex.Core.TextCommand(this.components);
      this.fieldShortcuts = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
      this.txtCmdFieldStart = new DevExpress.SolriNex.Core.TextCommand(this.components);
      this.txtFieldEnd = new DevExpress.SolriNex.Core.TextCommand(this.components);
      this.tmrHideShortcutsHint = new System.Windows.Forms.Timer(this.components);
      this.ctxCanActivateNextField = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
      this.actFieldEscape = new DevExpress.SolriNex.Core.Action(this.components);
      this.txtCmdClearFields = new DevExpress.SolriNex.Core.TextCommand(this.components);
      this.actFieldBreak = new DevExpress.SolriNex.Core.Action(this.components);
      this.actFieldBreakAllBefore = new DevExpress.SolriNex.Core.Action(this.components);
      this.txtCmdFinalTarget = new DevExpress.SolriNex.Core.TextCommand(this.components);
      this.lastActiveFieldShortcuts = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
      this.txtFinalTargetStart = new DevExpress.SolriNex.Core.TextCommand(this.components);
      this.txtFinalTargetEnd = new DevExpress.SolriNex.Core.TextCommand(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdField)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldAccept)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxFieldActive)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldNext)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldPrevious)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldAcceptAll)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTarget)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFieldStart)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtFieldEnd)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxCanActivateNextField)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldEscape)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdClearFields)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldBreak)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldBreakAllBefore)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFinalTarget)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetStart)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetEnd)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // txtCmdField
      // 
      this.txtCmdField.CommandName = "Field";
      this.txtCmdField.Description = "Adds a field to a text expansion.";
      parameter1.DefaultValue = "";
      parameter1.Description = "The text of the field.";
      parameter1.Name = "Text";
      parameter1.Optional = false;
      parameter2.DefaultValue = "";
      parameter2.Description = "An optional description for the field, which will appear in a tool tip when the " +
    "field is entered.";
      parameter2.Name = "Description";
      parameter2.Optional = true;
      parameter3.DefaultValue = false;
      parameter3.Description = "Clears the contents of the text field when it is first activated";
      parameter3.Name = "ClearOnFirstActivation";
      parameter3.Optional = true;
      this.txtCmdField.Parameters.Add(parameter1);
      this.txtCmdField.Parameters.Add(parameter2);
      this.txtCmdField.Parameters.Add(parameter3);
      this.txtCmdField.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdField_Execute);
      this.txtCmdField.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtCmdField_AfterExpand);
      this.txtCmdField.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtCmdField_BeforeExpand);
      // 
      // actFieldAccept
      // 
      this.actFieldAccept.ActionName = "FieldAccept";
      this.actFieldAccept.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actFieldAccept.Description = "Accepts the contents of the current field and activates the next field if one e" +
    "xists in the current file.";
      this.actFieldAccept.Image = null;
      this.actFieldAccept.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actFieldAccept.UseFeatureUI = false;
      this.actFieldAccept.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actFieldAccept_Execute);
      // 
      // ctxFieldActive
      // 
      this.ctxFieldActive.Description = "Satisfied if a Field is active. You can add fields to a text expansion using the" +
    " Field TextCommand.";
      this.ctxFieldActive.ProviderName = "System\\In TextField";
      this.ctxFieldActive.Register = true;
      this.ctxFieldActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFieldActive_ContextSatisfied);
      // 
      // actFieldNext
      // 
      this.actFieldNext.ActionName = "FieldNext";
      this.actFieldNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actFieldNext.Description = "Activates the next field in the document, or the first field if there are no mo" +
    "re fields after the caret in the current file.";
      this.actFieldNext.Image = null;
      this.actFieldNext.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actFieldNext.UseFeatureUI = false;
      this.actFieldNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actFieldNext_Execute);
      // 
      // actFieldPrevious
      // 
      this.actFieldPrevious.ActionName = "FieldPrevious";
      this.actFieldPrevious.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actFieldPrevious.Description = "Activates the previous field in the document, or the first field if there are n" +
    "o more fields after the caret in the current file.";
      this.actFieldPrevious.Image = null;
      this.actFieldPrevious.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actFieldPrevious.UseFeatureUI = false;
      this.actFieldPrevious.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actFieldPrevious_Execute);
      // 
      // actFieldAcceptAll
      // 
      this.actFieldAcceptAll.ActionName = "FieldAcceptAll";
      this.actFieldAcceptAll.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actFieldAcceptAll.Description = "Accepts the contents of all TextFields in the current file.";
      this.actFieldAcceptAll.Image = null;
      this.actFieldAcceptAll.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actFieldAcceptAll.UseFeatureUI = false;
      this.actFieldAcceptAll.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actFieldAcceptAll_Execute);
      // 
      // txtCmdTarget
      // 
      this.txtCmdTarget.CommandName = "Target";
      this.txtCmdTarget.Description = resources.GetString("txtCmdTarget.Description");
      parameter4.DefaultValue = "";
      parameter4.Description = "A template to expand when the target is hit.";
      parameter4.Name = "Template";
      parameter4.Optional = true;
      this.txtCmdTarget.Parameters.Add(parameter4);
      this.txtCmdTarget.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdTarget_Execute);
      // 
      // fieldShortcuts
      // 
      this.fieldShortcuts.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.None;
      this.fieldShortcuts.Behavior = "Behavior";
      this.fieldShortcuts.FeatureDetail = "TextFields";
      this.fieldShortcuts.Key = "Key";
      shortcutsHintRow1.ActionName = "FieldAccept";
      shortcutsHintRow1.Behavior = "Accepts this field and activates the next.";
      shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow1.RowName = "FieldAccept";
      shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText;
      shortcutsHintRow2.ActionName = "FieldBreak";
      shortcutsHintRow2.Behavior = "Accepts this field without moving the caret.";
      shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow2.RowName = "FieldBreak";
      shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText;
      shortcutsHintRow3.ActionName = "FieldAcceptAll";
      shortcutsHintRow3.Behavior = "Accepts all fields.";
      shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow3.RowName = "FieldAcceptAll";
      shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText;
      shortcutsHintRow4.ActionName = "FieldEscape";
      shortcutsHintRow4.Behavior = "Cancels the active field.";
      shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow4.RowName = "FieldEscape";
      shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText_Conditional;
      shortcutsHintRow5.ActionName = "FieldNext";
      shortcutsHintRow5.Behavior = "Activates the next text field.";
      shortcutsHintRow5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow5.RowName = "FieldNext";
      shortcutsHintRow5.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText;
      shortcutsHintRow6.ActionName = "FieldPrevious";
      shortcutsHintRow6.Behavior = "Activates the previous text field.";
      shortcutsHintRow6.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow6.RowName = "FieldPrevious";
      shortcutsHintRow6.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText_RightOperative;
      this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow1);
      this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow2);
      this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow3);
      this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow4);
      this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow5);
      this.fieldShortcuts.Shortcuts.Add(shortcutsHintRow6);
      this.fieldShortcuts.Title = "Text Field Active";
      this.fieldShortcuts.UserGuidePage = null;
      // 
      // txtCmdFieldStart
      // 
      this.txtCmdFieldStart.CommandName = "FieldStart";
      this.txtCmdFieldStart.Description = "Marks the start of a text field during expansion. Should be followed by a FieldE" +
    "nd TextCommand.";
      parameter5.DefaultValue = "";
      parameter5.Description = "An optional description for the field, which will appear in a tool tip when the " +
    "field is entered.";
      parameter5.Name = "Description";
      parameter5.Optional = true;
      parameter6.DefaultValue = false;
      parameter6.Description = "Clears the contents of the text field when it is first activated";
      parameter6.Name = "ClearOnFirstActivation";
      parameter6.Optional = true;
      this.txtCmdFieldStart.Parameters.Add(parameter5);
      this.txtCmdFieldStart.Parameters.Add(parameter6);
      this.txtCmdFieldStart.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdFieldStart_Execute);
      this.txtCmdFieldStart.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtCmdField_AfterExpand);
      this.txtCmdFieldStart.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtCmdFieldStart_BeforeExpand);
      // 
      // txtFieldEnd
      // 
      this.txtFieldEnd.CommandName = "FieldEnd";
      this.txtFieldEnd.Description = "Marks the end of a text field during expansion. Should be preceeded by a FieldSt" +
    "art TextCommand.";
      this.txtFieldEnd.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtFieldEnd_Execute);
      // 
      // tmrHideShortcutsHint
      // 
      this.tmrHideShortcutsHint.Interval = 200;
      this.tmrHideShortcutsHint.Tick += new System.EventHandler(this.tmrHideShortcutsHint_Tick);
      // 
      // ctxCanActivateNextField
      // 
      this.ctxCanActivateNextField.Description = "Satisfied if two or more Fields exist and a Field is active. You can add fields t" +
    "o a text expansion using the Field TextCommand.";
      this.ctxCanActivateNextField.ProviderName = "System\\Can Activate Next Field";
      this.ctxCanActivateNextField.Register = true;
      this.ctxCanActivateNextField.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCanActivateNextField_ContextSatisfied);
      // 
      // actFieldEscape
      // 
      this.actFieldEscape.ActionName = "FieldEscape";
      this.actFieldEscape.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actFieldEscape.Description = "Moves the caret to the right of the Field and deactivates the field. This allow" +
    "s characters to be added to the right of the Field without expanding it.";
      this.actFieldEscape.Image = null;
      this.actFieldEscape.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actFieldEscape.UseFeatureUI = false;
      this.actFieldEscape.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actFieldEscape_Execute);
      // 
      // txtCmdClearFields
      // 
      this.txtCmdClearFields.CommandName = "ClearFields";
      this.txtCmdClearFields.Description = "Clears all text fields (added with Field and FieldStart text commands) in the ac" +
    "tive document.";
      parameter7.DefaultValue = "";
      parameter7.Description = "The text of the field.";
      parameter7.Name = "Text";
      parameter7.Optional = false;
      parameter8.DefaultValue = "";
      parameter8.Description = "An optional description for the field, which will appear in a tool tip when the " +
    "field is entered.";
      parameter8.Name = "Description";
      parameter8.Optional = true;
      this.txtCmdClearFields.Parameters.Add(parameter7);
      this.txtCmdClearFields.Parameters.Add(parameter8);
      this.txtCmdClearFields.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdClearFields_Execute);
      // 
      // actFieldBreak
      // 
      this.actFieldBreak.ActionName = "FieldBreak";
      this.actFieldBreak.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actFieldBreak.Description = "Removes the active field without changing the caret or selection.";
      this.actFieldBreak.Image = null;
      this.actFieldBreak.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actFieldBreak.UseFeatureUI = false;
      this.actFieldBreak.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actFieldBreak_Execute);
      // 
      // actFieldBreakAllBefore
      // 
      this.actFieldBreakAllBefore.ActionName = "FieldBreakAllBefore";
      this.actFieldBreakAllBefore.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actFieldBreakAllBefore.Description = "Breaks all text fields before a specified line and character-offset in the curre" +
    "nt document.";
      this.actFieldBreakAllBefore.Image = ((System.Drawing.Bitmap)(resources.GetObject("actFieldBreakAllBefore.Image")));
      this.actFieldBreakAllBefore.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      parameter9.DefaultValue = 0;
      parameter9.Description = "The line number to check.";
      parameter9.Name = "Line";
      parameter9.Optional = false;
      parameter10.DefaultValue = 0;
      parameter10.Description = "The line character-offset to use.";
      parameter10.Name = "Offset";
      parameter10.Optional = false;
      this.actFieldBreakAllBefore.Parameters.Add(parameter9);
      this.actFieldBreakAllBefore.Parameters.Add(parameter10);
      this.actFieldBreakAllBefore.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actFieldBreakAllBefore_Execute);
      // 
      // txtCmdFinalTarget
      // 
      this.txtCmdFinalTarget.CommandName = "FinalTarget";
      this.txtCmdFinalTarget.Description = resources.GetString("txtCmdFinalTarget.Description");
      parameter11.DefaultValue = "";
      parameter11.Description = "A template to expand when the final target is hit.";
      parameter11.Name = "Template";
      parameter11.Optional = true;
      this.txtCmdFinalTarget.Parameters.Add(parameter11);
      this.txtCmdFinalTarget.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtCmdFinalTarget_Execute);
      this.txtCmdFinalTarget.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtCmdFinalTarget_AfterExpand);
      this.txtCmdFinalTarget.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtCmdFinalTarget_BeforeExpand);
      // 
      // lastActiveFieldShortcuts
      // 
      this.lastActiveFieldShortcuts.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.None;
      this.lastActiveFieldShortcuts.Behavior = "Behavior";
      this.lastActiveFieldShortcuts.FeatureDetail = "TextFields";
      this.lastActiveFieldShortcuts.Key = "Key";
      shortcutsHintRow7.ActionName = "FieldAccept";
      shortcutsHintRow7.Behavior = "Accepts this field and activates the target.";
      shortcutsHintRow7.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow7.RowName = "FieldAccept";
      shortcutsHintRow7.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText;
      shortcutsHintRow8.ActionName = "FieldBreak";
      shortcutsHintRow8.Behavior = "Accepts this field without moving the caret.";
      shortcutsHintRow8.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow8.RowName = "FieldBreak";
      shortcutsHintRow8.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText;
      shortcutsHintRow9.ActionName = "FieldEscape";
      shortcutsHintRow9.Behavior = "Cancels the active field.";
      shortcutsHintRow9.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      shortcutsHintRow9.RowName = "FieldEscape";
      shortcutsHintRow9.RowStyle = DevExpress.SolriNex.Core.RowStyle.BoldText_RightOperative;
      this.lastActiveFieldShortcuts.Shortcuts.Add(shortcutsHintRow7);
      this.lastActiveFieldShortcuts.Shortcuts.Add(shortcutsHintRow8);
      this.lastActiveFieldShortcuts.Shortcuts.Add(shortcutsHintRow9);
      this.lastActiveFieldShortcuts.Title = "Last Text Field Active";
      this.lastActiveFieldShortcuts.UserGuidePage = null;
      // 
      // txtFinalTargetStart
      // 
      this.txtFinalTargetStart.CommandName = "FinalTargetStart";
      this.txtFinalTargetStart.Description = resources.GetString("txtFinalTargetStart.Description");
      this.txtFinalTargetStart.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtFinalTargetStart_Execute);
      // 
      // txtFinalTargetEnd
      // 
      this.txtFinalTargetEnd.CommandName = "FinalTargetEnd";
      this.txtFinalTargetEnd.Description = resources.GetString("txtFinalTargetEnd.Description");
      this.txtFinalTargetEnd.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtFinalTargetEnd_Execute);
      this.txtFinalTargetEnd.AfterExpand += new DevExpress.SolriNex.Core.AfterTextExpansionEventHandler(this.txtFinalTargetEnd_AfterExpand);
      this.txtFinalTargetEnd.BeforeExpand += new DevExpress.SolriNex.Core.BeforeTextExpansionEventHandler(this.txtFinalTargetEnd_BeforeExpand);
      // 
      // TextFieldEnginePlugIn
      // 
      this.BeforeClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.TextFieldEnginePlugIn_BeforeClosingSolution);
      this.EditorPaintBackground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.TextFieldEnginePlugIn_EditorPaintBackground);
      this.TipWindowActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.TextFieldEnginePlugIn_TipWindowActivated);
      this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.TextFieldEnginePlugIn_OptionsChanged);
      this.VisualStudioDeactivated += new DevExpress.SolriNex.Core.DefaultHandler(this.TextFieldEnginePlugIn_VisualStudioDeactivated);
      this.IntellisenseActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.TextFieldEnginePlugIn_IntellisenseActivated);
      this.EditorIdle += new DevExpress.SolriNex.Core.EditorIdleEventHandler(this.TextFieldEnginePlugIn_EditorIdle);
      this.UndoExecuted += new DevExpress.SolriNex.Core.UndoExecutedEventHandler(this.TextFieldEnginePlugIn_UndoExecuted);
      this.TipWindowDeactivated += new DevExpress.SolriNex.Core.DefaultHandler(this.TextFieldEnginePlugIn_TipWindowDeactivated);
      this.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.TextFieldEnginePlugIn_CaretMoved);
      this.VisualStudioActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.TextFieldEnginePlugIn_VisualStudioActivated);
      this.TextViewDeactivated += new DevExpress.SolriNex.Core.TextViewHandler(this.TextFieldEnginePlugIn_TextViewDeactivated);
      this.EditorScrolled += new DevExpress.SolriNex.Core.EditorScrolledEventHandler(this.TextFieldEnginePlugIn_EditorScrolled);
      this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.TextFieldEnginePlugIn_CommandExecuting);
      this.TextViewActivated += new DevExpress.SolriNex.Core.TextViewHandler(this.TextFieldEnginePlugIn_TextViewActivated);
      this.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.TextFieldEnginePlugIn_TextChanged);
      this.RedoExecuted += new DevExpress.SolriNex.Core.RedoExecutedEventHandler(this.TextFieldEnginePlugIn_RedoExecuted);
      this.IntellisenseDeactivated += new DevExpress.SolriNex.Core.DefaultHandler(this.TextFieldEnginePlugIn_IntellisenseDeactivated);
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdField)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldAccept)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxFieldActive)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldNext)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldPrevious)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldAcceptAll)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdTarget)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFieldStart)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtFieldEnd)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxCanActivateNextField)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldEscape)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdClearFields)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldBreak)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actFieldBreakAllBefore)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtCmdFinalTarget)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetStart)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.txtFinalTargetEnd)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    #region Core Methods
    /// <summary>
    /// Runs when no field remains to move to. It first clears LastActiveField and hides all tips,
    /// then activates the regular target if there is one, otherwise the final target, otherwise it
    /// sends the caret to the end of its line.
    /// </summary>
    private void ActivateTarget(TextDocument textDocument)
    {
      HideAllTipsNow();

      if (textDocument == null)
        return;

      textDocument.LastActiveField = null;

      TextFieldTarget target = textDocument.TextFieldTarget;

      if (target != null)
      {
        // The target is detached from the document before it is activated, so it is only ever
        // consumed once.
        textDocument.TextFieldTarget = null;
        target.Activate();

        // When a final target is still pending after a regular target, an empty field is created
        // at the caret and made active. This keeps field navigation going so a later accept
        // reaches the final target.
        if (textDocument.FinalTextFieldTarget != null)
        {
          TextField field = AddNewTextField(textDocument);
          textDocument.TextFields.MakeEndPointsPushable();
          SetActiveField(textDocument, field);
          // A count of 1 makes ShowTextFieldShortcutHints pick the last-field hint, whose accept
          // row says the target comes next.
          ShowTipForField(field, 1);
		      InvalidateTarget(textDocument);
        }
      }
      else
      {
        // The final target is used only when no regular target exists, and it is detached before
        // activation just like the regular one.
        target = textDocument.FinalTextFieldTarget;
        if (target != null)
        {
          textDocument.FinalTextFieldTarget = null;
          target.Activate();
        }
      }

      if (target == null)
        SolriNex.Caret.MoveToEndOfLine();
    }
    /// <summary>
    /// Every field is repainted in both the active and inactive views before the collection is
    /// cleared, so no border stays drawn. An empty collection returns early.
    /// </summary>
    private void ClearAllTextFields(TextDocument textDocument)
    {
      if (textDocument.TextFieldCount == 0)
        return;

      TextView activeView = textDocument.ActiveView;
      TextView inactiveView = textDocument.InactiveView;

      for (int i = 0; i < textDocument.TextFields.Count; i++)
      {
        TextField field = textDocument.TextFields[i];
        field.Invalidate(activeView, ReorderSelectorSign.GradientBorder);
        if (inactiveView != null)
          field.Invalidate(inactiveView, ReorderSelectorSign.GradientBorder);
      }

      textDocument.TextFields.Clear();
    }
    /// <summary>
    /// Resets FieldStart state so that a FieldEnd without a new FieldStart is reported as an error.
    /// </summary>
    private void ClearStartPoint()
    {
      _StartPoint = null;
      _StartDescription = String.Empty;
    }
    /// <summary>
    /// Always records the field, null included, as LastActiveField. ClearOnFirstActivation takes
    /// effect only the first time a field becomes active.
    /// </summary>
    private void SetActiveField(TextDocument textDocument, TextField field)
    {
      textDocument.LastActiveField = field;
      if (field == null) return;
      if (field.WasActivated) return;

      try
      {
        if (field.ClearOnFirstActivation)
          field.Clear();
      }
      finally
      {
        // WasActivated is set in finally, so even if Clear throws, the field is never cleared on a
        // later activation.
        field.WasActivated = true;
      }
    }
    /// <summary>
    /// The overloads fill in defaults: an empty caret means use the active view's caret, and the
    /// default tip timing is Later.
    /// </summary>
    private void FieldActivationCheck(TextDocument textDocument)
    {
      FieldActivationCheck(textDocument, SourcePoint.Empty);
    }
    private void FieldActivationCheck(TextDocument textDocument, SourcePoint caret)
    {
      FieldActivationCheck(textDocument, TextFieldEnginePlugIn.HideTipTime.Later, caret);
    }
    private void FieldActivationCheck(TextDocument textDocument, TextFieldEnginePlugIn.HideTipTime hideTipTime)
    {
      FieldActivationCheck(textDocument, hideTipTime, SourcePoint.Empty);
    }
    private void FieldActivationCheck(TextDocument textDocument, TextFieldEnginePlugIn.HideTipTime hideTipTime, SourcePoint caret)
    {
      // Does nothing for a missing or disposing document or while the designer is active.
      if (textDocument == null || textDocument.IsDisposed || textDocument.IsDisposing)
        return;
      if (SolriNex.Designer.IsActive)
        return;

      TextField fieldAtCaret = GetFieldAtCaret();

      // A supplied caret, as from CaretMoved, overrides the view's caret and is looked up in the
      // active document.
      if (!caret.IsEmpty)
        fieldAtCaret = GetFieldAtPoint(caret, false);

      // Work happens only when the field under the caret differs from LastActiveField, or when the
      // caret is in no field at all.
      if (fieldAtCaret != textDocument.LastActiveField)
      {
        if (textDocument.LastActiveField != null)
          textDocument.LastActiveField.Invalidate(ReorderSelectorSign.GradientBorder);
        if (fieldAtCaret != null)
        {
          fieldAtCaret.Invalidate(ReorderSelectorSign.GradientBorder);
          // A field the caret enters gets a pushable end, so text typed at its right edge extends
          // it. The escape action turns this off.
          if (!fieldAtCaret.EndIsPushable)
            fieldAtCaret.EndIsPushable = true;

          EventNexus.OnTextFieldActivated(new TextFieldEventArgs(fieldAtCaret));
        }
        SetActiveField(textDocument, fieldAtCaret);

        // The target marker is painted only when exactly one field remains, so it is repainted
        // whenever activation changes with a single field left.
        if (textDocument.TextFieldCount == 1)
          InvalidateTarget(textDocument, ReorderSelectorSign.GradientBorder);

        if (hideTipTime == TextFieldEnginePlugIn.HideTipTime.Later)
        {
          if (fieldAtCaret != null)
            ShowTipForField(fieldAtCaret, textDocument.TextFieldCount);
          else
            HideTipSoon();
        }
        else
        {
          if (fieldAtCaret == null)
            HideAllTipsNow();
        }
      }
      else
      {
        if (fieldAtCaret == null)
        {
          // Caret left every field. With Now the field at the old caret position is reported as
          // deactivated and tips close at once; with Later the timer closes them after 200 ms.
          if (hideTipTime == TextFieldEnginePlugIn.HideTipTime.Now)
          {
            // field is deactivated
            TextField deletedField = textDocument.TextFields.GetFieldAt(_CaretOldPosition);
            if (deletedField != null)
              EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(deletedField));

            HideAllTipsNow();
          }
          else
            HideTipSoon();

        }
      }
    }
    /// <summary>
    /// Drops fields whose recent range lies wholly inside the deleted range, raising
    /// TextFieldDeleted for each, and walks the list from the end so removals do not shift entries
    /// still to be visited.
    /// </summary>
    private void DeleteFieldsInRange(TextDocument textDocument, SourceRange deletion)
    {
      if (HasNoFields(textDocument))
        return;

      TextFields fields = textDocument.TextFields;

      for (int i = fields.Count - 1; i >= 0; i--)
      {
        TextField field = fields[i];

        if (field.WasRestored == false)
        {
          // Recent start and end describe the field before this edit, which is the range
          // comparable to the deletion. The range built here runs from RecentStart to RecentEnd.
          SourcePoint start = field.RecentEnd;
          SourcePoint end = field.RecentStart;
          SourceRange fieldRange = new SourceRange(end, start);
          // A deletion exactly covering a field leaves the field in place as an empty field rather
          // than removing it.
          if (fieldRange == deletion) continue;
          if (deletion.Contains(fieldRange))
          {
            fields.Remove(field);
            // The loop returns as soon as a field's recent end lies before the deletion start.
            // That skips earlier fields and also skips the activation check below.
            EventNexus.OnTextFieldDeleted(new TextFieldEventArgs(field));
          }
          else if (start < deletion.Start)
          {
            // Got past our deletion insertion
            return;
          }
        }
      }

      // After a single-character delete the check waits for EditorIdle, which clears the flag.
      if (!_DeletedOneSymbol)
        FieldActivationCheck(textDocument);
    }
    private TextField GetFieldAtCaret()
    {
      return GetFieldAtCaret(false);
    }
    /// <summary>
    /// Looks up the field under the active view's caret, or returns null when there is no active
    /// view.
    /// </summary>
    private TextField GetFieldAtCaret(bool useRecentRanges)
    {
      TextView view = SolriNex.TextViews.Active;
      if (view == null)
        return null;

      SourcePoint caret = view.Caret.SourcePoint;
      return GetFieldAtPoint(view.TextDocument, caret, useRecentRanges);
    }
    /// <summary>
    /// Returns null when the document is missing, has no fields or the IDE is inactive.
    /// </summary>
    private TextField GetFieldAtPoint(TextDocument textDocument, SourcePoint point, bool useRecentRanges)
    {
      if (textDocument == null)
        return null;

      if (this.HasNoFields(textDocument))
        return null;

      if (!SolriNex.IDE.IsActive)
        return null;

      TextField fieldAtCaret = textDocument.TextFields.GetFieldAt(point);

      // With useRecentRanges the match uses each field's range before the current edit. Current
      // ranges are tried again only when that finds nothing.
      if (useRecentRanges)
      {
        fieldAtCaret = textDocument.TextFields.GetRecentFieldAt(point);
      }

      if (fieldAtCaret == null)
        fieldAtCaret = textDocument.TextFields.GetFieldAt(point);

      return fieldAtCaret;
    }
    private TextField GetFieldAtPoint(SourcePoint point, bool useRecentRanges)
    {
      return GetFieldAtPoint(SolriNex.Documents.ActiveTextDocument, point, useRecentRanges);
    }
    /// <summary>
    /// Prefers the regular target and falls back to the final target, returning null when neither
    /// is set.
    /// </summary>
    private TextFieldTarget GetTargetField(TextDocument textDocument)
    {
      if (textDocument == null)
        return null;

      TextFieldTarget target = textDocument.TextFieldTarget;

      if (target == null)
        target = textDocument.FinalTextFieldTarget;

      return target;
    }
    /// <summary>
    /// Gives the position where the target marker is drawn. With no target it uses one past the
    /// last character of the caret line: on a line "abc" of length 3 that is offset 4.
    /// </summary>
    private SourcePoint GetTarget(TextDocument textDocument)
    {
      TextFieldTarget target = GetTargetField(textDocument);

      if (target != null)
        return target.Start;

      int line = SolriNex.Caret.Line;
      int lineLength = textDocument.GetLineLength(line);
      return new SourcePoint(line, lineLength + 1);
    }
    /// <summary>
    /// A null document counts as having no fields, so callers can pass the active document
    /// unchecked.
    /// </summary>
    private bool HasNoFields(TextDocument textDocument)
    {
      return (textDocument == null) || (textDocument.TextFieldCount <= 0);
    }
    /// <summary>
    /// Starts the 200 ms one-shot timer, whose tick re-checks activation with Now and so hides tips
    /// if the caret is still outside every field.
    /// </summary>
    private void HideTipSoon()
    {
      this.tmrHideShortcutsHint.Enabled = true;
    }
    /// <summary>
    /// Hides whichever of the two shortcut hints is visible, and does nothing before the host is
    /// initialized.
    /// </summary>
    private void HideShortcutsHint()
    {
      if (!SolriNex.Initialized)
        return;
      if (fieldShortcuts.Visible)
        SolriNex.Hints.HideShortcutsHint(fieldShortcuts);
      if (lastActiveFieldShortcuts.Visible)
        SolriNex.Hints.HideShortcutsHint(lastActiveFieldShortcuts);
    }
    /// <summary>
    /// Closes the tip window and drops the reference so the next ShowTipForField creates a new one.
    /// </summary>
    private void HideDescriptionWindow()
    {
      if (_FieldDescriptionWindow == null)
        return;
      _FieldDescriptionWindow.Close();
      _FieldDescriptionWindow = null;
    }
    private void HideAllTipsNow()
    {
      HideShortcutsHint();
      HideDescriptionWindow();
    }
    private void InvalidateTarget(TextDocument textDocument)
    {
      InvalidateTarget(textDocument, 0);
    }
    /// <summary>
    /// Repaints the marker area in both the active and inactive views, since either may show the
    /// target.
    /// </summary>
    private void InvalidateTarget(TextDocument textDocument, int border)
    {
      SourcePoint target = GetTarget(textDocument);
      InvalidateTarget(textDocument.ActiveView, target, border);
      InvalidateTarget(textDocument.InactiveView, target, border);
    }
    private void InvalidateTarget(TextView textView, SourcePoint target, int border)
    {
      if (textView == null)
        return;

      Point point;
      if (!textView.GetPoint(target, out point))
        return;

      // The marker rectangle is centred on the target point. With SpaceWidth 8, width is 10 and
      // hhWidth 6, giving a rectangle from X-6 that is 10 wide and one line high. A positive
      // border inflates it on every side.
      int width = textView.SpaceWidth + 2;
      int hhWidth = width / 2 + 1;
      Rectangle rect = new Rectangle(point.X - hhWidth, point.Y, width, textView.LineHeight);

      if (border > 0)
        rect.Inflate(border, border);

      textView.Invalidate(rect);
    }
    private void LoadSettings()
    {
      // The storage is disposed right after reading the settings.
      using (DecoupledStorage storage = OptTextFields.Storage)
      {
        _TextFieldSettings.Load(storage);
      }
    }
    #endregion

    #region Paint Methods
    /// <summary>
    /// True when the field ends above the top visible line or starts below the bottom one. Partly
    /// visible fields count as on screen.
    /// </summary>
    private bool FieldIsOffscreen(BaseEditorPaintEventArgs ea, TextField field)
    {
      SourcePoint end = field.End;
      if (end.Line < ea.TopLine)
        return true;

      if (field.Start.Line > ea.BottomLine)
        return true;

      return false;
    }
    /// <summary>
    /// Normalises CRLF to CR and then splits on either character, so "a\r\nb\nc" yields "a", "b"
    /// and "c".
    /// </summary>
    private string[] GetLines(string text)
    {
      text = text.Replace("\r\n", "\r");
      return text.Split('\r', '\n');
    }
    /// <summary>
    /// Marks each line of a non-empty, visible field's text for opaque-underline validation in the
    /// clip region.
    /// </summary>
    private void ValidateField(EditorValidateClipRegionEventArgs ea, TextField field)
    {
      if (FieldIsOffscreen(ea, field))
        return;

      SourcePoint start = field.Start;
      SourcePoint end = field.End;
      int startOffset = start.Offset;
      int startLine = start.Line;
      if (field.Range.IsPoint) return;
      string text = ea.TextDocument.GetText(startLine, startOffset, end.Line, end.Offset);
      string[] lines = GetLines(text);
      int offset = startOffset;

      for (int i = 0; i < lines.Length; i++)
      {
        // Offsets are 1-based, so every line after the first starts validation at column 1.
        if (i == 1)
          offset = 1;
        ea.ValidateText(lines[i], startLine + i, offset, LineStyle.OpaqueUnderline);
      }
    }
    /// <summary>
    /// The active field uses the configured border colour. The other fields blend it with the
    /// editor background so they look dimmer.
    /// </summary>
    private Color GetBorderColor(TextDocument document, TextField field)
    {
      Color color = Color.Empty;
      color = _TextFieldSettings.BorderColor;
      if (field != document.LastActiveField)
        color = SolriNex.Color.Blend(SolriNex.VSSettings.BackgroundColor, color);
      return color;
    }
    private Color GetFillColor()
    {
      Color color = _TextFieldSettings.BackColor;
      // Alpha 37 out of 255 gives a mostly transparent fill in the configured back colour.
      return Color.FromArgb(37, color);
    }
    /// <summary>
    /// An empty field has no text to box, so it is drawn as a one-line-high vertical line at its
    /// start position.
    /// </summary>
    private void DrawEmptyField(EditorPaintEventArgs ea, TextField field)
    {
      Point basePoint;
      TextView view = ea.TextView;
      TextDocument document = ea.TextDocument;

      if (!view.GetPoint(field.Start, out basePoint))
        return;

      Color color = GetBorderColor(document, field);
      Point top = new Point(basePoint.X, basePoint.Y + view.LineHeight);
      using (Pen pen = new Pen(color))
      {
        ea.Graphics.DrawLine(pen, top, basePoint);
      }
    }
    private void DrawTextField(EditorPaintEventArgs ea, TextField field)
    {
      TextDocument document = ea.TextDocument;
      TextView view = ea.TextView;

      Color borderColor = GetBorderColor(document, field);
      Color fillColor = GetFillColor();
      // When the editor font is Terminal, a length of 1 is passed to the highlighter instead of 0.
      bool focused = SolriNex.VSSettings.FontName == "Terminal";
      SourcePoint start = field.Start;
      SourcePoint end = field.End;
      int lineCount = field.Range.Height;
      bool isActive = (field == document.LastActiveField);

      // Paints a field one line at a time. The first line starts at the field's start offset and
      // later lines at column 1. Every line but the last runs to one past its text length, and the
      // last ends at the field's end offset.
      for (int i = 0; i < lineCount; i++)
      {
        int line = start.Line + i;
        int startOffset = start.Offset;
        int endOffset = end.Offset;

        if (i > 0)
          startOffset = 1;
        if (i < lineCount - 1)
        {
          string text = document.GetLine(line);
          endOffset = text.Length + 1;
        }

        int border = 1;
        int length = focused ? 1 : 0;

        SourceRange sourceRange = new SourceRange(line, startOffset, line, endOffset);
        if (isActive)
          TextHighlighter.PaintFocused(view, sourceRange, borderColor, border, length);
        else
          TextHighlighter.PaintUnfocused(view, sourceRange, borderColor, fillColor, border, length);
      }
    }
    /// <summary>
    /// Skips off-screen fields and picks the empty-field line or the boxed highlight based on
    /// whether the range is a point.
    /// </summary>
    private void PaintField(EditorPaintEventArgs ea, TextField field)
    {
      if (FieldIsOffscreen(ea, field))
        return;
      if (field.Range.IsPoint)
        DrawEmptyField(ea, field);
      else
        DrawTextField(ea, field);
    }
    /// <summary>
    /// Draws one half of the target marker from the centre point y. direction 1 draws downward and
    /// -1 draws upward: a light stem, then a dark chevron, then a light chevron one pixel further
    /// out and one pixel narrower.
    /// </summary>
    private void PaintHalfTarget(Graphics graphics, Pen darkPen, Pen lightPen, int x, int y, int segmentHeight, int vHalfWidth, int direction)
    {
      graphics.SmoothingMode = SmoothingMode.None;
      graphics.DrawLine(lightPen, x, y + direction, x, y + segmentHeight * direction);

      // With y at the centre, segmentHeight 3, vHalfWidth 2 and direction 1, the stem runs y+1 to
      // y+3, the dark chevron's tip is at y+5 and its arms reach y+7 at x±2, and the light
      // chevron's tip is at y+6 with arms to x±1.
      int y2 = y + (segmentHeight + 2) * direction;
      int y3 = y2 + vHalfWidth * direction;
      graphics.DrawLine(darkPen, x, y2, x - vHalfWidth, y3);
      graphics.DrawLine(darkPen, x, y2, x + vHalfWidth, y3);

      y2 += direction;
      vHalfWidth -= 1;
      graphics.DrawLine(lightPen, x, y2, x - vHalfWidth, y3);
      graphics.DrawLine(lightPen, x, y2, x + vHalfWidth, y3);
    }
    /// <summary>
    /// The target is not drawn when it lies inside the active field. The caller only reaches this
    /// when LastActiveField is set.
    /// </summary>
    private void PaintTarget(EditorPaintEventArgs ea)
    {
      TextDocument document = ea.TextDocument;

      if (ea == null || document == null)
        return;

      SourcePoint target = GetTarget(document);

      if (document.LastActiveField.Contains(target))
        return;

      PaintTarget(ea.Graphics, document.ActiveView, target);
      PaintTarget(ea.Graphics, document.InactiveView, target);
    }
    private void PaintTarget(Graphics graphics, TextView textView, SourcePoint target)
    {
      if (graphics == null || textView == null || target == SourcePoint.Empty)
        return;

      Point point;
      if (!textView.GetPoint(target, out point))
        return;

      int x = point.X;
      int y = point.Y + textView.LineHeight / 2;

      Pen lightPen = new Pen(SolriNex.Color.Blend(_TextFieldSettings.BorderColor, _TextFieldSettings.BackColor));
      Pen darkPen = new Pen(_TextFieldSettings.BorderColor);

      // Example with LineHeight 16 and SpaceWidth 8: segmentHeight 4, vHalfHeight 8, vHalfWidth 2.
      // Since 4 > 8-2-3 = 3, segmentHeight becomes 3, which keeps both halves within the line
      // height.
      int segmentHeight = textView.LineHeight / 4;
      int vHalfHeight = textView.LineHeight / 2;
      int vHalfWidth = textView.SpaceWidth / 3;
      if (segmentHeight > vHalfHeight - vHalfWidth - 3)
        segmentHeight = vHalfHeight - vHalfWidth - 3;

      PaintHalfTarget(graphics, darkPen, lightPen, x, y, segmentHeight, vHalfWidth, 1);
      PaintHalfTarget(graphics, darkPen, lightPen, x, y, segmentHeight, vHalfWidth, -1);

      // The pens are disposed explicitly at the end and are not disposed if drawing throws.
      lightPen.Dispose();
      darkPen.Dispose();
    }
    #endregion
    #region Reusable Code Methods
    /// <summary>
    /// Runs before a Field or FieldStart expansion. When the document clears fields on expanding,
    /// the active field, regular target and all fields are discarded; the final target is left as
    /// it is.
    /// </summary>
    private void PrepareForFieldExpansion()
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;

      if (!document.ClearFieldsOnExpanding)
        return;

      document.LastActiveField = null;
      document.TextFieldTarget = null;

      if (HasNoFields(document))
        return;

      ClearAllTextFields(document);
    }
    /// <summary>
    /// Removes the field from the active document and returns the field found after the removed
    /// field's start, or null. The start is read before removal because the lookup uses it
    /// afterwards.
    /// </summary>
    private TextField RemoveField(TextField field)
    {
      if (field == null)
        return null;

      TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
      if (HasNoFields(textDocument))
        return null;

      SourcePoint fieldStart = field.Start;
      textDocument.TextFields.Remove(field);

      return textDocument.TextFields.FindFieldAfter(fieldStart.Line, fieldStart.Offset);
    }
    private RECT ScreenToClient(IWin32Window client, RECT rect)
    {
      return new RECT(rect.TopLeft.ScreenToClient(client), rect.Size);
    }
    /// <summary>
    /// Starts with the tip directly above the field's start. If it would overlap the completion
    /// list or a visible tip window, it moves up so its bottom meets that window's top.
    /// </summary>
    private Point GetTipLocationAboveField(TextView view, TextField field, Size hintSize)
    {
      Point location = view.GetPoint(field.Start);
      location.Y -= hintSize.Height;

      Rectangle rect = new Rectangle(location, hintSize);

      // intellisense window
      if (SolriNex.Windows.IsIntellisenseActive)
      {
        HWND hwnd = SolriNex.Windows.CompletorPaneHandle;
        RECT intellisenseRect = this.ScreenToClient(view, hwnd.WindowRect);
        if (rect.IntersectsWith(intellisenseRect))
        {
          location.Y = intellisenseRect.Top;
          location.Y -= hintSize.Height;

          rect = new Rectangle(location, hintSize);
        }
      }

      // refactor tip windows
      if (SolriNex.Windows.IsTipWindowActive)
      {
        // The rectangle is rebuilt after every move, so each later tip window is tested against
        // the position already moved.
        foreach (HWND hwnd in SolriNex.Windows.VisibleTipWindows)
        {
          RECT tipRect = this.ScreenToClient(view, hwnd.WindowRect);
          if (rect.IntersectsWith(tipRect))
          {
            location.Y = tipRect.Top;
            location.Y -= hintSize.Height;

            rect = new Rectangle(location, hintSize);
          }
        }
      }

      return location;
    }
    /// <summary>
    /// Starts one line plus 3 pixels below the field. That is the start line for single-line fields
    /// and column 1 of the last line for multi-line ones. It moves down below any overlapping
    /// completion list or tip window.
    /// </summary>
    private Point GetTipLocationBelowField(TextView view, TextField field, Size hintSize)
    {
      Point location;
      if (field.Range.LineCount == 1)
        location = view.GetPoint(field.Start);
      else
        location = view.GetPoint(field.End.Line, 1);

      location.Y += view.LineHeight + 3;
      Rectangle rect = new Rectangle(location, hintSize);

      // intellisense window
      if (SolriNex.Windows.IsIntellisenseActive)
      {
        HWND hwnd = SolriNex.Windows.CompletorPaneHandle;
        RECT intellisenseRect = this.ScreenToClient(view, hwnd.WindowRect);
        if (rect.IntersectsWith(intellisenseRect))
        {
          location.Y = intellisenseRect.Bottom;

          rect = new Rectangle(location, hintSize);
        }
      }

      // refactor tip windows
      if (SolriNex.Windows.IsTipWindowActive)
      {
        foreach (HWND hwnd in SolriNex.Windows.VisibleTipWindows)
        {
          RECT tipRect = this.ScreenToClient(view, hwnd.WindowRect);
          if (rect.IntersectsWith(tipRect))
          {
            location.Y = tipRect.Bottom;

            rect = new Rectangle(location, hintSize);
          }
        }
      }

      return location;
    }
    /// <summary>
    /// Chooses between the above and below candidates by vertical distance from the middle of the
    /// field's reference line. A tie goes to below.
    /// </summary>
    private Point GetBestTipLocation(TextView view, TextField field, Size hintSize)
    {
      // get possible locations
      Point above = this.GetTipLocationAboveField(view, field, hintSize);
      Point below = this.GetTipLocationBelowField(view, field, hintSize);

      // check which is closer to the field vertical center (caret)
      Point center;
      if (field.Range.LineCount == 1)
        center = view.GetPoint(field.Start);
      else
        center = view.GetPoint(field.End.Line, 1);

      center.Offset(0, view.LineHeight / 2);

      // check which distance is shorter
      int distanceAbove = center.Y - above.Y;
      int distanceBelow = below.Y - center.Y;
      if (distanceBelow <= distanceAbove)
        return below;
      else
        return above;
    }
    /// <summary>
    /// A single remaining field gets the last-field hint, whose accept row names the target.
    /// Otherwise the general field hint is shown, and a hint already visible is not shown again.
    /// </summary>
    private void ShowTextFieldShortcutHints(int fieldCount)
    {
      ShortcutsHint hintToShow;
      if (fieldCount == 1)
        hintToShow = lastActiveFieldShortcuts;
      else
        hintToShow = fieldShortcuts;

      if (!SolriNex.Hints.IsShortcutsHintVisible(hintToShow))
        hintToShow.Show();
    }
    /// <summary>
    /// Builds the tip text from the field description plus the accept-key reminder while the
    /// reminder cap has not been reached. When neither applies, any open tip window is closed and
    /// nothing is shown.
    /// </summary>
    private void ShowTipForField(TextField textField, int fieldCount)
    {
      ShowTextFieldShortcutHints(fieldCount);

      // tooltip message window
      string hint = String.Empty;
      bool hasDescription = textField.Description != null && textField.Description != String.Empty;

      if (_NumTimesAcceptKeysMessageShown < INT_MaxAcceptKeysMessageCount)
      {
        _NumTimesAcceptKeysMessageShown++;

        string[] fieldAcceptKeys = SolriNex.Key.ActionToKeyNames(actFieldAccept.ActionName);
        if (fieldAcceptKeys != null && fieldAcceptKeys.Length > 0)
        {
          string acceptKeyDisplay = fieldAcceptKeys[0];
          // Multiple key names are folded into the localized "or" format pairwise. With the
          // default text, ["Enter", "Tab", "Space"] gives "Enter or Tab", then "Enter or Tab or
          // Space".
          if (fieldAcceptKeys.Length > 1)
          {
            for (int i = 1; i < fieldAcceptKeys.Length; i++)
            {
              acceptKeyDisplay = String.Format(STR_KeysOrKey, acceptKeyDisplay, fieldAcceptKeys[i]);
            }
          }

          // The newline keeps the reminder on its own line below a description.
          if (hasDescription)
            hint = Environment.NewLine;

          hint += String.Format(STR_PressKeyToAccept, acceptKeyDisplay);
        }
      }
      else if (!hasDescription)
      {
        if (_FieldDescriptionWindow != null)
        {
          _FieldDescriptionWindow.Close();
          _FieldDescriptionWindow = null;
        }
        return;
      }

      if (_FieldDescriptionWindow == null)
        _FieldDescriptionWindow = new HintWindow();

      this._FieldDescriptionWindow.Hint = textField.Description + hint;

      TextView textView = SolriNex.TextViews.Active;
      // The window's current size is used for placement, and the window is shown before it is
      // positioned in the view.
      Point location = this.GetBestTipLocation(textView, textField, this._FieldDescriptionWindow.Size);
      this._FieldDescriptionWindow.Show();
      this._FieldDescriptionWindow.PositionInTextView(textView, location);
    }

    /// <summary>
    /// Walks up from the active language element to the nearest ancestor implementing IHasParens,
    /// returning null when there is none.
    /// </summary>
    private IHasParens GetActiveHasParens()
    {
      LanguageElement element = SolriNex.Source.Active;
      while (element != null && !(element is IHasParens))
        element = element.Parent;
      return element as IHasParens;
    }

    /// <summary>
    /// Parameter info is requested only when the caret lies within the enclosing element's
    /// parenthesis range.
    /// </summary>
    private bool CanExecuteParameterInfoCommand()
    {
      IHasParens hasParens = GetActiveHasParens();

      if (hasParens == null)
        return false;

      return hasParens.ParensRange.Contains(SolriNex.Caret.SourcePoint);
    }

    private void ShowParameterToolTips()
    {
      if (!CanExecuteParameterInfoCommand())
        return;

      SolriNex.Command.Execute("Edit.ParameterInfo");
    }
    /// <summary>
    /// Collects fields with a start or end inside the given range whose current text contains at
    /// least one line terminator. Returns null for a null document, an empty range or a missing
    /// collection.
    /// </summary>
    private TextField[] GetTerminatedFields(TextDocument document, SourceRange range)
    {
      if (document == null || range.IsEmpty)
        return null;

      TextFields fields = document.TextFields;

      if (fields == null)
        return null;

      ArrayList list = new ArrayList();
      for (int i = 0; i < fields.Count; i++)
      {
        TextField field = fields[i];

        if (!range.Contains(field.Range.Start) && !range.Contains(field.Range.End))
          continue;

        string text = document.GetText(field.Range);
        ArrayList terminators = SolriNex.StrUtil.GetLineTerminators(text);

        if (terminators == null || terminators.Count == 0)
          continue;

        list.Add(field);
      }

      return (TextField[])list.ToArray(typeof(TextField));
    }
    /// <summary>
    /// After an insertion or replacement outside an expansion, drops any field touched by the
    /// inserted range once the inserted text contains a line break.
    /// </summary>
    private void CheckLineBreaks(TextDocument document, TextChangeType changeType, SourceRange deletion, SourceRange insertion)
    {
      if (document == null || (changeType != TextChangeType.Insert && changeType != TextChangeType.Replacement))
        return;

      if (SolriNex.TextExpansions.IsExpanding)
        return;

      if (HasNoFields(document))
        return;

      string text = document.GetText(insertion);
      ArrayList terminators = SolriNex.StrUtil.GetLineTerminators(text);

      if (terminators == null || terminators.Count == 0)
        return;

      TextFields fields = document.TextFields;

      TextField[] affectedFields = GetTerminatedFields(document, insertion);

      if (affectedFields == null)
        return;

      for (int i = 0; i < affectedFields.Length; i++)
      {
        fields.Remove(affectedFields[i]);
      }
    }
    private void AcceptTextField(TextDocument document, TextField field)
    {
      AcceptTextField(document, field, true);
    }
    /// <summary>
    /// Raises TextFieldCommitted before removing the field. If another field follows, it is
    /// activated and parameter info may be shown; otherwise the last field is repainted, the target
    /// is activated and all-fields-committed is raised.
    /// </summary>
    private void AcceptTextField(TextDocument document, TextField field, bool showToolTip)
    {
      if (document == null || field == null)
        return;

      EventNexus.OnTextFieldCommitted(new TextFieldEventArgs(field));

      TextField nextField = RemoveField(field);
      if (nextField != null)
      {
        nextField.Activate();

        EventNexus.OnTextFieldActivated(new TextFieldEventArgs(nextField));

        if (showToolTip)
          ShowParameterToolTips();
      }
      else
      {
        TextField lastField = document.LastActiveField;
        if (lastField != null)
          lastField.Invalidate(ReorderSelectorSign.GradientBorder);
        ActivateTarget(document);

        EventNexus.OnAllTextFieldsCommitted(EventArgs.Empty);
      }
    }
    #endregion
    #region Event Handling Methods
    #region Action Events
    /// <summary>
    /// Acts only while a field is active in the active document and accepts LastActiveField.
    /// </summary>
    private void actFieldAccept_Execute(ExecuteEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;

      if (document == null)
        return;

      if (!document.FieldIsActive)
        return;

      TextField field = document.LastActiveField;
      AcceptTextField(document, field);
    }
    /// <summary>
    /// Discards every field without committing them one by one, then moves on to the target. It
    /// does nothing when the document has no fields.
    /// </summary>
    private void actFieldAcceptAll_Execute(ExecuteEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if (HasNoFields(document))
        return;

      ClearAllTextFields(document);
      ActivateTarget(document);

      EventNexus.OnAllTextFieldsCommitted(EventArgs.Empty);
    }
    /// <summary>
    /// Raises deactivation for the current LastActiveField, which may be null. The field after the
    /// caret is then activated, with wrapping to the first left to FindFieldAfter.
    /// </summary>
    private void actFieldNext_Execute(ExecuteEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;

      if (HasNoFields(document))
        return;

      TextField lastActiveField = document.LastActiveField;
      EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(lastActiveField));

      // With one field left and active there is nowhere to move, so only linked-identifier
      // navigation runs, and only if linked identifiers are active.
      if (document.TextFieldCount == 1 && lastActiveField != null)
      {
        if (SolriNex.LinkedIdentifiers.Active)
          SolriNex.Command.Execute("Select Next Linked Identifier");
        return;
      }

      TextField field = document.TextFields.FindFieldAfter(SolriNex.Caret.SourcePoint);
      if (field != null)
      {
        field.Activate();
        EventNexus.OnTextFieldActivated(new TextFieldEventArgs(field));
      }
    }
    /// <summary>
    /// Mirrors FieldNext, searching for the field before the caret and using the
    /// previous-linked-identifier command.
    /// </summary>
    private void actFieldPrevious_Execute(ExecuteEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;

      if (HasNoFields(document))
        return;

      TextField lastActiveField = document.LastActiveField;
      EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(lastActiveField));

      if (document.TextFieldCount == 1 && lastActiveField != null)
      {
        if (SolriNex.LinkedIdentifiers.Active)
          SolriNex.Command.Execute("Select Previous Linked Identifier");
        return;
      }

      TextField field = document.TextFields.FindFieldBefore(SolriNex.Caret.SourcePoint);

      if (field != null)
      {
        field.Activate();
        EventNexus.OnTextFieldActivated(new TextFieldEventArgs(field));
      }
    }
    /// <summary>
    /// Removes the active field without moving the caret. If no fields remain, the target marker is
    /// repainted and the regular target is dropped.
    /// </summary>
    private void actFieldBreak_Execute(ExecuteEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;

      if (document == null)
        return;

      if (!document.FieldIsActive)
        return;

      TextField field = document.LastActiveField;
      EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(field));

      RemoveField(field);
      document.LastActiveField.Invalidate(ReorderSelectorSign.GradientBorder);
      document.LastActiveField = null;

      // Now hides tips at once rather than after the timer.
      FieldActivationCheck(document, TextFieldEnginePlugIn.HideTipTime.Now);

      TextFields fields = document.TextFields;

      if (fields == null || fields.Count == 0)
      {
        InvalidateTarget(document, ReorderSelectorSign.GradientBorder);
        document.TextFieldTarget = null;
      }
    }
    private void actFieldBreakAllBefore_Execute(ExecuteEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;

      if (HasNoFields(document))
        return;

      int line = actFieldBreakAllBefore.Parameters.GetInt("Line");
      int offset = actFieldBreakAllBefore.Parameters.GetInt("Offset");

      if (line < 1 || offset < 1)
        return;

      SourcePoint point = new SourcePoint(line, offset);

      TextFields fields = document.TextFields;

      for (int i = fields.Count - 1; i >= 0; i--)
      {
        TextField field = fields[i];

        // Iterating backwards keeps indices valid while fields are removed, and a removed active
        // field is also cleared as LastActiveField.
        if (field.Start < point)
        {
          fields.Remove(field);

          if (field == document.LastActiveField)
            document.LastActiveField = null;
        }
      }
      // Only the regular target is dropped once no fields remain; the final target stays.
      if (fields.Count == 0)
        document.TextFieldTarget = null;
    }
    #endregion
    #region Context Events
    /// <summary>
    /// Reports whether the active document has an active field, and false when there is no
    /// document.
    /// </summary>
    private void ctxFieldActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;

      if (document != null)
        ea.Satisfied = document.FieldIsActive;
      else
        ea.Satisfied = false;
    }
    #endregion
    #region Plugin / ZenmeRix Events
    /// <summary>
    /// Clears the single-delete flag on every idle pass, then runs the activation check deferred by
    /// the last delete, if there was one.
    /// </summary>
    private void TextFieldEnginePlugIn_EditorIdle(EditorIdleEventArgs ea)
    {
      _DeletedOneSymbol = false;

      if (!_JustPerformedADeleteOperation)
        return;

      _JustPerformedADeleteOperation = false;

      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if (document == null || HasNoFields(document))
        return;

      FieldActivationCheck(document);
    }
    /// <summary>
    /// Records the old caret position for FieldActivationCheck and checks activation at the new
    /// position, unless a single-character delete is pending.
    /// </summary>
    private void TextFieldEnginePlugIn_CaretMoved(CaretMovedEventArgs ea)
    {
      if (ea == null)
        return;
      if (ea.NewPosition == null)
        return;

      SourcePoint caret = ea.NewPosition.SourcePoint;

      _CaretOldPosition = SourcePoint.Empty;
      if (ea.OldPosition != null)
        _CaretOldPosition = ea.OldPosition.SourcePoint;

      if (!_DeletedOneSymbol)
        FieldActivationCheck(ea.NewPosition.TextDocument, caret);
    }
    /// <summary>
    /// Paints every field behind the text. The target marker is added only when exactly one field
    /// is left and it is active.
    /// </summary>
    private void TextFieldEnginePlugIn_EditorPaintBackground(EditorPaintEventArgs ea)
    {
      TextDocument document = ea.TextDocument;

      if (HasNoFields(document))
        return;

      TextFields fields = document.TextFields;
      for (int i = 0; i < fields.Count; i++)
      {
        this.PaintField(ea, fields[i]);
      }

      if (fields.Count == 1 && document.LastActiveField != null)
        this.PaintTarget(ea);
    }
    /// <summary>
    /// Reloads colours only when the text-field options page is among the changed pages.
    /// </summary>
    private void TextFieldEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      if (ea.OptionsPages.Contains(typeof(OptTextFields)))
        LoadSettings();
    }
    /// <summary>
    /// Deletions made by a running expansion are ignored here, so template text changes do not
    /// remove fields.
    /// </summary>
    private void TextFieldEnginePlugIn_TextChanged(TextChangedEventArgs ea)
    {
      if (ea.ChangeType == TextChangeType.Delete || ea.ChangeType == TextChangeType.Replacement)
      {
        if (!SolriNex.TextExpansions.IsExpanding)
        {
          // Single-character test: a deletion from (5,3) to (5,4) has height 1 and width 1, so it
          // is true. A join from (4,10) to (5,1) has height 2, so it is false.
          _DeletedOneSymbol = ea.Deletion.LogicalRange.Height == 1 && ((ea.Deletion.LogicalRange.End.Offset - ea.Deletion.LogicalRange.Start.Offset) == 1);
          _JustPerformedADeleteOperation = true;
          DeleteFieldsInRange(ea.TextDocument, ea.Deletion);
        }
      }

      // Uses recent ranges because the edit may already have moved the field's current range away
      // from the caret.
      TextField field = GetFieldAtCaret(true);

      if (field == null)
        return;

      if (ea.ChangeType == TextChangeType.Insert)
      {
        // An insertion spanning more than one line removes the field under the caret. Otherwise
        // the field's area is repainted, its current range for inserts and its recent range for
        // other changes.
        if (ea.Insertion.LineCount > 1)
          RemoveField(field);
        else
          field.Invalidate(ReorderSelectorSign.GradientBorder);
      }
      else
        field.InvalidateRecentRange(ReorderSelectorSign.GradientBorder);

      EventNexus.OnTextFieldChanged(new TextFieldEventArgs(field));
    }
    /// <summary>
    /// Resetting LastActiveField forces FieldActivationCheck to treat the caret's field as newly
    /// entered, so borders and tips are redrawn for the activated view.
    /// </summary>
    private void TextFieldEnginePlugIn_TextViewActivated(TextViewEventArgs ea)
    {
      TextDocument document = ea.TextView.TextDocument;
      if (document == null)
        return;

      if (document.LastActiveField == null)
        return;

      ea.TextView.TextDocument.LastActiveField = null;

      FieldActivationCheck(ea.TextView.TextDocument);
    }
    /// <summary>
    /// The tip window always closes, but a shortcut hint that has focus stays open.
    /// </summary>
    private void TextFieldEnginePlugIn_TextViewDeactivated(TextViewEventArgs ea)
    {
      this.HideDescriptionWindow();

      if (!SolriNex.Initialized)
        return;
      if (SolriNex.Hints.ShortcutsHintIsFocused == false)
        HideShortcutsHint();
    }
    private void TextFieldEnginePlugIn_BeforeClosingSolution()
    {
      if (!SolriNex.Initialized)
        return;
      if (SolriNex.Hints.ShortcutsHintIsFocused == false)
        HideShortcutsHint();
    }
    /// <summary>
    /// Returns the field under the active view's caret, or null when there is no document, view or
    /// field.
    /// </summary>
    private TextField GetActiveField()
    {
      TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
      TextView textView = SolriNex.TextViews.Active;

      if (textDocument == null || textView == null || HasNoFields(textDocument))
        return null;

      return textDocument.TextFields.GetFieldAt(textView.Caret.SourcePoint);
    }
    /// <summary>
    /// While the completion list is open, a line break typed inside a field runs Edit.InsertTab
    /// instead and cancels the default, unless linked identifiers are active.
    /// </summary>
    private void TextFieldEnginePlugIn_CommandExecuting(CommandExecutingEventArgs ea)
    {
      switch (ea.CommandName)
      {
        case CMD_EditBreakLine:
          {
            if (SolriNex.Windows.IsIntellisenseActive)
            {
              TextField field = GetActiveField();
              if (field != null && !SolriNex.LinkedIdentifiers.Active)
              {
                SolriNex.Command.Execute(CMD_EditInsertTab);
                ea.CancelDefault = true;
              }
            }
            break;
          }
      }
    }
    /// <summary>
    /// Completion and tip windows change which positions overlap, so the tip window is placed
    /// again.
    /// </summary>
    private void TextFieldEnginePlugIn_IntellisenseActivated()
    {
      PositionHint();
    }
    private void TextFieldEnginePlugIn_IntellisenseDeactivated()
    {
      PositionHint();
    }
    private void EventNexus_TextBufferChanging(TextBufferChangingEventArgs ea)
    {
    }
    #endregion
    #region Timer
    /// <summary>
    /// The timer is disabled first, so each HideTipSoon gives exactly one delayed check.
    /// </summary>
    private void tmrHideShortcutsHint_Tick(object sender, EventArgs e)
    {
      this.tmrHideShortcutsHint.Enabled = false;

      if (SolriNex.Documents == null)
        return;

      TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
      if (textDocument == null)
        return;

      FieldActivationCheck(textDocument, TextFieldEnginePlugIn.HideTipTime.Now);
    }
    #endregion
    #endregion
    #region TextCommand Methods
    /// <summary>
    /// After a field expansion, endpoints become pushable so typing at a field's edge extends it,
    /// and parameter info is shown if the caret landed in a field.
    /// </summary>
    private void txtCmdField_AfterExpand(AfterTextExpansionEventArgs ea)
    {
      FixUpTextFields(ea.TextDocument);

      TextField field = GetFieldAtCaret();
      if (field == null)
        return;

      ShowParameterToolTips();
    }
    private void txtCmdField_BeforeExpand(BeforeTextExpansionEventArgs ea)
    {
      PrepareForFieldExpansion();
    }
    /// <summary>
    /// Creates a field from the command's Text, Description and ClearOnFirstActivation parameters
    /// at the expansion's insertion point.
    /// </summary>
    private void txtCmdField_Execute(ExecuteTextCommandEventArgs ea)
    {
      string description = txtCmdField.Parameters.GetString("Description");
      bool clearField = txtCmdField.Parameters.GetBool("ClearOnFirstActivation");
      string text = txtCmdField.Parameters.GetString("Text");

      this.AddNewTextField(ea.TextDocument, ea.InsertionPoint, text, clearField, description);
    }

    private void txtCmdFieldStart_BeforeExpand(BeforeTextExpansionEventArgs ea)
    {
      ClearStartPoint();
      PrepareForFieldExpansion();
    }

    /// <summary>
    /// Stores a copy of the insertion point together with the description and clear flag for the
    /// FieldEnd that follows.
    /// </summary>
    private void txtCmdFieldStart_Execute(ExecuteTextCommandEventArgs ea)
    {
      _StartDescription = txtCmdFieldStart.Parameters.GetString("Description");
      _ClearField = txtCmdFieldStart.Parameters.GetBool("ClearOnFirstActivation");

      _StartPoint = ea.InsertionPoint.Clone();
    }

    private void txtFieldEnd_Execute(ExecuteTextCommandEventArgs ea)
    {
      if (_StartPoint == null)
      {
        Log.SendError("The FieldEnd TextCommand must be preceeded by a FieldStart TextCommand.");
        return;
      }

      EditPoint endPoint = ea.InsertionPoint.Clone();

      // A FieldStart immediately followed by FieldEnd makes an empty field, so both points are
      // marked anchorable.
      if (_StartPoint.ToSourcePoint() == endPoint.ToSourcePoint())
      {
        _StartPoint.IsAnchorable = true;
        endPoint.IsAnchorable = true;
      }

      this.AddNewTextField(ea.TextDocument, _StartPoint, endPoint, _StartDescription, _ClearField);

      this.ClearStartPoint();
    }

    #region Event Handlers
    /// <summary>
    /// Runs any activation check still pending from a delete, then validates the clip region for
    /// every field's text.
    /// </summary>
    private void TextFieldEnginePlugIn_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea)
    {
      TextDocument document = ea.TextDocument;

      if (this.HasNoFields(document))
        return;

      if (_JustPerformedADeleteOperation)
      {
        _JustPerformedADeleteOperation = false;
        FieldActivationCheck(ea.TextDocument);
      }

      TextFields fields = document.TextFields;
      for (int i = 0; i < fields.Count; i++)
      {
        this.ValidateField(ea, fields[i]);
      }
    }

    /// <summary>
    /// On leaving the IDE all tips are hidden, and the check runs with Now so a field the caret has
    /// left is reported as deactivated.
    /// </summary>
    private void TextFieldEnginePlugIn_VisualStudioDeactivated()
    {
      this.HideAllTipsNow();
      FieldActivationCheck(SolriNex.Documents.ActiveTextDocument, TextFieldEnginePlugIn.HideTipTime.Now);
    }

    private void TextFieldEnginePlugIn_VisualStudioActivated()
    {
      FieldActivationCheck(SolriNex.Documents.ActiveTextDocument);
    }

    /// <summary>
    /// Scrolling would leave the tip at a stale position, so it is closed.
    /// </summary>
    private void TextFieldEnginePlugIn_EditorScrolled(EditorScrolledEventArgs ea)
    {
      HideDescriptionWindow();
    }

    #endregion Event Handlers
    #endregion
    #region Target Commands
    /// <summary>
    /// Start and end share one anchorable copy of the insertion point, giving a zero-width target.
    /// </summary>
    private TextFieldTarget GetNewTarget(ExecuteTextCommandEventArgs ea, string templateToExecute)
    {
      EditPoint point = ea.InsertionPoint.Clone();
      point.IsAnchorable = true;
      return new TextFieldTarget(point, point, templateToExecute);
    }

    /// <summary>
    /// The undo unit is pushed before the target is assigned, replacing any regular target already
    /// set.
    /// </summary>
    private void txtCmdTarget_Execute(ExecuteTextCommandEventArgs ea)
    {
      string templateToExecute = txtCmdTarget.Parameters.GetString("Template");
      TextFieldTarget target = GetNewTarget(ea, templateToExecute);
      SolriNex.UndoStack.Add(new TextFieldTargetCreateUnit(ea.TextDocument, target));
      ea.TextDocument.TextFieldTarget = target;
    }
    private void txtCmdFinalTarget_Execute(ExecuteTextCommandEventArgs ea)
    {
      string templateToExecute = txtCmdFinalTarget.Parameters.GetString("Template");
      TextFieldTarget target = GetNewTarget(ea, templateToExecute);
      SolriNex.UndoStack.Add(new FinalTextFieldTargetCreateUnit(ea.TextDocument, target));
      ea.TextDocument.FinalTextFieldTarget = target;
    }
    #endregion
    #region Context Commands
    /// <summary>
    /// Satisfied only with an active field and more than one field. Without a document, Satisfied
    /// is left unchanged.
    /// </summary>
    private void ctxCanActivateNextField_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      TextDocument document = SolriNex.Documents.ActiveTextDocument;
      if (document != null)
        ea.Satisfied = document.FieldIsActive && document.TextFieldCount > 1;
    }
    #endregion

    #region ActionCommands
    /// <summary>
    /// Moves the caret to the end of a non-empty field under the caret. Clearing EndIsPushable
    /// first means text typed there no longer extends the field.
    /// </summary>
    private void actFieldEscape_Execute(ExecuteEventArgs ea)
    {
      TextField field = GetFieldAtCaret();

      if (field == null)
        return;

      if (field.Range.IsPoint)
        return;

      EventNexus.OnTextFieldDeactivated(new TextFieldEventArgs(field));
      field.EndIsPushable = false;
      SolriNex.Caret.MoveTo(field.End);
      FieldActivationCheck(SolriNex.Documents.ActiveTextDocument);
    }
    #endregion
    #region Helper Methods
    /// <summary>
    /// Places an open tip window again for the field under the caret and restarts the window's
    /// timer. Nothing happens without a window, view or field.
    /// </summary>
    private void PositionHint()
    {
      if (_FieldDescriptionWindow == null)
        return;

      TextView textView = SolriNex.TextViews.Active;
      if (textView == null)
        return;

      TextField field = GetFieldAtCaret();
      if (field == null)
        return;

      Point location = this.GetBestTipLocation(textView, field, _FieldDescriptionWindow.Size);
      _FieldDescriptionWindow.ResetTimer();
      _FieldDescriptionWindow.PositionInTextView(textView, location);
    }
    private void TextFieldEnginePlugIn_TipWindowActivated()
    {
      PositionHint();
    }
    private void TextFieldEnginePlugIn_TipWindowDeactivated()
    {
      PositionHint();
    }
    #endregion
    #region Reusable Code
    private void txtCmdClearFields_Execute(ExecuteTextCommandEventArgs ea)
    {
      ClearAllTextFields(ea.TextDocument);
    }

    /// <summary>
    /// Shorter overloads default to empty text, empty description and no clearing. A null insertion
    /// point resolves to the caret in the longer overload.
    /// </summary>
    private TextField AddNewTextField(TextDocument textDocument)
    {
      return AddNewTextField(textDocument, String.Empty);
    }

    private TextField AddNewTextField(TextDocument textDocument, string text)
    {
      return AddNewTextField(textDocument, text, String.Empty);
    }

    private TextField AddNewTextField(TextDocument textDocument, string text, string description)
    {
      return AddNewTextField(textDocument, null, text, false, description);
    }

    /// <summary>
    /// The start is read before inserting and the end from the insertion point afterwards, so the
    /// field covers the inserted text. With no text the field is empty and both ends are
    /// anchorable.
    /// </summary>
    private TextField AddNewTextField(TextDocument textDocument, EditPoint insertionPoint, string text, bool clearField, string description)
    {
      if (insertionPoint == null)
        insertionPoint = SolriNex.EditPoints.New(textDocument, SolriNex.Caret.SourcePoint);
      SourcePoint startPoint = insertionPoint.ToSourcePoint();

      if (!SolriNex.StrUtil.IsNullOrEmpty(text))
        insertionPoint.Insert(text);

      EditPoint start = SolriNex.EditPoints.New(textDocument, startPoint, "FieldStart");
      EditPoint end = SolriNex.EditPoints.New(textDocument, insertionPoint.ToSourcePoint(), "FieldEnd");

      if (SolriNex.StrUtil.IsNullOrEmpty(text))
      {
        start.IsAnchorable = true;
        end.IsAnchorable = true;
      }

      return AddNewTextField(textDocument, start, end, description, clearField);
    }

    private TextField AddNewTextField(TextDocument document, EditPoint start, EditPoint end, string description)
    {
      return AddNewTextField(document, start, end, description, false);
    }

    /// <summary>
    /// "$PAREN$" and "$BRACKET$" are markers that set the field type and leave the description
    /// empty. Any other string becomes the description with type Empty.
    /// </summary>
    private TextField AddNewTextField(TextDocument document, EditPoint start, EditPoint end, string description, bool clearField)
    {
      if (document == null)
        return null;

      string descriptionToUse = String.Empty;
      TextFieldType fieldType = TextFieldType.Empty;

      switch (description)
      {
        case "$PAREN$":
          fieldType = TextFieldType.Paren;
          break;
        case "$BRACKET$":
          fieldType = TextFieldType.Bracket;
          break;
        default:
          descriptionToUse = description;
          break;
      }

      TextField field = new TextField(start, end, descriptionToUse, fieldType, clearField);

      // The undo unit is recorded before the field is added to the collection.
      SolriNex.UndoStack.Add(new TextFieldCreateUnit(document, field));

      document.TextFields.Add(field);
      return field;
    }

    /// <summary>
    /// Makes field endpoints and both targets pushable once an expansion has finished, or after a
    /// redo.
    /// </summary>
    private void FixUpTextFields(TextDocument document)
    {
      if (document == null)
        return;

      document.TextFields.MakeEndPointsPushable();

      if (document.TextFieldTarget != null)
        document.TextFieldTarget.MakePushable();

      if (document.FinalTextFieldTarget != null)
        document.FinalTextFieldTarget.MakePushable();
    }

    /// <summary>
    /// Static state shared by every instance, set through ChangeUndoState and read by the undo and
    /// redo handlers.
    /// </summary>
    private static UndoState g_UndoState;

    #region ChangeUndoState(UndoState)
    /// <summary>
    /// Swaps in the new state and returns the previous one so a caller can restore it.
    /// </summary>
    internal static UndoState ChangeUndoState(UndoState newUndoState)
    {
      UndoState oldState = g_UndoState;
      g_UndoState = newUndoState;
      return oldState;
    }
    #endregion

    #region TextFieldEnginePlugIn_RedoExecuted/2003.05.31
    /// <summary>
    /// Acts only when the state says a redo is in progress, then resets the state to None.
    /// </summary>
    private void TextFieldEnginePlugIn_RedoExecuted(RedoExecutedEventArgs ea)
    {
      if (g_UndoState != UndoState.Redoing)
        return;

      FixUpTextFields(SolriNex.Documents.ActiveTextDocument);

      ChangeUndoState(UndoState.None);
    }
    #endregion

    #region TextFieldEnginePlugIn_UndoExecuted/2003.05.31
    /// <summary>
    /// Acts only when an undo is in progress: all tips are hidden and the state is reset to None.
    /// </summary>
    private void TextFieldEnginePlugIn_UndoExecuted(UndoExecutedEventArgs ea)
    {
      if (g_UndoState != UndoState.Undoing)
        return;

      HideAllTipsNow();

      ChangeUndoState(UndoState.None);
    }
    #endregion
    /// <summary>
    /// Every completed expansion, not only field commands, triggers an activation check in the
    /// active document.
    /// </summary>
    private void EventNexus_AfterTextExpansion(AfterTextExpansionEventArgs ea)
    {
      FieldActivationCheck(SolriNex.Documents.ActiveTextDocument);
    }

    private void txtCmdFinalTarget_BeforeExpand(BeforeTextExpansionEventArgs ea)
    {
      // Clear any current defined Final target
      ea.TextDocument.FinalTextFieldTarget = null;
    }

    /// <summary>
    /// Removing before storing means a repeated command replaces the stored position instead of
    /// adding another.
    /// </summary>
    private void txtFinalTargetStart_Execute(ExecuteTextCommandEventArgs ea)
    {
      ea.RemovePosition(STR_FinalTargetStart);
      ea.StorePosition(STR_FinalTargetStart);
    }

    private void txtFinalTargetEnd_Execute(ExecuteTextCommandEventArgs ea)
    {
      ea.RemovePosition(STR_FinalTargetEnd);
      ea.StorePosition(STR_FinalTargetEnd);
    }

    /// <summary>
    /// The final target is built from the stored start and end positions only when both exist. It
    /// is recorded for undo and replaces the document's final target.
    /// </summary>
    private void txtFinalTargetEnd_AfterExpand(AfterTextExpansionEventArgs ea)
    {
      EditPoint start = ea.GetPosition(STR_FinalTargetStart);
      if (start == null)
        return;

      EditPoint end = ea.GetPosition(STR_FinalTargetEnd);
      if (end == null)
        return;

      TextFieldTarget target = new TextFieldTarget(start, end);
      SolriNex.UndoStack.Add(new FinalTextFieldTargetCreateUnit(ea.TextDocument, target));
      ea.TextDocument.FinalTextFieldTarget = target;
    }

    private void txtFinalTargetEnd_BeforeExpand(BeforeTextExpansionEventArgs ea)
    {
      // Clear any current defined Final target
      ea.TextDocument.FinalTextFieldTarget = null;
    }

    /// <summary>
    /// Refreshes the start of a final target set during the expansion; it does nothing when none
    /// was set.
    /// </summary>
    private void txtCmdFinalTarget_AfterExpand(AfterTextExpansionEventArgs ea)
    {
      TextFieldTarget target = ea.TextDocument.FinalTextFieldTarget;

      if (target == null)
        return;

      target.RefreshStartPosition();
    }
    #endregion
  }
}
