/*
 * Provides two refactorings for ASP.NET markup. One flips or adds the EnableViewState attribute on
 * the server control under the caret. The other does the same for each server control directly
 * inside the active element, plus that element when it qualifies. For each provider,
 * CheckAvailability gates the action, PreparePreview shows preview windows and strikes through
 * values that would be replaced, HidePreview removes them, and Apply turns the same change
 * parameters into one batch of file edits. Preview state lives in the shared lists and the
 * paint-subscription flag and is cleared only by HidePreview.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Drawing;

using System.IO;

using System.Windows.Forms;

using DevExpress.SolriNex.Core;

using DevExpress.SolriNex.Core.Replacement;

using DevExpress.SolriNex.PlugInCore;

using DevExpress.SolriNex.StructuralParser;
using HtmlElement = DevExpress.SolriNex.StructuralParser.HtmlElement;

using DevExpress.Refactor.Core;

using DevExpress.SolriNex.UserControls;

using RefactorResources = DevExpress.Refactor.Core.UI;



namespace Refactor_ToggleViewState {

  public partial class ToggleViewStatePlugIn : StandardPlugIn {



    private const string STR_ENABLE_VIEW_STATE_ATTRIBUTE_NAME = "EnableViewState";

    /// <summary>
    /// Written with this capitalization for non-HTML server controls and lowered to "true"/"false"
    /// for HTML controls.
    /// </summary>
    private const string STR_TRUE                             = "True";

    private const string STR_FALSE                            = "False";



    /// <summary>
    /// Set while EventNexus_EditorPaintForeground is subscribed. It keeps PreparePreview from
    /// attaching the handler more than once before HidePreview detaches it.
    /// </summary>
    private bool             _HandlingEditorForegroundPaint;

    private List<SourceRange> _StrikeThroughRanges;

    private List<CodePreviewWindow> _Previews;



    public override void InitializePlugIn() {

      base.InitializePlugIn();

    }



    public override void FinalizePlugIn() {

      base.FinalizePlugIn();

    }



    /// <summary>
    /// Created on first access, so HidePreview can iterate and clear it even when no preview was
    /// shown.
    /// </summary>
    public List<CodePreviewWindow> Previews {

      get {

        if (_Previews == null)

          _Previews = new List<CodePreviewWindow>();

        return _Previews;

        }

    }

    /// <summary>
    /// Holds the value ranges of existing attributes shown as struck through; the paint handler and
    /// InvalidatePreviews both read it.
    /// </summary>
    public List<SourceRange> StrikeThroughRanges  {

      get {

        if (_StrikeThroughRanges == null)

          _StrikeThroughRanges = new List<SourceRange>();

        return _StrikeThroughRanges;

        }

    }



    /// <summary>
    /// The caret counts only inside the tag name or one of the attribute ranges, so a caret in the
    /// element's inner content does not offer the refactoring.
    /// </summary>
    private bool CheckCaretPosition(SourcePoint caret, HtmlElement activeElement) {

      SourceRangeCollection rangeCollection = new SourceRangeCollection();

      rangeCollection.Add(activeElement.NameRange);

      foreach(HtmlAttribute attr in activeElement.Attributes)

        rangeCollection.Add(attr.Range);

      return CheckCaretPosition(caret, rangeCollection);

    }

    private bool CheckCaretPosition(SourcePoint caret, SourceRangeCollection rangeCollection) {

      foreach(SourceRange range in rangeCollection) {

        if (range.Contains(caret))

          return true;

        }

      return false;

    }

    /// <summary>
    /// Server controls qualify unless they are Register, WebHandler or Application directives.
    /// </summary>
    private bool CheckElementAvailability(HtmlElement element) {

      if (AspHelper.IsServerControl(element) && !IsElementDeprecated(element))

        return true;

      return false;

    }

    private bool IsElementDeprecated(HtmlElement activeHtmlElement) {

      return (activeHtmlElement is RegisterDirective) ||

        AspHelper.IsWebHandlerDirective(activeHtmlElement) ||

        AspHelper.IsApplicationDirective(activeHtmlElement);

    }

    /// <summary>
    /// Returns the element itself when it is an HtmlElement, otherwise its nearest HtmlElement
    /// ancestor, or null.
    /// </summary>
    private HtmlElement GetActiveHtmlElement(LanguageElement codeActive) {

      return AspHelper.GetHtmlElementOrParent(codeActive, typeof(HtmlElement)) as HtmlElement;

    }

    /// <summary>
    /// Searches only DetailNodes and matches the name ignoring case, so enableviewstate is found
    /// too; the first match wins.
    /// </summary>
    private HtmlAttribute FindViewStateAttribute(HtmlElement active) {

      foreach (LanguageElement el in active.DetailNodes) {

        if ((el is HtmlAttribute) && (String.Compare(el.Name, STR_ENABLE_VIEW_STATE_ATTRIBUTE_NAME, true) == 0))

          return el as HtmlAttribute;

      }

      return null;

    }

    /// <summary>
    /// Inserts at the end of the tag name as a zero-length range. The leading space keeps it apart
    /// from the name: "&lt;asp:Label" becomes "&lt;asp:Label EnableViewState=\"False\"". A new
    /// attribute always starts out False.
    /// </summary>
    private static void GetChangeParametersForNewAttribute(HtmlElement targetElement, out SourceRange range, out string text) {

      bool isHtmlControl = AspHelper.IsHtmlControl(targetElement);

      string attributeName = AspHelper.CorrectCaseForServerControlIfNeeded(isHtmlControl, STR_ENABLE_VIEW_STATE_ATTRIBUTE_NAME);

      string attributeValue = AspHelper.CorrectCaseForServerControlIfNeeded(isHtmlControl, STR_FALSE);

      string prefix = " ";

      text = String.Format("{0}{1}=\"{2}\"", prefix, attributeName, attributeValue);

      range = new SourceRange(targetElement.NameRange.End);

    }

    /// <summary>
    /// Replaces only the attribute's value range. Any case of "true" becomes False, and every other
    /// value, including "false" or an empty value, becomes True. For an HTML control with the value
    /// "TRUE", the new text is "false".
    /// </summary>
    private static void GetChangeParametersForExistedAttribute(HtmlElement targetElement, HtmlAttribute viewStateAttribute, out SourceRange range, out string text) {

      range = viewStateAttribute.ValueRange;

      text = 

        (String.Compare(viewStateAttribute.Value, "true", true) == 0)  ? 

        AspHelper.CorrectCaseForServerControlIfNeeded(targetElement, STR_FALSE) : 

        AspHelper.CorrectCaseForServerControlIfNeeded(targetElement, STR_TRUE);

    }

    /// <summary>
    /// The empty defaults are always overwritten by one of the two branches, chosen only by whether
    /// an EnableViewState attribute already exists.
    /// </summary>
    private void GetChangeParameters(HtmlElement targetElement, out SourceRange range, out string text) {

      range = SourceRange.Empty;

      text = String.Empty;

      HtmlAttribute viewStateAttribute = FindViewStateAttribute(targetElement);

      if (viewStateAttribute == null) {

        GetChangeParametersForNewAttribute(targetElement, out range, out text);

        return;

      }

      GetChangeParametersForExistedAttribute(targetElement, viewStateAttribute, out range, out text);

    }

    /// <summary>
    /// Builds one FileChange per element, keyed by that element's own file path, and submits them
    /// together in a single ApplyChanges call. A null or empty list returns without touching any
    /// file.
    /// </summary>
    private void Apply(List<HtmlElement> targetElements) {

      if( (targetElements == null) || (targetElements.Count <= 0) )

        return;

      FileChangeCollection changes = new FileChangeCollection();

      SourceRange range;

      string      text;

      FileChange change;

      foreach (HtmlElement element in targetElements) {

        GetChangeParameters(element, out range, out text);

        change = new FileChange(element.FileNode.FilePath, range, text);

        changes.Add(change);

        }

      SolriNex.File.ApplyChanges(changes, "Toggle View State Attribute", true);

    }

    /// <summary>
    /// Opens one preview window per element at the start of its change range. The text is trimmed
    /// so the leading space of a new attribute is not shown. Insertions are zero-length points, so
    /// only existing values that will be overwritten are struck through and trigger the paint
    /// subscription.
    /// </summary>
    private void PreparePreview(TextView view, List<HtmlElement> targetElements) {

      string      text;

      SourceRange range;

      CodePreviewWindow codePreviewWindow;

      foreach (HtmlElement element in targetElements) {

        GetChangeParameters(element, out range, out text);

        codePreviewWindow = new CodePreviewWindow(view, range.Start);

        codePreviewWindow.AddCode(text.Trim());

        codePreviewWindow.ShowPreview();

        Previews.Add(codePreviewWindow);

        if (!range.IsPoint) {

          StrikeThroughRanges.Add(range);

          if (!_HandlingEditorForegroundPaint) {

            _HandlingEditorForegroundPaint = true;

            EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);

            }

          }

        }

    }

    /// <summary>
    /// The paint handler is detached and the struck areas are invalidated while the ranges are
    /// still listed, and only then is the list cleared; clearing first would leave nothing to
    /// invalidate.
    /// </summary>
    private void HidePreview(HideRefactoringPreviewEventArgs ea) {

      foreach(CodePreviewWindow window in this.Previews) {

        window.HidePreview();

        }

      this.Previews.Clear();

      if (_HandlingEditorForegroundPaint) {

        _HandlingEditorForegroundPaint = false;

        EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);

        }

      InvalidatePreviews(ea);

      this.StrikeThroughRanges.Clear();

    }



    /// <summary>
    /// Rectangle.Inflate grows each side, so with SpaceWidth 7 and LineHeight 16 the repainted area
    /// extends 14 pixels left and right and 16 above and below each range. Does nothing without a
    /// text view.
    /// </summary>
    private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {

      TextView activeView = ea.TextView;

      if (activeView == null)

        return;

      System.Drawing.Rectangle rect;

      int offset, height;

      foreach (SourceRange range in this.StrikeThroughRanges) {

        rect = activeView.GetRectangleFromRange(range);

        offset = activeView.SpaceWidth * 2;

        height = activeView.LineHeight;

        rect.Inflate(offset, height);

        activeView.Invalidate(rect);

        }

    }



    /// <summary>
    /// Any selection disables the action; otherwise the caret must be on an eligible element's name
    /// or attributes.
    /// </summary>
    private void rpToggleViewState_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {

      ea.Available = false;

      if (ea.SelectionExists) return;



      HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

      if (activeHtmlElement == null)

        return;

      if( !CheckCaretPosition(ea.Caret, activeHtmlElement))

        return;



      if (!CheckElementAvailability(activeHtmlElement))

        return;



      ea.Available = true;

    }

    private void rpToggleViewState_Apply(object sender, ApplyRefactoringEventArgs ea) {

      HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

      if (activeHtmlElement == null)

        return;

      List<HtmlElement> targetElements = new List<HtmlElement>();

      targetElements.Add(activeHtmlElement);

      Apply(targetElements);

    }

    private void rpToggleViewState_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {

      TextView activeView = ea.TextView;

      HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

      if ((activeHtmlElement == null) || (activeView == null))

        return;

      List<HtmlElement> targetElements = new List<HtmlElement>();

      targetElements.Add(activeHtmlElement);

      PreparePreview(activeView, targetElements);

      InvalidatePreviews(ea);

    }

    private void rpToggleViewState_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {

      HidePreview(ea);

    }

    /// <summary>
    /// The cast relies on GetNestedServerControls returning a List. Direct child server controls
    /// are taken as returned, and the active element is appended last only if it passes
    /// CheckElementAvailability.
    /// </summary>
    private void rpToggleViewStateForAllControls_Apply(object sender, ApplyRefactoringEventArgs ea) {

      HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

      if (activeHtmlElement == null)

        return;

      List<HtmlElement> targetElements = (List<HtmlElement>)AspHelper.GetNestedServerControls(activeHtmlElement);

      if (CheckElementAvailability(activeHtmlElement)) {

        targetElements.Add(activeHtmlElement);

        }

      Apply(targetElements);

    }

    /// <summary>
    /// Offered only when the active element has at least one direct child server control; the
    /// active element being eligible on its own is not enough.
    /// </summary>
    private void rpToggleViewStateForAllControls_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {

      ea.Available = false;

      if (ea.SelectionExists) return;

      HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

      if (activeHtmlElement == null)

        return;

      if( !CheckCaretPosition(ea.Caret, activeHtmlElement))

        return;

      List<HtmlElement> targetElements = (List<HtmlElement>)AspHelper.GetNestedServerControls(activeHtmlElement);

      if (targetElements.Count <= 0)

        return;

      ea.Available = true;

    }

    /// <summary>
    /// Builds the same target set as rpToggleViewStateForAllControls_Apply, so the preview shows
    /// the edits that Apply would make.
    /// </summary>
    private void rpToggleViewStateForAllControls_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {

      TextView activeView = ea.TextView;

      HtmlElement activeHtmlElement = GetActiveHtmlElement(ea.CodeActive);

      if ((activeHtmlElement == null) || (activeView == null))

        return;

      List<HtmlElement> targetElements = (List<HtmlElement>)AspHelper.GetNestedServerControls(activeHtmlElement);

      if (CheckElementAvailability(activeHtmlElement)) {

        targetElements.Add(activeHtmlElement);

        }

      PreparePreview(activeView, targetElements);

      InvalidatePreviews(ea);

    }

    private void rpToggleViewStateForAllControls_HidePreview(object sender, HideContentPreviewEventArgs ea) {

      HidePreview(ea);

    }

    private void rpToggleViewState_LanguageSupported(LanguageSupportedEventArgs ea) {

      ea.Handled = AspHelper.IsXmlFamilyLanguage(ea.LanguageID);

    }

    private void rpToggleViewStateForAllControls_LanguageSupported(LanguageSupportedEventArgs ea) {

      ea.Handled = AspHelper.IsXmlFamilyLanguage(ea.LanguageID);

    }

    /// <summary>
    /// Paints a strike-through over each listed range on the view being painted, creating and
    /// disposing one StrikeThrough painter per range.
    /// </summary>
    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {

      foreach (SourceRange range in this.StrikeThroughRanges) {

        using (StrikeThrough painter = new StrikeThrough()) {

          painter.TextView = ea.TextView;

          painter.FillColor = DevExpress.Refactor.Core.RefactorColors.StrikeThrough;

          painter.Range = range;

          painter.Paint(ea.Graphics);

          }

        }

    }



    /// <summary>
    /// InitializeComponent must run first because it creates both providers. LoadUserInterfaceText
    /// then replaces the designer's description and hint text with resource strings.
    /// </summary>
    public ToggleViewStatePlugIn()

      : base() {

      InitializeComponent();

      LoadUserInterfaceText();

      }



    public void LoadUserInterfaceText() {

      rpToggleViewState.Description = RefactorResources.ToggleViewState.Description;

      rpToggleViewState.DisplayName = RefactorResources.ToggleViewState.Name;

      rpToggleViewState.ActionHintText = RefactorResources.ToggleViewState.ActionHintText;

      rpToggleViewStateForAllControls.Description = RefactorResources.ToggleViewStateForAllControls.Description;

      rpToggleViewStateForAllControls.DisplayName = RefactorResources.ToggleViewStateForAllControls.Name;

      rpToggleViewStateForAllControls.ActionHintText = RefactorResources.ToggleViewStateForAllControls.ActionHintText;

      }

  }

}
