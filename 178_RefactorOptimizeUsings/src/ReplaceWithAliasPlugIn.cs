/*
 * Offers an editor refactoring for a caret placed on a type reference whose name matches an alias
 * declared in the same file. When applied, it replaces that reference's text with the alias's
 * namespace reference name. CheckAvailability enables the provider and records the alias target
 * text. PreparePreview stores the element's range, hooks editor foreground painting once to draw
 * an insert marker and a strike-through, and opens a code preview window. HidePreview removes the
 * window and the paint hook, then repaints. The private fields carry these values from one event
 * handler to the next.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using SolriNex = DevExpress.SolriNex.Core.SolriNex;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Diagnostics;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using RefactorColors = DevExpress.Refactor.Core.RefactorColors;

namespace Refactor_OptimizeUsings {
	/// <summary>
	/// Each refactoring handler below is attached to rpReplaceWithAlias's events inside
	/// InitializeComponent.
	/// </summary>
	public class ReplaceWithAliasPlugIn : StandardPlugIn {
		#region Class members
		public ReplaceWithAliasPlugIn() {
			//
			// Required for Designer support
			//
			InitializeComponent();

			// This call must follow InitializeComponent, because rpReplaceWithAlias does not exist
			// before it.
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Overwrites the "$"-prefixed texts set by the designer with the values taken from
		/// ReplaceWithAlias.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpReplaceWithAlias.DisplayName = ReplaceWithAlias.Name;
			rpReplaceWithAlias.Description = ReplaceWithAlias.Description;
			rpReplaceWithAlias.ActionHintText = ReplaceWithAlias.ActionHintText;
		}
		#endregion
		#region PlugIn Standard Overrides
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		/// <summary> 
		/// For Component Designer support -- do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpReplaceWithAlias = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithAlias)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpReplaceWithAlias
			// 
			this.rpReplaceWithAlias.ActionHintText = "$Replace with Alias";
			this.rpReplaceWithAlias.AutoActivate = true;
			this.rpReplaceWithAlias.AutoUndo = true;
			this.rpReplaceWithAlias.Description = "$Replaces the type at the caret position with an existing type alias.";
			this.rpReplaceWithAlias.ProviderName = "Replace with Alias";
			this.rpReplaceWithAlias.Register = true;
			this.rpReplaceWithAlias.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceWithAlias_CheckAvailability);
			this.rpReplaceWithAlias.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceWithAlias_PreparePreview);
			this.rpReplaceWithAlias.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpReplaceWithAlias_HidePreview);
			this.rpReplaceWithAlias.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceWithAlias_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithAlias)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		RefactoringProvider rpReplaceWithAlias;

		/// <summary>
		/// Holds the text shown in the preview window. Apply clears it when it finishes.
		/// </summary>
		private string _AliasExpansion;
		/// <summary>
		/// Guards against subscribing to EditorPaintForeground more than once while a preview stays
		/// open.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// The range of the element being previewed. It is read by the painting and invalidation
		/// code.
		/// </summary>
		private SourceRange _ActiveReplaceRange;
		private CodePreviewWindow _CodePreviewWindow;

		#region Helpers
		/// <summary>
		/// Uses ordinal, case-sensitive string equality and returns the first alias in file order.
		/// A null or empty name returns null without any search.
		/// </summary>
		private NamespaceReference FindNamespaceReferenceAlias(string name) {
			if (SolriNex.StrUtil.IsNullOrEmpty(name))
				return null;
			LanguageElement fileNode = SolriNex.Source.ActiveFileNode;
			LanguageElementCollection namespaceReferences = SolriNex.Refactoring.FindAllNamespaceReferences(fileNode, true);
			foreach (NamespaceReference namespaceReference in namespaceReferences) {
				if (namespaceReference.IsAlias && namespaceReference.AliasName == name)
					return namespaceReference;
			}
			return null;
		}
		#endregion

		private void rpReplaceWithAlias_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			// Clears the value first, so an earlier caret position cannot leave stale preview text
			// behind.
			_AliasExpansion = string.Empty;
			TypeReferenceExpression trEx = ea.Element as TypeReferenceExpression;
			if (trEx == null)
				return;
			if (trEx.Name == null)
				return;
			// The refactoring is offered only when no text is selected.
			if (ea.TextView.Selection.Exists)
				return;
			SourceFile file = trEx.FileNode;
			if (file == null)
				return;
			Expression alias = file.GetAlias(trEx.Name);
			if (alias == null)
				return;
			_AliasExpansion = ea.TextDocument.GetText(alias.Range);
			ea.Availability = RefactoringAvailability.Available;
		}
		/// <summary>
		/// Builds the replacement text from the namespace reference's Name rather than reusing the
		/// preview text stored by CheckAvailability.
		/// </summary>
		private void rpReplaceWithAlias_Apply(object sender, ApplyRefactoringEventArgs ea) {
			TypeReferenceExpression trEx = ea.Element as TypeReferenceExpression;
			if (trEx == null) {
				Log.SendErrorWithStackTrace("Active TypeReferenceExpression is null.");
				return;
			}
			NamespaceReference namespaceRef = FindNamespaceReferenceAlias(trEx.Name);
			if (namespaceRef == null) {
				Log.SendErrorWithStackTrace("Can't find alias namespace reference.");
				return;
			}
			_AliasExpansion = namespaceRef.Name;
			if (SolriNex.StrUtil.IsNullOrEmpty(_AliasExpansion)) {
				Log.SendErrorWithStackTrace("Can't obtain alias expansion value.");
				return;
			}
			try {
				// Takes the start point before the delete, because the element's range no longer
				// matches the text afterwards.
				SourcePoint point = trEx.Range.Start;
				ea.TextDocument.DeleteText(trEx.Range);
				SourceRange newRange = ea.TextDocument.InsertText(point, _AliasExpansion);
				SolriNex.Caret.MoveTo(newRange.Top);
			}
			finally {
				// Clears the expansion even if the edit throws, so it does not carry into a later
				// preview.
				_AliasExpansion = string.Empty;
			}
		}
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea) {
			// Hides any existing window first, so only one preview is ever on screen.
			if (_CodePreviewWindow != null)
				_CodePreviewWindow.HidePreview();
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, _ActiveReplaceRange.Top);
			_CodePreviewWindow.AddCode(_AliasExpansion);
			_CodePreviewWindow.ShowPreview();
		}
		private void rpReplaceWithAlias_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			if (ea.Element == null)
				return;
			_ActiveReplaceRange = ea.Element.Range;
			// The flag makes repeated PreparePreview calls for new elements add the paint handler
			// only once.
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Invalidating the area forces a repaint, and that repaint runs
			// EventNexus_EditorPaintForeground for the new range.
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea);
		}
		private void rpReplaceWithAlias_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if (_CodePreviewWindow != null) {
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				// Removing a fresh delegate works because delegates compare equal when their
				// target and method match.
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Repaints the last previewed range to erase the markers once the handler has been
			// detached.
			InvalidatePreviews(ea);
		}
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			// Rectangle.Inflate grows both sides. With a SpaceWidth of 7 and a LineHeight of 16,
			// the rectangle widens by 28 and grows 32 taller.
			int hPadding = ea.TextView.SpaceWidth * 2;
			int vPadding = ea.TextView.LineHeight;
			Rectangle renameRect = ea.TextView.GetRectangleFromRange(_ActiveReplaceRange);
			renameRect.Inflate(hPadding, vPadding);
			ea.TextView.Invalidate(renameRect);
		}
		/// <summary>
		/// Draws the insert marker at the range's top and strikes through the whole range. Both
		/// painters are disposed after each paint.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			using (InsertSymbol painter = new InsertSymbol()) {
				painter.TextView = ea.TextView;
				painter.FillColor = RefactorColors.InsertSymbol;
				painter.Point = _ActiveReplaceRange.Top;
				painter.Paint(ea.Graphics);
			}
			using (StrikeThrough painter = new StrikeThrough()) {
				painter.TextView = ea.TextView;
				painter.FillColor = RefactorColors.StrikeThrough;
				painter.Range = _ActiveReplaceRange;
				painter.Paint(ea.Graphics);
			}
		}
	}
}
