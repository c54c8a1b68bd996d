using System;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
{
	/// <summary>
	/// A return statement in a method's code range: what it returns can be taken away, given by a
	/// parameter instead, or assigned to a parameter just before it.
	/// </summary>
	public class ReturnRange
	{
		CodeRange _CodeRange;
		TextReference _StatementReference;
		TextReference _ExpressionReference;
		string _Expression = string.Empty;

		public ReturnRange(Return statement, CodeRange codeRange)
		{
			_CodeRange = codeRange;
			SourcePoint from = codeRange.SaveTextRange.Start;
			_StatementReference = codeRange.CreateReference(statement.Range.ExtractFromDocument(from));
			_StatementReference.OffsetStartPos = true;
			// The expression's reference starts right after the keyword, so that taking the
			// expression away takes the space before it too.
			string text = _StatementReference.Text;
			int keywordEnd = 0;
			while (keywordEnd < text.Length && Char.IsLetter(text[keywordEnd]))
				keywordEnd++;
			int start = _StatementReference.StartPos + keywordEnd;
			int end = start;
			if (statement.Expression != null)
			{
				SourceRange expressionRange = statement.Expression.Range.ExtractFromDocument(from);
				_Expression = codeRange.GetText(expressionRange);
				end = codeRange.ToIndex(expressionRange.End);
			}
			_ExpressionReference = codeRange.CreateReference(new SourceRange(codeRange.ToSourcePoint(start), codeRange.ToSourcePoint(end)));
		}

		/// <summary>
		/// The statement returns nothing.
		/// </summary>
		public void RemoveExpression()
		{
			_ExpressionReference.Text = string.Empty;
		}
		/// <summary>
		/// The statement returns the parameter.
		/// </summary>
		public void ChangeExpressionFromDeclaratiom(ParamDeclaration declaration)
		{
			if (declaration != null)
				_ExpressionReference.Text = " " + declaration.Name;
		}
		public void NewAssignmentFromDeclaration(ParamDeclaration declaration)
		{
			NewAssignmentFromDeclaration(declaration, false);
		}
		/// <summary>
		/// Assigns what the statement returns to the parameter, on a line before the statement;
		/// linked to the parameter's other names where asked and the parameter is linked.
		/// </summary>
		public void NewAssignmentFromDeclaration(ParamDeclaration declaration, bool link)
		{
			if (declaration == null || _Expression.Length == 0)
				return;
			string assignment = SolriNex.Language.GenerateElement(new Assignment(new ElementReferenceExpression(declaration.Name), new SnippetExpression(_Expression)));
			assignment = SolriNex.StrUtil.RemoveLastLineTerminator(assignment) + "\r\n" + SolriNex.StrUtil.GetLeadingWhiteSpace(_CodeRange.Text, Range.Start.Line);
			int start = _StatementReference.StartPos;
			_CodeRange.PasteText(assignment, start);
			if (link && declaration.IsLink)
				_CodeRange.CreateLink(start, start + declaration.Name.Length - 1, declaration.LinkList);
		}

		/// <summary>
		/// What the statement returned at first, as written.
		/// </summary>
		public string Expression
		{
			get { return _Expression; }
		}
		public SourceRange Range
		{
			get { return _StatementReference.Range; }
		}
		public int StartPos
		{
			get { return _StatementReference.StartPos; }
		}
	}
}
