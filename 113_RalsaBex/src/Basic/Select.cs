/*
 * Parses the header of a Basic Select Case statement as a breakable switch: it drops Select, drops
 * Case when it follows, and reads the tested expression.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class Select : DevExpress.SolriNex.StructuralParser.Switch
	{
		public Select()
		{
			_IsBreakable = true;
		}

		public Select(Expression expression, LanguageElementCollection caseStSeq, 
			LanguageElement caseElseSeq, SourceRange range)
		{
			_IsBreakable = true;
			SetRange(range);
			_Expression = expression;
			this.AddNodes(caseStSeq);
			AddNode(caseElseSeq);
		}

		/// <summary>
		/// Left empty, so the Case blocks are not parsed by this element.
		/// </summary>
		protected override void HandleChildren(ParseData data)
		{
		}

		public override void Parse(ParseData data)
		{
			data.SetContext(this);
			_HasBlock = true;

			data.Dequeue(); //select

			// Case is optional here, so Select x and Select Case x give the same expression.
			if (data.TokenCount > 0 && data.CurrentTokenType == (int)CSLexTokenType.Case)
			{
				data.Dequeue(); //case
			}
			_Expression = ReadExpression(data);
		}

		public override string ToString()
		{
			return "Select";
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Select newSelect = new Select();
			newSelect.CloneDataFrom(this, options);

			return newSelect;
		}
	}
}
