/*
 * Offers an editor action that deletes the #region and #endregion lines around the active region
 * and keeps the code between them. The action is offered only when a selection matches the region
 * or its name exactly, or when the caret is on the region's first or last line. While the action
 * is previewed, a handler on the editor's foreground paint event draws a translucent red
 * strike-through over the two directive lines. Preparing the preview subscribes that handler and
 * stores the range. Hiding the preview unsubscribes it and clears the range, which is the state
 * the three handlers share.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;
using System.Drawing;

namespace Code_Deletions {
  public class RemoveRegionDirectivesPlugIn : StandardPlugIn {

    const int codePadding = 2;

    private IContainer components;
    private CodeProvider cpRemoveRegion;
    /// <summary>
    /// Range of the previewed region; SourceRange.Empty means there is nothing to paint or
    /// invalidate.
    /// </summary>
    private SourceRange _PreviewRange;
    /// <summary>
    /// Keeps the paint handler subscribed at most once, even if the preview is prepared again
    /// before it is hidden.
    /// </summary>
    private bool _HandlingEditorForegroundPaint;

    #region InitializePlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    bool IsValidSelection(RegionDirective region, TextViewSelection selection, SourcePoint caret) {
      if (region == null || selection == null)
        return false;
      if (selection.Exists)
        return selection.LogicalRange == region.Range || selection.LogicalRange == region.NameRange;

      int start = region.StartLine;
      int end = region.EndLine;
      int line = caret.Line;
      return start == line || end == line;
    }

    #region CodeProvider Events

    // CheckAvailabilityEventHandler
    void cpRemoveRegion_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      RegionDirective region = SolriNex.Source.ActiveRegion;
      if (region == null)
        return;

      if (!IsValidSelection(region, ea.TextView.Selection, ea.Caret))
        return;

      ea.Available = true;
    }
    // ApplyEventHandler
    void cpRemoveRegion_Apply(object sender, ApplyContentEventArgs ea) {
      TextDocument document = ea.TextDocument;
      if (document == null) {
        DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("Active TextDocument is null.");
        return;
      }

      RegionDirective region = SolriNex.Source.ActiveRegion;
      if (region == null) {
        DevExpress.SolriNex.Diagnostics.General.Log.SendErrorWithStackTrace("Active RegionDirective is null.");
        return;
      }

      int start = region.StartLine;
      int end = region.EndLine;
      document.DeleteLine(end);
      document.DeleteLine(start);
      // Line start now holds what was the first line inside the region.
      document.ActiveView.Caret.MoveTo(start, 1);
    }
    // PreparePreviewEventHandler
    void cpRemoveRegion_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
      RegionDirective region = SolriNex.Source.ActiveRegion;
      if (region == null)
        return;
      _PreviewRange = region.Range;

      if (!_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = true;
        DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      // Forces a repaint so the strike-through appears right away.
      InvalidatePreviews(ea);
    }
    // HidePreviewEventHandler
    void cpRemoveRegion_HidePreview(object sender, HideContentPreviewEventArgs ea) {
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      // Runs before the range is cleared, because InvalidatePreviews does nothing for an empty
      // range, so the old strike-through would stay on screen.
      InvalidatePreviews(ea);
      _PreviewRange = SourceRange.Empty;
    }
    #endregion

    #region Strike-through painting

    void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
      if (_PreviewRange.IsEmpty)
        return;
      // Rectangle.Inflate grows each side: with a 7-pixel space width, 14 pixels are added left
      // and right and one line height above and below.
      int dw = ea.TextView.SpaceWidth * codePadding;
      int dh = ea.TextView.LineHeight;
      Rectangle invalidateRange = ea.TextView.GetRectangleFromRange(_PreviewRange);
      invalidateRange.Inflate(dw, dh);
      ea.TextView.Invalidate(invalidateRange);
    }

    /// <summary>
    /// Alpha 166 of 255 keeps the struck text partly visible.
    /// </summary>
    static Color StrikeThroughColor = Color.FromArgb(166, 255, 19, 19);

    void EventNexus_EditorPaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea) {
      if (_PreviewRange.IsEmpty)
        return;

      // Only the directive lines are struck, from column 1 to the display width; the region body
      // is left unmarked.
      int startLine = _PreviewRange.Start.Line;
      int endLine = _PreviewRange.End.Line;
      int startCol = 1;
      int endCol = ea.DisplayWidth;

      using (StrikeThrough strikeThrough = new StrikeThrough()) {
        strikeThrough.TextView = ea.TextView;
        strikeThrough.FillColor = StrikeThroughColor;

        strikeThrough.Range = new SourceRange(startLine, startCol, startLine, endCol);
        strikeThrough.Paint(ea.Graphics);

        strikeThrough.Range = new SourceRange(endLine, startCol, endLine, endCol);
        strikeThrough.Paint(ea.Graphics);
      }
    }


    #endregion

    #region UserInterfaceDesignerSupport

    #region Constructor, Dispose

    public RemoveRegionDirectivesPlugIn() {
      InitializeComponent();
    }

    /// <summary>
    /// Disposing the container also disposes the code provider it owns.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null)
          components.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// The provider is created inside the components container, and its four event handlers are
    /// attached between BeginInit and EndInit.
    /// </summary>
    void InitializeComponent() {
      components = new System.ComponentModel.Container();
      cpRemoveRegion = new CodeProvider(components);

      ((ISupportInitialize)(cpRemoveRegion)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();

      cpRemoveRegion.ActionHintText = "Remove Region";
      cpRemoveRegion.AutoActivate = true;
      cpRemoveRegion.AutoUndo = true;
      cpRemoveRegion.Description = "Removes the surrounding region and endregion directives.";
      cpRemoveRegion.ProviderName = "Remove Region Directives";
      cpRemoveRegion.Register = true;
      cpRemoveRegion.Apply += new ApplyRefactoringEventHandler(cpRemoveRegion_Apply);
      cpRemoveRegion.HidePreview += new HideRefactoringPreviewEventHandler(cpRemoveRegion_HidePreview);
      cpRemoveRegion.CheckAvailability += new CheckAvailabilityEventHandler(cpRemoveRegion_CheckAvailability);
      cpRemoveRegion.PreparePreview += new PrepareRefactoringPreviewEventHandler(cpRemoveRegion_PreparePreview);

      ((ISupportInitialize)(cpRemoveRegion)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }

    #endregion

    #endregion
  }
}
