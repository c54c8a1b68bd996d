/*
 * Base for the formatters that build the training window's page pieces, each in its own markup;
 * every piece is an abstract member that a subclass implements, and only the editor font name is
 * kept here. The name is read once when the formatter is built and again only when
 * EditorFontChanged is called, so subclasses reading EditorFontName see the font as of the last
 * call.
 */
using DevExpress.SolriNex.Core;

namespace CR_Training{
	/// <summary>
	/// Formats the pieces of the training window's pages (titles, template and shortcut rows,
	/// tables, expansion messages); a formatter writes them in one markup. Code is shown in the
	/// editor's font, read again when the editor's font changes.
	/// </summary>
	public abstract class TextFormatter{
		/// <summary>
		/// Cached font name; it keeps its last read value until EditorFontChanged runs again, so a
		/// font change goes unseen without that call.
		/// </summary>
		string _EditorFontName;
		protected TextFormatter(){
			// Read here so that EditorFontName is set before any subclass member can use it.
			EditorFontChanged();
		}
		public void EditorFontChanged(){
			// Takes the name from the current VSSettings font; nothing else in this class
			// refreshes it.
			_EditorFontName = SolriNex.VSSettings.Font.Name;
		}
		protected string EditorFontName{
			get{
				return _EditorFontName;
			}
		}
		public abstract string GetTable(string text);
		public abstract void ResetTableID();
		public abstract string LastRowOfTable{ get; }
		public abstract string LightGrayOr{ get; }
		public abstract string GetOneKeyTemplateRow(string template, string leftText, string category);
		public abstract string GetTemplateVerbRow(string template, string leftText, bool showDotDot, string category);
		public abstract string ShortcutsRow(string command, string description);
		public abstract string ShortcutFormat(string shortcut);
		public abstract string ExplicitShortcutRow(string shortcut, string description);
		public abstract string DotDotDotInParens{ get; }
		public abstract string DotDotDotInBraces{ get; }
		public abstract string GetAvailableTemplateRow(string templateTextSoFar, string nextChar, string shortExpansionDescription);
		public abstract string GetAvailableTemplateRow(string templateTextSoFar, string nextChar, string shortExpansionDescription, string comment);
		public abstract string GetTitle(string text);
		public abstract string GetSubTitle(string text);
		public abstract string Highlight(string text, string lettersToHighlight);
		public abstract string HighlightTypeName(string genericName, string lettersToHighlight);
		public abstract string TypeFont(string text);
		public abstract string Comment(string comment);
		public abstract string SimpleReadyToExpandMessage(string templateName, string message);
		public abstract string ReadyToExpandMessage(string templateName, TemplateData templateData, string comment);
		public abstract string CommaArgSeparator{ get; }
		public abstract string AngleBracketsFormatted(string text);
		public abstract string AngleBracketsSimple(string text);
		public abstract string TypeDotDotDot{ get; }
		public abstract string Page(string title, string bodyText);
	}
}
