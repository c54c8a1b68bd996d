/*
 * Parses C# statements into nodes of the current context, choosing each statement by the lookahead
 * token la and, where one token is not enough, by Peek(1). A simple statement is built, given a
 * range from its first token to the last token read (t), and added with AddNode. A statement that
 * holds others calls OpenContext on itself, reads its header and its body through
 * EmbeddedStatement or ReadBlock, sets its range and calls CloseContext, so every OpenContext must
 * be matched by a CloseContext on each path. Else, catch and finally are read after their leading
 * statement's context is closed, so they become its siblings.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Statements: each one a node of the context; a statement that holds others (if, loops,
	/// try, switch ...) is the context of its body, and owns the braces of a block body.
	/// </summary>
	public partial class CSharp30Parser
	{
		/// <summary>
		/// Statements up to the brace that closes the block.
		/// </summary>
		void Statements()
		{
			// The closing brace is left unread here: ReadBlock and SwitchStatement expect it
			// themselves and use it for the block's end.
			while (la.Type != TokenType.EOF && la.Type != TokenType.CloseCurly)
			{
				// The token index before the statement is handed to SkipIfStuck, which can compare
				// it with the index after the statement was read.
				int start = _Index;
				Statement();
				SkipIfStuck(start);
			}
		}
		void Statement()
		{
			switch (la.Type)
			{
				case TokenType.OpenCurly: BlockStatement(); return;
				// A lone semicolon becomes an EmptyStatement whose range is just that semicolon.
				case TokenType.SemiColon:
				{
					Get();
					EmptyStatement empty = new EmptyStatement();
					empty.SetRange(t.Range);
					AddNode(empty);
					return;
				}
				case TokenType.If: IfStatement(); return;
				case TokenType.Switch: SwitchStatement(); return;
				case TokenType.While: WhileStatement(); return;
				case TokenType.Do: DoStatement(); return;
				case TokenType.For: ForStatement(); return;
				case TokenType.Foreach: ForEachStatement(); return;
				case TokenType.Break: JumpStatement(new Break()); return;
				case TokenType.Continue: JumpStatement(new Continue()); return;
				case TokenType.Goto: GotoStatement(); return;
				case TokenType.Return: ReturnStatement(); return;
				case TokenType.Throw: ThrowStatement(); return;
				case TokenType.Try: TryStatement(); return;
				case TokenType.Lock: LockStatement(); return;
				// Only "using (" starts a using statement; otherwise the break leads to the
				// declaration-or-expression test at the end.
				case TokenType.Using:
					if (Peek(1).Type == TokenType.OpenParen)
					{
						UsingStatement();
						return;
					}
					break;
				case TokenType.Fixed: FixedStatement(); return;
				// LocalDeclaration(true) reads the const keyword itself, so the declaration's
				// range starts at const.
				case TokenType.Const: LocalDeclaration(true); return;
				// Checked or unchecked followed by a brace is a statement; "checked(x)" falls
				// through and is read as an expression.
				case TokenType.Checked:
				case TokenType.Unchecked:
					if (Peek(1).Type == TokenType.OpenCurly)
					{
						CheckedStatement();
						return;
					}
					break;
				case TokenType.Unsafe:
					if (Peek(1).Type == TokenType.OpenCurly)
					{
						UnsafeStatement();
						return;
					}
					break;
				// An identifier followed by a colon is a label; "yield" counts as a keyword only
				// when return or break follows it, so a variable named yield still parses.
				case TokenType.Identifier:
					if (Peek(1).Type == TokenType.Colon)
					{
						LabeledStatement();
						return;
					}
					if (la.Value == "yield" && (Peek(1).Type == TokenType.Return || Peek(1).Type == TokenType.Break))
					{
						YieldStatement();
						return;
					}
					break;
			}
			// Every token not matched above, including an identifier, a using or an unsafe that
			// did not qualify, ends here.
			if (IsLocalDeclaration())
				LocalDeclaration(false);
			else
				ExpressionStatement();
		}

		#region Blocks
		/// <summary>
		/// A block that stands alone among statements.
		/// </summary>
		void BlockStatement()
		{
			// The opening brace is still the lookahead, so start is la; the range is first set to
			// that brace and then widened to the closing brace read by ReadBlock.
			Token start = la;
			Block block = new Block();
			block.SetRange(start.Range);
			OpenContext(block);
			ReadBlock(block);
			block.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// "{ ... }" into the context, whose braces these are.
		/// </summary>
		void ReadBlock(LanguageElement owner)
		{
			// When the opening brace is not there, nothing of the block is read and no braces are
			// recorded.
			if (!Expect(TokenType.OpenCurly))
				return;
			// Only an owner that is a DelimiterCapableBlock records its brace positions;
			// ReadBlockStart runs right after the brace was expected.
			DelimiterCapableBlock block = owner as DelimiterCapableBlock;
			if (block != null)
				ReadBlockStart(block);
			ParentingStatement statement = owner as ParentingStatement;
			if (statement != null)
				statement.HasBlock = true;
			Statements();
			// The end brace is recorded only when it was actually found.
			if (Expect(TokenType.CloseCurly) && block != null)
				ReadBlockEnd(block);
		}
		/// <summary>
		/// The body of a statement that holds others (it is the context): a block, whose braces
		/// it owns, or one statement.
		/// </summary>
		void EmbeddedStatement(LanguageElement owner)
		{
			// A body without braces is read as one statement, which becomes a node of the owner
			// since the caller has already opened the owner as the context.
			if (la.Type == TokenType.OpenCurly)
				ReadBlock(owner);
			else
				Statement();
		}
		#endregion

		#region Declarations
		/// <summary>
		/// True when a local variable declaration starts here: a type followed by a name.
		/// </summary>
		bool IsLocalDeclaration()
		{
			if (!IsTypeStart(la))
				return false;
			// ScanType returns the index of the token after the type, or a value of zero or less
			// when no type was scanned. For "Foo bar = 1;" that token is bar, an identifier, so
			// this is a declaration; for "foo = 1;" it would be "=".
			int end = ScanType(_Index, true);
			return end > 0 && _Reader[end].Type == TokenType.Identifier;
		}
		/// <summary>
		/// "int a = 1, b;" or "const int c = 2;": the variables are nodes of the context.
		/// </summary>
		void LocalDeclaration(bool isConst)
		{
			Token start = la;
			if (isConst)
				Get();
			TypeReferenceExpression type = Type();
			// Without a name after the type no variables are made; the rest of the statement is
			// skipped.
			if (!Expect(TokenType.Identifier))
			{
				SkipToStatementEnd();
				return;
			}
			// Declarators receives the start token, the type and the first name token t and reads
			// any further ", b = ..." declarators.
			List<Variable> variables = Declarators(start, type, t, isConst);
			foreach (Variable variable in variables)
				AddNode(variable);
			Expect(TokenType.SemiColon);
			// Only the last variable's range is stretched to t, so in "int a, b;" the variable b
			// runs through the semicolon.
			Variable last = variables[variables.Count - 1];
			last.SetRange(GetRange(last, t));
		}
		/// <summary>
		/// The declarations of a for, using or fixed statement ("int i = 0, j = 1"), or null when
		/// an expression stands there.
		/// </summary>
		List<Variable> ResourceDeclaration()
		{
			// Null tells the caller to read an expression instead; no const keyword and no
			// semicolon are read here.
			if (!IsLocalDeclaration())
				return null;
			Token start = la;
			TypeReferenceExpression type = Type();
			Expect(TokenType.Identifier);
			return Declarators(start, type, t, false);
		}
		void LabeledStatement()
		{
			// The first Get takes the label's name, the second the colon that Statement saw
			// through Peek(1); the statement after the label is a separate node.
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
		/// An expression and its semicolon: an assignment, a method call, or a statement holding
		/// the expression (an increment, an object creation ...).
		/// </summary>
		void ExpressionStatement()
		{
			Token start = la;
			Expression expression = Expression();
			// An expression that could not be read counts as an error and leaves no node.
			if (expression == null)
			{
				_ErrorCount++;
				SkipToStatementEnd();
				return;
			}
			if (!Expect(TokenType.SemiColon))
				SkipToStatementEnd();
			LanguageElement statement;
			// Assignments and method calls get their own statement kinds; any other expression is
			// wrapped by Statement.FromExpression.
			if (expression is AssignmentExpression)
				statement = DevExpress.SolriNex.StructuralParser.Assignment.FromAssignmentExpression((AssignmentExpression)expression);
			else if (expression is MethodCallExpression)
				statement = DevExpress.SolriNex.StructuralParser.MethodCall.FromMethodCallExpression((MethodCallExpression)expression);
			else
				statement = DevExpress.SolriNex.StructuralParser.Statement.FromExpression(expression);
			statement.SetRange(GetRange(start, t));
			AddNode(statement);
		}
		#endregion

		#region Selection
		void IfStatement()
		{
			// Get consumes the keyword, so t is the if token and the range starts there.
			Get();
			Token start = t;
			If element = new If();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			Expression condition = Expression();
			// A missing condition leaves the if without an expression, but its body is still read.
			if (condition != null)
				element.SetExpression(condition);
			Expect(TokenType.CloseParen);
			// The parens range runs from the opening parenthesis (la before Expect) to t, the
			// closing one when present.
			element.SetParensRange(open, t);
			EmbeddedStatement(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
			if (la.Type == TokenType.Else)
			{
				// The else is the next node after the if; "else if" is an else holding an if.
				Get();
				Token elseStart = t;
				Else elseElement = new Else();
				OpenContext(elseElement);
				EmbeddedStatement(elseElement);
				elseElement.SetRange(GetRange(elseStart, t));
				CloseContext();
			}
		}
		/// <summary>
		/// "switch (x) { case 1: case 2: ...; default: ...; }": each label a case node of the
		/// switch, its statements nodes of the case.
		/// </summary>
		void SwitchStatement()
		{
			Get();
			Token start = t;
			Switch element = new Switch();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			Expression expression = Expression();
			if (expression != null)
				element.Expression = expression;
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			// Without an opening brace no cases are read; the switch keeps only its header.
			if (Expect(TokenType.OpenCurly))
			{
				ReadBlockStart(element);
				element.HasBlock = true;
				while (la.Type == TokenType.Case || la.Type == TokenType.Default)
				{
					Get();
					Token caseStart = t;
					Case caseElement = new Case();
					// A default label has no expression; any other label reads one, such as the 1
					// of "case 1:".
					if (caseStart.Type == TokenType.Default)
						caseElement.IsDefault = true;
					else
					{
						Expression label = Expression();
						if (label != null)
							caseElement.Expression = label;
					}
					Expect(TokenType.Colon);
					caseElement.SetRange(GetRange(caseStart, t));
					OpenContext(caseElement);
					// A case's statements run until the next label, the closing brace or the end
					// of the file.
					while (la.Type != TokenType.Case && la.Type != TokenType.Default && la.Type != TokenType.CloseCurly && la.Type != TokenType.EOF)
					{
						int statementStart = _Index;
						Statement();
						SkipIfStuck(statementStart);
					}
					caseElement.SetRange(GetRange(caseStart, t));
					CloseContext();
				}
				if (Expect(TokenType.CloseCurly))
					ReadBlockEnd(element);
			}
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		#endregion

		#region Loops
		void WhileStatement()
		{
			Get();
			Token start = t;
			While element = new While();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			Expression condition = Expression();
			if (condition != null)
				element.SetCondition(condition);
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			EmbeddedStatement(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		void DoStatement()
		{
			Get();
			Token start = t;
			Do element = new Do();
			OpenContext(element);
			EmbeddedStatement(element);
			// The do's context is closed before its while, so only the body is inside it; the
			// condition is set on the element directly.
			CloseContext();
			Expect(TokenType.While);
			Token open = la;
			Expect(TokenType.OpenParen);
			Expression condition = Expression();
			if (condition != null)
				element.SetCondition(condition);
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			Expect(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
		}
		/// <summary>
		/// "for (init; condition; incrementors)": the initializers (declarations or expressions),
		/// the condition and the incrementors are detail nodes of the for.
		/// </summary>
		void ForStatement()
		{
			Get();
			Token start = t;
			For element = new For();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			// The initializers are either declarations ("int i = 0, j = 1") or a comma list of
			// expressions up to the first semicolon.
			List<Variable> variables = ResourceDeclaration();
			if (variables != null)
				foreach (Variable variable in variables)
					element.AddInitializer(variable);
			else
				foreach (Expression initializer in ExpressionList(TokenType.SemiColon))
					element.AddInitializer(initializer);
			Expect(TokenType.SemiColon);
			// The last declaration takes in its semicolon, as a declaration statement does.
			if (variables != null)
				variables[variables.Count - 1].SetRange(GetRange(variables[variables.Count - 1], t));
			// An empty condition, as in "for (;;)", leaves the for without one.
			if (la.Type != TokenType.SemiColon)
			{
				Expression condition = Expression();
				if (condition != null)
					element.SetCondition(condition);
			}
			Expect(TokenType.SemiColon);
			foreach (Expression incrementor in ExpressionList(TokenType.CloseParen))
				element.AddIncrementor(incrementor);
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			EmbeddedStatement(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// Expressions separated by commas, up to the given token.
		/// </summary>
		ExpressionCollection ExpressionList(int end)
		{
			ExpressionCollection result = new ExpressionCollection();
			// The end token is not consumed here; the caller expects it.
			while (la.Type != end && la.Type != TokenType.EOF)
			{
				int start = _Index;
				Expression expression = Expression();
				if (expression != null)
					result.Add(expression);
				// Without a comma the list is over; whatever token stands there is left for the
				// caller's Expect.
				if (!Accept(TokenType.Comma))
					break;
				SkipIfStuck(start);
			}
			return result;
		}
		/// <summary>
		/// "foreach (T item in items)": the loop variable and the collection are detail nodes.
		/// </summary>
		void ForEachStatement()
		{
			Get();
			Token start = t;
			ForEach element = new ForEach();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			Token variableStart = la;
			TypeReferenceExpression type = Type();
			if (Expect(TokenType.Identifier))
			{
				// A type written just "var" with no qualifier makes an ImplicitVariable; any other
				// type makes a plain Variable.
				Variable variable = type != null && type.Name == "var" && type.Qualifier == null ? new ImplicitVariable(t.EscapedValue) : new Variable(t.EscapedValue);
				variable.NameRange = t.Range;
				SetMemberType(variable, type);
				if (type != null)
					variable.SetFullTypeName(GetFullTypeName(type.ToString()));
				// The loop variable's range runs from its type through its name.
				variable.SetRange(GetRange(variableStart, t));
				element.LoopVariable = variable;
			}
			Expect(TokenType.In);
			Expression collection = Expression();
			if (collection != null)
				element.Expression = collection;
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			EmbeddedStatement(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		#endregion

		#region Jumps
		void JumpStatement(LanguageElement element)
		{
			Get();
			Token start = t;
			// For break and continue the name range is the keyword itself.
			element.NameRange = start.Range;
			Expect(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
			AddNode(element);
		}
		/// <summary>
		/// "goto label;", "goto case 1;", "goto default;": the label is the text after goto (after
		/// case).
		/// </summary>
		void GotoStatement()
		{
			Get();
			Token start = t;
			Goto element = new Goto();
			// For "goto case" the case token is consumed and the label is an expression; for "goto
			// default" the default token is not consumed here, so the Get below reads it and the
			// label text is "default".
			if (la.Type == TokenType.Case)
			{
				Get();
				element.IsGotoCaseLabel = true;
			}
			else if (la.Type == TokenType.Default)
				element.IsGotoCaseDefault = true;
			Token labelStart = la;
			if (element.IsGotoCaseLabel)
				Expression();
			else
				Get();
			// The label is the raw source text from its first token to t: "goto case 1;" gives
			// "1", "goto end;" gives "end".
			element.Label = SourceText(labelStart, t);
			element.LabelRange = GetRange(labelStart, t);
			Expect(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
			AddNode(element);
		}
		void ReturnStatement()
		{
			Get();
			Token start = t;
			Return element = new Return();
			element.NameRange = start.Range;
			// A bare "return;" leaves the element without an expression.
			if (la.Type != TokenType.SemiColon)
			{
				Expression expression = Expression();
				if (expression != null)
					element.Expression = expression;
			}
			Expect(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
			AddNode(element);
		}
		void ThrowStatement()
		{
			Get();
			Token start = t;
			Throw element = new Throw();
			if (la.Type != TokenType.SemiColon)
			{
				Expression expression = Expression();
				if (expression != null)
					element.Expression = expression;
			}
			Expect(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
			AddNode(element);
		}
		void YieldStatement()
		{
			// Get consumes yield; Statement has already checked that return or break follows.
			Get();
			Token start = t;
			if (Accept(TokenType.Break))
			{
				YieldBreak yieldBreak = new YieldBreak();
				yieldBreak.NameRange = start.Range;
				Expect(TokenType.SemiColon);
				yieldBreak.SetRange(GetRange(start, t));
				AddNode(yieldBreak);
				return;
			}
			// This Get consumes the return keyword before the yielded expression.
			Get();
			YieldReturn element = new YieldReturn();
			element.NameRange = start.Range;
			Expression expression = Expression();
			if (expression != null)
				element.Expression = expression;
			Expect(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
			AddNode(element);
		}
		#endregion

		#region Try, lock, using, fixed, checked, unsafe
		/// <summary>
		/// "try { } catch (E e) { } finally { }": the try, each catch and the finally are nodes
		/// one after another.
		/// </summary>
		void TryStatement()
		{
			Get();
			Token start = t;
			Try element = new Try();
			OpenContext(element);
			// The try's context holds only its block; each catch and the finally are read after it
			// is closed.
			ReadBlock(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
			while (la.Type == TokenType.Catch)
			{
				Get();
				Token catchStart = t;
				Catch catchElement = new Catch();
				OpenContext(catchElement);
				// A catch without parentheses, as in "catch { }", has no exception variable.
				if (la.Type == TokenType.OpenParen)
				{
					Token open = la;
					Get();
					Token variableStart = la;
					TypeReferenceExpression type = Type();
					if (la.Type == TokenType.Identifier)
					{
						Get();
						Variable variable = new Variable(t.EscapedValue);
						variable.NameRange = t.Range;
						SetMemberType(variable, type);
						if (type != null)
							variable.SetFullTypeName(GetFullTypeName(type.ToString()));
						variable.SetRange(GetRange(variableStart, t));
						catchElement.ExceptionVariable = variable;
					}
					else if (type != null)
						catchElement.ExceptionVariable = type;
					Expect(TokenType.CloseParen);
					catchElement.SetParensRange(open, t);
				}
				ReadBlock(catchElement);
				catchElement.SetRange(GetRange(catchStart, t));
				CloseContext();
			}
			if (la.Type == TokenType.Finally)
			{
				Get();
				Token finallyStart = t;
				Finally finallyElement = new Finally();
				OpenContext(finallyElement);
				ReadBlock(finallyElement);
				finallyElement.SetRange(GetRange(finallyStart, t));
				CloseContext();
			}
		}
		void LockStatement()
		{
			Get();
			Token start = t;
			Lock element = new Lock();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			Expression expression = Expression();
			if (expression != null)
				element.Expression = expression;
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			EmbeddedStatement(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// "using (T a = ..., b = ...)" or "using (expression)": the declarations or the
		/// expression are the initializers of the statement.
		/// </summary>
		void UsingStatement()
		{
			Get();
			Token start = t;
			UsingStatement element = new UsingStatement();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			// Declarations become initializers; otherwise a single expression, as in "using
			// (stream)", is the one initializer.
			List<Variable> variables = ResourceDeclaration();
			if (variables != null)
				foreach (Variable variable in variables)
					element.AddInitializer(variable);
			else
			{
				Expression expression = Expression();
				if (expression != null)
					element.AddInitializer(expression);
			}
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			EmbeddedStatement(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		void FixedStatement()
		{
			Get();
			Token start = t;
			Fixed element = new Fixed();
			OpenContext(element);
			Token open = la;
			Expect(TokenType.OpenParen);
			List<Variable> variables = ResourceDeclaration();
			// The fixed statement's declarations are added as detail nodes rather than
			// initializers.
			if (variables != null)
				foreach (Variable variable in variables)
					element.AddDetailNode(variable);
			Expect(TokenType.CloseParen);
			element.SetParensRange(open, t);
			EmbeddedStatement(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		void CheckedStatement()
		{
			Get();
			Token start = t;
			// One method serves both keywords; the token just read decides between Checked and
			// Unchecked.
			ParentingStatement element = start.Type == TokenType.Checked ? (ParentingStatement)new Checked() : new Unchecked();
			OpenContext(element);
			ReadBlock(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		void UnsafeStatement()
		{
			Get();
			Token start = t;
			// As with checked, the body must be a braced block, which Statement checked before
			// calling here.
			UnsafeStatement element = new UnsafeStatement();
			OpenContext(element);
			ReadBlock(element);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		#endregion
	}
}
