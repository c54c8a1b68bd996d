/*
 * Offers a refactoring that deletes an element's start and end tags (in XAML, the whole element
 * range), previewed by striking through the text to be removed. CheckAvailability does the main
 * work: it validates the caret or selection against the element and stores the ranges to delete in
 * _StrikethroughStart and _StrikethroughEnd. PreparePreview, the paint handler and Apply then read
 * those fields, so availability must be checked before preview or apply. _IsXamlLanguage, set in
 * LanguageSupported, selects whole-element ranges, and _NeedDoubleInvalidating tells painting and
 * invalidation whether the end range is separate.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using System;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;
using System.Collections;
using StrikeThrough = DevExpress.SolriNex.Core.StrikeThrough;
using RefactorColors = DevExpress.Refactor.Core.RefactorColors;
using UI = DevExpress.Refactor.Core.UI.RemoveTag;

namespace Refactor_RemoveTag {
	public class RemoveTagPlugIn : StandardPlugIn {
		#region DevExpress Generated Stuff
		/// <summary>
		/// Code provider whose events drive the refactoring.
		/// </summary>
		CodeProvider rpRemoveTag;
		private IContainer components = null;

		public RemoveTagPlugIn() : base() {
			// This call is required by the Designer.
			InitializeComponent();
			LoadUserInterfaceText();

		}
		/// <summary>
		/// Replaces the designer literals set in InitializeComponent with text from the UI resource
		/// class.
		/// </summary>
		private void LoadUserInterfaceText() {
			rpRemoveTag.Description = UI.Description;
			rpRemoveTag.DisplayName = UI.Name;
			rpRemoveTag.ActionHintText = UI.Name;
		}

		#region PlugIn methods
		public override void InitializePlugIn() {
			base.InitializePlugIn();

		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();

		}
		#endregion
		#endregion

		#region DevExpress Generated Stuff
		/// <summary>
		/// Builds the provider and wires its five events between BeginInit and EndInit.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpRemoveTag = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTag)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpRemoveTag.ActionHintText = @"$";
			this.rpRemoveTag.AutoActivate = true;
			this.rpRemoveTag.AutoUndo = true;
			this.rpRemoveTag.Description = @"$Removes a tag pair while preserving inner content.";
			this.rpRemoveTag.ExclusiveAvailabilityBehavior = DevExpress.SolriNex.Core.ExclusiveAvailabilityBehavior.FirstToFirst;
			this.rpRemoveTag.ProviderName = "Remove Tag";
			this.rpRemoveTag.Register = true;
			this.rpRemoveTag.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveTag_CheckAvailability);
			this.rpRemoveTag.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveTag_PreparePreview);
			this.rpRemoveTag.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveTag_HidePreview);
			this.rpRemoveTag.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpRemoveTag_LanguageSupported);
			this.rpRemoveTag.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveTag_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTag)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Fields
		/// <summary>
		/// Keeps the paint handler subscribed at most once per preview.
		/// </summary>
		bool _HandlingEditorForegroundPaint = false;
		/// <summary>
		/// Reflects the language passed to the most recent LanguageSupported call.
		/// </summary>
		bool _IsXamlLanguage = false;
		/// <summary>
		/// True only when the start and end strike ranges are distinct tags that must each be
		/// painted and invalidated; it is false when both fields hold the same range.
		/// </summary>
		bool _NeedDoubleInvalidating = false;
		#endregion

		#region Helper Methods
		/// <summary>
		/// In XAML, the root element and elements whose name has no dot are rejected. On success it
		/// stores the strike ranges as a side effect, and availability then requires both to be
		/// non-empty.
		/// </summary>
		private bool IsCaretAtNonEmptyHtmlElement(LanguageElement element, TextViewSelection selection) {
			if (element == null || element.ElementType == LanguageElementType.AspDirective)
				return false;
			if (_IsXamlLanguage) {
				// Check if file is root element
				if (element.Parent is SourceFile || !element.Name.Contains("."))
					return false;
			}

			HtmlElement active = GetActiveHtmlElement(element);
			if (active == null)
				return false;
			if (active.IsEmptyTag)
				return false;

			SourceRange elementRange = active.Range;

			SourceRange innerRange = active.InnerRange;
			if (elementRange.IsEmpty || innerRange.IsEmpty)
				return false;

			if (selection == null || selection.Exists == false) {
				// The caret comes from SolriNex.Caret, since no caret position is passed in; it
				// must lie in the element but outside its inner range, that is, on a tag.
				SourcePoint caretPoint = SolriNex.Caret.SourcePoint;
				if (elementRange.Contains(caretPoint) == false || innerRange.Contains(caretPoint) == true)
					return false;
			} else {
				if (!IsValidSelection(elementRange, innerRange, selection.LogicalRange))
					return false;
			}
			DetermineStrikeThroughRange(active, elementRange, innerRange);
			return _StrikethroughStart.IsEmpty == false && _StrikethroughEnd.IsEmpty == false;
		}

		private HtmlElement GetActiveHtmlElement(LanguageElement element) {
			if (element == null)
				return null;
			HtmlElement htmlElement = element as HtmlElement;
			if (htmlElement != null)
				return htmlElement;
			return element.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
		}

		/// <summary>
		/// Accepts a selection inside the element whose endpoints are not strictly inside the
		/// content. Trimming the inner range lets an endpoint sit on the content's first or last
		/// position, where a tag meets it.
		/// </summary>
		private bool IsValidSelection(SourceRange elementRange, SourceRange innerRange, SourceRange selectionRange) {
			if (selectionRange == SourceRange.Empty)
				return false;
			SourceRange innerRangeWithoutBounds = GetRangeWithoutBounds(innerRange);
			return elementRange.Contains(selectionRange) && innerRangeWithoutBounds.Contains(selectionRange.Start) == false && innerRangeWithoutBounds.Contains(selectionRange.End) == false;
		}

		/// <summary>
		/// Shifts the start by OffsetPoint(0, 1) and the end by OffsetPoint(0, -1); an empty range
		/// is returned as is.
		/// </summary>
		private SourceRange GetRangeWithoutBounds(SourceRange range) {
			if (range == SourceRange.Empty)
				return range;
			SourcePoint start = range.Start.OffsetPoint(0, 1);
			SourcePoint end = range.End.OffsetPoint(0, -1);
			return new SourceRange(start, end);
		}

		/// <summary>
		/// Ranges to strike through and delete, filled by DetermineStrikeThroughRange during the
		/// availability check.
		/// </summary>
		SourceRange _StrikethroughStart = SourceRange.Empty;
		SourceRange _StrikethroughEnd = SourceRange.Empty;
		/// <summary>
		/// Outside XAML, the start range runs from the element start to the inner start (the
		/// opening tag), and the end range runs from the inner end to the element end (the closing
		/// tag). Processing instructions, declarations and XAML elements put the whole element in
		/// both fields.
		/// </summary>
		private void DetermineStrikeThroughRange(HtmlElement htmlElement, SourceRange elementRange, SourceRange innerRange) {
			if (elementRange == SourceRange.Empty)
				return;
			// Handle XML Processing Instruction element (<? ?>) and XmlDeclaration elements (<!DOCTYPE>)
			if (htmlElement.ElementType == LanguageElementType.XmlProcessingInstruction || htmlElement.ElementType == LanguageElementType.XmlDeclaration) {
				_StrikethroughStart = elementRange;
				_StrikethroughEnd = elementRange;
				_NeedDoubleInvalidating = false;
				return;
			}
			if (_IsXamlLanguage == false) {
				_StrikethroughStart = new SourceRange(elementRange.Start, innerRange.Start);
				_StrikethroughEnd = new SourceRange(innerRange.End, elementRange.End);
				_NeedDoubleInvalidating = true;
			} else {
				_StrikethroughStart = new SourceRange(elementRange.Start, elementRange.End);
				_StrikethroughEnd = new SourceRange(elementRange.Start, elementRange.End);
				_NeedDoubleInvalidating = false;
			}
		}

		private ArrayList GetStartTagLineNumbers() {
			ArrayList startTagLineNumbers = new ArrayList();
			int startTagStart = _StrikethroughStart.Start.Line;
			int startTagEnd = _StrikethroughStart.End.Line;
			for (int i = startTagStart; i <= startTagEnd; i++) {
				startTagLineNumbers.Add(i);
			}
			return startTagLineNumbers;
		}
		#endregion

		#region Event Methods
		private void rpRemoveTag_Apply(object sender, ApplyRefactoringEventArgs ea) {
			TextDocument document = ea.TextDocument;
			ArrayList startTagLineNumbers = GetStartTagLineNumbers();
			// Binding the end range to the document keeps it on its text while the start range is
			// deleted; the binding is removed at the end.
			_StrikethroughEnd.BindToCode(document);
			document.DeleteText(_StrikethroughStart);
			// Deletes each recorded line that is left blank once the start tag is gone.
			foreach (int lineNumber in startTagLineNumbers) {
				if (SolriNex.StrUtil.IsNullOrEmpty(document.GetLine(lineNumber).Trim()))
					document.DeleteLine(lineNumber);
			}
			// In XAML the start range already covered the whole element, so there is no separate
			// end range to delete.
			if (_IsXamlLanguage == false) {
				// Captured before deletion so that the blank-line check looks at the line where
				// the end tag was.
				int endTagLineNumber = _StrikethroughEnd.Start.Line;
				document.DeleteText(_StrikethroughEnd);
				if (SolriNex.StrUtil.IsNullOrEmpty(document.GetLine(endTagLineNumber).Trim()))
					document.DeleteLine(endTagLineNumber);
			}
			_StrikethroughEnd.RemoveBinding();
		}

		private void rpRemoveTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			if (IsCaretAtNonEmptyHtmlElement(ea.Element, ea.TextView.Selection))
				ea.Availability = RefactoringAvailability.Available;
		}

		private void rpRemoveTag_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Sets the XAML flag on every language query, so later checks use the language most
			// recently queried.
			_IsXamlLanguage = ea.LanguageID == "XAML";
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}

		/// <summary>
		/// Relies on the ranges already stored by CheckAvailability.
		/// </summary>
		private void rpRemoveTag_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			if (_HandlingEditorForegroundPaint == false) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		private void rpRemoveTag_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		/// <summary>
		/// Always draws the start range; the end range is drawn only outside XAML and only when it
		/// differs from the start.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			using (StrikeThrough strikethrough = new StrikeThrough()) {
				strikethrough.TextView = ea.TextView;
				strikethrough.FillColor = RefactorColors.StrikeThrough;
				strikethrough.Range = _StrikethroughStart;
				strikethrough.Paint(ea.Graphics);
			}
			if (_IsXamlLanguage || _NeedDoubleInvalidating == false)
				return;
			using (StrikeThrough strikethrough = new StrikeThrough()) {
				strikethrough.TextView = ea.TextView;
				strikethrough.FillColor = RefactorColors.StrikeThrough;
				strikethrough.Range = _StrikethroughEnd;
				strikethrough.Paint(ea.Graphics);
			}
		}

		/// <summary>
		/// Only the start rectangle is inflated, by two space widths horizontally and one line
		/// height vertically. The end rectangle is invalidated only when the end range is painted
		/// separately.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			int xBuffer = ea.TextView.SpaceWidth * 2;
			int yBuffer = ea.TextView.LineHeight;
			System.Drawing.Rectangle startRect = ea.TextView.GetRectangleFromRange(_StrikethroughStart);
			System.Drawing.Rectangle endRect = ea.TextView.GetRectangleFromRange(_StrikethroughEnd);
			startRect.Inflate(xBuffer, yBuffer);
			ea.TextView.Invalidate(startRect);
			if (_IsXamlLanguage == false && _NeedDoubleInvalidating == true) {
				ea.TextView.Invalidate(endRect);
			}
		}
		#endregion
	}
}
