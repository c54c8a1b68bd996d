/*
 * Parses C++ statements and binary expressions below equality by recursive descent, building
 * statement nodes into the current context tree. Each method looks at the lookahead token la,
 * consumes tokens with Get or Expect, and then reads the consumed token back from t. Binary levels
 * call each other in precedence order: equality, relational, shift, additive, multiplicative, then
 * cast. Each level folds its operands from the left. Statements either add a finished node with
 * AddNode or wrap their body in an OpenContext/CloseContext pair, so nested statements become its
 * children. Unexpected tokens are reported with SynErr and skipped until one from a StartOf set
 * appears.
 */
namespace TelraTro.CppParser {
	using System;  
	using DevExpress.SolriNex.StructuralParser;
	
	using EnvDTE;
	using Expression = DevExpress.SolriNex.StructuralParser.Expression;
	
	using DevExpress.SolriNex.Core;
	
	
	using DevExpress.SolriNex.VSCore;
	using DevExpress.SolriNex.PlugInCore;


	using TelraTro.CppScanner;
	using TelraTro.VariableParametrs;
	
public partial class ParserCpp : CppParserBase
{
	
	
	
	
		/// <summary>
		/// Parses == and != chains and folds them from the left, so a == b != c becomes (a == b) !=
		/// c. The macro number is taken before the first operand is parsed, and
		/// AddExpressionMacroName applies it to each intermediate result and to the final one.
		/// </summary>
		void EqualityExpression(out Expression result) {
		result = null; Expression ro; 
		uint macroNumber  = SetMacroNumber(); Token relationalOperatorToken = null;
		RelationalExpression(out result);
		while (la.Type == TelraTro.CppScanner.CppScanner.EQ || la.Type == TelraTro.CppScanner.CppScanner.NOTEQ) {
			// Both operators are consumed the same way; GetRelationalOperation reads which one it
			// was from the token saved in t.
			if (la.Type == TelraTro.CppScanner.CppScanner.EQ) {
				Get();
			}
			else {
				Get();
			}
			relationalOperatorToken = t; 
			RelationalExpression(out ro);
			result = GetRelationalOperation(result, relationalOperatorToken, ro); 
			AddExpressionMacroName(result, macroNumber);
		}
		AddExpressionMacroName(result, macroNumber);
	}

	/// <summary>
	/// Parses &lt;, &gt;, &lt;= and &gt;= chains over shift expressions and folds them from the
	/// left. It can return right after the first operand and leave the operator unconsumed, so the
	/// caller sees it as its own token.
	/// </summary>
	void RelationalExpression(out Expression result) {
		result = null; Expression se; 
		uint macroNumber  = SetMacroNumber(); Token relationalOperatorToken = null;
		ShiftExpression(out result);
		if (la.Type == TelraTro.CppScanner.CppScanner.LT || la.Type == TelraTro.CppScanner.CppScanner.GT ||
			la.Type == TelraTro.CppScanner.CppScanner.LEQ || la.Type == TelraTro.CppScanner.CppScanner.GEQ) {
			// ResetPeek comes first so that Peek returns the token directly after the operator in
			// la.
			base.ResetPeek();
			Token peek = null;
			peek = Peek();
			// If the operator is followed by a token of kind 7 or an opening brace, the method
			// stops and returns only the left operand.
			if (peek.Type == 7 || peek.Type == TelraTro.CppScanner.CppScanner.LBRACE)
			{
				return;
			}
			// While template arguments are being parsed, a comparison operator is never consumed
			// here; it is left in la for the template-argument parser.
			if (_InTemplateArguments)
				return;
			
			
		}
		
		// Set 42 is the loop condition for the operator chain. In the branch above, the first
		// operator can only get this far when neither early return was taken.
		while (base.StartOf(42)) {
			if (la.Type == TelraTro.CppScanner.CppScanner.LT) {
				Get();
			}
			else if (la.Type == TelraTro.CppScanner.CppScanner.GT) {
				Get();
			}
			else if (la.Type == TelraTro.CppScanner.CppScanner.LEQ) {
				Get();
			}
			else {
				Get();
			}
			relationalOperatorToken = t; 
			ShiftExpression(out se);
			result = GetRelationalOperation(result, relationalOperatorToken, se); 
			AddExpressionMacroName(result, macroNumber);
		}
		AddExpressionMacroName(result, macroNumber);
	}

	/// <summary>
	/// Folds &lt;&lt; and &gt;&gt; chains over additive expressions and builds each step with
	/// GetBinaryExpression, so a &lt;&lt; b &gt;&gt; c becomes (a &lt;&lt; b) &gt;&gt; c.
	/// </summary>
	void ShiftExpression(out Expression result) {
		result = null; Expression ae; 
		uint macroNumber  = SetMacroNumber(); Token shiftToken = null;
		AdditiveExpression(out result);
		while (la.Type == TelraTro.CppScanner.CppScanner.SHL || la.Type == TelraTro.CppScanner.CppScanner.SHR) {
			if (la.Type == TelraTro.CppScanner.CppScanner.SHL) {
				Get();
			}
			else {
				Get();
			}
			shiftToken = t; 
			AdditiveExpression(out ae);
			result = GetBinaryExpression(result, shiftToken, ae); 
			AddExpressionMacroName(result, macroNumber);
		}
		AddExpressionMacroName(result, macroNumber);
	}

	/// <summary>
	/// Folds + and - from the left. For example, 10 - 4 - 3 becomes (10 - 4) - 3, which evaluates
	/// to 3; grouping to the right would give 9.
	/// </summary>
	void AdditiveExpression(out Expression result) {
		result = null; Expression me; 
		uint macroNumber  = SetMacroNumber(); Token additiveOperatorToken = null;
		MultiplicativeExpression(out result);
		while (la.Type == TelraTro.CppScanner.CppScanner.PLUS || la.Type == TelraTro.CppScanner.CppScanner.MINUS) {
			if (la.Type == TelraTro.CppScanner.CppScanner.PLUS) {
				Get();
			}
			else {
				Get();
			}
			additiveOperatorToken = t; 
			MultiplicativeExpression(out me);
			result = GetBinaryExpression(result, additiveOperatorToken, me); 
			AddExpressionMacroName(result, macroNumber);
		}
		AddExpressionMacroName(result, macroNumber);
	}

	/// <summary>
	/// Folds *, / and % from the left over PmExpression operands, using the same macro-number
	/// pattern as the levels above it.
	/// </summary>
	void MultiplicativeExpression(out Expression result) {
		result = null; Expression pme; 
		uint macroNumber  = SetMacroNumber(); Token multiplicativeOperatorToken = null;
		PmExpression(out result);
		while (la.Type == TelraTro.CppScanner.CppScanner.ASTERISK || la.Type == TelraTro.CppScanner.CppScanner.SLASH || 
			la.Type == TelraTro.CppScanner.CppScanner.PERCENT) {
			if (la.Type == TelraTro.CppScanner.CppScanner.ASTERISK) {
				Get();
			}
			else if (la.Type == TelraTro.CppScanner.CppScanner.SLASH) {
				Get();
			}
			else {
				Get();
			}
			multiplicativeOperatorToken = t; 
			PmExpression(out pme);
			result = GetBinaryExpression(result, multiplicativeOperatorToken, pme); 
			AddExpressionMacroName(result, macroNumber);
		}
		AddExpressionMacroName(result, macroNumber);
	}

	/// <summary>
	/// This level currently just passes its result through from CastExpression.
	/// </summary>
	void PmExpression(out Expression result) {
		CastExpression(out result);
	}

	/// <summary>
	/// Dispatches a single statement by its first token. The order of tests matters:
	/// IsExpressionStatement and IsLabel are checked before any keyword or set test, so an
	/// expression or a label wins over every other reading.
	/// </summary>
	void Statement() {
		// Recovery step: reports error 280 and skips tokens until one in set 43 can start a
		// statement.
		while (!(base.StartOf(43))) {SynErr(280); Get();}
		if (IsExpressionStatement()) {
			ExpressionStatement();
		} else if (IsLabel()) {
			LabeledStatement();
		} else if (la.Type == TelraTro.CppScanner.CppScanner.LBRACE) {
			CompoundStatement();
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_IF || la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_SWITCH ||
			la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_ELSE) {
			SelectionStatement();
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_FOR || la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_WHILE ||
			la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_DO) {
			IterationStatement();
		} else if (base.StartOf(44)) {
			JumpStatement();
		} else if (base.StartOf(45)) {
			MemberVisibilityAccessSpecifier();
		} else if (base.StartOf(46)) {
			DeclarationStatement();
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD__ASM || la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_DECLSPEC__WIN32_DLLIMPORT_OR_DLLEXPORT_PARENTHESIS) {
			InlineAssemblerStatement();
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_TRY || la.Type == TelraTro.CppScanner.CppScanner.KEYWORD___TRY) {
			TryBlock();
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_CLI__RAISE) {
			RaiseStatement();
		} else SynErr(281);
	}

	/// <summary>
	/// Parses an expression statement or a throw statement and turns it into a node whose range
	/// ends at the semicolon.
	/// </summary>
	void ExpressionStatement() {
		Expression expr = null; Throw thrw = null; SourceRange semicolonTokenRange = SourceRange.Empty; 
		while (!(base.StartOf(47))) {SynErr(282); Get();}
		if (base.StartOf(48)) {
			if (base.StartOf(20)) {
				Expression(out expr);
			}
			// The semicolon is optional here. When it is missing, t is still the last token of the
			// expression, so the range ends there instead.
			if (la.Type == TelraTro.CppScanner.CppScanner.SC) {
				base.Expect(TelraTro.CppScanner.CppScanner.SC);
			}
			semicolonTokenRange = t.Range;
			// The node type follows the expression kind. No expression gives an EmptyStatement, an
			// assignment gives an Assignment, a call gives a MethodCall, and any other expression
			// is wrapped in a generic Statement.
			if (expr == null)
			{
				EmptyStatement emptyStatement = new EmptyStatement();
				emptyStatement.SetRange(new SourceRange(semicolonTokenRange.Start, semicolonTokenRange.End));
				AddNode(emptyStatement);
			}
			else if (expr is AssignmentExpression)
			{
				Assignment assignment = Assignment.FromAssignmentExpression(expr as AssignmentExpression);
				assignment.SetRange(GetRange(expr.Range, semicolonTokenRange));
				AddNode(assignment);
			}
			else if (expr is MethodCallExpression)
			{
				MethodCall methodCall = MethodCall.FromMethodCallExpression(expr as MethodCallExpression);
				methodCall.SetRange(GetRange(expr.Range, semicolonTokenRange));
				AddNode(methodCall);
			}
			else
			{
				DevExpress.SolriNex.StructuralParser.Statement statement = DevExpress.SolriNex.StructuralParser.Statement.FromExpression(expr);
				statement.SetRange(GetRange(expr, semicolonTokenRange));
				AddNode(statement);
			}
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_THROW) {
			ThrowExpression(out thrw);
			// Any tokens between the throw operand and the semicolon are reported and skipped; the
			// loop also stops at end of file.
			while (!(la.Type == TelraTro.CppScanner.CppScanner.EOF || la.Type == TelraTro.CppScanner.CppScanner.SC)) {SynErr(283); Get();}
			base.Expect(TelraTro.CppScanner.CppScanner.SC);
			// semicolonTokenRange is updated only when a semicolon was actually consumed.
			if (t.Type == TelraTro.CppScanner.CppScanner.SC)
			{
				semicolonTokenRange = t.Range;
			}
			thrw.SetRange(GetRange(thrw,semicolonTokenRange));
			AddNode(thrw);
			
		} else SynErr(284);
	}

	/// <summary>
	/// Handles a name followed by a colon, a case label or a default label.
	/// </summary>
	void LabeledStatement() {
		Expression expr = null; 
		if (base.StartOf(8)) {
			Identifier();
			Token start = t;
			// A plain label is a leaf node whose range runs from its name to the colon.
			Label cppLabel = new Label();
			cppLabel.Name = t.Value;
			
			base.Expect(TelraTro.CppScanner.CppScanner.COLON);
			cppLabel.SetRange(GetRange(start, t));
			AddNode(cppLabel);
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_CASE) {
			Get();
			Token start = t;
			Case caseStatement = new Case();
			// The Case is opened as the context before its expression and body are parsed, so the
			// statements that follow become its children.
			OpenContext(caseStatement);
			
			ConstantExpression(out expr);
			caseStatement.Expression = expr;
			caseStatement.AddDetailNode(expr);
			
			base.Expect(TelraTro.CppScanner.CppScanner.COLON);
			// The case body is every statement up to the next case, default, closing brace or end
			// of file.
			while (la.Type != TelraTro.CppScanner.CppScanner.KEYWORD_CASE && la.Type != TelraTro.CppScanner.CppScanner.KEYWORD_DEFAULT 
				&& la.Type != TelraTro.CppScanner.CppScanner.RBRACE && la.Type != TelraTro.CppScanner.CppScanner.EOF) {
				Statement();
			}
			// The range ends at the start of the lookahead token, so it covers the body but not
			// the next label or closing brace.
			caseStatement.SetRange(new SourceRange(start.Range.Start, la.Range.Start));
			CloseContext();
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_DEFAULT) {
			Get();
			Token start = t;
			Case defaultStatement = new Case();
			defaultStatement.IsDefault = true;
			OpenContext(defaultStatement);
			
			base.Expect(TelraTro.CppScanner.CppScanner.COLON);
			while (la.Type != TelraTro.CppScanner.CppScanner.KEYWORD_CASE && la.Type != TelraTro.CppScanner.CppScanner.KEYWORD_DEFAULT 
				&& la.Type != TelraTro.CppScanner.CppScanner.RBRACE && la.Type != TelraTro.CppScanner.CppScanner.EOF) {
				Statement();
			}
			defaultStatement.SetRange(new SourceRange(start.Range.Start, la.Range.Start));
			CloseContext();
			
		} else SynErr(285);
	}

	/// <summary>
	/// Parses a braced statement list. A new Block node is created only in some contexts; otherwise
	/// the braces are recorded on the enclosing context through ReadBlockStart and ReadBlockEnd.
	/// </summary>
	void CompoundStatement() {
		Block block = null; 
		while (!(la.Type == TelraTro.CppScanner.CppScanner.EOF || la.Type == TelraTro.CppScanner.CppScanner.LBRACE)) {SynErr(286); Get();}
		base.Expect(TelraTro.CppScanner.CppScanner.LBRACE);
		// A Block is opened inside a Block or a Case, and inside a DelimiterCapableBlock whose
		// BlockStart is already set. Any other context owns these braces directly.
		if (Context != null && 
				(
				(
				Context is DelimiterCapableBlock) && !((Context as DelimiterCapableBlock).BlockStart.IsEmpty)) 
				|| Context is Block || Context is Case)
		{
			block = new Block();
			OpenContext(block);
			block.SetRange(t.Range);
		}
		ReadBlockStart(t.Range);
		// Marks the enclosing parenting statement as having braces.
		if (Context != null && Context is ParentingStatement)
		{
			(Context as ParentingStatement).HasBlock = true;   
		}
		
		while (!(base.StartOf(49))) {
			SynErr(287);
			Get();
		}
		StatementSeq();
		while (!(la.Type == TelraTro.CppScanner.CppScanner.EOF || la.Type == TelraTro.CppScanner.CppScanner.RBRACE)) {SynErr(288); Get();}
		base.Expect(TelraTro.CppScanner.CppScanner.RBRACE);
		ReadBlockEnd(t.Range);
		
		// Only a Block opened by this call is widened to its closing brace and closed; the
		// enclosing context is left open for its own parser to close.
		if (block != null)
		{
			block.SetRange(GetRange(block, t.Range));
			CloseContext();
		}
	}

	/// <summary>
	/// Builds If, Else and Switch nodes. Each is opened as the context while its body statement is
	/// parsed.
	/// </summary>
	void SelectionStatement() {
		Expression cond= null; Token start = null, startParan = null; BaseVariable @var = null; 
		
		if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_IF) {
			Get();
			Token kwStart = t;
			If @if = new If();
			OpenContext(@if);
			
			base.Expect(TelraTro.CppScanner.CppScanner.LPAREN);
			startParan = t;
			// The if condition is either a plain expression or a declaration such as if (int n =
			// f()). A declaration that produces no variable leaves the condition unset.
			if (IsIfConditionExpression()) 
			{
				Condition(out cond);
				@if.SetExpression(cond);
			}
			else
			{
				VariableDeclaration(out @var);
				if (@var != null)
					@if.SetCondition(@var);
			}
			while (!(la.Type == TelraTro.CppScanner.CppScanner.EOF || la.Type == TelraTro.CppScanner.CppScanner.RPAREN)) {SynErr(289); Get();}
			base.Expect(TelraTro.CppScanner.CppScanner.RPAREN);
			start = t;
			Statement();
			// The If is closed before its range is set, so t is the last token of the body. An
			// else branch is parsed after the close and becomes a sibling of the If, not its
			// child.
			CloseContext();
			@if.SetRange(GetRange(kwStart, t));
			@if.SetParensRange(startParan, start);
			
			if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_ELSE) {
				Get();
				Token kwStartElse = t;
				Else @else = new Else();
				OpenContext(@else);
				
				Statement();
				CloseContext();
				@else.SetRange(GetRange(kwStartElse, t));
				
			}
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_ELSE) {
			Get();
			Token kwStartElse = t;
			Else @else = new Else();
			OpenContext(@else);
			
			Statement();
			CloseContext();
			@else.SetRange(GetRange(kwStartElse, t));
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_SWITCH) {
			Get();
			Token kwStart = t;
			Switch @switch = new Switch();
			OpenContext(@switch);
			
			base.Expect(TelraTro.CppScanner.CppScanner.LPAREN);
			startParan = t;
			Condition(out cond);
			@switch.Expression = cond;
			base.Expect(TelraTro.CppScanner.CppScanner.RPAREN);
			start = t;
			Statement();
			// Unlike if, switch records its parentheses range before the context is closed. The
			// switch condition has no recovery loop before the closing parenthesis.
			@switch.SetParensRange(startParan, start);
			CloseContext();
			@switch.SetRange(GetRange(kwStart, t));
			
		} else SynErr(290);
	}

	/// <summary>
	/// Builds While, Do, For and ForEach nodes. Each is opened as the context while its body is
	/// parsed, and its range runs from the keyword to the end of the body.
	/// </summary>
	void IterationStatement() {
		Expression expr = null, cond = null; Token start = null, startParan = null; 
		CppDeclarator declarator= new CppDeclarator();
		TypeReferenceExpression typeRef = null; Token startVariable= new CppToken();
		Expression container= null;
		
		if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_WHILE) {
			Get();
			Token kwStart = t;
			While @while = new While();
			OpenContext(@while);
			
			base.Expect(TelraTro.CppScanner.CppScanner.LPAREN);
			startParan = t;
			Condition(out cond);
			@while.SetCondition(cond);
			while (!(la.Type == TelraTro.CppScanner.CppScanner.EOF || la.Type == TelraTro.CppScanner.CppScanner.RPAREN)) {SynErr(291); Get();}
			base.Expect(TelraTro.CppScanner.CppScanner.RPAREN);
			start = t;
			Statement();
			CloseContext();
			@while.SetRange(GetRange(kwStart, t));
			@while.SetParensRange(startParan, start);
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_DO) {
			Get();
			Token kwStart = t;
			Do @do = new Do();
			OpenContext(@do);
			
			Statement();
			base.Expect(TelraTro.CppScanner.CppScanner.KEYWORD_WHILE);
			base.Expect(TelraTro.CppScanner.CppScanner.LPAREN);
			startParan = t;
			// The do-while condition is parsed as a full Expression, not a Condition. The Do
			// context is closed before the closing parenthesis and semicolon, which are then added
			// to its range.
			Expression(out expr);
			@do.SetCondition(expr);
			CloseContext();
			base.Expect(TelraTro.CppScanner.CppScanner.RPAREN);
			start = t;
			base.Expect(TelraTro.CppScanner.CppScanner.SC);
			@do.SetRange(GetRange(kwStart, t));
			@do.SetParensRange(startParan, start);
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_FOR) {
			Get();
			Token kwStart = t;
			if (la.Type == TelraTro.CppScanner.CppScanner.LPAREN) {
				Get();
				startParan = t;
				For forStatement = new For();
				OpenContext(forStatement);
				
				LanguageElement initializer = null;
				// Either part may be missing: the for node only receives an initializer or
				// incrementor that was actually parsed. Only one semicolon is expected here,
				// between the condition and the incrementor.
				ForInitStatement(out initializer);
				if (initializer != null)
				{
					forStatement.AddInitializer(initializer);
				}
				
				if (base.StartOf(50)) {
					Condition(out cond);
					if (cond != null)
					{
						forStatement.Condition = cond; 
						forStatement.AddDetailNode(cond);
					}
					
				}
				base.Expect(TelraTro.CppScanner.CppScanner.SC);
				if (base.StartOf(20)) {
					Expression(out expr);
					if (expr != null)
					{
						forStatement.AddIncrementor(expr);  
					}
					
				}
				base.Expect(TelraTro.CppScanner.CppScanner.RPAREN);
				start = t;
				Statement();
				CloseContext();
				forStatement.SetRange(GetRange(kwStart, t));
				forStatement.SetParensRange(startParan, start);
				
			} else if (la.Type == 174) {
				Get();
				BaseVariable var = null;
				ForEach foreachStatement = new ForEach();
				OpenContext(foreachStatement);
				
				
				base.Expect(TelraTro.CppScanner.CppScanner.LPAREN);
				startParan = t;
				
				// The first token of the loop variable's type is remembered so that the variable's
				// range can start there.
				startVariable = la;
				
				TypeSpecifier(ref declarator, out typeRef);
				
				 TypeReferenceExpression varType = (TypeReferenceExpression)typeRef.Clone(); 
				Declarator(ref declarator, out container);
				varType = GetFullType(declarator, varType);
				// A variable is created only when the declarator produced a name expression. Its
				// range runs from the type to the last consumed token.
				if (declarator != null && container != null)
				{
					var = CreatorVariable(declarator,
						varType, declarator.SecondNameType.Trim(),
						container, null,  SourceRange.Empty);
					
					var.SetRange(GetRange(startVariable, t));
					// A pending storage-class range is merged into the variable's range and then
					// reset to Empty, so it does not carry over to a later declaration.
					if (StorageClassRange != SourceRange.Empty)
					{
						var.SetRange(SourceRange.Union(var.Range, StorageClassRange));
						StorageClassRange = SourceRange.Empty;
					}
					
					
					var.NameRange = container.NameRange;
				}
				
				
				foreachStatement.AddDetailNode(var);
				base.Expect(TelraTro.CppScanner.CppScanner.KEYWORD_IN);
				AssignmentExpression(out expr);
				foreachStatement.Expression = expr;
				
				base.Expect(TelraTro.CppScanner.CppScanner.RPAREN);
				start = t;
				Statement();
				CloseContext();
				foreachStatement.SetParensRange(startParan, start);
				foreachStatement.SetRange(GetRange(kwStart, t));
				
				
			} else SynErr(292);
		} else SynErr(293);
	}

	/// <summary>
	/// Builds break, continue, return and goto nodes. Each range runs from the keyword to its
	/// semicolon.
	/// </summary>
	void JumpStatement() {
		Expression expr = null; 
		if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_BREAK) {
			Get();
			Token start = t;
			Break @break = new Break();
			base.Expect(TelraTro.CppScanner.CppScanner.SC);
			@break.SetRange(GetRange(start, t));
			AddNode(@break);
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_CONTINUE) {
			Get();
			Token start = t;
			Continue @continue = new Continue();
			base.Expect(TelraTro.CppScanner.CppScanner.SC);
			@continue.SetRange(GetRange(start, t));
			AddNode(@continue);
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_RETURN) {
			Get();
			Token start = t;
			Return @return = new Return();
			
			// Before the optional return value, tokens are skipped until one in set 51 appears.
			while (!(base.StartOf(51))) {SynErr(294); Get();}
			if (base.StartOf(20)) {
				Expression(out expr);
				@return.Expression = expr;
				@return.AddDetailNode(expr);
			}
			base.Expect(TelraTro.CppScanner.CppScanner.SC);
			@return.SetRange(GetRange(start, t));
			AddNode(@return);
			
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_GOTO) {
			Get();
			Token start = t;
			Goto gotoStatement = new Goto();
			
			Identifier();
			// Only the label's name and range are stored; the goto is not linked to a Label node
			// here.
			gotoStatement.Label = t.Value;
			gotoStatement.LabelRange = t.Range;
			
			base.Expect(TelraTro.CppScanner.CppScanner.SC);
			gotoStatement.SetRange(GetRange(start, t));
			AddNode(gotoStatement);
			
		} else SynErr(295);
	}

	/// <summary>
	/// Handles public, protected, private and internal, and adds a MemberVisibilitySpecifier node
	/// named after the keyword's text.
	/// </summary>
	void MemberVisibilityAccessSpecifier() {
		MemberVisibilitySpecifier visibilirySpecifier = new MemberVisibilitySpecifier(); 
		if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_PUBLIC) {
			Get();
			visibilirySpecifier.MemberVisibility = MemberVisibility.Public; 
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_PROTECTED) {
			Get();
			visibilirySpecifier.MemberVisibility = MemberVisibility.Protected; 
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_PRIVATE) {
			Get();
			visibilirySpecifier.MemberVisibility = MemberVisibility.Private; 
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_INTERNAL) {
			Get();
			visibilirySpecifier.MemberVisibility = MemberVisibility.Internal; 
		} else SynErr(296);
		
		// Only inside a type declaration does the specifier change the visibility that later
		// members receive.
		if (Context is TypeDeclaration)
		{
			CurrentVisibilityToken = t;
			CurrentMemberVisibility = visibilirySpecifier.MemberVisibility; 
		}
		
		visibilirySpecifier.Name = t.Value;
		// A following colon is included in the range but is not consumed; it stays in la for the
		// caller.
		if (la.Type == TelraTro.CppScanner.CppScanner.COLON)
		{
			visibilirySpecifier.SetRange(GetRange(t, la));
			
		}
		else
		{ 
			visibilirySpecifier.SetRange(t.Range);
			
		}
		AddNode(visibilirySpecifier); 
		
	}

	void DeclarationStatement() {
		BlockDeclaration();
	}

	/// <summary>
	/// Parses an inline assembler statement. The node is added first, and its range is widened as
	/// more text is read.
	/// </summary>
	void InlineAssemblerStatement() {
		string statementsText = String.Empty;
		AssemblerStatement astatement = new AssemblerStatement();
		bool hasBrace = false;
		
		AddNode(astatement);
		
		if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD__ASM) {
			Get();
			astatement.StatementType = AssemblerStatementType.Underscore; 
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_DECLSPEC__WIN32_DLLIMPORT_OR_DLLEXPORT_PARENTHESIS) {
			Get();
			astatement.StatementType = AssemblerStatementType.Msvc; 
		} else SynErr(297);
		
		astatement.SetRange(t.Range);
		
		
		// With a brace, the scanner returns the whole assembler block as text. Without one, the
		// statement is la's text plus the rest of the line.
		if (la.Type == TelraTro.CppScanner.CppScanner.LBRACE) {
			statementsText = this.CppScanner.GetAssemblerCodeString();
		} else {
			statementsText = la.Value + this.CppScanner.GetSingleLineAssemblerCodeString();
			// The end offset is shifted by the length of the extra text. For example, la "mov" at
			// offsets 10 to 13, followed by " eax, 1", gives the text "mov eax, 1" of length 10,
			// so the end is 13 + 10 - 3 = 20.
			SourceRange AdditioanlAsmRange = new SourceRange(la.Range.Start.Line,
				la.Range.Start.Offset,
				la.Range.Start.Line,
				la.Range.End.Offset + statementsText.Length - la.Value.Length);
			astatement.SetRange(AdditionRange(astatement,AdditioanlAsmRange));
			
			Get();
		}
		
		astatement.AssemblerCode = statementsText;
		// If an opening brace is still in la, it is consumed here and its closing brace is then
		// required.
		if (la.Type == TelraTro.CppScanner.CppScanner.LBRACE) {
			Get();
			hasBrace = true; 
		}
		if (hasBrace) {
			base.Expect(TelraTro.CppScanner.CppScanner.RBRACE);
		}
		astatement.SetRange(SourceRange.Union(astatement.Range, t.Range));
		
	}

	/// <summary>
	/// Parses try or __try with its braced body inside a Try context, then any catch or __catch
	/// handlers, then an optional finally.
	/// </summary>
	void TryBlock() {
		if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_TRY) {
			Get();
		} else if (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD___TRY) {
			Get();
		} else SynErr(298);
		Try @try = new Try();
		OpenContext(@try);
		
		
		@try.SetRange(t.Range);
		
		CompoundStatement();
		CloseContext();
		// The range is extended after CloseContext so that it ends at the closing brace of the try
		// body.
		@try.SetRange(GetRange(@try,t));
		
		while (la.Type == TelraTro.CppScanner.CppScanner.KEYWORD_CATCH || la.Type == TelraTro.CppScanner.CppScanner.KEYWORD___CATCH) {
			Handler();
		}
		// A finally clause starts either with a token of kind 6 whose text is finally, or with the
		// __finally keyword.
		if ((la.Type == 6 && la.Value == "finally") || la.Type == TelraTro.CppScanner.CppScanner.KEYWORD___FINALLY) {
			FinallyClause();
		}
	}

	void RaiseStatement() {
		// The start range is taken from la before the keyword is consumed, so the node's range
		// begins at the keyword.
		SourceRange startRange = la.Range;
		Expression expr = null; 
		base.Expect(TelraTro.CppScanner.CppScanner.KEYWORD_CLI__RAISE);
		Expression(out expr);
		base.Expect(TelraTro.CppScanner.CppScanner.SC);
		// A RaiseEvent node is added only when an expression was parsed; the tokens are consumed
		// either way.
		if (expr != null) 
		{
			RaiseEvent raiseEvent = new RaiseEvent(expr);
			raiseEvent.SetRange(GetRange(startRange, t));
			AddNode(raiseEvent);
		}
	}

	/// <summary>
	/// Parses statements while la is in set 52. After each one, tokens are skipped with error 299
	/// until one in set 49 appears.
	/// </summary>
	void StatementSeq() {
		while (base.StartOf(52)) {
			Statement();
			while (!(base.StartOf(49))) {
				SynErr(299);
				Get();
			}
		}
	}

	/// <summary>
	/// The throw operand is optional. Without one, the node's range covers only the throw keyword
	/// and no detail node is added.
	/// </summary>
	void ThrowExpression(out Throw result) {
		Expression expr = null;
		result = null;
		
		
		
		base.Expect(TelraTro.CppScanner.CppScanner.KEYWORD_THROW);
		result = new Throw();
		result.SetRange(t.Range);
		
		
		if (base.StartOf(20)) {
			AssignmentExpression(out expr);
		}
		if (expr != null) {
			result.SetRange(GetRange(result, t));
			result.Expression = expr;
			result.AddDetailNode(expr); 
		}
	}

	/// <summary>
	/// Parses a declaration specifier and one init-declarator, for example in an if condition. The
	/// variable's range runs from the first type token up to the lookahead token, not the last
	/// consumed one.
	/// </summary>
	void VariableDeclaration(out BaseVariable var) {
		var = null;
		TypeReferenceExpression varType = null;
		CppDeclarator decl = new CppDeclarator();
		Token typeStart = la;
		
		
		DeclSpecifier(ref decl, out varType);
		InitDeclarator(decl, varType, out var);
		if (var != null && typeStart != null)
		{
			var.SetRange(GetRange(typeStart, la)); 
		}
		
	}

}
}
