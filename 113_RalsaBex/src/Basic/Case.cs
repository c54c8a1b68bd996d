/*
 * Represents one branch of a Select block. When a new Case starts while another Case is the
 * context, BeforeParse closes the previous case, moves to its parent and marks that parent's end
 * position before this branch is parsed. Parse then either marks the branch as the default one or
 * parses its clauses and attaches them as detail nodes. Closing a case also copies its block end
 * to an enclosing Select.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class Case : DevExpress.SolriNex.StructuralParser.Case
	{
		public Case() : base() { }
		public Case(LanguageElementCollection CaseClauses, LanguageElementCollection block, SourceRange range) : this()
		{
      _HasBlock = true;
			AddDetailNodes(CaseClauses);
			AddNodes(block);
			SetRange(range);
		}

		/// <summary>
		/// Only entries that are LanguageElement instances become detail nodes, and a null list
		/// adds nothing.
		/// </summary>
		private void AddToDetailNodes(NodeList clauses)
		{
			if (clauses == null)
				return;
			for (int i = 0; i < clauses.Count; i++)
			{
				if (clauses[i] is LanguageElement)
					AddDetailNode(clauses[i] as LanguageElement);
			}
		}

		protected override void HandleChildren(ParseData data)
		{
		}

		/// <summary>
		/// After the base class reads this case's block end, the same end is copied to a parent
		/// Select, so the Select's end follows its most recently closed case.
		/// </summary>
		public override void ReadBlockEnd(ParseData data)
		{
			base.ReadBlockEnd (data);
			
			if ((Parent is Select))
			{
				Select select = (Select)Parent;
				select.SetBlockEnd(BlockEnd);
			}
		}

		public override void BeforeParse(ParseData data)
		{
			if (data.Context is Case)
			{
				//this is the previous case
				(data.Context as DelimiterCapableBlock).ReadBlockEnd(data);
				data.GotoParent();
				data.Context.MarkEndPosition(data);
			}
		}

		public override void Parse(ParseData data)
		{
			data.Parser.SetContext(this);
			_HasBlock = true;
			data.Dequeue(); //Case

			// A token of type 37 right after the keyword makes this the default branch. That token
			// is consumed and the element ends there without reading any clauses.
			if (data.TokenCount > 0 && data.CurrentTokenType == 37)
			{
				data.Dequeue();
				IsDefault = true;
				MarkEndPosition(data);
				return;
			}
			CaseClauses.Initialize(data);
			CaseClauses.Parse(data);

			AddToDetailNodes(CaseClauses.Clauses);
		}

		public override string ToString()
		{
			string s = "Case ";
			if (IsDefault)
				s += " Else";
			if (CaseClauses != null)
				s += " " + CaseClauses.ToString();
			return s;
		}

		public void AddCaseCl(CaseClause caseClause)
		{
			if (caseClause == null)
				return;
			AddCaseClause(caseClause);
			caseClause.SetParent(this);
		}
	}
}
