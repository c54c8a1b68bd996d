/*
 * Runs a "Create Overload" refactoring that copies the active method into a new overload with
 * fewer parameters. The provider's availability check accepts a selection covering the declaration
 * or the name, or a caret touching the visibility, type or name. Applying captures the method,
 * document and caret, then starts a target picker, and picking a target calls StartRefactoring.
 * For a method with at most one parameter the overload is written at once; otherwise a parameter
 * selector previews the expansion, regenerating it under an inner undo marker on each toggle, and
 * commit rolls back to the initial marker and writes the final text in one compound action.
 * Cancel, closing the document or a failure rolls back and restores caret and word wrap, and the
 * per-session fields shared by all the event handlers are reset by ClearVariables and
 * ClearReferences.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.Refactor.Core.UI;

namespace Refactor_CreateOverload
{
    public partial class CreateOverloadRefactoringPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Method characteristics that disqualify a method; GetMethodAvailability rejects any
        /// method for which HasCharacteristics reports them.
        /// </summary>
        const MethodCharacteristics redefiningCharacteristics = (MethodCharacteristics)3184;

        /// <summary>
        /// Session object built over the generated overload; it is non-null only from
        /// StartRefactoring until ClearReferences, and the selector and paint handlers read it.
        /// </summary>
        CreateOverloadRefactoring _Refactoring;
        /// <summary>
        /// Method and document captured when the refactoring is applied; ClearVariables and
        /// ClearReferences reset both to null.
        /// </summary>
        Method _ActiveMethod;
        TextDocument _ActiveDocument;
        /// <summary>
        /// Language captured at apply time, so MethodDescription and GenerateElement use the same
        /// language for the whole session.
        /// </summary>
        string _LanguageID;
        /// <summary>
        /// Undo marker placed after the expansion exists; each parameter toggle rolls back to it
        /// and inserts a new one, so only the latest toggle's edits are undone.
        /// </summary>
        int _SavedUndoPos;
        /// <summary>
        /// Undo marker placed before any edit; cancel and commit roll back to it, but only while
        /// _InitialUndoPosWasSaved is true.
        /// </summary>
        int _SavedInitialUndoPos;
        /// <summary>
        /// Word wrap state before the session, compared against the current setting by
        /// RestoreWordWrapping.
        /// </summary>
        bool _SavedWordWrapping;
        bool _InitialUndoPosWasSaved;
        #region SavedVars
        /// <summary>
        /// Caret position at apply time, restored on cancel and on commit.
        /// </summary>
        SourcePoint _SavedCaretPos;
        /// <summary>
        /// Where the overload expansion is written; while it is empty
        /// CreateInitialOverloadExpansion returns null.
        /// </summary>
        SourcePoint _InsertionPos;
        /// <summary>
        /// Start of the original method, used after edits to find it again for AddPrototype.
        /// </summary>
        SourcePoint _InitialMethodStart;
        /// <summary>
        /// When both this point and _OverloadsKeyword are set, commit inserts the keyword text at
        /// this point.
        /// </summary>
        SourcePoint _MethodOverloadPos;
        string _OverloadsKeyword;
        #endregion

        DevExpress.Refactor.Core.RefactoringProvider rpCreateOverload;
        DevExpress.SolriNex.PlugInCore.ReorderSelector ParamSelector;
        System.ComponentModel.IContainer components;
        DevExpress.SolriNex.PlugInCore.TargetPicker methodSelector;
        /// <summary>
        /// Its Tick closes the shortcuts hint; InitializeComponent sets the interval to 5000 ms.
        /// </summary>
        System.Windows.Forms.Timer SelectorHintTimer2;
        DevExpress.SolriNex.Core.ShortcutsHint keyHntCreateOverloadFindTarget;
        DevExpress.SolriNex.Core.BigFeedback fdbkCreateOverloadCancelled;
        DevExpress.SolriNex.Core.ShortcutsHint keyHntCreateOverload;

        /// <summary>
        /// InitializeComponent must run first because it creates every component used below; the
        /// designer sets both selectors non-modal, and these lines switch them to modal.
        /// </summary>
        public CreateOverloadRefactoringPlugIn()
        {
            InitializeComponent();

            methodSelector.Options.UseFullBlock = true;
            methodSelector.IsModalMode = true;
            ParamSelector.IsModalMode = true;

            // Replaces the designer's placeholder captions with the UI resource strings.
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Each first argument must equal the ActionName of a ShortcutsHintRow added in
        /// InitializeComponent so the resource text replaces that row's behavior text.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpCreateOverload.Description = DevExpress.Refactor.Core.UI.CreateOverload.Description;
            rpCreateOverload.DisplayName = DevExpress.Refactor.Core.UI.CreateOverload.Name;

            //keyHnt for method selector
            keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.CreateOverload.CreateNewOverloadAtTarget);
            keyHntCreateOverloadFindTarget.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelChanges);
            keyHntCreateOverloadFindTarget.Title = DevExpress.Refactor.Core.UI.CreateOverload.TargetingTitle;

            //keyHnt for parameters selector
            keyHntCreateOverload.ChangeBehaviorDescription("Refactor Target Check", DevExpress.Refactor.Core.UI.CreateOverload.ToggleSelectedParameter);
            keyHntCreateOverload.ChangeBehaviorDescription("Refactor Focus Next", SharedText.SelectNextParameter);
            keyHntCreateOverload.ChangeBehaviorDescription("Refactor Focus Previous", SharedText.SelectPreviousParameter);
            keyHntCreateOverload.ChangeBehaviorDescription("Refactor Accept", SharedText.CommitChanges);
            keyHntCreateOverload.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelChanges);
            // Column captions of the parameter hint come from the shared shortcut-hint resources.
            keyHntCreateOverload.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntCreateOverload.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntCreateOverload.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntCreateOverload.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
            keyHntCreateOverload.Title = rpCreateOverload.ProviderName;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow9 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            this.rpCreateOverload = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.ParamSelector = new DevExpress.SolriNex.PlugInCore.ReorderSelector(this.components);
            this.methodSelector = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
            this.keyHntCreateOverloadFindTarget = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
            this.SelectorHintTimer2 = new System.Windows.Forms.Timer(this.components);
            this.fdbkCreateOverloadCancelled = new DevExpress.SolriNex.Core.BigFeedback(this.components);
            this.keyHntCreateOverload = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateOverload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ParamSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.methodSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateOverload
            // 
            this.rpCreateOverload.ActionHintText = "";
            this.rpCreateOverload.AutoActivate = true;
            this.rpCreateOverload.AutoUndo = false;
            this.rpCreateOverload.Description = "$Creates an overloaded method similar to this one, with fewer parameters.";
            this.rpCreateOverload.ProviderName = "Create Overload";
            this.rpCreateOverload.Register = true;
            this.rpCreateOverload.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateOverload_CheckAvailability);
            this.rpCreateOverload.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateOverload_LanguageSupported);
            this.rpCreateOverload.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateOverload_Execute);
            this.rpCreateOverload.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpCreateOverload_Cancel);
            // 
            // ParamSelector
            // 
            this.ParamSelector.IsModalMode = false;
            this.ParamSelector.SelectorArrowType = DevExpress.SolriNex.PlugInCore.SelectorArrowType.RoundArrows;
            this.ParamSelector.SelectorPosition = DevExpress.SolriNex.PlugInCore.SelectorPosition.Down;
            this.ParamSelector.ShowArrows = false;
            this.ParamSelector.Canceled += new EventHandler(this.ParamSelector_Canceled);
            this.ParamSelector.Commited += new EventHandler(this.ParamSelector_Commited);
            this.ParamSelector.Checked += new EventHandler(this.ParamSelector_Checked);
            this.ParamSelector.SelectorChanged += new DevExpress.SolriNex.PlugInCore.SelectorMovedEventHandler(this.ParamSelector_SelectorChanged);
            // 
            // methodSelector
            // 
            this.methodSelector.BigHint = null;
            this.methodSelector.IsModalMode = false;
            this.methodSelector.ShortcutsHint = this.keyHntCreateOverloadFindTarget;
            this.methodSelector.ShowHint = true;
            this.methodSelector.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.methodSelector_TargetSelected);
            this.methodSelector.Canceled += new EventHandler(this.methodSelector_Canceled);
            // 
            // keyHntCreateOverloadFindTarget
            // 
            this.keyHntCreateOverloadFindTarget.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Slow;
            this.keyHntCreateOverloadFindTarget.Behavior = "Behavior";
            this.keyHntCreateOverloadFindTarget.FeatureDetail = null;
            this.keyHntCreateOverloadFindTarget.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Up";
            shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.EvenRow;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.OddRow;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "$<b>Create a new overload</b> at the target location.";
            shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Enter;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.EvenRow;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$Cancel";
            shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Esc;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.PreLastRow;
            this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntCreateOverloadFindTarget.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntCreateOverloadFindTarget.Title = "$Create Overload -- Targeting";
            this.keyHntCreateOverloadFindTarget.UserGuidePage = "";
            // 
            // SelectorHintTimer2
            // 
            this.SelectorHintTimer2.Interval = 5000;
            this.SelectorHintTimer2.Tick += new System.EventHandler(this.SelectorHintTimer_Tick);
            // 
            // fdbkCreateOverloadCancelled
            // 
            this.fdbkCreateOverloadCancelled.Text = "$Create Overload\nCancelled";
            // 
            // keyHntCreateOverload
            // 
            this.keyHntCreateOverload.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Slow;
            this.keyHntCreateOverload.Behavior = "Behavior";
            this.keyHntCreateOverload.FeatureDetail = null;
            this.keyHntCreateOverload.Key = "Key";
            shortcutsHintRow5.ActionName = "Refactor Target Check";
            shortcutsHintRow5.Behavior = "$<b>Include/exclude</b> the selected parameter.";
            shortcutsHintRow5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = DevExpress.SolriNex.Core.RowStyle.OddRow;
            shortcutsHintRow6.ActionName = "Refactor Focus Next";
            shortcutsHintRow6.Behavior = "$Select the <b>next</b> parameter.";
            shortcutsHintRow6.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = DevExpress.SolriNex.Core.RowStyle.EvenRow;
            shortcutsHintRow7.ActionName = "Refactor Focus Previous";
            shortcutsHintRow7.Behavior = "$Select the <b>previous</b> parameter.";
            shortcutsHintRow7.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow7.RowName = "";
            shortcutsHintRow7.RowStyle = DevExpress.SolriNex.Core.RowStyle.OddRow;
            shortcutsHintRow8.ActionName = "Refactor Accept";
            shortcutsHintRow8.Behavior = "$<b>Commit</b> changes.";
            shortcutsHintRow8.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Enter;
            shortcutsHintRow8.RowName = "";
            shortcutsHintRow8.RowStyle = DevExpress.SolriNex.Core.RowStyle.EvenRow;
            shortcutsHintRow9.ActionName = "Refactor Cancel";
            shortcutsHintRow9.Behavior = "$<b>Cancel</b> changes.";
            shortcutsHintRow9.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Esc;
            shortcutsHintRow9.RowName = "";
            shortcutsHintRow9.RowStyle = DevExpress.SolriNex.Core.RowStyle.PreLastRow;
            this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow7);
            this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow8);
            this.keyHntCreateOverload.Shortcuts.Add(shortcutsHintRow9);
            this.keyHntCreateOverload.Title = "$Create Overload";
            this.keyHntCreateOverload.UserGuidePage = "";
            // 
            // CreateOverloadRefactoringPlugIn
            // 
            this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.CREvents_DocumentClosing);
            this.EditorPaintBackground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.CREvents_EditorPaintBackground);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateOverload)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ParamSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.methodSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region supporting methods
        /// <summary>
        /// Returns false, and leaves the apply handler doing nothing, when there is no active
        /// method or text document.
        /// </summary>
        bool InitializeVariables()
        {
            _ActiveMethod = SolriNex.Source.ActiveMethod;
            _ActiveDocument = SolriNex.Documents.ActiveTextDocument;

            if (_ActiveMethod == null || _ActiveDocument == null)
            {
                return false;
            }

            _InitialMethodStart = _ActiveMethod.Range.Start;
            return true;
        }
        /// <summary>
        /// Resets the per-session positions and the keyword; clearing _InitialUndoPosWasSaved makes
        /// ReturnToInitialUndoPoint a no-op until a new initial marker is inserted.
        /// </summary>
        void ClearVariables()
        {
            _SavedCaretPos = SourcePoint.Empty;
            _InsertionPos = SourcePoint.Empty;
            _MethodOverloadPos = SourcePoint.Empty;
            _OverloadsKeyword = string.Empty;
            _InitialUndoPosWasSaved = false;
            _ActiveMethod = null;
            _ActiveDocument = null;
            _InitialMethodStart = SourcePoint.Empty;
        }
        /// <summary>
        /// Returns the active element if it is an HTML script block, otherwise the nearest
        /// enclosing script block, or null when the caret is outside any script.
        /// </summary>
        HtmlScriptDefinition GetActiveScript()
        {
            LanguageElement activeElement = SolriNex.Source.Active;

            if (activeElement == null)
                return null;

            if (activeElement is HtmlScriptDefinition)
                return (HtmlScriptDefinition)activeElement;
            else
                return activeElement.GetParent(LanguageElementType.HtmlScript) as HtmlScriptDefinition;
        }
        /// <summary>
        /// When the caret is inside an HTML script block, formats the block's inner range before
        /// the source is reparsed; otherwise does nothing.
        /// </summary>
        void PrepareActiveSript()
        {
            HtmlScriptDefinition script = GetActiveScript();

            if (script == null)
                return;

            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            doc.Format(script.InnerRange);
        }
        /// <summary>
        /// True when no parameter choice is needed and the overload can be written at once.
        /// Example: Foo(int a) has one parameter and gives true; Foo(int a, int b) gives false and
        /// the parameter selector runs. A constructor also gives true when at most one of its
        /// parameters has a non-void type.
        /// </summary>
        bool GetOnlyCreateFlag(Method method)
        {
            if (method == null)
            {
                return false;
            }

            if (method.MethodType == MethodTypeEnum.Constructor)
            {
                if (GetNotVoidParamsCount(method) <= 1)
                {
                    return true;
                }
            }

            if (method.ParameterCount <= 1)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Scrolls the active view so the given method's whole range is shown.
        /// </summary>
        void MakeMethodVisible(Method method)
        {
            if (method == null)
            {
                return;
            }
            SolriNex.TextViews.Active.ShowText(method.Range);
        }
        /// <summary>
        /// Scrolls the session's text view so the active parameter range is visible, when one is
        /// set.
        /// </summary>
        void CorrectVisibility(SourceRange methodRange)
        {
            if (_Refactoring == null)
            {
                return;
            }

            if (_Refactoring.ActiveParameterRange != SourceRange.Empty)
                _Refactoring.ActiveTextView.EnsureSpanIsVisible(_Refactoring.ActiveParameterRange);
        }
        void SetParamSelectorColor()
        {
        }
        SourceRange GetDeclarationRange(Method method)
        {
            if (method == null)
            {
                return SourceRange.Empty;
            }

            SourceRange declarationRange = SourceRange.Empty;

            switch (SolriNex.Language.Active)
            {
                case "Basic":
                    {
                        SourcePoint methodStart = method.Range.Start;
                        int line = methodStart.Line;
                        int length = SolriNex.TextViews.Active.LengthOfLine(line);
                        SourcePoint methodEnd = new SourcePoint(line, length + 1);
                        declarationRange = new SourceRange(method.Range.Start, methodEnd);
                        break;
                    }

                case "CSharp":
                    {
                        declarationRange = new SourceRange(method.Range.Start, method.ParamCloseRange.End);
                        break;
                    }
            }
            return declarationRange;
        }
        /// <summary>
        /// Collects only the non-empty visibility, type and name ranges, in that order.
        /// </summary>
        ArrayList GetAvailabilityRanges(Method method)
        {
            ArrayList result = new ArrayList();

            if (method == null)
                return result;

            if (method.VisibilityRange != SourceRange.Empty)
                result.Add(method.VisibilityRange);

            if (method.TypeRange != SourceRange.Empty)
                result.Add(method.TypeRange);

            if (method.NameRange != SourceRange.Empty)
                result.Add(method.NameRange);

            return result;
        }
        /// <summary>
        /// Returns false for a non-empty selection, or when both characters beside the caret are
        /// whitespace (&amp;&amp; binds tighter than ||); otherwise true if the caret lies in any
        /// given range.
        /// </summary>
        bool CaretInAvailabilityRanges(TextView view, ArrayList ranges)
        {
            if (view == null || ranges == null || ranges.Count == 0)
                return false;

            char chr1, chr2;
            SolriNex.Caret.GetSurroundingCharacters(out chr1, out chr2);
            SourceRange sessionRange = view.Selection.LogicalRange;

            if (sessionRange.Start != sessionRange.End || char.IsWhiteSpace(chr1) && char.IsWhiteSpace(chr2))
                return false;

            SourcePoint point = view.Caret.SourcePoint;

            for (int i = 0; i < ranges.Count; i++)
                if (((SourceRange)ranges[i]).Contains(point))
                    return true;

            return false;
        }

        /// <summary>
        /// Captures the caret from the document's last active view, not from the current view.
        /// </summary>
        void SaveCaretPos()
        {
            if (SolriNex.Caret == null || _ActiveDocument == null)
            {
                return;
            }
            _SavedCaretPos = _ActiveDocument.LastActiveView.Caret.SourcePoint;
        }
        void RestoreCaretPos()
        {
            if (_SavedCaretPos.IsEmpty || _ActiveDocument == null)
            {
                return;
            }

            _ActiveDocument.LastActiveView.Caret.MoveTo(_SavedCaretPos);
        }
        /// <summary>
        /// Asks the refactoring service for the insertion point; when it returns null,
        /// _InsertionPos keeps its previous value.
        /// </summary>
        void SaveInsertionPos()
        {
            EnvDTE.EditPoint insertionStartPoint = SolriNex.Refactoring.GetInsertionPoint();

            if (insertionStartPoint == null)
            {
                return;
            }

            _InsertionPos = new SourcePoint(insertionStartPoint);
        }
        /// <summary>
        /// Moves the caret to the insertion point; it is called after commit so the caret lands at
        /// the new overload.
        /// </summary>
        void RestoreInsertionPos()
        {
            if (_InsertionPos.IsEmpty || _ActiveDocument == null)
            {
                return;
            }

            _ActiveDocument.LastActiveView.Caret.MoveTo(_InsertionPos);
        }
        /// <summary>
        /// ToggleWordWrap flips the setting, so the command runs only when wrapping is currently
        /// on.
        /// </summary>
        void ForbidWordWrapping()
        {
            if (SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap)
                SolriNex.Command.Execute("Edit.ToggleWordWrap");
        }
        void SaveWordWrapping()
        {
            _SavedWordWrapping = SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap;
        }
        /// <summary>
        /// Toggles only when the current setting differs from the saved one, so a second call
        /// changes nothing.
        /// </summary>
        void RestoreWordWrapping()
        {
            if (SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap != _SavedWordWrapping)
                SolriNex.Command.Execute("Edit.ToggleWordWrap");
        }
        /// <summary>
        /// One line below the start of the active parameter, at the same offset. Example: a
        /// parameter at (12, 20) gives (13, 20).
        /// </summary>
        SourcePoint GetHintSourcePoint()
        {
            if (_Refactoring == null)
            {
                return SourcePoint.Empty;
            }

            SourcePoint activeParameterStart = _Refactoring.ActiveParameterRange.Start;
            int visibleLine = activeParameterStart.Line + 1;
            int point = _Refactoring.ActiveParameterRange.Start.Offset;
            return new SourcePoint(visibleLine, point);
        }
        /// <summary>
        /// Maps the point to client coordinates, converts them to screen coordinates using the
        /// view's window handle, then shifts 10 pixels down; returns Point.Empty when there is no
        /// session or the point cannot be mapped.
        /// </summary>
        Point GetHintPoint()
        {
            if (_Refactoring == null)
            {
                return Point.Empty;
            }

            SourcePoint sourcePoint = GetHintSourcePoint();
            TextView textView = _Refactoring.ActiveTextView;
            Point result;

            if (textView.GetPoint(sourcePoint, out result))
            {
                result = NativeMethods.ClientToScreen(textView.Handle, result);
                result.Offset(0, +10);
                return result;
            }

            return Point.Empty;
        }
        void ActivateParamSelectorMessage()
        {
            if (_Refactoring == null)
            {
                return;
            }
            keyHntCreateOverload.Show();
        }
        void CloseParamSelectorMessage()
        {
            SolriNex.Hints.HideShortcutsHint();
        }
        void CorrectParamSelectorMessageLocation()
        {
        }
        void ActivateRefProvider()
        {
            rpCreateOverload.Activate();
        }
        void DeactivateRefProvider()
        {
            rpCreateOverload.Deactivate();
        }
        /// <summary>
        /// The flag records that this session has a marker, so ReturnToInitialUndoPoint never rolls
        /// back to a marker from an earlier session.
        /// </summary>
        void PasteInitialUndoPoint()
        {
            _SavedInitialUndoPos = SolriNex.UndoStack.InsertMarker("Create Overload Start");
            _InitialUndoPosWasSaved = true;
        }
        /// <summary>
        /// Rolls back only while the document is alive and a marker exists. Failures are logged
        /// rather than thrown, and the flag is cleared in every case, so a second call does
        /// nothing.
        /// </summary>
        void ReturnToInitialUndoPoint()
        {
            try
            {
                if (ActiveDocumentIsValid() && _InitialUndoPosWasSaved)
                {
                    SolriNex.UndoStack.RollbackToMarker(_SavedInitialUndoPos);
                }
            }
            catch
            {
                Log.SendError("CreateOverload : can not return to the undo pos");
            }
            finally
            {
                _InitialUndoPosWasSaved = false;
            }
        }
        /// <summary>
        /// Placed once the expansion has been created, so later rollbacks keep the expansion and
        /// undo only what toggles changed.
        /// </summary>
        void PasteUndoPoint()
        {
            _SavedUndoPos = SolriNex.UndoStack.InsertMarker("Create Overload");
        }
        /// <summary>
        /// Errors from the undo stack are logged and swallowed.
        /// </summary>
        void ReturnToUndoPoint()
        {
            try
            {
                SolriNex.UndoStack.RollbackToMarker(_SavedUndoPos);
            }
            catch
            {
                Log.SendError("CreateOverload : can not return to the undo pos");
            }
        }
        bool ActiveDocumentIsValid()
        {
            return _ActiveDocument != null && !_ActiveDocument.IsDisposing && !_ActiveDocument.IsDisposed;
        }
        /// <summary>
        /// Counts parameters whose type text is not "void", lowercasing it first in
        /// case-insensitive languages so "Void" also matches. Parameters that are not Param or have
        /// a null type are not counted. Example: f(void) gives 0 and f(int a, string b) gives 2.
        /// </summary>
        int GetNotVoidParamsCount(Method method)
        {
            if (method == null)
            {
                return 0;
            }

            int result = 0;
            const string VOID = "void";
            bool caseSensitive = SolriNex.Language.IsCaseSensitive;

            for (int pc = method.ParameterCount, i = 0; i < pc; i++)
            {
                Param param = (method.Parameters[i] as Param);

                if (param != null)
                {
                    string paramType = param.ParamType;
                    if (paramType != null)
                    {
                        if (!caseSensitive)
                            paramType = paramType.ToLower();

                        if (paramType != VOID)
                            result++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True when any parameter name, with spaces removed, is the "..." ellipsis, so ". . ."
        /// matches too.
        /// </summary>
        bool ContainsEmptyParams(Method method)
        {
            if (method == null)
                return false;

            const string EMPTY_PARAMS = "...";

            for (int pc = method.ParameterCount, i = 0; i < pc; i++)
            {
                Param param = (method.Parameters[i] as Param);
                if (param != null)
                {
                    string paramName = param.Name;
                    if (paramName != null)
                    {
                        paramName = paramName.Replace(" ", string.Empty);
                        if (paramName == EMPTY_PARAMS)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A parameter counts as optional when its default value text is non-empty.
        /// </summary>
        bool IsOptional(Param param)
        {
            return param != null && SolriNex.StrUtil.IsNullOrEmpty(param.DefaultValue) == false;
        }

        /// <summary>
        /// The loop returns true when no parameter exists, so a parameterless method is also
        /// rejected by GetMethodAvailability.
        /// </summary>
        bool ContainsOnlyOptionalParameters(Method method)
        {
            if (method == null)
                return false;

            for (int i = 0; i < method.ParameterCount; i++)
                if (IsOptional(method.Parameters[i] as Param) == false)
                    return false;

            return true;
        }

        /// <summary>
        /// True only for an extension method with exactly one parameter.
        /// </summary>
        bool ContainsSingleExtensionParameter(Method method)
        {
            if (method == null || method.ParameterCount != 1)
                return false;
                
            return method.IsExtensionMethod();
        }

        /// <summary>
        /// Scans the siblings under the same parent for another method with the same name, compared
        /// case-insensitively when the language is, that has no non-void parameters. Returns the
        /// first one found, or null.
        /// </summary>
        Method FindEmptyMethod(Method method)
        {
            if (method == null || method.Parent == null)
            {
                return null;
            }

            LanguageElement parent = method.Parent;
            for (int nc = parent.NodeCount, i = 0; i < nc; i++)
            {
                Method newMethod = parent.Nodes[i] as Method;
                if (newMethod != null && newMethod != method)
                {
                    bool namesAreEquals = string.Compare(newMethod.Name, method.Name, !SolriNex.Language.IsCaseSensitive) == 0;
                    if (namesAreEquals)
                    {
                        int notVoidParametersCount = GetNotVoidParamsCount(newMethod);
                        if (notVoidParametersCount == 0)
                        {
                            return newMethod;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Each check rejects a case in turn. Example: Foo(int x) is rejected when a parameterless
        /// Foo() already exists in the same parent, and is available otherwise; Foo() itself is
        /// rejected because it has no non-void parameters.
        /// </summary>
        bool GetMethodAvailability(Method method)
        {
            if (method == null || method.HasCharacteristics(redefiningCharacteristics))
            {
                return false;
            }
            // Only functions, procedures and constructors pass this check.
            if (method.MethodType != MethodTypeEnum.Function &&
                method.MethodType != MethodTypeEnum.Procedure &&
                method.MethodType != MethodTypeEnum.Constructor)
            {
                return false;
            }
            if (method.Parent != null)
            {
                // Methods declared directly in a struct or a module are rejected.
                if (method.Parent.ElementType == LanguageElementType.Struct ||
                    method.Parent.ElementType == LanguageElementType.Module)
                {
                    return false;
                }
            }
            if (method.MethodType == MethodTypeEnum.Event)
            {
                return false;
            }
            if (this.ContainsEmptyParams(method))
            {
                return false;
            }
            if (this.ContainsOnlyOptionalParameters(method))
                return false;

            if (this.ContainsSingleExtensionParameter(method))
                return false;

            // With exactly one non-void parameter, the only possible overload has none, so an
            // existing parameterless sibling makes the refactoring unavailable.
            int notVoidParametersCount = GetNotVoidParamsCount(method);
            if (notVoidParametersCount == 0)
            {
                return false;
            }
            else if (notVoidParametersCount == 1)
            {
                Method emptyMethod = FindEmptyMethod(method);
                if (emptyMethod != null)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Basic only. Returns an empty point when the method is marked new, already has Overloads,
        /// or is a constructor. Otherwise it returns the first match among: end of visibility,
        /// start of the sealed modifier, start of the virtual/overrides/abstract modifier, start of
        /// the method keyword, start of the name. Example: "Public Sub Foo()" gives the point just
        /// after "Public".
        /// </summary>
        SourcePoint GetNewOverloadKeywordPos(Method method)
        {
            if (method == null || SolriNex.Language.Active != "Basic")
            {
                return SourcePoint.Empty;
            }
            if (method.IsNew)
            {
                return SourcePoint.Empty;
            }
            SourceRange overloasRange = method.OverloadsRange;
            if (!overloasRange.IsEmpty)
            {
                return SourcePoint.Empty;
            }
            if (method.MethodType == MethodTypeEnum.Constructor || method.MethodType == MethodTypeEnum.SharedConstructor)
            {
                return SourcePoint.Empty;
            }
            SourceRange visibility = method.VisibilityRange;
            if (!visibility.IsEmpty)
            {
                return new SourcePoint(method.VisibilityRange.End);
            }
            SourceRange sealedRange = method.SealedRange;
            if (!sealedRange.IsEmpty)
            {
                return new SourcePoint(method.SealedRange.Start);
            }
            SourceRange virtualOverridesRange = method.VirtualOverrideAbstractRange;
            if (!virtualOverridesRange.IsEmpty)
            {
                return new SourcePoint(method.VirtualOverrideAbstractRange.Start);
            }
            SourceRange methodRange = method.MethodKeyWordRange;
            if (!methodRange.IsEmpty)
            {
                return new SourcePoint(method.MethodKeyWordRange.Start);
            }
            if (!method.NameRange.IsEmpty)
            {
                return new SourcePoint(method.NameRange.Start);
            }

            return SourcePoint.Empty;
        }

        /// <summary>
        /// Pads the keyword with a space on each side whose neighbouring text is non-empty and does
        /// not already end or start with a space or tab. Example: before ends with "Public" and
        /// after starts with " Sub", giving " Overloads" and "Public Overloads Sub".
        /// </summary>
        string GetOverloadsKeyword(SourcePoint point)
        {
            if (point.IsEmpty)
            {
                return string.Empty;
            }

            if (SolriNex.Language.Active != "Basic")
            {
                return string.Empty;
            }

            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            string before, after;
            doc.GetSurroundingText(point, out before, out after);

            string leftSpace = string.Empty;
            string rightSpace = string.Empty;

            if ((before != null) && (before != string.Empty) && !before.EndsWith(" ") && !before.EndsWith("\t"))
            {
                leftSpace = " ";
            }
            if ((after != null) && (after != string.Empty) && !after.StartsWith(" ") && !after.StartsWith("\t"))
            {
                rightSpace = " ";
            }

            return string.Format("{0}Overloads{1}", leftSpace, rightSpace);
        }

        /// <summary>
        /// Skips methods inside an interface or directly under a namespace. Stores the point and
        /// text in fields, which ParamSelector_Commited reads after its rollback.
        /// </summary>
        void PasteOverloadKeyWordIntoInitialMethod(Method method)
        {
            if (method == null || (method.Parent != null && method.Parent is Interface))
            {
                return;
            }
            LanguageElement parent = method.Parent;
            if (parent == null || parent.ElementType == LanguageElementType.Namespace)
            {
                return;
            }
            _MethodOverloadPos = GetNewOverloadKeywordPos(method);
            _OverloadsKeyword = GetOverloadsKeyword(_MethodOverloadPos);

            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if (!_MethodOverloadPos.IsEmpty && _OverloadsKeyword != string.Empty)
            {
                doc.InsertText(_MethodOverloadPos, _OverloadsKeyword);
            }
        }

        /// <summary>
        /// Builds a description of the method in the captured language, toggling its last
        /// selectable parameter in only-create mode, and writes the expansion at _InsertionPos. It
        /// then reparses the written range to return the new Method, or null when nothing was
        /// written.
        /// </summary>
        Method CreateInitialOverloadExpansion(Method method, bool onlyCreate)
        {
            Method result = null;
            if (method == null || _InsertionPos.IsEmpty)
            {
                return result;
            }

            Log.IncreaseLevel("Create Overload Expansion");
            MethodDescription desc = new MethodDescription(method, _LanguageID);
            if (onlyCreate)
                desc.InvertLastSelectableParameter();
            SourceRange range = CreateOverloadRefactoring.SetExpansion(desc, !onlyCreate, _InsertionPos);
            if (!range.IsEmpty)
            {
                result = CreateOverloadRefactoring.GetMethodFromRange(range);
            }
            Log.DecreaseLevel();

            // Cleans up the insertion point after the expansion attempt, whether or not a method
            // resulted.
            SolriNex.Refactoring.CleanUpInsertionPoint();
            return result;
        }
        /// <summary>
        /// Opens a parent undo unit named "FirstUnit" and commits it at once; it is called at the
        /// start of the commit's compound action.
        /// </summary>
        void PrepareLinkedUndo()
        {
            ParentUndoUnit parentUnit = SolriNex.UndoStack.OpenParentUnit("FirstUnit");
            if (parentUnit != null)
            {
                SolriNex.UndoStack.CommitParentUnit(parentUnit);
            }
        }
        /// <summary>
        /// Writes the final overload in one compound action. The finally block stops the session
        /// without rollback, so the new text stays, and then closes the action.
        /// </summary>
        void OnlyCreateOverloadedMethod()
        {
            ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction("CreateOverload refactoring", true);
            try
            {
                SourcePoint insertPoint = _InitialMethodStart;
                // Bound to the code so the point follows the original method if the expansion
                // shifts it; the binding is removed right after the expansion is written.
                insertPoint.BindToCode(this._ActiveDocument, true);

                Method newOverload = CreateInitialOverloadExpansion(_ActiveMethod, true);

                insertPoint.RemoveAllBindings();

                if (newOverload != null)
                {
                    AddPrototype(insertPoint, newOverload.CreateMethodPrototype());
                }
            }
            finally
            {
                StopRefactoring(false);
                action.Close();
            }
        }
        /// <summary>
        /// Order matters: word wrap is saved and turned off, the initial marker is placed and the
        /// insertion point is captured before any text changes. For a method that needs no
        /// parameter choice it finishes at once; otherwise it previews the expansion and starts the
        /// parameter selector.
        /// </summary>
        void StartRefactoring()
        {
            SaveWordWrapping();
            ForbidWordWrapping();
            PasteInitialUndoPoint();
            SaveInsertionPos();

            bool onlyCreate = GetOnlyCreateFlag(this._ActiveMethod);

            if (onlyCreate)
            {
                OnlyCreateOverloadedMethod();
                return;
            }

            try
            {
                Method insertMethod = CreateInitialOverloadExpansion(this._ActiveMethod, onlyCreate);

                // No expansion was created, so the session stops without rolling back.
                if (insertMethod == null)
                {
                    StopRefactoring(false);
                    return;
                }

                // The inner marker is placed only after the session exists and the expansion is
                // visible, so toggles roll back to this state.
                _Refactoring = new CreateOverloadRefactoring(insertMethod, _LanguageID);
                MakeMethodVisible(insertMethod);
                PasteUndoPoint();

                // The selector starts on the first active parameter and is drawn above it;
                // SelectorChanged keeps it above.
                ParamSelector.Start
                (
                    _Refactoring.ActiveTextView,
                    _Refactoring.ActiveParameterRange,
                    SelectorPosition.Up
                    );


                SetParamSelectorColor();
                CorrectVisibility(SourceRange.Empty);
                ActivateParamSelectorMessage();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                StopRefactoring();
            }
        }
        /// <summary>
        /// Undoes the previous toggle's edits, places a fresh marker, flips the active parameter,
        /// and regenerates the expansion, returning its new range. The interface is formatted in
        /// finally even when a step throws.
        /// </summary>
        SourceRange InvertActiveParameterSelection()
        {
            SourceRange newMethodRange = SourceRange.Empty;
            try
            {
                ReturnToUndoPoint();
                PasteUndoPoint();
                _Refactoring.InvertActiveParamSelection();

                newMethodRange = _Refactoring.SetExpansion(true);
            }
            finally
            {
                CreateOverloadRefactoring.FormatActiveInterface();
            }
            return newMethodRange;
        }
        void StopRefactoring()
        {
            StopRefactoring(true);
        }
        /// <summary>
        /// UI teardown runs first, and the cleanup in finally runs even if it throws. Rollback and
        /// caret restore happen only when returnToUndoPos is true; false is passed where the text
        /// written so far stays in the document.
        /// </summary>
        void StopRefactoring(bool returnToUndoPos)
        {
            try
            {
                CloseParamSelectorMessage();

                StopSelectors();
            }
            finally
            {
                DeactivateRefProvider();
                if (returnToUndoPos)
                {
                    ReturnToInitialUndoPoint();
                    RestoreCaretPos();
                }
                RestoreWordWrapping();
                ClearReferences();
                SolriNex.Source.ParseIfTextChanged();
            }
        }
        /// <summary>
        /// Stops whichever selectors are still active; it runs on every stop path.
        /// </summary>
        void StopSelectors()
        {
            if (ParamSelector.IsActive)
            {
                ParamSelector.Stop();
            }
            if (methodSelector.IsActive)
            {
                methodSelector.Stop();
            }
        }
        /// <summary>
        /// Frees the session's data and nulls the shared fields, after which the paint and
        /// document-closing handlers do nothing.
        /// </summary>
        void ClearReferences()
        {
            if (_Refactoring != null)
            {
                _Refactoring.FreeDatas();
            }
            _ActiveDocument = null;
            _ActiveMethod = null;
            _Refactoring = null;
        }
        /// <summary>
        /// Moves the picker down one target only in C++ and only for a method without a name
        /// qualifier.
        /// </summary>
        void MoveDownIfNecessery(TargetPicker picker, Method method)
        {
            if (picker == null || method == null)
                return;

            if (!SolriNex.Language.IsCPlusPlus)
                return;

            if ((method.NameQualifier != null))
                return;

            picker.MoveDown();
        }

        /// <summary>
        /// Reparses so the point maps to current text, then finds the method at it. Only a method
        /// with a name qualifier, such as a C++ definition written as Class::Method, gets the
        /// prototype, generated in the captured language and added for that method.
        /// </summary>
        void AddPrototype(SourcePoint methodPoint, MethodPrototype prototype)
        {
            if (methodPoint.IsEmpty || prototype == null)
                return;

            SolriNex.Source.ParseIfTextChanged();
            LanguageElement node = SolriNex.Source.GetNodeAt(methodPoint);
            if (node == null)
                return;

            Method method = null;
            if (node is Method)
                method = (Method)node;
            else
                method = node.GetParentMethod();

            if (method == null || method.NameQualifier == null)
                return;

            string strPrototype = SolriNex.Language.GenerateElement(prototype, _LanguageID);
            SolriNex.Source.AddPrototype(method, strPrototype);
        }
        #endregion

        #region rpCreateOverload
        /// <summary>
        /// Claims CSharp, C/C++ and Basic; any other language leaves Handled false.
        /// </summary>
        private void rpCreateOverload_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = false;
            if (ea.LanguageID == "CSharp")
            {
                ea.Handled = true;
                return;
            }
            if (ea.LanguageID == "C/C++")
            {
                ea.Handled = true;
                return;
            }
            if (ea.LanguageID == "Basic")
            {
                ea.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Starts as None and becomes Available only with a focused editor, an active method, a
        /// qualifying selection or caret, and a method that passes GetMethodAvailability.
        /// </summary>
        void rpCreateOverload_CheckAvailability(object sender, CheckAvailabilityEventArgs e)
        {
            e.Availability = RefactoringAvailability.None;

            TextView view = SolriNex.TextViews.Active;

            if (view == null || !SolriNex.Editor.HasFocus)
                return;

            SourceRange sessionRange = view.Selection.LogicalRange;
            Method method = SolriNex.Source.ActiveMethod;
            ArrayList availabilityRanges = GetAvailabilityRanges(method);

            if (method == null)
            {
                return;
            }
            // Passes when the selection equals the declaration range or the name range, or when
            // there is no selection and the caret touches a token inside the visibility, type or
            // name.
            if (sessionRange != GetDeclarationRange(method) && sessionRange != method.NameRange && !CaretInAvailabilityRanges(view, availabilityRanges))
            {
                return;
            }
            if (!GetMethodAvailability(method))
            {
                return;
            }
            e.Availability = RefactoringAvailability.Available;
        }
        /// <summary>
        /// Captures the language, formats any enclosing script block and reparses so the active
        /// method is current before it is captured. It then starts the target picker, on the
        /// template modifier when the method sits inside one; the work continues in
        /// methodSelector_TargetSelected.
        /// </summary>
        private void rpCreateOverload_Execute(object sender, ApplyRefactoringEventArgs ea)
        {
            _LanguageID = SolriNex.Language.Active;
            PrepareActiveSript();
            SolriNex.Source.ParseIfTextChanged();

            ClearVariables();
            if (!InitializeVariables())
            {
                return;
            }
            ActivateRefProvider();
            SaveCaretPos();

            try
            {
                TextView view = SolriNex.TextViews.Active;
                TemplateModifier template = _ActiveMethod.Parent as TemplateModifier;
                if (template != null)
                    methodSelector.Start(view, template);
                else
                    methodSelector.Start(view, this._ActiveMethod);

            }
            catch
            {
                DeactivateRefProvider();
            }
        }
        private void rpCreateOverload_Cancel(object sender, RefactoringCancelledEventArgs e)
        {
            StopRefactoring();
        }
        /// <summary>
        /// Nothing has been edited when the target picker is cancelled, so no rollback is needed.
        /// </summary>
        private void methodSelector_Canceled(object sender, EventArgs e)
        {
            DeactivateRefProvider();
        }
        private void methodSelector_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            try
            {
                // Any exception from StartRefactoring is rolled back and logged.
                StartRefactoring();
            }
            catch
            {
                StopRefactoring();
                Log.SendError("CreateOverload : can not start refactoring");
            }
        }
        private void ParamSelector_Canceled(object sender, EventArgs e)
        {
            StopRefactoring();
        }
        /// <summary>
        /// Rolls back every previewed edit to the initial marker and then writes the final text.
        /// The prototype, Overloads keyword, final expansion and System namespace reference all go
        /// into one compound action. Cleanup runs in finally, moving the caret to the new overload.
        /// </summary>
        private void ParamSelector_Commited(object sender, EventArgs e)
        {
            CloseParamSelectorMessage();
            ReturnToInitialUndoPoint();

            RestoreCaretPos();

            // Bound before any insert so both points follow the keyword and prototype text
            // inserted ahead of them.
            _MethodOverloadPos.BindToCode(_ActiveDocument);
            _InsertionPos.BindToCode(_ActiveDocument);

            ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction("CreateOverload refactoring", true);
            try
            {
                PrepareLinkedUndo();
                MethodPrototype prototype = _Refactoring.GetMethodPrototype();
                AddPrototype(_InitialMethodStart, prototype);

                if (!_MethodOverloadPos.IsEmpty && _OverloadsKeyword != string.Empty)
                {
                    _ActiveDocument.InsertText(_MethodOverloadPos, _OverloadsKeyword);
                }

                _Refactoring.SetExpansion(false, _InsertionPos);

                // The System namespace reference is declared only for projects without native
                // compile options.
                if (SolriNex.Source.ActiveProject != null)
                {
                    // with native the namespace applier seems to work
                    if (!SolriNex.Source.ActiveProject.HasNativeCompileOptions)
                        SolriNex.Source.DeclareNamespaceReference("System");
                }
            }
            finally
            {
                action.Close();
                _MethodOverloadPos.RemoveAllBindings();
                _InsertionPos.RemoveAllBindings();
                RestoreInsertionPos();
                DeactivateRefProvider();
                ClearReferences();
                RestoreWordWrapping();
            }
        }
        /// <summary>
        /// Moves the active parameter in the given direction; a failure ends the session with
        /// rollback. The finally block always keeps the selector above the parameter and reports
        /// the new range while the session exists.
        /// </summary>
        private void ParamSelector_SelectorChanged(object sender, SelectorMovedEventArgs ea)
        {
            try
            {
                try
                {
                    _Refactoring.ChangeActiveParameter(ea.Direction);
                    CorrectVisibility(SourceRange.Empty);
                }
                catch
                {
                    StopRefactoring();
                }
            }
            finally
            {
                SetParamSelectorColor();
                if (_Refactoring != null)
                    ea.NewRange = _Refactoring.ActiveParameterRange;
                ea.SelectorPosition = SelectorPosition.Up;
            }
        }
        /// <summary>
        /// Toggles the active parameter and rebuilds the parameter ranges from the regenerated
        /// method. If the rebuild fails, the session stops without rollback; any exception stops it
        /// with rollback.
        /// </summary>
        private void ParamSelector_Checked(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    SourceRange newMethodRange = InvertActiveParameterSelection();
                    bool ok = _Refactoring.RefreshParamRanges(newMethodRange);
                    if (!ok)
                    {
                        Log.SendError("CreateOverload : Can not refresh param ranges");
                        StopRefactoring(false);
                        return;
                    }

                    SetParamSelectorColor();
                    ParamSelector.SetSelectedRange(_Refactoring.ActiveParameterRange);
                    CorrectVisibility(newMethodRange);
                }
                catch
                {
                    StopRefactoring();
                }
            }
            finally
            {
                CorrectParamSelectorMessageLocation();
            }
        }

        /// <summary>
        /// Closes the shortcuts hint on each timer tick.
        /// </summary>
        private void SelectorHintTimer_Tick(object sender, EventArgs e)
        {
            CloseParamSelectorMessage();
        }
        /// <summary>
        /// Stops the session with rollback only when the closing document is the one being
        /// refactored.
        /// </summary>
        private void CREvents_DocumentClosing(DocumentEventArgs e)
        {
            if (_ActiveDocument == null)
            {
                return;
            }

            if (_ActiveDocument == e.Document)
            {
                StopRefactoring();
            }
        }
        /// <summary>
        /// Draws the parameter markers only while the parameter selector runs and this provider is
        /// the active refactoring.
        /// </summary>
        private void CREvents_EditorPaintBackground(EditorPaintEventArgs ea)
        {
            if (_Refactoring == null || !ParamSelector.IsActive)
            {
                return;
            }

            if (SolriNex.Refactoring.Active != rpCreateOverload)
            {
                return;
            }

            _Refactoring.RedrawParameters(ea);
        }
        #endregion

        #region Textcommands
        /// <summary>
        /// Returns the text command string that SolriNex.TextCommands formats for the named
        /// command.
        /// </summary>
        protected static string GotoInsertionPoint
        {
            get { return SolriNex.TextCommands.Format("GotoInsertionPoint"); }
        }
        protected static string BeginFormat
        {
            get { return SolriNex.TextCommands.Format("BeginFormat"); }
        }
        protected static string EndFormat
        {
            get { return SolriNex.TextCommands.Format("EndFormat"); }
        }
        #endregion
    }
}
