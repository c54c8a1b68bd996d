/*
 * Offers an editor action that makes a property read-only by removing its setter. The property is
 * found from the element at the caret, either that element or its nearest enclosing property. The
 * action is offered only if the property has a setter, the selection or caret is on one of its
 * parts, and SolriNex.Content.IsAvailable accepts the provider. Applying the action rewrites the
 * whole property from an edited copy. The preview strikes through the setter's full block, using a
 * range and a subscription flag shared by the preview, hide and paint handlers.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;
using System.Drawing;

namespace Code_Deletions {
  public class RemoveSetterPlugIn : StandardPlugIn {

    const int codePadding = 2;

    private IContainer components;
    private CodeProvider cpRemoveSetter;
    private SourceRange _PreviewRange;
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

    /// <summary>
    /// Returns false when there is no property, selection or setter. An existing selection must
    /// equal the setter's range exactly. Otherwise the caret must lie in the property name, its
    /// start word, or the setter name, or sit exactly at the setter's end.
    /// </summary>
    bool IsValidSelection(Property property, TextViewSelection selection, SourcePoint caret) {
      if (property == null || selection == null)
        return false;

      Set setter = property.Setter;
      if (setter == null)
        return false;

      if (selection.Exists)
        return setter.Range == selection.LogicalRange;

      SourceRange nameRange = property.NameRange;
      if (nameRange.Contains(caret))
        return true;

      SourceRange startRange = DevExpress.SolriNex.Core.SolriNex.Source.GetStartWordRange(property);
      if (startRange.Contains(caret))
        return true;

      if (setter.NameRange.Contains(caret))
        return true;

      if (setter.Range.End == caret)
        return true;

      return false;
    }

    #region CodeProvider Events

    bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
      Property property = GetActiveProperty(ea.Element);
      if (property == null)
        return false;

      if (!IsValidSelection(property, ea.TextView.Selection, ea.Caret))
        return false;

      // Once the caret checks pass, the final decision rests with SolriNex.Content.IsAvailable for
      // this provider.
      return SolriNex.Content.IsAvailable(cpRemoveSetter, property);
    }

    /// <summary>
    /// Returns the element itself if it is a property, otherwise its nearest Property parent, or
    /// null if neither exists.
    /// </summary>
    Property GetActiveProperty(LanguageElement element) {
      if (element == null)
        return null;

      Property property = element as Property;
      if (property == null)
        property = element.GetParent(LanguageElementType.Property) as Property;
      return property;
    }

    // CheckAvailabilityEventHandler
    void cpRemoveSetter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
      ea.Available = IsAvailable(ea);
    }
    // ApplyEventHandler
    void cpRemoveSetter_Apply(object sender, ApplyContentEventArgs ea) {
      Property property = GetActiveProperty(ea.Element);
      if (property == null)
        return;

      // Clone, remove setter, read only, regenerate code, replace
      Property newProperty = property.Clone() as Property;
      // The setter is removed from the clone, so the original property keeps the range that the
      // old text is replaced over.
      newProperty.RemoveNode(newProperty.Setter);
      newProperty.IsReadOnly = true;

      string newCode = SolriNex.CodeMod.GenerateCode(newProperty, true);
      // The copied range's Start is where the generated code goes once the old property text is
      // deleted.
      SourceRange replaceRange = property.Range.Clone();
      ea.TextDocument.DeleteText(replaceRange);

      SolriNex.TextExpansions.Insert(ea.TextDocument, replaceRange.Start, newCode, false, true);
    }
    // PreparePreviewEventHandler
    void cpRemoveSetter_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
      Property property = GetActiveProperty(ea.Element);
      if (property == null)
        return;
      Set setter = property.Setter;
      if (setter == null)
        return;
      // The whole setter block is both struck and invalidated.
      _PreviewRange = setter.GetFullBlockRange();

      if (!_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = true;
        DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      // Repaints the area so the strike-through shows at once.
      InvalidatePreviews(ea);

    }
    // HidePreviewEventHandler
    void cpRemoveSetter_HidePreview(object sender, HideContentPreviewEventArgs ea) {
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      // Invalidates while the range is still set, since an empty range makes InvalidatePreviews
      // return early and the strike would remain.
      InvalidatePreviews(ea);
      _PreviewRange = SourceRange.Empty;
    }
    #endregion

    #region Strike-through painting

    void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
      if (_PreviewRange.IsEmpty)
        return;
      // Pads the repaint area by two space widths on each side and one line height above and
      // below.
      int dw = ea.TextView.SpaceWidth * codePadding;
      int dh = ea.TextView.LineHeight;
      Rectangle invalidateRange = ea.TextView.GetRectangleFromRange(_PreviewRange);
      invalidateRange.Inflate(dw, dh);
      ea.TextView.Invalidate(invalidateRange);
    }

    static Color StrikeThroughColor = Color.FromArgb(166, 255, 19, 19);

    void EventNexus_EditorPaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea) {
      if (_PreviewRange.IsEmpty)
        return;

      using (StrikeThrough strikeThrough = new StrikeThrough()) {
        strikeThrough.TextView = ea.TextView;
        strikeThrough.FillColor = StrikeThroughColor;
        // The setter block is struck as one range, whether it spans one line or several.
        strikeThrough.Range = _PreviewRange;
        strikeThrough.Paint(ea.Graphics);
      }
    }
    #endregion

    #region UserInterfaceDesignerSupport

    #region Constructor, Dispose

    public RemoveSetterPlugIn() {
      InitializeComponent();

      // Set after InitializeComponent, because cpRemoveSetter is null until that method creates
      // it.
      cpRemoveSetter.CodeIssueMessage = "Unused setter";
    }

    /// <summary>
    /// The components container owns cpRemoveSetter, so disposing it releases the provider.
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
    /// Creates the provider, sets its texts and flags, and attaches its four handlers between
    /// BeginInit and EndInit.
    /// </summary>
    void InitializeComponent() {
      components = new System.ComponentModel.Container();
      cpRemoveSetter = new CodeProvider(components);

      ((ISupportInitialize)(cpRemoveSetter)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();

      cpRemoveSetter.ActionHintText = "Remove Setter";
      cpRemoveSetter.AutoActivate = true;
      cpRemoveSetter.AutoUndo = true;
      cpRemoveSetter.Description = "Removes the setter accessor from this property.";
      cpRemoveSetter.ProviderName = "Remove Setter";
      cpRemoveSetter.Register = true;
      cpRemoveSetter.Apply += new ApplyRefactoringEventHandler(cpRemoveSetter_Apply);
      cpRemoveSetter.HidePreview += new HideRefactoringPreviewEventHandler(cpRemoveSetter_HidePreview);
      cpRemoveSetter.CheckAvailability += new CheckAvailabilityEventHandler(cpRemoveSetter_CheckAvailability);
      cpRemoveSetter.PreparePreview += new PrepareRefactoringPreviewEventHandler(cpRemoveSetter_PreparePreview);

      ((ISupportInitialize)(cpRemoveSetter)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }
    #endregion

    #endregion
  }
}
