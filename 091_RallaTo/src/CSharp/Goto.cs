/*
 * Parses a C# goto statement and tells apart "goto case X;", "goto default;" and "goto label;". It
 * stores the label text and the source range of the label.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed Goto element for C-like languages.
	/// </summary>
	public class Goto : DevExpress.SolriNex.StructuralParser.Goto
	{		
		public Goto() : base()
		{			
		}
		string ReadLabel(ParseData data)
		{
			Token startToken = data.CurrentToken;
			// The text up to the semicolon is trimmed. The label range runs from the first token
			// read to the last dequeued token.
			string aLabel = data.StringUpTo(TokenType.SemiColon, false).Trim();
			Token endToken = data.LastDequeuedToken;
			if (startToken != null && endToken != null)
				LabelRange = new SourceRange(startToken.Range.Start, endToken.Range.End);
			return aLabel;
		}
		public override void Parse(ParseData data)
		{
			// Drops the goto keyword.
			data.Dequeue();
			if (data.TokenCount > 0)
			{
				if (data.Queue.CurrentToken.Match(TokenType.Case))
				{
					_IsGotoCaseLabel = true;
					// For "goto case 5;" the case keyword is dequeued, so the label is "5". For
					// default, the keyword is not dequeued and becomes the label text itself.
					data.Dequeue();
					_Label = ReadLabel(data);
				}
				else if(data.Queue.CurrentToken.Match(TokenType.Default))
				{
					_IsGotoCaseDefault = true;
					_Label = ReadLabel(data);
				}
				else
					_Label = ReadLabel(data);
			}
			SetEndPosition(data);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Goto result = new Goto();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
