/*
 * Deletes an HTML attribute at the caret in ASP-language documents, and previews the deletion by
 * striking through the text that will be removed. Apply and PreparePreview both use
 * GetAttributeRange, so the previewed text is the text that gets deleted. PreparePreview stores
 * that range in _PreviewRange and subscribes to editor foreground painting once. HidePreview
 * unsubscribes, repaints the area and then clears the range. The painter draws nothing while the
 * range is empty.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_Attributes {

  public partial class RemoveAttributePlugIn : StandardPlugIn {
    public RemoveAttributePlugIn() {
      InitializeComponent();
      LoadUserInterfaceText();
    }
    /// <summary>
    /// Overwrites the designer-set texts with resource strings; the constructor runs it after
    /// InitializeComponent, so these values win.
    /// </summary>
    public void LoadUserInterfaceText() {
      rpRemoveAttribute.DisplayName = global::DevExpress.Refactor.Core.UI.RemoveAttribute.Name;
      rpRemoveAttribute.Description = global::DevExpress.Refactor.Core.UI.RemoveAttribute.Description;
      rpRemoveAttribute.ActionHintText = global::DevExpress.Refactor.Core.UI.RemoveAttribute.Name;
    }
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }

    #region Component Designer generated code
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.rpRemoveAttribute = new DevExpress.SolriNex.Core.CodeProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttribute)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpRemoveAttribute
      // 
      this.rpRemoveAttribute.ActionHintText = "$Remove Attribute";
      this.rpRemoveAttribute.AutoActivate = true;
      this.rpRemoveAttribute.AutoUndo = true;
      this.rpRemoveAttribute.Description = "$Removes this attribute.";
      this.rpRemoveAttribute.ProviderName = "Remove Attribute";
      this.rpRemoveAttribute.Register = true;
      this.rpRemoveAttribute.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveAttribute_CheckAvailability);
      this.rpRemoveAttribute.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveAttribute_PreparePreview);
      this.rpRemoveAttribute.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveAttribute_HidePreview);
      this.rpRemoveAttribute.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpRemoveAttribute_LanguageSupported);
      this.rpRemoveAttribute.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveAttribute_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttribute)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    /// <summary>
    /// The range takes in the whitespace separating attributes. With a following attribute, it runs
    /// from this attribute's start to the next one's start. For the last attribute, it runs from
    /// the previous attribute's end. For a lone attribute, it runs from the end of the element
    /// name. For example, removing href from `&lt;a href="x" id="y"&gt;` deletes `href="x" ` and
    /// leaves `&lt;a id="y"&gt;`.
    /// </summary>
    private SourceRange GetAttributeRange(HtmlAttribute attribute) {
      if (attribute == null)
        return SourceRange.Empty;

      HtmlAttribute next = attribute.NextCodeSibling as HtmlAttribute;
      if (next != null)
        return new SourceRange(attribute.Range.Start, next.Range.Start);

      HtmlAttribute previous = attribute.PreviousCodeSibling as HtmlAttribute;
      if (previous != null)
        return new SourceRange(previous.Range.End, attribute.Range.End);

      HtmlElement elem = attribute.Parent as HtmlElement;
      if (elem == null)
        return attribute.Range;
      return new SourceRange(elem.NameRange.End, attribute.Range.End);
    }

    #region Refactoring Provider Bindings
    private void rpRemoveAttribute_LanguageSupported(LanguageSupportedEventArgs ea) {
      ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
    }

    private void rpRemoveAttribute_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      HtmlAttribute attribute = ea.Element as HtmlAttribute;
      if (attribute == null)
        return;
      // Not offered while text is selected.
      if (ea.TextView.Selection.Exists)
        return;
      ea.Availability = RefactoringAvailability.Available;
    }

    private void rpRemoveAttribute_Apply(object sender, ApplyRefactoringEventArgs ea) {
      HtmlAttribute attribute = ea.Element as HtmlAttribute;
      if (attribute == null)
        return;
      SourceRange range = GetAttributeRange(attribute);
      if (range.IsEmpty)
        return;
      ea.TextDocument.DeleteText(range);
    }

    private void rpRemoveAttribute_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
      HtmlAttribute attribute = ea.Element as HtmlAttribute;
      if (attribute == null)
        return;
      _PreviewRange = GetAttributeRange(attribute);
      // The flag keeps the paint handler from being attached twice when the preview is prepared
      // repeatedly.
      if (!_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = true;
        EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
      }
      InvalidatePreviews(ea);
    }

    private void rpRemoveAttribute_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
      }
      // Invalidation must happen before the range is cleared, because InvalidatePreviews does
      // nothing for an empty range.
      InvalidatePreviews(ea);
      _PreviewRange = SourceRange.Empty;
    }

    private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
      if (_PreviewRange.IsEmpty)
        return;
      // Rectangle.Inflate grows each side, so the repainted area extends two space widths left and
      // right and one line height above and below the range.
      int xInflate = ea.TextView.SpaceWidth * 2;
      int yInflate = ea.TextView.LineHeight;
      System.Drawing.Rectangle rectangle = ea.TextView.GetRectangleFromRange(_PreviewRange);
      rectangle.Inflate(xInflate, yInflate);
      ea.TextView.Invalidate(rectangle);
    }

    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      if (_PreviewRange.IsEmpty)
        return;

      // A fresh StrikeThrough is built and disposed on every paint pass.
      using (StrikeThrough edit = new StrikeThrough()) {
        edit.TextView = ea.TextView;
        edit.FillColor = RefactorColors.StrikeThrough;
        edit.Range = _PreviewRange;
        edit.Paint(ea.Graphics);
      }
    }
    #endregion
  }
}
