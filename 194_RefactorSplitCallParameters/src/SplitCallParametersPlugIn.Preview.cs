/*
 * Previews the split in the editor. When a preview is requested, it reads the arguments of the
 * element that the availability check cloned into _Active, invalidates their screen areas and
 * draws an arrow for each argument that will be moved. It also hooks a foreground paint handler
 * that brush-highlights those same arguments. Hiding the preview removes the arrows, unhooks the
 * handler, repaints the areas and clears _Parameters, which turns the handler into a no-op.
 */
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_SplitCallParameters {
	partial class SplitCallParametersPlugIn {
		private void DrawPreviewArrows(PrepareRefactoringPreviewEventArgs ea) {
			// The array is sized for one arrow per argument. Slots for arguments that need no
			// break stay null, and HidePreview skips them.
			_Arrows90List = new Arrow90[_Parameters.Count];
			int arrowIdx = 0;
			int firstParamIdx = Options.IndentFirst ? 0 : 1;
			// Argument 0 is skipped unless IndentFirst is set, as in SplitCallParameters, so the
			// arrows mark exactly the arguments that Apply will move.
			for (int ndxParam = _Parameters.Count - 1; ndxParam >= firstParamIdx; ndxParam--) {
				LanguageElement param = _Parameters[ndxParam];
				LanguageElement prevParam = ndxParam > 0 ? _Parameters[ndxParam - 1] : null;
				if (NeedToInsertLineSplitter(param, prevParam)) {
					Arrow90 arrow = new Arrow90();
					arrow.FillColor = RefactorColors.ArrowFill;
					arrow.OutlineColor = RefactorColors.ArrowOutline;
					arrow.Point = param.Range.End;
					arrow.HorizontalOffset = ea.TextView.SpaceWidth / 2;
					arrow.TextView = ea.TextView;
					_Arrows90List[arrowIdx] = arrow;
					arrow.Show();
					arrowIdx++;
				}
			}
		}

		private void rpSplitParameters_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			_Parameters = ParamsHelper.GetParametersCollection(_Active);
			if (_Parameters == null || _Parameters.Count == 0) return;
			// The flag keeps the paint handler from being added twice if the preview is prepared
			// again before it is hidden.
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			DrawPreviewArrows(ea);
		}

		private void rpSplitParameters_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if (_Arrows90List != null && _Arrows90List.Length > 0) {
				for (int i = 0; i < _Arrows90List.Length; i++) {
					if (_Arrows90List[i] == null) continue;
					_Arrows90List[i].Hide();
					_Arrows90List[i] = null;
				}
				_Arrows90List = null;
			}
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			_Parameters = null;
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			if (_Parameters == null) return;
			int width = ea.TextView.SpaceWidth * 2;
			int height = ea.TextView.LineHeight;
			for (int i = 0; i < _Parameters.Count; i++) {
				LanguageElement param = _Parameters[i];
				Rectangle rect = ea.TextView.GetRectangleFromLanguageElement(param);
				// Inflate grows every side. Each rectangle therefore widens by four space widths
				// and grows by two line heights, so it covers the arrows and the highlight edges.
				rect.Inflate(width, height);
				ea.TextView.Invalidate(rect);
			}
		}

		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			if (_Parameters == null) return;
			BrushStrokeHighlighter brushHighlighter = new BrushStrokeHighlighter();
			brushHighlighter.TextView = ea.TextView;
			brushHighlighter.FillColor = RefactorColors.MoveCode;
			int firstParamIdx = Options.IndentFirst ? 0 : 1;
			for (int ndxParam = _Parameters.Count - 1; ndxParam >= firstParamIdx; ndxParam--) {
				LanguageElement param = _Parameters[ndxParam];
				LanguageElement prevParam = ndxParam > 0 ? _Parameters[ndxParam - 1] : null;
				if (NeedToInsertLineSplitter(param, prevParam)) {
					brushHighlighter.Range = GetNextParamRange(param);
					brushHighlighter.Paint(ea.Graphics);
				}
			}
		}
	}
}
