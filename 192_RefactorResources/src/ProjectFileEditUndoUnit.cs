/*
 * Undo unit that puts a stored text back into the text buffer of a project file. Execute writes
 * CodeBefore. ReverseUnit swaps the two texts, so undo and redo alternate between them.
 */
namespace Refactor_Resources {
	using DevExpress.SolriNex.Interop.OLE.Helpers;
	using DevExpress.SolriNex.Core;

	public class ProjectFileEditUndoUnit : UndoUnit {
		string ProjectPath;
		string CodeBefore;
		string CodeAfter;

		public ProjectFileEditUndoUnit(string projectPath, string codeBefore, string codeAfter) {
			ProjectPath = projectPath;
			CodeBefore = codeBefore;
			CodeAfter = codeAfter;
		}

		/// <summary>
		/// Does nothing if the buffer cannot be opened.
		/// </summary>
		protected override void Execute() {
			DevExpress.ZenmeRix.TextBuffers.ITextBuffer textBuffer = SolriNex.TextBuffers.Open(ProjectPath);
			if(textBuffer == null)
				return;
			textBuffer.SetText(CodeBefore);
		}

		protected override UndoUnit ReverseUnit() {
			return new ProjectFileEditUndoUnit(ProjectPath, CodeAfter, CodeBefore);
		}

		protected override string Description {
			get { return "Project file edited."; }
		}

	}
}
