using System;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// Moves the whole block (what the flags take in, whole lines where it stands alone) to the
		/// point of its document, as one undo step.
		/// </summary>
		public void FullBlockMoveTo(SourcePoint target, string description, BlockElements elements)
		{
			TextDocument document = Document as TextDocument;
			if (document == null)
				return;
			SourceRange range = GetCutRange(GetFullBlockRange(elements));
			document.QueueInsert(target, document.GetText(range));
			document.QueueDelete(range);
			document.ApplyQueuedEdits(description);
		}
		/// <summary>
		/// Puts the header on a line of its own before the whole block and the footer on a line
		/// after it, both indented as the block's first line; formats the new block when asked.
		/// </summary>
		public void AddHeaderFooter(string header, string footer, bool format)
		{
			TextDocument document = Document as TextDocument;
			if (document == null)
				return;
			SourceRange range = GetFullBlockRange(BlockElements.All);
			string firstLine = document.GetLine(range.Top.Line);
			string indent = firstLine.Substring(0, firstLine.Length - firstLine.TrimStart().Length);
			string lastLine = document.GetLine(range.Bottom.Line);
			document.QueueInsert(new SourcePoint(range.Top.Line, 1), indent + header + Environment.NewLine);
			document.QueueInsert(new SourcePoint(range.Bottom.Line, lastLine.Length + 1), Environment.NewLine + indent + footer);
			document.ApplyQueuedEdits("Add " + header);
			if (format)
				document.Format(new SourceRange(range.Top.Line, 1, range.Bottom.Line + 2, 1));
		}
	}
}
