/*
 * Hooks a split-variable refactoring into editor events. A fresh SplitRefactoring is made each
 * time a text document is activated, and it is dropped when that document deactivates or closes.
 * The availability check re-initializes it when the caret sits on an assignment. The preview draws
 * insert marks and strikethroughs over its reference ranges and shows the new declaration in a
 * preview window. Applying runs Initialize and Execute inside one undo unit.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using EnvDTE;
//
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
//
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace Refactor_Temps.SplitTemporaryVariable {
  public class SplitTemporaryVariablePlugIn : StandardPlugIn {
    private SplitRefactoring _Refactoring; // per TextView activation
    RefactoringProvider rpSplitVariable;
    ActionHint ahSplit;
    private System.ComponentModel.IContainer components;
    private CodePreviewWindow _CodePreviewWindow;
    /// <summary>
    /// Kept in step with the EditorPaintForeground subscription, so that repeated previews
    /// subscribe only once and hiding unsubscribes only what was added.
    /// </summary>
    bool _HandlingEditorForegroundPaint = false; // painting of strikethrough for declaration removed
    /// <summary>
    /// Reference ranges captured when the preview is prepared. Null means no preview is showing,
    /// which turns both invalidation and painting into no-ops.
    /// </summary>
    ArrayList _RangesToPreview;

    /// <summary>
    /// InitializeComponent must run first because LoadUserInterfaceText writes to rpSplitVariable,
    /// which is created there.
    /// </summary>
    public SplitTemporaryVariablePlugIn() {
      InitializeComponent();
      LoadUserInterfaceText();
    }

    private void LoadUserInterfaceText() {
      // Replaces the placeholder texts set in InitializeComponent with the localized UI strings.
      rpSplitVariable.Description = DevExpress.Refactor.Core.UI.SplitTemporaryVariable.Description;
      rpSplitVariable.DisplayName = DevExpress.Refactor.Core.UI.SplitTemporaryVariable.Name;
      rpSplitVariable.ActionHintText = DevExpress.Refactor.Core.UI.SplitTemporaryVariable.ActionHintText;
    }

    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      rpSplitVariable = new DevExpress.Refactor.Core.RefactoringProvider(components);
      ahSplit = new DevExpress.SolriNex.PlugInCore.ActionHint(components);
      ((System.ComponentModel.ISupportInitialize)(rpSplitVariable)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(ahSplit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpSplitVariable
      // 
      this.rpSplitVariable.ActionHintText = "";
      this.rpSplitVariable.AutoActivate = true;
      this.rpSplitVariable.AutoUndo = false;
      this.rpSplitVariable.Description = "$Splits a local variable which has too many assignments, declaring a new local at" +
    " the first new assignment following the first reference.";
      this.rpSplitVariable.ProviderName = "Split Temporary Variable";
      this.rpSplitVariable.Register = true;
      this.rpSplitVariable.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitVariable_CheckAvailability);
      this.rpSplitVariable.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitVariable_PreparePreview);
      this.rpSplitVariable.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSplitVariable_HidePreview);
      this.rpSplitVariable.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpSplitVariable_LanguageSupported);
      this.rpSplitVariable.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitVariable_Execute);
      // 
      // ahSplit
      // 
      this.ahSplit.Color = System.Drawing.Color.Red;
      this.ahSplit.Feature = "$Refactoring";
      this.ahSplit.OptionsPath = null;
      this.ahSplit.ResetDisplayCountOnStartup = false;
      this.ahSplit.Text = "$Split Variable";
      this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.SplitTemporaryVariablePlugIn_DocumentClosing);
      this.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.SplitTemporaryVariablePlugIn_TextDocumentActivated);
      this.TextDocumentDeactivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.SplitTemporaryVariablePlugIn_TextDocumentDeactivated);
      ((System.ComponentModel.ISupportInitialize)(rpSplitVariable)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(ahSplit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    #region Refactoring
    /// <summary>
    /// Opens a parent undo unit so the whole split undoes as one step. Initialize runs again right
    /// before Execute so the refactoring reflects the current code. A failure is logged and
    /// swallowed, and the finally block still restores the log level and commits the undo unit.
    /// </summary>
    private void ApplyRefactoring() {
      TextView textView = SolriNex.TextViews.Active;
      Log.IncreaseLevel("Split Temporary Variable");
      DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit undo = SolriNex.UndoStack.OpenParentUnit("Split Temporary Variable", true);
      try {
        _Refactoring.Initialize(false);
        _Refactoring.Execute();
      } catch (Exception e) {
        Log.SendException("Split Temporary Variable refactoring has failed!", e);
      } finally {
        Log.DecreaseLevel();
        if (undo != null)
          SolriNex.UndoStack.CommitParentUnit(undo);
      }
    }

    void rpSplitVariable_LanguageSupported(LanguageSupportedEventArgs ea) {
      // Only these three exact language IDs are accepted; any other ID leaves Handled false.
      ea.Handled = (ea.LanguageID == "CSharp"
        || ea.LanguageID == "C/C++"
        || ea.LanguageID == "Basic");
    }
    /// <summary>
    /// Availability starts as None and stays None on any exception. It is raised only when there is
    /// an active member, the caret is on an assignment, and the freshly initialized refactoring
    /// reports IsAvailable.
    /// </summary>
    private void rpSplitVariable_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      ea.Availability = RefactoringAvailability.None;
      if (_Refactoring == null || SolriNex.Source == null)
        return;
      try {
        LanguageElement member = InformationUtils.GetActiveMember(ea.CodeActive);
        if (member != null) {
          if (InformationUtils.CaretIsOnAssignment(ea.CodeActive, ea.Caret)) {
            _Refactoring.Initialize(false);
            if (_Refactoring.IsAvailable)
              ea.Availability = RefactoringAvailability.Available;
          }
        }
      } catch {
        ea.Availability = RefactoringAvailability.None;
      }
    }
    private void rpSplitVariable_Execute(object sender, ApplyRefactoringEventArgs ea) {
      TextView textView = SolriNex.TextViews.Active;
      // The refactoring must belong to the active view; otherwise it was built for another editor
      // and nothing is applied.
      if (_Refactoring == null || _Refactoring.ActiveView != textView)
        return;
      // Activate and Deactivate bracket the apply, and the finally block makes sure Deactivate
      // runs even if ApplyRefactoring throws.
      rpSplitVariable.Activate();
      try {
        ApplyRefactoring();
      } finally {
        rpSplitVariable.Deactivate();
      }
    }

    //per documents
    private void SplitTemporaryVariablePlugIn_DocumentClosing(DevExpress.SolriNex.Core.DocumentEventArgs ea) {
      // Only clears the refactoring if it belongs to the closing document; a refactoring for
      // another open document is kept.
      if (_Refactoring != null && _Refactoring.ActiveDocument == ea.Document)
        _Refactoring = null;
    }

    //per textview
    private void SplitTemporaryVariablePlugIn_TextDocumentDeactivated(DevExpress.SolriNex.Core.TextDocumentEventArgs e) {
      // Dropped unconditionally; the next activation builds a new one, so state never carries over
      // between views.
      _Refactoring = null;
    }
    private void SplitTemporaryVariablePlugIn_TextDocumentActivated(DevExpress.SolriNex.Core.TextDocumentEventArgs e) {
      _Refactoring = new SplitRefactoring();
    }

    private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea) {
      // The preview window is anchored at the declaration point and shows the declaration code
      // that the split would insert.
      _CodePreviewWindow = new CodePreviewWindow(ea.TextView, _Refactoring.DeclarationPoint, true);
      _CodePreviewWindow.AddCode(_Refactoring.DeclarationCode);
      _CodePreviewWindow.ShowPreview();
    }
    private void rpSplitVariable_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
      if (_Refactoring == null)
        return;
      LanguageElement currentMember = InformationUtils.GetActiveMember(ea.CodeActive);
      if (currentMember == null)
        return;
      // With no refactoring, no active member or no reference ranges, the method returns before
      // subscribing to painting or showing a window.
      _RangesToPreview = _Refactoring.ReferenceRanges;
      if (_RangesToPreview == null || _RangesToPreview.Count == 0)
        return;
      if (!_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = true;
        EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }
      // Invalidation happens after the ranges are stored, so the repaint it triggers already draws
      // the markers.
      InvalidatePreviews(ea);
      CreateCodePreviewWindow(ea);
    }

    private void rpSplitVariable_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
      if (_CodePreviewWindow != null) {
        _CodePreviewWindow.HidePreview();
        _CodePreviewWindow = null;
      }
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }
      // This must run before _RangesToPreview is cleared, because invalidation uses those ranges
      // to erase the painted markers.
      InvalidatePreviews(ea);
      _RangesToPreview = null;
    }
    private void InvalidatePreviews(DevExpress.Refactor.Core.RefactoringPreviewEventArgs ea) {
      if (_RangesToPreview == null)
        return;
      // Each range rectangle is grown on every side so the insert mark drawn at the range top gets
      // repainted. For example, SpaceWidth 7 and LineHeight 16 give Inflate(14, 16), which turns a
      // 50x16 rectangle into 78x48.
      int invalidationAreaWidth = ea.TextView.SpaceWidth * 2;
      int invalidationAreaHeight = ea.TextView.LineHeight;
      for (int i = 0; i < _RangesToPreview.Count; i++) {
        Rectangle invalidationRectange = ea.TextView.GetRectangleFromRange((SourceRange)_RangesToPreview[i]);
        invalidationRectange.Inflate(invalidationAreaWidth, invalidationAreaHeight);
        ea.TextView.Invalidate(invalidationRectange);
      }
    }

    /// <summary>
    /// Runs on every foreground paint while subscribed. For each range it draws an insert symbol at
    /// the range's top point and strikes through the range. The using blocks dispose both painters
    /// at the end of each paint pass.
    /// </summary>
    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      if (_RangesToPreview == null)
        return;
      using (InsertSymbol cross = new InsertSymbol())
      using (StrikeThrough strikeThrough = new StrikeThrough()) {
        cross.TextView = ea.TextView;
        cross.FillColor = DevExpress.Refactor.Core.RefactorColors.InsertSymbol;
        strikeThrough.TextView = ea.TextView;
        strikeThrough.FillColor = DevExpress.Refactor.Core.RefactorColors.StrikeThrough;
        for (int i = 0; i < _RangesToPreview.Count; i++) {
          SourceRange currentRange = (SourceRange)_RangesToPreview[i];
          cross.Point = currentRange.Top;
          cross.Paint(ea.Graphics);
          strikeThrough.Range = currentRange;
          strikeThrough.Paint(ea.Graphics);
        }
      }
    }

    #endregion
  }
}
