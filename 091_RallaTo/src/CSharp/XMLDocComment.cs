/*
 * Splits the doc comment text into source lines. It strips each line's leading comment marker and
 * gives each line a line and column relative to the comment's start. With no string service, or a
 * null split, the result is empty.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed XMLDocComment element for C-like languages.
	/// </summary>
	public class XMLDocComment : XmlDocComment
	{	
		public XMLDocComment() : base()
		{			
		}
		public override SourceLineCollection SplitDocComment()
		{
			SourceLineCollection nodeColl = new SourceLineCollection();
			if (!ParserServices.HasStringService)
				return nodeColl;
			IStringService stringService = ParserServices.StringService;
			string[] Lines = stringService.SplitLines(_Name);
			if (Lines == null)
				return nodeColl;
			for(int i = 0; i < Lines.Length; i++)
			{
				// Each line gets a CRLF added back. Lines with no slash or star are skipped.
				string Line = Lines[i] + "\r\n";
				int start1 = Line.IndexOf("/");
				int start2 = Line.IndexOf("*");
				int start = 0;
				// The marker starts at the first slash or star. A slash is treated as a
				// three-character marker and a star as a one-character marker.
				if ((start1 >= 0) || (start2 >= 0))
				{
					if (start1 < 0)
						start = start2;
					else if (start2 < 0)
						start = start1;
					else
						start = Math.Min(start1, start2);
					int searchLength = 1;
					if (start1 == start) 
						searchLength = 3;                        
					// For "/// text" on the first line, start is 0 and the content " text" begins
					// at index 3. Its column is 3 plus the element's start offset; later lines add
					// 1 instead of the offset.
					int startLine = base.StartLine + i;
					int startCol = start + searchLength;
					int startCol2 = startCol;
					if (i == 0) 
						startCol2 += base.StartOffset;
					else 
						startCol2 ++;
					SourceLine theLine = new SourceLine(startLine, startCol2, Line.Substring(startCol));
					
					nodeColl.Add(theLine);
				}
			}
			return nodeColl;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			XMLDocComment result = new XMLDocComment();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
