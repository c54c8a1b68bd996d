/*
 * Offers a refactoring that splits a C# string literal at the caret, or around a selection, into
 * pieces joined by plus signs. The CheckAvailability handler accepts only string literals where
 * the caret and both selection ends sit strictly inside the quotes and do not cut through a format
 * item, an escape sequence or, in verbatim literals, a doubled quote. PreparePreview builds the
 * split text as a plain string, shows it in a preview window, and strikes through the original
 * literal through an editor paint subscription that HidePreview removes. Apply edits the document
 * through StringHelper.InsertText, which uses the markers in the inserted text to place the final
 * caret or selection.
 */
namespace Refactor_Strings {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.UserControls;
	using DevExpress.ZenmeRix;
	using DevExpress.Refactor.Core;
	using TextCommands = DevExpress.ZenmeRix.Constants.TextCommands;
	public class SplitStringLiteralPlugIn : StandardPlugIn {
		/// <summary>
		/// These are the pieces of the text inserted at a split point. The @ is appended only for
		/// verbatim literals, so the piece after the plus sign keeps the verbatim prefix.
		/// </summary>
		private const string STR_Plus = "+";
		private const string STR_Space = " ";
		private const string STR_Verbatim = "@";
		/// <summary>
		/// True while EventNexus_EditorPaintForeground is subscribed. PreparePreview can run
		/// repeatedly and uses this flag to add the handler only once; HidePreview removes the
		/// handler only when it was added.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// Range of the literal being previewed. SourceRange.Empty means there is no preview, and
		/// then InvalidatePreviews and the paint handler do nothing.
		/// </summary>
		private SourceRange _PreviewRange;
		private System.ComponentModel.IContainer components;
		private DevExpress.Refactor.Core.RefactoringProvider rpSplitStringLiteral;
		#region Component Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpSplitStringLiteral = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitStringLiteral)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpSplitStringLiteral
			// 
			this.rpSplitStringLiteral.ActionHintText = "";
			this.rpSplitStringLiteral.AutoActivate = true;
			this.rpSplitStringLiteral.AutoUndo = true;
			this.rpSplitStringLiteral.Description = "Splits a string at the caret into two or three strings, based on the caret positi" +
				"on (or a selection) contained within the string.";
			this.rpSplitStringLiteral.ProviderName = "Split String";
			this.rpSplitStringLiteral.Register = true;
			this.rpSplitStringLiteral.SupportsAsyncMode = false;
			this.rpSplitStringLiteral.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitStringLiteral_Apply);
			this.rpSplitStringLiteral.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSplitStringLiteral_HidePreview);
			this.rpSplitStringLiteral.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitStringLiteral_CheckAvailability);
			this.rpSplitStringLiteral.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitStringLiteral_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitStringLiteral)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Boilerplate code
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// The index points into the literal's source text, quotes included, as computed by
		/// IsValidPosition. Format items are checked for every literal. Doubled quotes count as a
		/// unit only in verbatim literals, and backslash escapes only in regular ones.
		/// </summary>
		private bool IsValidSplitString(string stringValue, int position, bool isVerbatim) {
			if(StringHelper.IsSplitFormatItem(stringValue, position))
				return false;
			if(isVerbatim && StringHelper.IsSplitDoubleQuotes(stringValue, position))
				return false;
			if(!isVerbatim && StringHelper.IsSplitEscapeSequence(stringValue, position))
				return false;
			return true;
		}
		private void InsertPlusString(bool selectionExists, SourceRange selection, SourcePoint caret, bool isVerbatim, TextDocument textDocument) {
			if(selectionExists)
				InsertPlusInScopeSelection(selection, isVerbatim, textDocument);
			else
				InsertPlusInCaretPosition(caret, isVerbatim, textDocument);
		}
		/// <summary>
		/// Makes a single split at the caret. The text around the plus sign is passed through
		/// StrUtil.AddQuotes, and the TextCommands.Caret marker tells StringHelper.InsertText to
		/// leave the caret just before the plus sign.
		/// </summary>
		private void InsertPlusInCaretPosition(SourcePoint caret, bool isVerbatim, TextDocument textDocument) {
			string insertionString = STR_Space + TextCommands.Caret + STR_Plus + STR_Space;
			insertionString += isVerbatim ? STR_Verbatim : string.Empty;
			insertionString = SolriNex.StrUtil.AddQuotes(insertionString);
			SourcePoint insertionPoint = caret.Clone();
			StringHelper.InsertText(insertionString, textDocument, insertionPoint);
		}
		/// <summary>
		/// Puts a split point on each side of the selection, so a selection can yield three
		/// literals. The selected text is read, deleted and reinserted between the two plus pieces.
		/// The Caret marker in the first piece and the BlockAnchor marker in the second let
		/// InsertText select the span between them afterwards.
		/// </summary>
		private void InsertPlusInScopeSelection(SourceRange selection, bool isVerbatim, TextDocument textDocument) {
			SourcePoint insertionStart = selection.Start.Clone();
			SourcePoint insertionEnd = selection.End.Clone();
			string stringStart = STR_Space + STR_Plus + STR_Space + TextCommands.Caret;
			stringStart += isVerbatim ? STR_Verbatim : string.Empty;
			stringStart = SolriNex.StrUtil.AddQuotes(stringStart);
			string stringEnd = TextCommands.BlockAnchor + STR_Space + STR_Plus + STR_Space;
			stringEnd += isVerbatim ? STR_Verbatim : string.Empty;
			stringEnd = SolriNex.StrUtil.AddQuotes(stringEnd);
			string insertionString = stringStart + textDocument.GetText(insertionStart, insertionEnd) + stringEnd;
			textDocument.DeleteText(insertionStart, insertionEnd);
			StringHelper.InsertText(insertionString, textDocument, insertionStart);
		}
		/// <summary>
		/// Builds the same plus piece as the Apply path, but without markers, because this text is
		/// used only in the preview string.
		/// </summary>
		private string GetInsertionString(bool isVerbatim) {
			string plusString = STR_Space + STR_Plus + STR_Space;
			plusString += isVerbatim ? STR_Verbatim : string.Empty;
			return SolriNex.StrUtil.AddQuotes(plusString);
		}
		/// <summary>
		/// Returns the literal's text with the plus pieces inserted. When there is no element it
		/// returns an empty string, which PreparePreview treats as nothing to show.
		/// </summary>
		private string GetStringPreview(LanguageElement active, bool selectionExists, SourcePoint caret, SourceRange selection, TextDocument textDocument) {
			if(active == null)
				return string.Empty;
			string strPreview = textDocument.GetText(active.Range.Start, active.Range.End);
			bool isVerbatim = StringHelper.IsVerbatimString(active.Name);
			string plusString = GetInsertionString(isVerbatim);
			if(selectionExists) {
				// The selection end is handled before its start. Inserting at the start first
				// would shift the text, and selection.End would no longer point at the right place
				// in the preview string.
				strPreview = InsertPlusInPreviewString(strPreview, plusString, active.Range.Start, selection.End);
				strPreview = InsertPlusInPreviewString(strPreview, plusString, active.Range.Start, selection.Start);
			}
			else
				strPreview = InsertPlusInPreviewString(strPreview, plusString, active.Range.Start, caret);
			return strPreview;
		}
		private string InsertPlusInPreviewString(string strPreview, string plusString, SourcePoint startElement, SourcePoint insertionPoint) {
			int lineInsertionPlus = insertionPoint.Line - startElement.Line + 1;
			int lineOffset = lineInsertionPlus > 1 ? insertionPoint.Offset - 1 : insertionPoint.Offset - startElement.Offset;
			string strResult = string.Empty;
			int line;
			for(line = 1; line < lineInsertionPlus; line++)
				strResult += SolriNex.StrUtil.GetLineText(strPreview, line);
			string strLine = SolriNex.StrUtil.GetLineText(strPreview, lineInsertionPlus);
			strLine = strLine.Insert(lineOffset, plusString);
			strResult += strLine;
			for(int lineIndex = lineInsertionPlus + 1; lineIndex <= SolriNex.StrUtil.CountLines(strPreview); lineIndex++)
				strResult += SolriNex.StrUtil.GetLineText(strPreview, lineIndex);
			return strResult;
		}
		/// <summary>
		/// Moves the start past the opening quote, plus the @ of a verbatim literal, and the end
		/// back by one, then requires the point to lie strictly between them. For a regular literal
		/// spanning offsets 10 to 15 on one line, the bounds become 11 and 14, so only offsets 12
		/// and 13 qualify.
		/// </summary>
		private bool IsCorrectPosition(LanguageElement element, SourcePoint position, bool isVerbatim) {
			SourcePoint startElement = element.Range.Start.Clone();
			SourcePoint endElement = element.Range.End.Clone();
			startElement.Offset += (isVerbatim ? 2 : 1);
			endElement.Offset -= 1;
			return position > startElement && position < endElement;
		}
		/// <summary>
		/// Converts the point to an index into the literal's text (its Name) by subtracting the
		/// element's start offset, then applies the content rules at that index.
		/// </summary>
		private bool IsValidPosition(LanguageElement element, SourcePoint position) {
			string strExpression = element.Name;
			bool isVerbatim = StringHelper.IsVerbatimString(strExpression);
			if(!IsCorrectPosition(element, position, isVerbatim))
				return false;
			int index = position.Offset - element.Range.Start.Offset;
			return IsValidSplitString(strExpression, index, isVerbatim);
		}
		/// <summary>
		/// A selection is accepted only when both of its ends pass the same checks as the caret.
		/// The caret itself is always checked.
		/// </summary>
		private bool IsAvailable(LanguageElement element, bool selectionExists, SourceRange selection, SourcePoint caret) {
			PrimitiveExpression primitiveExpression = element as PrimitiveExpression;
			if(primitiveExpression == null || primitiveExpression.PrimitiveType != PrimitiveType.String)
				return false;
			if(selectionExists) {
				if(!IsValidPosition(primitiveExpression, selection.Start))
					return false;
				if(!IsValidPosition(primitiveExpression, selection.End))
					return false;
			}
			return IsValidPosition(primitiveExpression, caret);
		}
		private void rpSplitStringLiteral_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret);
		}
		private void rpSplitStringLiteral_Apply(object sender, ApplyContentEventArgs ea) {
			PrimitiveExpression primitiveExpression = ea.Element as PrimitiveExpression;
			if(primitiveExpression == null)
				return;
			InsertPlusString(ea.Selection.Exists, ea.SelectionRange, ea.Caret, StringHelper.IsVerbatimString(primitiveExpression.Name), ea.TextDocument);
		}
		/// <summary>
		/// An empty preview string leaves every preview field unchanged. Otherwise the range is
		/// stored first, because both InvalidatePreviews and the preview window read _PreviewRange.
		/// </summary>
		private void rpSplitStringLiteral_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			string strPreview = GetStringPreview(ea.Element, ea.Selection.Exists, ea.Caret, ea.SelectionRange, ea.TextDocument);
			if(string.IsNullOrEmpty(strPreview))
				return;
			this._PreviewRange = ea.Element.Range.Clone();
			if(!this._HandlingEditorForegroundPaint) {
				this._HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreatePreviewWindow(ea, strPreview);
		}
		/// <summary>
		/// Invalidation runs before _PreviewRange is cleared. InvalidatePreviews does nothing on an
		/// empty range, so this order is needed for the struck-through area to be redrawn without
		/// the line.
		/// </summary>
		private void rpSplitStringLiteral_HidePreview(object sender, HideContentPreviewEventArgs ea) {
			if(this._PreviewWindow != null) {
				this._PreviewWindow.HidePreview();
				this._PreviewWindow = null;
			}
			if(this._HandlingEditorForegroundPaint) {
				this._HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			this._PreviewRange = SourceRange.Empty;
		}
		/// <summary>
		/// Any earlier window is hidden before it is replaced, so repeated preview requests leave
		/// at most one window. The new window is placed at the top of the stored range.
		/// </summary>
		private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string strPreview) {
			if(ea == null)
				return;
			if(this._PreviewWindow != null)
				this._PreviewWindow.HidePreview();
			this._PreviewWindow = new CodePreviewWindow(ea.TextView, this._PreviewRange.Top);
			this._PreviewWindow.AddCode(strPreview);
			this._PreviewWindow.ShowPreview();
		}
		/// <summary>
		/// Inflate widens the literal's rectangle by two space widths on each side and by one line
		/// height above and below, so the whole strike-through area gets repainted.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			if(this._PreviewRange.IsEmpty)
				return;
			int spaceSize = ea.TextView.SpaceWidth * 2;
			int lineHeight = ea.TextView.LineHeight;
			Rectangle bounds = ea.TextView.GetRectangleFromRange(this._PreviewRange);
			bounds.Inflate(spaceSize, lineHeight);
			ea.TextView.Invalidate(bounds);
		}
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			if(this._PreviewRange.IsEmpty)
				return;
			using(StrikeThrough strikeThrough = new StrikeThrough()) {
				strikeThrough.TextView = ea.TextView;
				strikeThrough.FillColor = RefactorColors.StrikeThrough;
				strikeThrough.Range = this._PreviewRange;
				strikeThrough.Paint(ea.Graphics);
			}
		}
		#region Constructors
		/// <summary>
		/// LoadUserInterfaceText must run after InitializeComponent, which creates
		/// rpSplitStringLiteral. Its text replaces the Description set by the designer.
		/// </summary>
		public SplitStringLiteralPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		#endregion
		#region User Interface Text Handling
		public void LoadUserInterfaceText() {
			rpSplitStringLiteral.DisplayName = DevExpress.Refactor.Core.UI.SplitString.Name;
			rpSplitStringLiteral.Description = DevExpress.Refactor.Core.UI.SplitString.Description;
		}
		#endregion

		/// <summary>
		/// The components container holds rpSplitStringLiteral, so disposing the container releases
		/// the provider.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
