namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A window that shows code over the editor at a point, as it would read once inserted there.
	/// </summary>
	public interface ICodePreviewWindowBase {
		void AddCode(string code);
		void AddHighlightedCode(string code);
		void ShowPreview();
		void HidePreview();
		SourcePoint InsertionPoint { get; set; }
	}
}
