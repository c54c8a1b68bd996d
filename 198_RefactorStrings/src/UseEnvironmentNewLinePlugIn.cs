/*
 * Offers a refactoring that replaces a string literal written exactly as "\r\n" with
 * Environment.NewLine. CheckAvailability offers it only for that literal, only when any selection
 * covers exactly the literal, and only outside a constant declaration. PreparePreview shows the
 * replacement in a preview window and strikes through the literal through an editor paint
 * subscription that HidePreview removes. Apply swaps the text and declares a reference to the
 * System namespace.
 */
namespace Refactor_Strings {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.UserControls;
	using DevExpress.Refactor.Core;
	public class UseEnvironmentNewLinePlugIn : StandardPlugIn {
		private const string STR_EnvironmentNewLine = "Environment.NewLine";
		/// <summary>
		/// Tracks whether the paint handler is subscribed, so repeated PreparePreview calls add it
		/// once and HidePreview removes it only when it was added.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// Range of the literal being previewed. SourceRange.Empty means there is no preview, which
		/// turns off invalidation and painting.
		/// </summary>
		private SourceRange _PreviewRange;
		private System.ComponentModel.IContainer components;
		private DevExpress.Refactor.Core.RefactoringProvider rpUseNewLine;
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpUseNewLine = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpUseNewLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpUseNewLine
			// 
			this.rpUseNewLine.ActionHintText = "";
			this.rpUseNewLine.AutoActivate = true;
			this.rpUseNewLine.AutoUndo = true;
			this.rpUseNewLine.Description = "Replaces \"\\r\\n\" on Environment.NewLine constant.";
			this.rpUseNewLine.ProviderName = "Use Environment.NewLine";
			this.rpUseNewLine.Register = true;
			this.rpUseNewLine.SupportsAsyncMode = false;
			this.rpUseNewLine.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseNewLine_Apply);
			this.rpUseNewLine.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpUseNewLine_HidePreview);
			this.rpUseNewLine.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseNewLine_CheckAvailability);
			this.rpUseNewLine.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseNewLine_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpUseNewLine)).EndInit();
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
		/// Each failing check returns without touching ea.Available; only a literal that passes
		/// every check sets it to true. Name is compared with the literal's source text, quotes and
		/// backslashes included, so forms such as "\n" or a verbatim literal do not match.
		/// </summary>
		private void rpUseNewLine_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			PrimitiveExpression primitive = ea.Element as PrimitiveExpression;
			if(primitive == null)
				return;
			if(primitive.Name != "\"\\r\\n\"")
				return;
			if(ea.SelectionExists && ea.SelectionRange != primitive.Range)
				return;
			// Not offered inside a constant declaration, which cannot take Environment.NewLine.
			if(primitive.GetParent(LanguageElementType.Const) != null)
				return;
			ea.Available = true;
		}
		/// <summary>
		/// The range is copied before the literal's text is deleted, and its start is where
		/// Environment.NewLine is inserted. The System reference is declared because the inserted
		/// text is not namespace-qualified.
		/// </summary>
		private void rpUseNewLine_Apply(object sender, ApplyContentEventArgs ea) {
			PrimitiveExpression primitive = ea.Element as PrimitiveExpression;
			if(primitive == null)
				return;
			SourceRange primitiveRange = primitive.Range.Clone();
			ea.TextDocument.DeleteText(primitiveRange);
			ea.TextDocument.InsertText(primitiveRange.Start, STR_EnvironmentNewLine);
			SolriNex.Source.DeclareNamespaceReference("System");
		}
		/// <summary>
		/// Hides any previous window before creating a new one at the top of the literal. The
		/// window's content is the constant text alone, not the surrounding code.
		/// </summary>
		private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea) {
			if(ea == null)
				return;
			if(this._PreviewWindow != null)
				this._PreviewWindow.HidePreview();
			this._PreviewWindow = new CodePreviewWindow(ea.TextView, this._PreviewRange.Top);
			this._PreviewWindow.AddCode(STR_EnvironmentNewLine);
			this._PreviewWindow.ShowPreview();
		}
		/// <summary>
		/// _PreviewRange is set before InvalidatePreviews and CreatePreviewWindow, because both of
		/// them read it.
		/// </summary>
		private void rpUseNewLine_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			PrimitiveExpression primitive = ea.Element as PrimitiveExpression;
			if(primitive == null)
				return;
			this._PreviewRange = primitive.Range.Clone();
			if(!this._HandlingEditorForegroundPaint) {
				this._HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreatePreviewWindow(ea);
		}
		/// <summary>
		/// Invalidates before clearing _PreviewRange, because InvalidatePreviews skips an empty
		/// range and the struck-through area needs to be redrawn without the line.
		/// </summary>
		private void rpUseNewLine_HidePreview(object sender, HideContentPreviewEventArgs ea) {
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
		/// Widens the literal's rectangle by two space widths on each side and by one line height
		/// above and below before invalidating it.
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
		/// <summary>
		/// Draws the strike-through over the previewed literal on each foreground paint. The
		/// StrikeThrough object is disposed after each paint.
		/// </summary>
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
		public UseEnvironmentNewLinePlugIn() {
			// The following call is required for the Component Designer.
			InitializeComponent();
		}
		/// <summary>
		/// Disposing components also disposes rpUseNewLine, which was created inside that
		/// container.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
