/*
 * Parses a Basic Try header as a breakable block element, and Parse only drops the Try keyword.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class Try : DevExpress.SolriNex.StructuralParser.Try
	{
		public Try()
		{
			_IsBreakable = true;
		}

		/// <summary>
		/// Builds the element from existing parts, adding the block, then the catches, then the
		/// finally part as child nodes in that order.
		/// </summary>
		public Try(LanguageElementCollection block, 
			LanguageElementCollection catches, 
			LanguageElement finallyopt, SourceRange range)
		{
			_IsBreakable = true;
			SetRange(range);
			AddNodes(block);
			AddNodes(catches);
			AddNode(finallyopt);
		}

		public override void Parse(ParseData data)
		{
			data.SetContext(this);
			_HasBlock = true;
			data.Dequeue(); //try
		}

		public override string ToString()
		{
			return "Try";
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Try newTry = new Try();
			newTry.CloneDataFrom(this, options);

			return newTry;
		}
	}
}
