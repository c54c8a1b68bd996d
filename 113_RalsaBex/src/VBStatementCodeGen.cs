/*
 * Turns statement nodes into Visual Basic source lines. GenerateElement tests the node's type and
 * writes the statement's header line. It then passes the body to the owning VBCodeGen's
 * GenerateBlock with the closing text, or with null when that line is written here or by a later
 * part. Expressions inside statements go back through CodeGen. GetPartEnd and GetLoopKeyword look
 * at the node's siblings and parents to choose End lines and the loop word for Exit and Continue.
 * A false result leaves the node to another generator.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// Writes Visual Basic statements, each on its own lines, a statement's block one level in up to the line
	/// that ends it (End If, Next, Loop, End Select, ...). The parts of an If (ElseIf, Else) and of a Try (Catch,
	/// Finally) are statements after it: the last part writes the End line.
	/// </summary>
	public class VBStatementCodeGen : StatementCodeGenBase
	{
		public VBStatementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// The cast means this generator has to be owned by a VBCodeGen. A null end is passed
		/// wherever this class writes the closing line itself or a later part writes it.
		/// </summary>
		void GenerateBlock(LanguageElement element, string end)
		{
			((VBCodeGen)CodeGen).GenerateBlock(element, end);
		}
		/// <summary>
		/// Writes the keyword, then a space and the expression when there is one, then after and
		/// the line end. This gives "If x &gt; 0 Then", or "Return" alone for a Return without a
		/// value.
		/// </summary>
		void GenerateHeader(string keyword, LanguageElement expression, string after)
		{
			Code.Write(keyword);
			if (expression != null)
			{
				Code.Write(" ");
				CodeGen.GenerateElement(expression);
			}
			Code.WriteLine(after);
		}
		/// <summary>
		/// A variable declared in a statement's header ("i As Integer = 0", "x In", "r As New T()"), or the
		/// expression that stands there.
		/// </summary>
		void GenerateLoopVariable(LanguageElement element)
		{
			// A declared variable goes through VBMemberCodeGen.GenerateDeclarator. Anything else,
			// such as an existing variable in "For i = 0", is written as an expression.
			Variable variable = element as Variable;
			if (variable == null)
				CodeGen.GenerateElement(element);
			else
				VBMemberCodeGen.GenerateDeclarator(CodeGen, variable);
		}
		/// <summary>
		/// The End line of a part of an If or a Try: none while another part follows it.
		/// </summary>
		static string GetPartEnd(LanguageElement element, string end)
		{
			// Worked example, with Try, Catch and Finally as siblings: Try gets null because a
			// Catch follows, and Catch gets null because a Finally follows. Finally matches none
			// of the tests and so writes End Try. An If with an Else gets null, and the Else
			// writes End If.
			LanguageElement next = element.NextCodeSibling;
			if (element is Try || element is Catch)
				return next is Catch || next is Finally ? null : end;
			if (element is If)
				return ((If)element).HasElseStatement ? null : end;
			return end;
		}
		/// <summary>
		/// The keyword of the loop (or Select) that a Continue or an Exit without its own kind leaves.
		/// </summary>
		static string GetLoopKeyword(LanguageElement element, bool inSelect)
		{
			// Walks up from the statement to the nearest loop. A Switch counts only when inSelect
			// is set, which only Break asks for. So a break in a Select Case inside a For writes
			// "Exit Select", while a Continue there writes "Continue For". With no enclosing loop
			// the result is "Do".
			for (LanguageElement parent = element.Parent; parent != null; parent = parent.Parent)
			{
				if (parent is For || parent is ForEach)
					return "For";
				if (parent is While)
					return "While";
				if (parent is Do)
					return "Do";
				if (inSelect && parent is Switch)
					return "Select";
			}
			return "Do";
		}
		void GenerateCaseClause(CaseClause clause)
		{
			// A comparison clause gives "Is > 10", a range clause gives "1 To 5", and a plain
			// clause gives just its expression.
			if (clause.IsComparisonClause)
				Code.Write("Is " + clause.ComparisonOperator + " ");
			CodeGen.GenerateElement(clause.StartExpression);
			if (clause.IsRangeCheckClause)
			{
				Code.Write(" To ");
				CodeGen.GenerateElement(clause.EndExpression);
			}
		}
		public override bool GenerateElement(LanguageElement element)
		{
			// ElseIf is tested before If, so an element matching both takes the ElseIf branch.
			// Branch order decides likewise for the kinds tested later.
			if (element is ElseIf)
			{
				GenerateHeader("ElseIf", ((ElseIf)element).Expression, " Then");
				GenerateBlock(element, GetPartEnd(element, "End If"));
			}
			else if (element is If)
			{
				GenerateHeader("If", ((If)element).Expression, " Then");
				GenerateBlock(element, GetPartEnd(element, "End If"));
			}
			else if (element is Else)
			{
				Code.WriteLine("Else");
				GenerateBlock(element, "End If");
			}
			else if (element is While)
			{
				GenerateHeader("While", ((While)element).Condition, "");
				GenerateBlock(element, "End While");
			}
			else if (element is Do)
			{
				Do loop = (Do)element;
				// The condition goes on the Do line when ConditionAtStart is set ("Do While x" ...
				// "Loop"), and otherwise on the Loop line ("Do" ... "Loop Until x"). A null end is
				// passed because the Loop line is written here.
				string condition = loop.ConditionType == DoConditionType.Until ? "Until" : "While";
				if (loop.Condition != null && loop.ConditionAtStart)
					GenerateHeader("Do " + condition, loop.Condition, "");
				else
					Code.WriteLine("Do");
				GenerateBlock(element, null);
				if (loop.Condition != null && !loop.ConditionAtStart)
					GenerateHeader("Loop " + condition, loop.Condition, "");
				else
					Code.WriteLine("Loop");
			}
			else if (element is ForEach)
			{
				ForEach loop = (ForEach)element;
				Code.Write("For Each ");
				GenerateLoopVariable(loop.LoopVariable);
				Code.Write(" In ");
				CodeGen.GenerateElement(loop.Expression);
				Code.WriteLine();
				GenerateBlock(element, "Next");
			}
			else if (element is For)
			{
				For loop = (For)element;
				Code.Write("For ");
				// Only the first initializer is written, then the bound and an optional step, as
				// in "For i As Integer = 0 To 9 Step 2".
				if (loop.Initializers.Count > 0)
					GenerateLoopVariable(loop.Initializers[0]);
				Code.Write(" To ");
				CodeGen.GenerateElement(loop.ToExpression);
				if (loop.StepExpression != null)
				{
					Code.Write(" Step ");
					CodeGen.GenerateElement(loop.StepExpression);
				}
				Code.WriteLine();
				GenerateBlock(element, "Next");
			}
			else if (element is UsingStatement)
			{
				UsingStatement statement = (UsingStatement)element;
				Code.Write("Using ");
				// Several resources share one Using line, separated by commas: "Using a As New
				// A(), b As New B()".
				for (int i = 0; i < statement.Initializers.Count; i++)
				{
					if (i > 0)
						Code.Write(", ");
					GenerateLoopVariable(statement.Initializers[i]);
				}
				Code.WriteLine();
				GenerateBlock(element, "End Using");
			}
			else if (element is Try || element is Finally)
			{
				Code.WriteLine(element is Try ? "Try" : "Finally");
				GenerateBlock(element, GetPartEnd(element, "End Try"));
			}
			else if (element is Catch)
			{
				Catch handler = (Catch)element;
				Code.Write("Catch");
				// Both the variable and the filter are optional, giving "Catch", "Catch ex As
				// Exception" or "Catch ex As Exception When retry".
				if (handler.ExceptionVariable != null)
				{
					Code.Write(" ");
					GenerateLoopVariable(handler.ExceptionVariable);
				}
				if (handler.Condition != null)
				{
					Code.Write(" When ");
					CodeGen.GenerateElement(handler.Condition);
				}
				Code.WriteLine();
				GenerateBlock(element, GetPartEnd(element, "End Try"));
			}
			else if (element is Switch)
			{
				GenerateHeader("Select Case", ((Switch)element).Expression, "");
				GenerateBlock(element, "End Select");
			}
			else if (element is Case)
			{
				Case statement = (Case)element;
				// A Case never writes an end line; the Switch's block closes with End Select.
				// Clauses, when present, take the place of the Expression, as in "Case 1 To 5, Is
				// > 10".
				if (statement.IsDefault)
					Code.WriteLine("Case Else");
				else
				{
					Code.Write("Case ");
					if (statement.CaseClauses != null && statement.CaseClauses.Clauses.Count > 0)
						for (int i = 0; i < statement.CaseClauses.Clauses.Count; i++)
						{
							if (i > 0)
								Code.Write(", ");
							GenerateCaseClause((CaseClause)statement.CaseClauses.Clauses[i]);
						}
					else
						CodeGen.GenerateElement(statement.Expression);
					Code.WriteLine();
				}
				GenerateBlock(element, null);
			}
			else if (element is With)
			{
				GenerateHeader("With", ((With)element).Expression, "");
				GenerateBlock(element, "End With");
			}
			else if (element is Lock)
			{
				GenerateHeader("SyncLock", ((Lock)element).Expression, "");
				GenerateBlock(element, "End SyncLock");
			}
			else if (element is Block)
				foreach (LanguageElement node in element.Nodes)
					CodeGen.GenerateElement(node);
			else if (element is Return)
				GenerateHeader("Return", ((Return)element).Expression, "");
			else if (element is Throw)
				GenerateHeader("Throw", ((Throw)element).Expression, "");
			else if (element is Exit)
			{
				ExitKind kind = ((Exit)element).ExitKind;
				// An Exit with its own kind writes the ExitKind value's name after "Exit".
				// ExitKind.None takes the keyword of the enclosing loop.
				Code.WriteLine("Exit " + (kind == ExitKind.None ? GetLoopKeyword(element, false) : kind.ToString()));
			}
			else if (element is Continue)
				Code.WriteLine("Continue " + GetLoopKeyword(element, false));
			else if (element is Break)
				Code.WriteLine("Exit " + GetLoopKeyword(element, true));
			else if (element is Assignment)
			{
				Assignment assignment = (Assignment)element;
				CodeGen.GenerateElement(assignment.LeftSide);
				// The operator text comes from AssignmentExpression.GetOperatorText and has a
				// space on each side.
				Code.Write(" " + AssignmentExpression.GetOperatorText(assignment.AssignmentOperator) + " ");
				CodeGen.GenerateElement(assignment.Expression);
				Code.WriteLine();
			}
			else if (element.GetType() == typeof(Statement) && ((Statement)element).SourceExpression != null)
			{
				// Only an element whose type is exactly Statement, not a subtype, is taken as a
				// bare expression statement here. It is written as its SourceExpression followed
				// by a line end.
				CodeGen.GenerateElement(((Statement)element).SourceExpression);
				Code.WriteLine();
			}
			else if (element is MethodCall)
			{
				MethodCall call = (MethodCall)element;
				// A call statement ends its line after the closing parenthesis, unlike
				// MethodCallExpression, which leaves the line open.
				CodeGen.GenerateElement(call.Qualifier);
				Code.Write("(");
				GenerateElementCollection(call.Arguments, ", ");
				Code.WriteLine(")");
			}
			else
				return false;
			return true;
		}
	}
}
