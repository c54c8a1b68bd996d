/*
 * Parses a Basic Using header: after the keyword, the tokens up to the line end are read either as
 * variable declarations or as a single resource expression, and each result is stored in
 * Initializers.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	/// <summary>
	/// UsingStatement
	/// </summary>
	public class UsingStatement : DevExpress.SolriNex.StructuralParser.UsingStatement
	{
		public UsingStatement()
		{
		}

		public UsingStatement(LanguageElementCollection res, LanguageElementCollection block, SourceRange range)
		{
			SetRange(range);
			AddDetailNodes(res);
			AddNodes(block);
		}

		void ParseUsingResources(ParseData data)
		{
			TokenQueueBase locals = data.QueueUpTo((int)CSLexTokenType.LineTerminator, false, true);

			// An As or = among the tokens marks declarations such as r As New Reader, which are
			// parsed into vars, and otherwise the whole text is one expression.
			if (locals.ContainsToken((int)CSLexTokenType.As)
				|| locals.ContainsToken((int)CSLexTokenType.Assignment))
			{
				NodeList vars = new NodeList();
				data.HandleQueue(locals, vars);

				for (int i = 0; i < vars.Count; i++)
				{
					LanguageElement var = vars[i] as LanguageElement;
					// Each declared variable gets its end set to the last dequeued token.
					Token t = data.LastDequeuedToken;
					var.SetEnd(t.Line, t.EndColumn);
					Initializers.Add(var);
					AddDetailNode(var);
				}
			}
			else
			{
				Expression exp = ReadExpression(data, locals, true);
				Initializers.Add(exp);
			}
		}

		public override void Parse(ParseData data)
		{
			data.SetContext(this);
			_HasBlock = true;

			data.Dequeue(); //using
			ParseUsingResources(data);
			SetEndPosition(data);
		}

		public void SetInitializers(LanguageElementCollection initializers)
		{
			// A null argument leaves the current initializers in place.
			if (initializers == null)
				return;

			_Initializers = initializers;
		}

		public override string ToString()
		{
			return "Using";
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			UsingStatement newUsing = new UsingStatement();
			newUsing.CloneDataFrom(this, options);

			return newUsing;
		}

	}
}
