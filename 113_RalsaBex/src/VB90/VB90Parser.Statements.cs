using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	/// <summary>
	/// Statements: each one a node of the context; a statement that holds others (If, loops,
	/// Try, Select, With ...) is the context of its block, which runs to its End statement (Next,
	/// Loop, Wend). The parts of an If (ElseIf, Else) and a Try (Catch, Finally) are the nodes
	/// after it, each with its own block; the last part holds the End statement.
	/// </summary>
	public partial class VB90Parser
	{
		/// <summary>
		/// The loops that a Next naming more than one variable ("Next j, i") still closes, and
		/// that Next's range.
		/// </summary>
		int _PendingNexts;
		SourceRange _PendingNextRange;

		/// <summary>
		/// Statements up to the statement that ends the block they stand in.
		/// </summary>
		void Statements()
		{
			while (true)
			{
				SkipLineEnds();
				if (la.Type == Tokens.EOF || IsBlockEnd())
					return;
				int start = _Index;
				Statement();
				SkipIfStuck(start);
			}
		}
		/// <summary>
		/// True at a statement that ends a block (End If, Next, Loop, Else, Case, Catch ...) or,
		/// when an End statement is missing, at a declaration that cannot stand in a block.
		/// </summary>
		bool IsBlockEnd()
		{
			if (_PendingNexts > 0)
				return true;
			switch (la.Type)
			{
				case Tokens.EndToken:
					return !AtEndOfStatement(1);
				case Tokens.EndIf:
				case Tokens.Next:
				case Tokens.Loop:
				case Tokens.Wend:
				case Tokens.Else:
				case Tokens.ElseIf:
				case Tokens.Case:
				case Tokens.Catch:
				case Tokens.Finally:
				case Tokens.Sub:
				case Tokens.Function:
				case Tokens.Property:
				case Tokens.Class:
				case Tokens.Structure:
				case Tokens.Module:
				case Tokens.Interface:
				case Tokens.Enum:
				case Tokens.Namespace:
				case Tokens.Event:
				case Tokens.Operator:
				case Tokens.Declare:
				case Tokens.Delegate:
				case Tokens.Public:
				case Tokens.Private:
				case Tokens.Protected:
				case Tokens.Friend:
				case Tokens.Overrides:
				case Tokens.Overridable:
				case Tokens.Shared:
				case Tokens.Get:
				case Tokens.Set:
					return true;
				case Tokens.AddHandler:
				case Tokens.RemoveHandler:
				case Tokens.RaiseEvent:
					// An accessor of a custom event ("AddHandler(ByVal value As T)").
					return Peek(1).Type == Tokens.ParenOpen && (Peek(2).Type == Tokens.ByVal || Peek(2).Type == Tokens.ByRef);
			}
			return false;
		}
		bool AtEndOfStatement(int ahead)
		{
			int type = Peek(ahead).Type;
			return type == Tokens.LineTerminator || type == Tokens.Colon || type == Tokens.EOF;
		}
		/// <summary>
		/// True at the start of a line (or after the colon that ends a statement).
		/// </summary>
		bool AtLineStart
		{
			get { return _Index == 0 || _Reader[_Index - 1].Type == Tokens.LineTerminator || _Reader[_Index - 1].Type == Tokens.Colon; }
		}
		void Statement()
		{
			switch (la.Type)
			{
				case Tokens.Dim:
				case Tokens.Static:
				case Tokens.Const:
					LocalDeclaration();
					return;
				case Tokens.IfToken: IfStatement(); return;
				case Tokens.Select: SelectStatement(); return;
				case Tokens.For:
					if (Peek(1).Type == Tokens.Each)
						ForEachStatement();
					else
						ForStatement();
					return;
				case Tokens.While: WhileStatement(); return;
				case Tokens.Do: DoStatement(); return;
				case Tokens.Try: TryStatement(); return;
				case Tokens.With: WithStatement(); return;
				case Tokens.Using: UsingStatement(); return;
				case Tokens.SyncLock: SyncLockStatement(); return;
				case Tokens.Return: ReturnStatement(); return;
				case Tokens.Throw: ThrowStatement(); return;
				case Tokens.Exit: ExitStatement(); return;
				case Tokens.Continue: ContinueStatement(); return;
				case Tokens.GoTo: GotoStatement(); return;
				case Tokens.AddHandler:
				case Tokens.RemoveHandler:
					HandlerStatement();
					return;
				case Tokens.RaiseEvent: RaiseEventStatement(); return;
				case Tokens.ReDim: ReDimStatement(); return;
				case Tokens.Erase: EraseStatement(); return;
				case Tokens.Call:
					Get();
					ExpressionStatement(t);
					return;
				case Tokens.Stop:
				case Tokens.EndToken:
					StopOrEndStatement();
					return;
				case Tokens.On:
				case Tokens.Resume:
				case Tokens.Error:
					ErrorStatement();
					return;
				case Tokens.IntegerLiteral:
					if (AtLineStart && Peek(1).Type == Tokens.Colon)
					{
						LabelStatement();
						return;
					}
					break;
			}
			if (IsIdentifier(la) && Peek(1).Type == Tokens.Colon && AtLineStart)
			{
				LabelStatement();
				return;
			}
			ExpressionStatement(la);
		}

		#region Declarations and labels
		/// <summary>
		/// "Dim a As Integer = 1, b As New T()", "Static c", "Const d = 2": the variables are
		/// nodes of the context.
		/// </summary>
		void LocalDeclaration()
		{
			Token start = la;
			bool isConst = false;
			bool isStatic = false;
			while (la.Type == Tokens.Dim || la.Type == Tokens.Static || la.Type == Tokens.Const)
			{
				isConst |= la.Type == Tokens.Const;
				isStatic |= la.Type == Tokens.Static;
				Get();
			}
			List<Variable> variables = VariableDeclarators(start, isConst);
			foreach (Variable variable in variables)
			{
				if (isConst)
					variable.IsConst = true;
				if (isStatic)
				{
					variable.IsStatic = true;
					variable.SetStaticRange(start);
				}
				AddNode(variable);
			}
			EndStatement();
		}
		void LabelStatement()
		{
			Get();
			Label label = new Label();
			label.Name = t.EscapedValue;
			label.NameRange = t.Range;
			Token start = t;
			Get();
			label.SetRange(GetRange(start, t));
			AddNode(label);
		}
		#endregion

		#region Expression statements
		/// <summary>
		/// An assignment ("a = b", "a += 1") or a call of a method ("F(1)", "o.M", "Call F()").
		/// </summary>
		void ExpressionStatement(Token start)
		{
			Expression left = UnaryExpression();
			if (left == null)
			{
				_ErrorCount++;
				SkipToLineEnd();
				EndStatement();
				return;
			}
			LanguageElement statement;
			AssignmentOperatorType assignment = AssignmentOperator(la.Type);
			if (assignment != AssignmentOperatorType.None)
			{
				Get();
				Token operatorToken = t;
				Expression right = Expression();
				statement = new Basic.Assignment(left, new SourceTextRange(operatorToken.Value, operatorToken.Range), right, GetRange(left, t));
			}
			else
			{
				// Only a call stands as a statement in Visual Basic; anything else is an error.
				MethodCallExpression call = left as MethodCallExpression;
				if (call == null)
					call = ToMethodCall(left);
				if (call == null)
				{
					_ErrorCount++;
					EndStatement();
					return;
				}
				statement = DevExpress.SolriNex.StructuralParser.MethodCall.FromMethodCallExpression(call);
			}
			statement.SetRange(GetRange(start, t));
			AddNode(statement);
			EndStatement();
		}
		static AssignmentOperatorType AssignmentOperator(int type)
		{
			switch (type)
			{
				case Tokens.EqualsSymbol: return AssignmentOperatorType.Assignment;
				case Tokens.PlusEqual: return AssignmentOperatorType.PlusEquals;
				case Tokens.MinusEqual: return AssignmentOperatorType.MinusEquals;
				case Tokens.MulEqual: return AssignmentOperatorType.StarEquals;
				case Tokens.DivEqual: return AssignmentOperatorType.SlashEquals;
				case Tokens.BackSlashEquals: return AssignmentOperatorType.BackSlashEquals;
				case Tokens.XorEqual: return AssignmentOperatorType.XorEquals;
				case Tokens.AndEqual: return AssignmentOperatorType.BitAndEquals;
				case Tokens.ShiftLeftEqual: return AssignmentOperatorType.ShiftLeftEquals;
				case Tokens.ShiftRightEqual: return AssignmentOperatorType.ShiftRightEquals;
			}
			return AssignmentOperatorType.None;
		}
		/// <summary>
		/// A name standing as a statement calls what it names with no arguments ("o.Refresh"); an
		/// indexed local ("a(1)") calls through it.
		/// </summary>
		static MethodCallExpression ToMethodCall(Expression expression)
		{
			ReferenceExpressionBase reference = expression as ReferenceExpressionBase;
			IndexerExpression indexer = expression as IndexerExpression;
			if (indexer != null)
				reference = indexer.Qualifier as ReferenceExpressionBase;
			if (reference == null || reference is TypeReferenceExpression)
				return null;
			Expression qualifier = reference.Qualifier;
			reference.Qualifier = null;
			MethodReferenceExpression method = new MethodReferenceExpression(qualifier, reference.Name, reference.NameRange);
			method.SetRange(reference.Range);
			MethodCallExpression call = new MethodCallExpression(method);
			if (indexer != null)
				foreach (Expression argument in indexer.Arguments)
					call.AddArgument(argument);
			call.SetRange(expression.Range);
			return call;
		}
		#endregion

		#region If and Select
		/// <summary>
		/// "If c Then ... ElseIf d Then ... Else ... End If": the If, each ElseIf and the Else are
		/// nodes one after another; each part's block runs to the next part, the last one's to
		/// End If. A one-line If ("If c Then a : b Else d") holds the statements of its line.
		/// </summary>
		void IfStatement()
		{
			Get();
			Token start = t;
			If element = new Basic.If();
			Expression condition = Expression();
			if (condition != null)
				element.SetExpression(condition);
			Accept(Tokens.Then);
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			if (!AtStatementEnd)
			{
				SingleLineIf(element, start);
				return;
			}
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			ConditionalPart current = new ConditionalPart(element, start, header);
			while (la.Type == Tokens.ElseIf || (la.Type == Tokens.Else && Peek(1).Type == Tokens.IfToken))
			{
				Token partStart = la;
				current.Close(this, partStart.Range);
				Get();
				if (t.Type == Tokens.Else)
					Get();
				ElseIf elseIf = new Basic.ElseIf();
				Expression elseIfCondition = Expression();
				if (elseIfCondition != null)
					elseIf.SetExpression(elseIfCondition);
				Accept(Tokens.Then);
				SourceRange elseIfHeader = GetRange(partStart, t);
				elseIf.SetRange(elseIfHeader);
				EndStatement();
				OpenContext(elseIf);
				Statements();
				CloseContext();
				current = new ConditionalPart(elseIf, partStart, elseIfHeader);
			}
			if (la.Type == Tokens.Else)
			{
				Token partStart = la;
				current.Close(this, partStart.Range);
				Get();
				Else elseElement = new Basic.Else();
				SourceRange elseHeader = t.Range;
				elseElement.SetRange(elseHeader);
				EndStatement();
				OpenContext(elseElement);
				Statements();
				CloseContext();
				current = new ConditionalPart(elseElement, partStart, elseHeader);
			}
			SourceRange end = SourceRange.Empty;
			if (Accept(Tokens.EndIf))
			{
				end = t.Range;
				EndStatement();
			}
			else
				end = EndBlock(Tokens.IfToken);
			current.Close(this, end);
		}
		/// <summary>
		/// A part of an If (or Try) whose block is closed by the part after it or the End
		/// statement.
		/// </summary>
		class ConditionalPart
		{
			readonly DelimiterCapableBlock _Element;
			readonly Token _Start;
			readonly SourceRange _Header;

			public ConditionalPart(DelimiterCapableBlock element, Token start, SourceRange header)
			{
				_Element = element;
				_Start = start;
				_Header = header;
			}
			/// <summary>
			/// Ends the part's block at end: at the start of the next part (its range stops with
			/// its last statement) or with the End statement (its range takes it in).
			/// </summary>
			public void Close(VB90Parser parser, SourceRange end)
			{
				SetBlock(_Element, _Header, end);
				_Element.SetRange(GetRange(_Start, parser.t));
			}
		}
		/// <summary>
		/// "If c Then a : b Else d": the statements after Then are nodes of the If, those after
		/// Else of an Else after it, up to the end of the line.
		/// </summary>
		void SingleLineIf(If element, Token start)
		{
			element.IsOneLine = true;
			OpenContext(element);
			Accept(Tokens.Colon);
			SingleLineStatements();
			CloseContext();
			element.SetRange(GetRange(start, t));
			if (la.Type == Tokens.Else)
			{
				Get();
				Token elseStart = t;
				Else elseElement = new Basic.Else();
				elseElement.IsOneLine = true;
				OpenContext(elseElement);
				SingleLineStatements();
				CloseContext();
				elseElement.SetRange(GetRange(elseStart, t));
			}
			EndStatement();
		}
		/// <summary>
		/// Statements separated by colons, up to the end of the line or an Else.
		/// </summary>
		void SingleLineStatements()
		{
			while (la.Type != Tokens.LineTerminator && la.Type != Tokens.EOF && la.Type != Tokens.Else)
			{
				int start = _Index;
				if (la.Type == Tokens.Colon)
				{
					Get();
					continue;
				}
				SingleLineStatement();
				SkipIfStuck(start);
			}
		}
		/// <summary>
		/// One statement of a one-line If: its end (the colon or the line end) is left for the If
		/// to read.
		/// </summary>
		void SingleLineStatement()
		{
			int end = _Index;
			int depth = 0;
			while (true)
			{
				int type = _Reader[end].Type;
				if (type == Tokens.EOF || type == Tokens.LineTerminator)
					break;
				if (depth == 0 && (type == Tokens.Colon || (type == Tokens.Else && end > _Index)))
					break;
				if (type == Tokens.ParenOpen || type == Tokens.CurlyBraceOpen)
					depth++;
				else if (type == Tokens.ParenClose || type == Tokens.CurlyBraceClose)
					depth--;
				end++;
			}
			List<Token> tokens = new List<Token>();
			for (int i = _Index; i < end; i++)
				tokens.Add(_Reader[i]);
			VB90Scanner reader = _Reader;
			int index = _Index;
			_Reader = new VB90Scanner(tokens);
			_Index = 0;
			t = null;
			Statement();
			_Reader = reader;
			_Index = end;
			t = _Reader[end - 1];
		}
		/// <summary>
		/// "Select Case x" with its Case blocks up to End Select: each Case a node of the select,
		/// its clauses ("1, 2 To 5, Is > 7") detail nodes, its statements nodes; Case Else is
		/// the default.
		/// </summary>
		void SelectStatement()
		{
			Get();
			Token start = t;
			Accept(Tokens.Case);
			Switch element = new Basic.Select();
			Expression expression = Expression();
			if (expression != null)
				element.Expression = expression;
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			element.HasBlock = true;
			SkipLineEnds();
			while (la.Type == Tokens.Case)
			{
				Get();
				Token caseStart = t;
				Case caseElement = new Basic.Case();
				if (Accept(Tokens.Else))
					caseElement.IsDefault = true;
				else
					CaseClauses(caseElement);
				SourceRange caseHeader = GetRange(caseStart, t);
				caseElement.SetRange(caseHeader);
				EndStatement();
				OpenContext(caseElement);
				Statements();
				CloseContext();
				SkipLineEnds();
				SourceRange caseEnd = la.Type == Tokens.Case ? la.Range : (IsEnd(Tokens.Select) ? GetRange(la, Peek(1)) : SourceRange.Empty);
				caseElement.SetBlockStart(caseHeader);
				caseElement.SetBlockType(DelimiterBlockType.StartWithEnd);
				if (!caseEnd.IsEmpty)
					caseElement.SetBlockEnd(caseEnd);
				caseElement.SetRange(GetRange(caseStart, t));
				caseElement.HasBlock = true;
			}
			SetBlock(element, header, EndBlock(Tokens.Select));
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// The clauses of a Case: a value, a range ("1 To 5") or a comparison ("Is &gt; 7").
		/// </summary>
		void CaseClauses(Case caseElement)
		{
			do
			{
				Token clauseStart = la;
				CaseClause clause = new Basic.CaseClause();
				if (la.Type == Tokens.Is || IsRelationalToken(la.Type))
				{
					Accept(Tokens.Is);
					clause.IsComparisonClause = true;
					clause.ComparisonOperator = la.Value;
					Get();
					clause.StartExpression = Expression();
				}
				else
				{
					clause.StartExpression = Expression();
					if (Accept(Tokens.ToToken))
					{
						clause.IsRangeCheckClause = true;
						clause.ComparisonOperator = "To";
						clause.EndExpression = Expression();
					}
				}
				if (clause.StartExpression == null)
				{
					_ErrorCount++;
					break;
				}
				clause.SetRange(GetRange(clauseStart, t));
				caseElement.AddCaseClause(clause);
				if (caseElement.Expression == null)
					caseElement.Expression = clause.StartExpression;
			}
			while (Accept(Tokens.Comma));
		}
		static bool IsRelationalToken(int type)
		{
			return type == Tokens.EqualsSymbol || type == Tokens.NotEquals || type == Tokens.LessThan || type == Tokens.GreaterThan
				|| type == Tokens.LessOrEqual || type == Tokens.GreaterOrEqual;
		}
		#endregion

		#region Loops
		/// <summary>
		/// "For i [As Integer] = a To b [Step c] ... Next [i]": the loop variable (or its
		/// reference), the bounds and the step are detail nodes.
		/// </summary>
		void ForStatement()
		{
			Get();
			Token start = t;
			For element = new For();
			LanguageElement variable = LoopVariable(false);
			if (Accept(Tokens.EqualsSymbol))
			{
				Expression initializer = Expression();
				InitializedVariable initialized = variable as InitializedVariable;
				if (initialized != null)
				{
					if (initializer != null)
						initialized.Expression = initializer;
					initialized.SetRange(GetRange(initialized, t));
				}
				else if (variable is Expression && initializer != null)
				{
					AssignmentExpression assignment = new AssignmentExpression((Expression)variable, AssignmentOperatorType.Assignment, initializer);
					assignment.SetRange(GetRange(variable, t));
					variable = assignment;
				}
			}
			if (variable != null)
				element.AddInitializer(variable);
			if (Accept(Tokens.ToToken))
			{
				Expression limit = Expression();
				if (limit != null)
					element.ToExpression = limit;
			}
			if (Accept(Tokens.Step))
			{
				Expression step = Expression();
				if (step != null)
					element.StepExpression = step;
			}
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			SetBlock(element, header, NextStatement());
			element.SetRange(GetRange(start, t));
		}
		/// <summary>
		/// The variable of a For or For Each: declared there ("i As Integer"), declared by its
		/// first use (Option Infer: a name not declared before), or named ("i", "a(0)").
		/// </summary>
		LanguageElement LoopVariable(bool forEach)
		{
			if (!IsIdentifier(la))
				return UnaryExpression();
			int next = Peek(1).Type;
			bool declares = next == Tokens.As || next == Tokens.Question || (next == Tokens.ParenOpen && IsArrayDeclaration());
			bool infers = _LanguageVersion >= 90 && (next == Tokens.EqualsSymbol || next == Tokens.In) && !IsDeclaredName(la.EscapedValue);
			if (!declares && !infers)
				return PostfixExpression();
			Get();
			Token nameToken = t;
			int rank = 0;
			if (la.Type == Tokens.ParenOpen)
				ArrayNameModifier(out rank);
			Accept(Tokens.Question);
			TypeReferenceExpression type = null;
			if (Accept(Tokens.As))
			{
				type = TypeName();
				if (type != null && rank > 0)
					type = new TypeReferenceExpression(type, rank);
			}
			Variable variable;
			if (!forEach)
				variable = new InitializedVariable(nameToken.EscapedValue);
			else if (type == null)
				variable = new ImplicitVariable(nameToken.EscapedValue);
			else
				variable = new Variable(nameToken.EscapedValue);
			variable.NameRange = nameToken.Range;
			if (type != null)
				SetVariableType(variable, type);
			variable.SetRange(GetRange(nameToken, t));
			return variable;
		}
		bool IsArrayDeclaration()
		{
			int i = _Index + 2;
			while (_Reader[i].Type == Tokens.Comma)
				i++;
			return _Reader[i].Type == Tokens.ParenClose && _Reader[i + 1].Type == Tokens.As;
		}
		/// <summary>
		/// "Next", "Next i", "Next j, i": closes the loop; a Next naming more variables closes the
		/// loops around it too, which end with it.
		/// </summary>
		SourceRange NextStatement()
		{
			if (_PendingNexts > 0)
			{
				_PendingNexts--;
				return _PendingNextRange;
			}
			if (!Accept(Tokens.Next))
			{
				_ErrorCount++;
				return SourceRange.Empty;
			}
			Token start = t;
			int variables = 0;
			if (!AtStatementEnd)
				do
				{
					if (Expression() == null)
						break;
					variables++;
				}
				while (Accept(Tokens.Comma));
			SourceRange result = GetRange(start, t);
			if (variables > 1)
			{
				_PendingNexts = variables - 1;
				_PendingNextRange = result;
			}
			EndStatement();
			return result;
		}
		/// <summary>
		/// "For Each x [As T] In items ... Next": the loop variable and the collection are detail
		/// nodes.
		/// </summary>
		void ForEachStatement()
		{
			Get();
			Token start = t;
			Get();
			ForEach element = new ForEach();
			LanguageElement variable = LoopVariable(true);
			if (variable != null)
				element.LoopVariable = variable;
			if (Accept(Tokens.In))
			{
				Expression collection = Expression();
				if (collection != null)
					element.Expression = collection;
			}
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			SetBlock(element, header, NextStatement());
			element.SetRange(GetRange(start, t));
		}
		/// <summary>
		/// "While c ... End While" (or Wend).
		/// </summary>
		void WhileStatement()
		{
			Get();
			Token start = t;
			While element = new Basic.While();
			Expression condition = Expression();
			if (condition != null)
				element.SetCondition(condition);
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			SourceRange end;
			if (Accept(Tokens.Wend))
			{
				end = t.Range;
				EndStatement();
			}
			else
				end = EndBlock(Tokens.While);
			SetBlock(element, header, end);
			element.SetRange(GetRange(start, t));
		}
		/// <summary>
		/// "Do [While|Until c] ... Loop [While|Until c]": the condition at the top or at the
		/// bottom.
		/// </summary>
		void DoStatement()
		{
			Get();
			Token start = t;
			Do element = new Basic.DoLoop();
			DoCondition(element, true);
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			SourceRange end = SourceRange.Empty;
			if (Expect(Tokens.Loop))
			{
				Token loopStart = t;
				DoCondition(element, false);
				end = GetRange(loopStart, t);
				EndStatement();
			}
			SetBlock(element, header, end);
			element.SetRange(GetRange(start, t));
		}
		void DoCondition(Do element, bool atTop)
		{
			if (la.Type != Tokens.While && la.Type != Tokens.Until)
				return;
			Get();
			element.ConditionType = t.Type == Tokens.While ? DoConditionType.While : DoConditionType.Until;
			element.ConditionAtStart = atTop;
			Expression condition = Expression();
			if (condition != null)
				element.SetCondition(condition);
		}
		#endregion

		#region Jumps
		void ReturnStatement()
		{
			Get();
			Token start = t;
			Return element = new Basic.Return();
			if (!AtStatementEnd)
			{
				Expression expression = Expression();
				if (expression != null)
					element.Expression = expression;
			}
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		void ThrowStatement()
		{
			Get();
			Token start = t;
			Throw element = new Basic.Throw();
			if (!AtStatementEnd)
			{
				Expression expression = Expression();
				if (expression != null)
					element.Expression = expression;
			}
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// "Exit Sub", "Exit For" ...: the kind is the word after Exit.
		/// </summary>
		void ExitStatement()
		{
			Get();
			Token start = t;
			string kind = String.Empty;
			if (!AtStatementEnd)
			{
				Get();
				kind = t.Value;
			}
			Exit element = new Basic.ExitStatement();
			element.ExitKind = element.ResolveExitKind(kind);
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// "Continue For", "Continue Do", "Continue While".
		/// </summary>
		void ContinueStatement()
		{
			Get();
			Token start = t;
			if (!AtStatementEnd)
				Get();
			Continue element = new Continue();
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		void GotoStatement()
		{
			Get();
			Token start = t;
			Goto element = new Basic.Goto();
			if (!AtStatementEnd)
			{
				Get();
				element.Label = t.EscapedValue;
				element.LabelRange = t.Range;
			}
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// "Stop" and a bare "End" end the run.
		/// </summary>
		void StopOrEndStatement()
		{
			Get();
			FlowBreak element = t.Type == Tokens.Stop ? (FlowBreak)new RalsaBex.Basic.Stop() : new RalsaBex.Basic.End();
			element.SetRange(t.Range);
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// "On Error GoTo L", "On Error Resume Next", "Resume Next", "Error 5": the old error
		/// handling, named by its text.
		/// </summary>
		void ErrorStatement()
		{
			Token start = la;
			SkipToLineEnd();
			RalsaBex.Basic.OnError element = new RalsaBex.Basic.OnError(SourceText(start, t), GetRange(start, t));
			AddNode(element);
		}
		#endregion

		#region Events
		/// <summary>
		/// "AddHandler o.E, AddressOf M" and RemoveHandler: the event and the handler.
		/// </summary>
		void HandlerStatement()
		{
			Get();
			Token start = t;
			bool isAdd = t.Type == Tokens.AddHandler;
			Expression eventExpression = Expression();
			Expect(Tokens.Comma);
			Expression handler = Expression();
			LanguageElement element;
			if (isAdd)
				element = new RalsaBex.Basic.AddHandler(eventExpression, handler);
			else
				element = new RalsaBex.Basic.RemoveHandler(eventExpression, handler);
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// "RaiseEvent E(a, b)": a call of the event.
		/// </summary>
		void RaiseEventStatement()
		{
			Get();
			Token start = t;
			Expression expression = PostfixExpression();
			MethodCallExpression call = expression as MethodCallExpression;
			if (call == null && expression != null)
				call = ToMethodCall(expression);
			RaiseEvent element = new RalsaBex.Basic.RaiseEvent(call != null ? (Expression)call : expression);
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		#endregion

		#region ReDim and Erase
		/// <summary>
		/// "ReDim [Preserve] a(10), b(2, 3)": each array with its new bounds is a detail node.
		/// </summary>
		void ReDimStatement()
		{
			Get();
			Token start = t;
			bool preserve = Accept(Tokens.Preserve);
			RalsaBex.Basic.ReDim element = new RalsaBex.Basic.ReDim(preserve, ExpressionList());
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// "Erase a, b": the arrays are detail nodes.
		/// </summary>
		void EraseStatement()
		{
			Get();
			Token start = t;
			RalsaBex.Basic.Erase element = new RalsaBex.Basic.Erase(ExpressionList());
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// Expressions separated by commas.
		/// </summary>
		ExpressionCollection ExpressionList()
		{
			ExpressionCollection result = new ExpressionCollection();
			do
			{
				Expression expression = Expression();
				if (expression == null)
				{
					_ErrorCount++;
					break;
				}
				result.Add(expression);
			}
			while (Accept(Tokens.Comma));
			return result;
		}
		#endregion

		#region Try, With, Using, SyncLock
		/// <summary>
		/// "Try ... Catch e As T When c ... Finally ... End Try": the Try, each Catch and the
		/// Finally are nodes one after another.
		/// </summary>
		void TryStatement()
		{
			Get();
			Token start = t;
			Try element = new RalsaBex.Basic.Try();
			SourceRange header = t.Range;
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			ConditionalPart current = new ConditionalPart(element, start, header);
			while (la.Type == Tokens.Catch)
			{
				Token catchStart = la;
				current.Close(this, catchStart.Range);
				Get();
				Catch catchElement = new Basic.Catch();
				catchElement.NameRange = t.Range;
				if (IsIdentifier(la))
				{
					Get();
					Token nameToken = t;
					Variable variable = new Variable(nameToken.EscapedValue);
					variable.NameRange = nameToken.Range;
						if (Accept(Tokens.As))
					{
						TypeReferenceExpression type = TypeName();
						if (type != null)
							SetVariableType(variable, type);
					}
					variable.SetRange(GetRange(nameToken, t));
					catchElement.ExceptionVariable = variable;
				}
				if (Accept(Tokens.When))
				{
					Expression filter = Expression();
					if (filter != null)
						catchElement.Condition = filter;
				}
				SourceRange catchHeader = GetRange(catchStart, t);
				catchElement.SetRange(catchHeader);
				EndStatement();
				OpenContext(catchElement);
				Statements();
				CloseContext();
				current = new ConditionalPart(catchElement, catchStart, catchHeader);
			}
			if (la.Type == Tokens.Finally)
			{
				Token finallyStart = la;
				current.Close(this, finallyStart.Range);
				Get();
				Finally finallyElement = new Basic.Finally();
				SourceRange finallyHeader = t.Range;
				finallyElement.SetRange(finallyHeader);
				EndStatement();
				OpenContext(finallyElement);
				Statements();
				CloseContext();
				current = new ConditionalPart(finallyElement, finallyStart, finallyHeader);
			}
			current.Close(this, EndBlock(Tokens.Try));
		}
		/// <summary>
		/// "With o ... End With": the object is a detail node; ".Member" inside refers to it.
		/// </summary>
		void WithStatement()
		{
			Get();
			Token start = t;
			With element = new With();
			Expression expression = Expression();
			if (expression != null)
				element.Expression = expression;
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			SetBlock(element, header, EndBlock(Tokens.With));
			element.SetRange(GetRange(start, t));
		}
		/// <summary>
		/// "Using r As New T(), s = F() ... End Using" or "Using expression": the declarations or
		/// the expression are detail nodes.
		/// </summary>
		void UsingStatement()
		{
			Get();
			Token start = t;
			UsingStatement element = new Basic.UsingStatement();
			if (IsIdentifier(la) && (Peek(1).Type == Tokens.As || (Peek(1).Type == Tokens.EqualsSymbol && !IsDeclaredName(la.EscapedValue))))
			{
				foreach (Variable variable in VariableDeclarators(la, false))
				{
						element.AddInitializer(variable);
				}
			}
			else
			{
				Expression expression = Expression();
				if (expression != null)
					element.AddInitializer(expression);
			}
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			SetBlock(element, header, EndBlock(Tokens.Using));
			element.SetRange(GetRange(start, t));
		}
		void SyncLockStatement()
		{
			Get();
			Token start = t;
			Lock element = new Lock();
			Expression expression = Expression();
			if (expression != null)
				element.Expression = expression;
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			Statements();
			CloseContext();
			SetBlock(element, header, EndBlock(Tokens.SyncLock));
			element.SetRange(GetRange(start, t));
		}
		#endregion
	}
}
