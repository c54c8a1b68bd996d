/*
 * Parses one C# enum member: its attributes, its name, and an optional "= value". The value's
 * tokens are joined into a string until a comma or closing brace.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Text;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed EnumElement element for C-like languages.
	/// </summary>
	public class EnumElement : DevExpress.SolriNex.StructuralParser.EnumElement
	{		
		public EnumElement() : base()
		{			
		}
		public EnumElement(string aName, int aStartLine, int aStartOffset) : base(aName, aStartLine, aStartOffset)
		{
		}
		public override void Parse(ParseData data)
		{
			ReadAttributes(data);
			ReadNameAndRange(data, out _Name, out _NameRange);
			if (data.CurrentTokenType == TokenType.Assign)
			{
				StringBuilder result = new StringBuilder();
				if (data.CurrentTokenType == TokenType.Assign)
				{
					data.Dequeue();
					// For "A = 1 << 2," the value becomes "1<<2": the escaped token values joined
					// with no spaces. The loop also stops if the queue empties.
					while((data.TokenCount > 0) && ((data.CurrentTokenType != TokenType.Comma) && (data.CurrentTokenType != TokenType.CloseCurly)))
					{
						result.Append(data.CurrentToken.EscapedValue);
						MarkEndPosition(data);                    
						data.Dequeue();
					}
					_Value = result.ToString();
				}
			}
			// The end is set on the last dequeued token, either the name or the last value token.
			// The trailing comma is consumed only afterwards, so it stays outside the range.
			MarkEndPosition(data, data.LastDequeuedToken);
			if (data.CurrentTokenType == TokenType.Comma)
				data.Dequeue();
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			EnumElement result = new EnumElement();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
