/*
 * Offers two refactorings on nullable type references: one rewrites the short form into an
 * explicit Nullable form, and the other does the reverse. Each provider's availability, apply and
 * preview handlers route into shared helpers that first climb from the caret element to the
 * outermost enclosing type reference. Apply deletes that reference's text and inserts the
 * generated replacement. Preview shows the generated text in a floating window and strikes through
 * the old range. Preview state lives in three fields that PreparePreview sets and HidePreview
 * clears, and the foreground paint handler is subscribed only in between.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using System;
using System.Drawing;
using System.ComponentModel;

namespace Refactor_ConvertNullableTypes {
	public class ConvertNullableTypesPlugIn : StandardPlugIn {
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
		/// Tracks whether the paint handler is subscribed, so repeated previews add it only once
		/// and hiding removes it only once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// Range of the type reference being replaced; an empty range means no preview is active,
		/// and both painting and invalidation then do nothing.
		/// </summary>
		private SourceRange _PreviewRange;

		#region IsAvailable
		/// <summary>
		/// Full needs a reference the parser marks nullable (short form), and Short needs one
		/// literally named Nullable; either way the element must sit inside a type reference.
		/// </summary>
		private bool IsAvailable(CheckContentAvailabilityEventArgs ea, ConvertNullableTypes convertTo) {
			TypeReferenceExpression typeRef = GetBaseTypeReference(ea.Element);
			if (typeRef == null)
				return false;
			if ((convertTo == ConvertNullableTypes.Full) && !typeRef.IsNullable)
				return false;
			if ((convertTo == ConvertNullableTypes.Short) && (typeRef.Name != "Nullable"))
				return false;
			// With no selection the caret alone is enough; with a selection it must cover exactly
			// the outermost type reference, not a nested argument or a wider span.
			return !ea.Selection.Exists || IsValidSelection(typeRef, ea.SelectionRange);
		}
		private bool IsValidSelection(TypeReferenceExpression typeRef, SourceRange sr) {
			return typeRef.Range == sr;
		}
		#endregion

		#region GetBaseTypeReference
		/// <summary>
		/// Climbs parents while they are type references, remembering the last one found. For
		/// example, starting at int inside Nullable&lt;int&gt; returns the Nullable reference.
		/// Returns null when the element itself is not a type reference.
		/// </summary>
		private TypeReferenceExpression GetBaseTypeReference(LanguageElement element) {
			if (element == null)
				return null;
			TypeReferenceExpression tr, trBase;
			tr = trBase = element as TypeReferenceExpression;
			while (tr != null) {
				tr = tr.Parent as TypeReferenceExpression;
				if (tr != null)
					trBase = tr;
			}
			return trBase;
		}
		#endregion

		#region Conversion helpers
		/// <summary>
		/// Wraps the underlying type as the single type argument of a new reference, keeps the
		/// original range, and lets the active language render it as text.
		/// </summary>
		private string GetFullNullableNotation(TypeReferenceExpression typeRef) {
			if (typeRef == null)
				return string.Empty;
			TypeReferenceExpressionCollection detailsCol = new TypeReferenceExpressionCollection();
			// The underlying type is a copy, not the element from the parsed file.
			detailsCol.Add((TypeReferenceExpression)SourceModelUtils.GetNullableUnderlyingType(typeRef));
			TypeReferenceExpression newTypeRef = new TypeReferenceExpression("Nullable ", detailsCol, typeRef.Range);
			return SolriNex.Language.GenerateElement(newTypeRef);
		}
		/// <summary>
		/// Rebuilds a reference from the last detail's name and flags it nullable, so the active
		/// language prints it in short form.
		/// </summary>
		private string GetShortNullableNotation(TypeReferenceExpression typeRef) {
			if (typeRef == null)
				return string.Empty;
			ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
			TypeReferenceExpression newTypeRef = eb.BuildTypeReference(typeRef.LastDetail.Name);
			newTypeRef.IsNullable = true;
			return SolriNex.Language.GenerateElement(newTypeRef);
		}
		#endregion
		#region ApplyRefactoring
		private void ConvertType(TextDocument document, SourceRange typeRange, string type) {
			// An empty generated string leaves the document untouched instead of deleting the old
			// type.
			if (document == null || string.IsNullOrEmpty(type))
				return;
			// The start point is captured before deletion so the insert lands where the old text
			// began.
			SourcePoint start = typeRange.Start;
			document.DeleteText(typeRange);
			document.InsertText(start, type);
		}

		private void ApplyRefactoring(TextDocument document, LanguageElement active, ConvertNullableTypes convertTo) {
			TypeReferenceExpression typeRef = GetBaseTypeReference(active);
			if (typeRef == null)
				return;
			string newType;
			if (convertTo == ConvertNullableTypes.Full)
				newType = GetFullNullableNotation(typeRef);
			else
				newType = GetShortNullableNotation(typeRef);
			ConvertType(document, typeRef.Range, newType);
		}
		#endregion
		#region rpConvertToFullNotation
		/// <summary>
		/// Each provider's four handlers differ only in the conversion direction they pass to the
		/// shared helpers.
		/// </summary>
		void rpConvertToFullNotation_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea, ConvertNullableTypes.Full);
		}

		void rpConvertToFullNotation_Apply(object sender, ApplyContentEventArgs ea) {
			ApplyRefactoring(ea.TextDocument, ea.Element, ConvertNullableTypes.Full);
		}

		void rpConvertToFullNotation_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			PreparePreview(ea.Element, ea.TextView, ConvertNullableTypes.Full);
		}

		void rpConvertToFullNotation_HidePreview(object sender, HideContentPreviewEventArgs ea) {
			HidePreview(ea.TextView);
		}
		#endregion
		#region rpConvertToShortNotation
		void rpConvertToShortNotation_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea, ConvertNullableTypes.Short);
		}
		void rpConvertToShortNotation_Apply(object sender, ApplyContentEventArgs ea) {
			ApplyRefactoring(ea.TextDocument, ea.Element, ConvertNullableTypes.Short);
		}

		void rpConvertToShortNotation_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			PreparePreview(ea.Element, ea.TextView, ConvertNullableTypes.Short);
		}

		void rpConvertToShortNotation_HidePreview(object sender, HideContentPreviewEventArgs ea) {
			HidePreview(ea.TextView);
		}
		#endregion
		#region Previews
		private void CreatePreviewWindow(TextView textView, string strPreview) {
			// Reads _PreviewRange, so PreparePreview must set the range before calling this.
			_PreviewWindow = new CodePreviewWindow(textView, _PreviewRange.Top);
			_PreviewWindow.AddCode(strPreview);
			_PreviewWindow.ShowPreview();
		}
		private void InvalidatePreviews(TextView textView) {
			if (_PreviewRange.IsEmpty)
				return;
			// Expand invalidation area by two characters wide and one character high.
			int wInflate = textView.SpaceWidth * 2;
			int hInflate = textView.LineHeight;
			Rectangle invalidateRect = textView.GetRectangleFromRange(_PreviewRange);
			// Inflate grows every side, so with a space width of 7 and a line height of 16 the
			// rectangle becomes 28 wider and 32 taller.
			invalidateRect.Inflate(wInflate, hInflate);
			textView.Invalidate(invalidateRect);
		}
		/// <summary>
		/// Called on every editor foreground paint while subscribed, redrawing the strikethrough
		/// over the stored range.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			// Paint strikethrough
			if (_PreviewRange.IsEmpty)
				return;
			using (StrikeThrough strikeThrough = new StrikeThrough()) {
				strikeThrough.TextView = ea.TextView;
				strikeThrough.FillColor = RefactorColors.StrikeThrough;
				strikeThrough.Range = _PreviewRange;
				// Draw the strikethrough.
				strikeThrough.Paint(ea.Graphics);
			}
		}

		private void PreparePreview(LanguageElement element, TextView textView, ConvertNullableTypes convertTo) {
			// Ensure we're on a valid element.
			TypeReferenceExpression typeRef = GetBaseTypeReference(element);
			if (typeRef == null)
				return;
			string strPreview = string.Empty;
			if (convertTo == ConvertNullableTypes.Short)
				strPreview = GetShortNullableNotation(typeRef);
			else
				strPreview = GetFullNullableNotation(typeRef);
			if (string.IsNullOrEmpty(strPreview))
				return;
			// The stored range drives the window position, the strikethrough and the invalidation
			// that follows.
			_PreviewRange = typeRef.Range.Clone();
			// Ensure paint handler installed.
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Invalidate previous previews.
			InvalidatePreviews(textView);
			// Invalidation runs first so the area is repainted, with the strikethrough, around the
			// new window.
			CreatePreviewWindow(textView, strPreview);
		}

		/// <summary>
		/// Tolerates being called with no preview shown, since each step checks its own state.
		/// </summary>
		private void HidePreview(TextView textView) {
			// Destroy preview window
			if (_PreviewWindow != null) {
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}
			// Remove paint handler
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Invalidate current previews
			InvalidatePreviews(textView);
			// Cleared only after invalidating, because InvalidatePreviews returns early on an
			// empty range and the struck-through area would not repaint.
			_PreviewRange = SourceRange.Empty;
		}
		#endregion

		#region User Interface
		/// <summary>
		/// InitializeComponent must run first, because it creates the providers whose text
		/// LoadUserInterfaceText sets.
		/// </summary>
		public ConvertNullableTypesPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the designer-set description with shared UI text and also sets each provider's
		/// display name.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpConvertToFullNotation.DisplayName = DevExpress.Refactor.Core.UI.UseExplicitNotation.Name;
			rpConvertToFullNotation.Description = DevExpress.Refactor.Core.UI.UseExplicitNotation.Description;

			rpConvertToShortNotation.DisplayName = DevExpress.Refactor.Core.UI.UseShortNotation.Name;
			rpConvertToShortNotation.Description = DevExpress.Refactor.Core.UI.UseShortNotation.Description;
		}
		/// <summary>
		/// Disposing the container also disposes both providers registered with it.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Both providers are created with the components container, which owns them for disposal.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpConvertToShortNotation;
		private DevExpress.Refactor.Core.RefactoringProvider rpConvertToFullNotation;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpConvertToShortNotation = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpConvertToFullNotation = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToShortNotation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToFullNotation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpConvertToShortNotation
			// 
			this.rpConvertToShortNotation.ActionHintText = "";
			this.rpConvertToShortNotation.AutoActivate = true;
			this.rpConvertToShortNotation.AutoUndo = true;
			this.rpConvertToShortNotation.Description = "Converts a nullable type declaration in explicit form (e.g. \"Nullable<int>\") to sh" +
				"ort form (e.g., \"int?\"). ";
			this.rpConvertToShortNotation.ProviderName = "Use Short Notation";
			this.rpConvertToShortNotation.Register = true;
			this.rpConvertToShortNotation.SupportsAsyncMode = false;
			this.rpConvertToShortNotation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToShortNotation_Apply);
			this.rpConvertToShortNotation.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertToShortNotation_HidePreview);
			this.rpConvertToShortNotation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToShortNotation_CheckAvailability);
			this.rpConvertToShortNotation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToShortNotation_PreparePreview);
			// 
			// rpConvertToFullNotation
			// 
			this.rpConvertToFullNotation.ActionHintText = "";
			this.rpConvertToFullNotation.AutoActivate = true;
			this.rpConvertToFullNotation.AutoUndo = true;
			this.rpConvertToFullNotation.Description = "Converts a nullable type declaration in short form (e.g. \"int?\") to its more expli" +
				"cit form (e.g., \"Nullable<int>\").";
			this.rpConvertToFullNotation.ProviderName = "Use Explicit Notation";
			this.rpConvertToFullNotation.Register = true;
			this.rpConvertToFullNotation.SupportsAsyncMode = false;
			this.rpConvertToFullNotation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToFullNotation_Apply);
			this.rpConvertToFullNotation.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertToFullNotation_HidePreview);
			this.rpConvertToFullNotation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToFullNotation_CheckAvailability);
			this.rpConvertToFullNotation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToFullNotation_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToShortNotation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToFullNotation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#endregion
	}
}
