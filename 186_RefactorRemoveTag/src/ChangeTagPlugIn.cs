/*
 * Offers an ASP-language refactoring that renames an element's opening and closing tag names
 * together. It is available only when the caret sits inside either tag name of an element that has
 * a close tag, or when the selection equals one of those names exactly. Applying it computes both
 * name ranges and adds them to one linked-identifier container as a single group, so they are
 * edited together. For server controls, the matching Register directive's TagName value joins the
 * group. It then selects the name under the caret. The preview handlers keep the two ranges in
 * fields that the foreground paint handler reads: the handler is subscribed once per preview and
 * highlights both ranges until HidePreview unsubscribes it and clears the fields.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;
using DevExpress.Refactor.Diagnostics;
using RefactorColors = DevExpress.Refactor.Core.RefactorColors;
using UI = DevExpress.Refactor.Core.UI.ChangeTag;

namespace Refactor_RemoveTag {
	public class ChangeTagPlugIn : StandardPlugIn {
		/// <summary>
		/// Code provider whose events drive the refactoring; it is configured in
		/// InitializeComponent and relabelled by LoadUserInterfaceText.
		/// </summary>
		private CodeProvider rpChangeTag;
		private IContainer components = null;
		/// <summary>
		/// Tag name ranges captured by PreparePreview for painting and invalidation; HidePreview
		/// resets them to SourceRange.Empty.
		/// </summary>
		private SourceRange _StartTagRange;
		private SourceRange _EndTagRange;
		/// <summary>
		/// Guards against subscribing the paint handler more than once, since PreparePreview can
		/// run again before HidePreview.
		/// </summary>
		private bool _HandlingEditorForegroundPaint = false;

		#region Construction and Destruction
		public ChangeTagPlugIn() : base() {
			// The provider must exist before LoadUserInterfaceText writes its properties.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Overwrites the designer literals set in InitializeComponent with text from the UI
		/// resource class.
		/// </summary>
		private void LoadUserInterfaceText() {
			rpChangeTag.Description = UI.Description;
			rpChangeTag.DisplayName = UI.Name;
			rpChangeTag.ActionHintText = UI.Name;
		}
		#endregion

		#region Methods
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// Builds the provider and wires its five events, bracketing the property setup with
		/// BeginInit and EndInit.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpChangeTag = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpChangeTag)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpChangeTag.ActionHintText = @"$Change Tag";
			this.rpChangeTag.AutoActivate = true;
			this.rpChangeTag.AutoUndo = true;
			this.rpChangeTag.Description = @"$Changes a <tag></tag> pair to a user-specified tag.";
			this.rpChangeTag.ProviderName = "Change Tag";
			this.rpChangeTag.Register = true;
			this.rpChangeTag.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpChangeTag_CheckAvailability);
			this.rpChangeTag.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpChangeTag_PreparePreview);
			this.rpChangeTag.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpChangeTag_HidePreview);
			this.rpChangeTag.LanguageSupported += new LanguageSupportedEventHandler(this.rpChangeTag_LanguageSupported);
			this.rpChangeTag.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpChangeTag_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpChangeTag)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

	#region Helper Methods
		/// <summary>
		/// ASP directives are rejected before any enclosing HTML element is looked up. With a live
		/// selection, the selection must equal a tag name range exactly; otherwise the caret must
		/// fall within either range.
		/// </summary>
		private bool IsCaretAtPairedTag(LanguageElement element, TextViewSelection selection, SourcePoint caretPos) {
			if (element == null)
				return false;
			if (element is AspDirective)
				return false;
			HtmlElement active = GetActiveHtmlElement(element);
			if (active == null)
				return false;
			if (!active.HasCloseTag)
				return false;
			SourceRange startTag = GetStartTagRange(active);
			SourceRange endTag = GetEndTagRange(active, startTag);
			if (selection != null && selection.Exists) {
				SourceRange selectionRange = selection.LogicalRange;
				return selectionRange == startTag || selectionRange == endTag;
			}
			return startTag.Contains(caretPos) || endTag.Contains(caretPos);
		}

		/// <summary>
		/// Gathers both tag ranges and any Register directive range into one collection and adds it
		/// as a single controlled group, so all of them are edited together. It returns without
		/// changes if any required argument is null.
		/// </summary>
		private void AddRanges(SourceFile file, HtmlElement htmlElement, SourceRange startTagRange, SourceRange endTagRange, IMultiDocumentLinkedIdentifierContainter container) {
			if (file == null || htmlElement == null || container == null)
				return;
			FileSourceRangeCollection ranges = new FileSourceRangeCollection();
			AddTagsRanges(file, startTagRange, endTagRange, ranges);
			AddRegisterDirectiveRanges(file, htmlElement, ranges);
			container.AddRange(ranges, LinkType.Controlled, Propagation.None);
		}

		/// <summary>
		/// Only server controls are also named by a Register directive. The first directive whose
		/// TagName attribute equals the element's TagName contributes its value range, and the loop
		/// stops there. Directives without that attribute are skipped.
		/// </summary>
		private void AddRegisterDirectiveRanges(SourceFile file, HtmlElement htmlElement, FileSourceRangeCollection ranges) {
			if (htmlElement is ServerControlElement == false)
				return;
			LanguageElementCollection registerDirectives = SolriNex.Refactoring.FindAllLanguageElements(file, LanguageElementType.RegisterDirective);
			if (registerDirectives == null || registerDirectives.Count == 0)
				return;
			string tagName = ((ServerControlElement)htmlElement).TagName;
			for (int i = 0; i < registerDirectives.Count; i++) {
				RegisterDirective registerDirective = (RegisterDirective)registerDirectives[i];
				HtmlAttribute attribute = registerDirective.Attributes["TagName"];
				if (attribute == null || tagName != attribute.Value)
					continue;
				ranges.Add(new FileSourceRange(file, attribute.ValueRange));
				return;
			}
		}

		private void AddTagsRanges(SourceFile file, SourceRange startTagRange, SourceRange endTagRange, FileSourceRangeCollection ranges) {
			ranges.Add(new FileSourceRange(file, startTagRange));
			ranges.Add(new FileSourceRange(file, endTagRange));
		}

		/// <summary>
		/// Resolves the element under the caret to itself if it is an HtmlElement, else to its
		/// nearest HtmlElement ancestor, or to null.
		/// </summary>
		private HtmlElement GetActiveHtmlElement(LanguageElement element) {
			if (element == null)
				return null;
			HtmlElement htmlElement = element as HtmlElement;
			if (htmlElement != null)
				return htmlElement;
			return element.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
		}

		/// <summary>
		/// For plain elements, it assumes the element ends with the close tag name followed by one
		/// character. The name length is measured from the start tag range offsets. Example: a
		/// start name "div" at offsets 5 to 8 gives length 3, and an element ending at offset 30
		/// yields an end name range of 26 to 29 on that last line.
		/// </summary>
		private SourceRange GetEndTagRange(HtmlElement htmlElement, SourceRange startTagRange) {
			if (htmlElement == null)
				return SourceRange.Empty;
			if (htmlElement is ServerControlElement)
				return ((ServerControlElement)htmlElement).CloseTagNameRange;
			int startTagNameLength = startTagRange.End.Offset - startTagRange.Start.Offset;
			SourcePoint elementCloseTagNameEnd = htmlElement.Range.End;
			int elementCloseTagNameEndLine = elementCloseTagNameEnd.Line;
			int elementCloseTagNameEndOffset = elementCloseTagNameEnd.Offset;
			return new SourceRange(elementCloseTagNameEndLine, elementCloseTagNameEndOffset - startTagNameLength - 1, elementCloseTagNameEndLine, elementCloseTagNameEndOffset - 1);
		}

		/// <summary>
		/// Server controls expose their tag name range separately; other elements use NameRange.
		/// </summary>
		private SourceRange GetStartTagRange(HtmlElement htmlElement) {
			if (htmlElement == null)
				return SourceRange.Empty;
			if (htmlElement is ServerControlElement)
				return ((ServerControlElement)htmlElement).TagNameRange;
			return htmlElement.NameRange;
		}

		/// <summary>
		/// Logs and returns without changes when the element has no file. Invalidate afterwards
		/// refreshes the linked identifiers shown in that document.
		/// </summary>
		private void ChangeTag(HtmlElement htmlElement, SourceRange startTagRange, SourceRange endTagRange) {
			SourceFile file = htmlElement.FileNode;
			if (file == null) {
				Log.SendErrorWithStackTrace("Active SourceFile is null.");
				return;
			}
			var container = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
			AddRanges(file, htmlElement, startTagRange, endTagRange, container);
			SolriNex.LinkedIdentifiers.Invalidate((TextDocument)file.Document);
		}

		/// <summary>
		/// Selects the whole tag name that contains the caret, checking the start tag first; any
		/// other caret position falls through to the end tag.
		/// </summary>
		private void SelectTag(TextViewSelection selection, SourceRange startTagRange, SourceRange endTagRange, SourcePoint caretPos) {
			if (selection == null)
				return;
			if (startTagRange.Contains(caretPos)) {
				selection.Set(startTagRange.End, startTagRange.Start);
				return;
			}
			selection.Set(endTagRange.End, endTagRange.Start);
		}

		/// <summary>
		/// Links the tags first and then moves the selection onto the tag under the caret; a null
		/// selection or element is logged and nothing changes.
		/// </summary>
		private void ApplyRefactoring(TextViewSelection selection, HtmlElement htmlElement, SourcePoint caretPos) {
			if (selection == null) {
				Log.SendErrorWithStackTrace("Active TextViewSelection is null.");
				return;
			}
			if (htmlElement == null) {
				Log.SendErrorWithStackTrace("Active HtmlElement is null.");
				return;
			}
			SourceRange startTagRange = GetStartTagRange(htmlElement);
			SourceRange endTagRange = GetEndTagRange(htmlElement, startTagRange);
			ChangeTag(htmlElement, startTagRange, endTagRange);
			SelectTag(selection, startTagRange, endTagRange, caretPos);
		}
	#endregion

	#region Event Methods
		private void rpChangeTag_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Handled is true only for languages that AspHelper classifies as ASP.
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}

		private void rpChangeTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			// Availability is left unchanged when the caret is not on a paired tag.
			if (IsCaretAtPairedTag(ea.Element, ea.TextView.Selection, ea.Caret))
				ea.Availability = RefactoringAvailability.Available;
		}

		private void rpChangeTag_Apply(object sender, ApplyRefactoringEventArgs ea) {
			HtmlElement htmlElement = GetActiveHtmlElement(ea.Element);
			ApplyRefactoring(ea.TextView.Selection, htmlElement, ea.Caret);
		}

		private void rpChangeTag_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			HtmlElement active = GetActiveHtmlElement(ea.Element);
			if (active == null)
				return;
			// Stored in fields because the paint handler receives only paint arguments, not the
			// element.
			_StartTagRange = GetStartTagRange(active);
			_EndTagRange = GetEndTagRange(active, _StartTagRange);
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Repaints the tag areas so the highlight appears.
			InvalidatePreviews(ea);
		}

		private void rpChangeTag_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Runs before the fields are reset, because InvalidatePreviews reads _StartTagRange
			// and _EndTagRange to find the areas to repaint.
			InvalidatePreviews(ea);
			_StartTagRange = SourceRange.Empty;
			_EndTagRange = SourceRange.Empty;
		}

		/// <summary>
		/// Paints both stored ranges with a brush in the ChangeCode color; the brush and the
		/// highlighter are disposed after each paint.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			using (var strikethrough = new BrushStrokeHighlighter()) {
				using (var brush = new System.Drawing.SolidBrush(RefactorColors.ChangeCode)) {
					strikethrough.Paint(ea.Graphics, ea.TextView, _StartTagRange, brush);
					strikethrough.Paint(ea.Graphics, ea.TextView, _EndTagRange, brush);
				}
			}
		}

		/// <summary>
		/// Inflates each tag rectangle by two space widths horizontally and one line height
		/// vertically, so the edges of the highlight are repainted too. Example: a space width of 7
		/// and a line height of 16 grow a rectangle by 14 px on the left and right and by 16 px on
		/// the top and bottom.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			int xBuffer = ea.TextView.SpaceWidth * 2;
			int yBuffer = ea.TextView.LineHeight;
			System.Drawing.Rectangle startTagRect = ea.TextView.GetRectangleFromRange(_StartTagRange);
			System.Drawing.Rectangle endTagRect = ea.TextView.GetRectangleFromRange(_EndTagRange);
			startTagRect.Inflate(xBuffer, yBuffer);
			endTagRect.Inflate(xBuffer, yBuffer);
			ea.TextView.Invalidate(startTagRect);
			ea.TextView.Invalidate(endTagRect);
		}
		#endregion
	}
}
