using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// Inserts text at a point.
	/// </summary>
	public class InsertTextChange : SetTextChange
	{
		public InsertTextChange(DocChangeElement parent, SourcePoint point, string text)
			: base(parent, new SourceRange(point, point), text)
		{
		}
	}

	/// <summary>
	/// Inserts text on a line of its own, indented like the line at the point: a line break goes
	/// in before it unless the point starts its line's code, and each further line of the text
	/// gets the same indentation.
	/// </summary>
	public class IndentionInsertTextChange : InsertTextChange
	{
		public IndentionInsertTextChange(DocChangeElement parent, SourcePoint point, string text)
			: base(parent, point, text)
		{
			StartTerminatorOptions = LineTerminatorOptions.Detect;
		}

		protected override string FormatNewText(TextDocument document, SourceRange range, string text)
		{
			string indentation = GetIndentation(document.GetLine(range.Start.Line));
			return text.Replace("\n", "\n" + indentation);
		}
	}
}
