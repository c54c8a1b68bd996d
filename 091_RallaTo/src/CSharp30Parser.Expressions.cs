/*
 * Parses types and expressions by recursive descent, one method per C# precedence level, from
 * Expression down through conditional, null-coalescing, logical, equality, relational, shift,
 * additive, multiplicative and unary levels to primary expressions and their postfix suffixes.
 * Ambiguities such as a generic "<", a cast, a lambda or a query are settled first by scanners
 * that read _Reader by index and never move _Index. Each builder keeps its first token and sets
 * the node's range from it to t, so ranges cover all nested operands. A missing type or primary
 * expression increments _ErrorCount and gives null, which every level passes upward.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Types and expressions by C# precedence: each operation holds its operands as detail
	/// nodes and spans them; a qualified reference holds its qualifier as a node.
	/// </summary>
	public partial class CSharp30Parser
	{
		#region Types
		static bool IsTypeStart(Token token)
		{
			return token.Type == TokenType.Identifier || TokenType.IsPredefinedType(token.Type);
		}
		/// <summary>
		/// The index after the type that starts at index, or -1 when no type stands there; read
		/// without building anything. With inDeclaration a "?" or "*" after the type belongs to it.
		/// </summary>
		int ScanType(int index, bool inDeclaration)
		{
			// Index arithmetic only: every step returns a position or -1 and nothing is taken, so
			// callers can try a type and back off. Example "A.B<int>[,] x" from 0: A gives 1, ".B"
			// gives 3, ScanTypeArguments(3) returns 6, "[" "," "]" move to 9, and 9 (the x) is
			// returned.
			Token token = _Reader[index];
			if (TokenType.IsPredefinedType(token.Type))
				index++;
			else if (token.Type == TokenType.Identifier)
			{
				index++;
				// The "alias::Name" form is accepted only right after the first identifier, so in
				// "a::b::c" scanning stops at the second "::".
				if (_Reader[index].Type == TokenType.ColonColon && _Reader[index + 1].Type == TokenType.Identifier)
					index += 2;
				// Alternates optional type arguments and ".Identifier" parts; a "." not followed
				// by an identifier ends the name without moving past the dot.
				while (true)
				{
					if (_Reader[index].Type == TokenType.LessThan)
					{
						index = ScanTypeArguments(index);
						if (index < 0)
							return -1;
					}
					if (_Reader[index].Type != TokenType.Dot || _Reader[index + 1].Type != TokenType.Identifier)
						break;
					index += 2;
				}
			}
			else
				return -1;
			// Trailing nullable, pointer and array-rank parts, in any order and number, as in
			// "int?[]" or "T*[,]".
			while (true)
			{
				int type = _Reader[index].Type;
				// Outside a declaration a "?" or "*" counts only when IsTypeEnd accepts the next
				// token, so in "(a ? b : c)" or "(a * b)" they stay operators, while in "(T?)" or
				// "List<T*>" they belong to the type.
				if (type == TokenType.Question && (inDeclaration || IsTypeEnd(_Reader[index + 1])))
					index++;
				else if (type == TokenType.Asterisk && (inDeclaration || IsTypeEnd(_Reader[index + 1])))
					index++;
				else if (type == TokenType.OpenBracket && (_Reader[index + 1].Type == TokenType.CloseBracket || _Reader[index + 1].Type == TokenType.Comma))
				{
					// Only "[" followed by "]" or "," is a rank specifier; "[0]" is left to the
					// caller, and a rank like "[,," without "]" makes the whole scan fail with -1.
					index++;
					while (_Reader[index].Type == TokenType.Comma)
						index++;
					if (_Reader[index].Type != TokenType.CloseBracket)
						return -1;
					index++;
				}
				else
					return index;
			}
		}
		/// <summary>
		/// True for a token that can follow a type in a cast or a type argument list.
		/// </summary>
		static bool IsTypeEnd(Token token)
		{
			// The closers and separators that may follow a type inside parentheses or angle
			// brackets, plus the suffix tokens themselves, so chains like "T?[]" keep matching.
			switch (token.Type)
			{
				case TokenType.CloseParen: case TokenType.GreaterThan: case TokenType.Comma:
				case TokenType.CloseBracket: case TokenType.OpenBracket: case TokenType.Question:
				case TokenType.Asterisk:
					return true;
			}
			return false;
		}
		/// <summary>
		/// The index after the "&lt;...&gt;" at index, or -1. Empty places are allowed, as in
		/// typeof(Dictionary&lt;,&gt;).
		/// </summary>
		int ScanTypeArguments(int index)
		{
			// The "<" is stepped over; each place is either empty (a comma or ">" directly) or one
			// type scanned outside declaration rules. "<int, string>" at index 0 returns 5; "<,>"
			// at 0 returns 3.
			index++;
			while (true)
			{
				if (_Reader[index].Type != TokenType.Comma && _Reader[index].Type != TokenType.GreaterThan)
				{
					index = ScanType(index, false);
					if (index < 0)
						return -1;
				}
				if (_Reader[index].Type == TokenType.GreaterThan)
					return index + 1;
				// Anything other than "," or ">" after a place, such as ")" in "a < b)", means
				// this is no argument list.
				if (_Reader[index].Type != TokenType.Comma)
					return -1;
				index++;
			}
		}
		/// <summary>
		/// True when the "&lt;" at the parser is a type argument list: it closes, and the token
		/// after it is one that the C# rules let follow type arguments.
		/// </summary>
		bool IsTypeArgumentList()
		{
			// Scanning from _Index (the "<" itself) gives the index after ">", and the token there
			// decides. "F<T>(x)" ends at "(" and is generic, while "a < b > c" ends at the
			// identifier c and stays two comparisons.
			int end = ScanTypeArguments(_Index);
			if (end < 0)
				return false;
			switch (_Reader[end].Type)
			{
				case TokenType.OpenParen: case TokenType.CloseParen: case TokenType.CloseBracket:
				case TokenType.CloseCurly: case TokenType.Colon: case TokenType.SemiColon:
				case TokenType.Comma: case TokenType.Dot: case TokenType.Question:
				case TokenType.Equal: case TokenType.NotEqual: case TokenType.BitwiseOr:
				case TokenType.XOr: case TokenType.LogicalAnd: case TokenType.LogicalOr:
				case TokenType.BitwiseAnd: case TokenType.OpenBracket: case TokenType.EOF:
				case TokenType.GreaterThan: case TokenType.Lambda:
					return true;
			}
			return false;
		}
		bool IsTypeArgumentListFollowedBy(int type)
		{
			int end = ScanTypeArguments(_Index);
			return end > 0 && _Reader[end].Type == type;
		}
		/// <summary>
		/// A type: a keyword type or a (qualified, generic) name, with the nullable, pointer and
		/// array parts after it. Null when none stands here.
		/// </summary>
		TypeReferenceExpression Type()
		{
			return Type(true);
		}
		TypeReferenceExpression Type(bool inDeclaration)
		{
			// start is kept before anything is taken so that the ranges set later in TypeSuffixes
			// cover the whole type from its first token.
			Token start = la;
			TypeReferenceExpression result;
			if (TokenType.IsPredefinedType(la.Type))
			{
				Get();
				result = new TypeReferenceExpression(t.Value, t.Range);
			}
			else if (la.Type == TokenType.Identifier)
				result = TypeName();
			else
			{
				// No type stands here: nothing is taken, _ErrorCount grows and null goes back to
				// the caller.
				_ErrorCount++;
				return null;
			}
			return TypeSuffixes(result, start, inDeclaration);
		}
		/// <summary>
		/// "A.B&lt;T&gt;.C" (or "alias::A"): each part a type reference qualified by the one before.
		/// </summary>
		TypeReferenceExpression TypeName()
		{
			// One pass per dotted part; result holds the part before and becomes the qualifier of
			// the next. "global::A.B<int>" gives B<int> qualified by A qualified by global, each
			// part ranged from the first token.
			Token start = la;
			TypeReferenceExpression result = null;
			while (true)
			{
				Get();
				Token name = t;
				// result == null limits the alias form to the first identifier; the alias name
				// becomes a plain type reference that qualifies the name after "::".
				if (result == null && la.Type == TokenType.ColonColon && Peek(1).Type == TokenType.Identifier)
				{
					Get();
					Get();
					result = new TypeReferenceExpression(name.EscapedValue, name.Range);
					name = t;
				}
				TypeReferenceExpression part = new TypeReferenceExpression(name.EscapedValue, name.Range, result);
				part.NameRange = name.Range;
				// Type arguments are read whenever a closing ">" can be scanned; unlike
				// ReadGenericArguments, the token after ">" is not checked.
				if (la.Type == TokenType.LessThan && ScanTypeArguments(_Index) > 0)
					foreach (TypeReferenceExpression argument in TypeArgumentList())
						part.AddTypeArgument(argument);
				part.SetRange(GetRange(start, t));
				result = part;
				// The loop goes on only at "." followed by an identifier; the dot is taken here
				// and the identifier by the Get at the top of the loop.
				if (la.Type != TokenType.Dot || Peek(1).Type != TokenType.Identifier)
					return result;
				Get();
			}
		}
		/// <summary>
		/// "&lt;A, B&gt;"; an empty place (an unbound generic) gives an empty type reference.
		/// </summary>
		TypeReferenceExpressionCollection TypeArgumentList()
		{
			TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
			Get();
			while (true)
			{
				// An empty place gets a reference with an empty name ranged at the separator, so
				// "<,>" yields two entries and the arity stays countable.
				if (la.Type == TokenType.Comma || la.Type == TokenType.GreaterThan)
					result.Add(new TypeReferenceExpression(String.Empty, la.Range));
				else
				{
					TypeReferenceExpression argument = Type(false);
					// A place that is not a type ends the list early, and Expect then runs against
					// whatever token follows.
					if (argument == null)
						break;
					result.Add(argument);
				}
				if (!Accept(TokenType.Comma))
					break;
			}
			Expect(TokenType.GreaterThan);
			return result;
		}
		TypeReferenceExpression TypeSuffixes(TypeReferenceExpression type, Token start, bool inDeclaration)
		{
			while (true)
			{
				// A "?" marks the current node nullable in place rather than wrapping it, so
				// "int?" stays one reference whose range grows by the "?"; "*" and ranks wrap the
				// node built so far.
				if (la.Type == TokenType.Question && (inDeclaration || IsTypeEnd(Peek(1))))
				{
					Get();
					type.IsNullable = true;
					type.SetRange(GetRange(start, t));
				}
				else if (la.Type == TokenType.Asterisk && (inDeclaration || IsTypeEnd(Peek(1))))
				{
					Get();
					type = new TypeReferenceExpression(type, TypeReferenceType.Pointer);
					type.SetRange(GetRange(start, t));
				}
				else if (la.Type == TokenType.OpenBracket && (Peek(1).Type == TokenType.CloseBracket || Peek(1).Type == TokenType.Comma))
				{
					// The rank is one plus the commas: "[]" gives 1, "[,,]" gives 3. Each wrapper
					// is ranged from start, so in "int[][]" both wrappers begin at int.
					Get();
					int rank = 1;
					while (Accept(TokenType.Comma))
						rank++;
					Expect(TokenType.CloseBracket);
					type = new TypeReferenceExpression(type, rank);
					type.SetRange(GetRange(start, t));
				}
				else
					return type;
			}
		}
		/// <summary>
		/// "A.B.C" (a namespace or type name in a using directive or an attribute): element
		/// references, each qualified by the one before; type arguments go to their part.
		/// </summary>
		Expression QualifiedName()
		{
			// Only an identifier can open a qualified name; otherwise _ErrorCount grows and null
			// is returned with nothing taken.
			if (la.Type != TokenType.Identifier)
			{
				_ErrorCount++;
				return null;
			}
			Token start = la;
			Get();
			Expression result;
			if (la.Type == TokenType.ColonColon)
			{
				// For "alias::Name" the first identifier becomes an alias node, flagged when its
				// text is global, and the name after "::" a reference qualified by it. With no
				// identifier after "::" the bare alias is returned.
				result = new QualifiedAliasExpression(t.EscapedValue, t.Value == "global", t.Range);
				Get();
				if (!Expect(TokenType.Identifier))
					return result;
				result = new QualifiedElementReference(result, t.EscapedValue, t.Range);
			}
			else
				result = new ElementReferenceExpression(t.EscapedValue, t.Range);
			// Type arguments after the first part attach to that part and widen its range from
			// start to the ">".
			ReadTypeArguments((ReferenceExpressionBase)result, start);
			// Each further ".Name" takes two tokens and wraps the result so far; ranges always
			// start at the first identifier, so for "A.B.C" they are "A", "A.B" and "A.B.C".
			while (la.Type == TokenType.Dot && Peek(1).Type == TokenType.Identifier)
			{
				Get();
				Get();
				QualifiedElementReference part = new QualifiedElementReference(result, t.EscapedValue, t.Range);
				ReadTypeArguments(part, start);
				part.SetRange(GetRange(start, t));
				result = part;
			}
			return result;
		}
		void ReadTypeArguments(ReferenceExpressionBase reference, Token start)
		{
			// Type arguments are read only when the "<" scans to a closing ">", without looking at
			// the token after it; the reference's range is then widened to end at ">".
			if (la.Type != TokenType.LessThan || ScanTypeArguments(_Index) < 0)
				return;
			foreach (TypeReferenceExpression argument in TypeArgumentList())
				reference.AddTypeArgument(argument);
			reference.SetRange(GetRange(start, t));
		}
		#endregion

		#region Expressions
		/// <summary>
		/// An expression: a lambda, a query, or an assignment (right to left) over a conditional
		/// expression. Null when none stands here.
		/// </summary>
		Expression Expression()
		{
			// Lambdas and queries are detected by lookahead before any token is taken, since both
			// begin with tokens ("(", an identifier, "from") that could also open an ordinary
			// expression.
			if (IsLambdaStart())
				return LambdaExpression();
			if (IsQueryStart())
				return QueryExpression();
			Token start = la;
			Expression left = ConditionalExpression();
			if (left == null)
				return null;
			// The left side is parsed as a conditional expression first; only an assignment
			// operator after it turns it into an assignment target.
			Token operatorStart = la;
			AssignmentOperatorType assignment = ReadAssignmentOperator();
			if (assignment == AssignmentOperatorType.None)
				return left;
			SourceRange operatorRange = GetRange(operatorStart, t);
			// Recursing into Expression makes assignment right-associative: "a = b = c" gives a =
			// (b = c). A "{" on the right is read as an array initializer, as in "x = { 1, 2 }".
			Expression right = la.Type == TokenType.OpenCurly ? ArrayInitializer() : Expression();
			AssignmentExpression result = new AssignmentExpression(left, assignment, right);
			result.OperatorRange = operatorRange;
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// Takes an assignment operator and gives its kind (None, taking nothing, when none is
		/// next). "&gt;&gt;=" comes as "&gt;" and "&gt;=" side by side.
		/// </summary>
		AssignmentOperatorType ReadAssignmentOperator()
		{
			AssignmentOperatorType result;
			switch (la.Type)
			{
				case TokenType.Assign: result = AssignmentOperatorType.Assignment; break;
				case TokenType.PlusEqual: result = AssignmentOperatorType.PlusEquals; break;
				case TokenType.MinusEqual: result = AssignmentOperatorType.MinusEquals; break;
				case TokenType.MulEqual: result = AssignmentOperatorType.StarEquals; break;
				case TokenType.DivEqual: result = AssignmentOperatorType.SlashEquals; break;
				case TokenType.ModEqual: result = AssignmentOperatorType.PercentEquals; break;
				case TokenType.AndEqual: result = AssignmentOperatorType.BitAndEquals; break;
				case TokenType.OrEqual: result = AssignmentOperatorType.BitOrEquals; break;
				case TokenType.XorEqual: result = AssignmentOperatorType.XorEquals; break;
				case TokenType.ShiftLeftEqual: result = AssignmentOperatorType.ShiftLeftEquals; break;
				case TokenType.GreaterThan:
					// ">>=" arrives as ">" then ">=". It is one operator only when the two tokens
					// touch: the Get here takes the ">", the Get after the switch the ">=". "> >="
					// returns None with nothing taken.
					if (Peek(1).Type != TokenType.GreaterOrEqual || !AreAdjacent(la, Peek(1)))
						return AssignmentOperatorType.None;
					Get();
					result = AssignmentOperatorType.ShiftRightEquals;
					break;
				default:
					return AssignmentOperatorType.None;
			}
			Get();
			return result;
		}
		static bool AreAdjacent(Token first, Token second)
		{
			// Touching means the first token ends on the line and column where the second starts,
			// so any space or line break between them fails the test.
			return first.EndLine == second.Line && first.EndColumn == second.Column;
		}
		Expression ConditionalExpression()
		{
			Token start = la;
			Expression condition = NullCoalescingExpression();
			// A "?" after the condition opens the ternary; both branches go through Expression, so
			// either may hold an assignment or a lambda, and "a ? b : c ? d : e" nests in the
			// false branch.
			if (condition == null || la.Type != TokenType.Question)
				return condition;
			Get();
			Expression trueExpression = Expression();
			Expect(TokenType.Colon);
			Expression falseExpression = Expression();
			ConditionalExpression result = new ConditionalExpression(condition, trueExpression, falseExpression);
			result.SetRange(GetRange(start, t));
			return result;
		}
		Expression NullCoalescingExpression()
		{
			Token start = la;
			Expression left = LogicalOrExpression();
			if (left == null || la.Type != TokenType.DoubleQuestion)
				return left;
			Get();
			SourceRange operatorRange = t.Range;
			// Recursing on itself for the right side makes "??" right-associative: "a ?? b ?? c"
			// gives a ?? (b ?? c).
			Expression right = NullCoalescingExpression();
			NullCoalescingExpression result = new NullCoalescingExpression(left, right);
			result.OperatorRange = operatorRange;
			result.SetRange(GetRange(start, t));
			return result;
		}
		Expression LogicalOrExpression()
		{
			return LogicalOperation(0);
		}
		/// <summary>
		/// Parallel tables: the token at each index maps to the operator at the same index, and
		/// that index is the precedence level used by LogicalOperation, so both arrays must change
		/// together.
		/// </summary>
		static readonly int[] _LogicalTokens = new int[] { TokenType.LogicalOr, TokenType.LogicalAnd, TokenType.BitwiseOr, TokenType.XOr, TokenType.BitwiseAnd };
		static readonly LogicalOperator[] _LogicalOperators = new LogicalOperator[] { LogicalOperator.ShortCircuitOr, LogicalOperator.ShortCircuitAnd, LogicalOperator.Or, LogicalOperator.ExclusiveOr, LogicalOperator.And };
		/// <summary>
		/// The logical operators from || (level 0) down to &amp; (level 4), each binding tighter
		/// than the one before, left to right.
		/// </summary>
		Expression LogicalOperation(int level)
		{
			// Past the last level the chain continues at equality.
			if (level >= _LogicalTokens.Length)
				return EqualityExpression();
			Token start = la;
			Expression left = LogicalOperation(level + 1);
			// Each level loops for left associativity and recurses one level deeper for operands.
			// "a || b && c": level 0 gets a from below, sees "||", and reads the right side at
			// level 1, which groups b && c, giving a || (b && c).
			while (left != null && la.Type == _LogicalTokens[level])
			{
				Get();
				SourceRange operatorRange = t.Range;
				Expression right = LogicalOperation(level + 1);
				LogicalOperation operation = new LogicalOperation(left, _LogicalOperators[level], right);
				operation.OperatorRange = operatorRange;
				operation.SetRange(GetRange(start, t));
				left = operation;
			}
			return left;
		}
		Expression EqualityExpression()
		{
			Token start = la;
			Expression left = RelationalExpression();
			while (left != null && (la.Type == TokenType.Equal || la.Type == TokenType.NotEqual))
			{
				// Equality is left-associative: "a == b != c" gives (a == b) != c.
				RelationalOperator relation = la.Type == TokenType.Equal ? RelationalOperator.Equality : RelationalOperator.Inequality;
				Get();
				SourceRange operatorRange = t.Range;
				Expression right = RelationalExpression();
				RelationalOperation operation = new RelationalOperation(left, relation, right);
				operation.OperatorRange = operatorRange;
				operation.SetRange(GetRange(start, t));
				left = operation;
			}
			return left;
		}
		/// <summary>
		/// &lt; &gt; &lt;= &gt;=, "is T" (a type check) and "as T" (a conditional type cast).
		/// </summary>
		Expression RelationalExpression()
		{
			Token start = la;
			Expression left = ShiftExpression();
			while (left != null)
			{
				if (la.Type == TokenType.Is || la.Type == TokenType.As)
				{
					// "is" and "as" read a type with declaration rules off, so in "x is int ? a :
					// b" the "?" followed by a stays for the conditional. The loop continues, so
					// "a < b is bool" groups as (a < b) is bool.
					bool isCheck = la.Type == TokenType.Is;
					Get();
					SourceRange operatorRange = t.Range;
					TypeReferenceExpression type = Type(false);
					BinaryOperatorExpression operation;
					if (isCheck)
						operation = new TypeCheck(left, type);
					else
						operation = new ConditionalTypeCast(left, type);
					operation.OperatorRange = operatorRange;
					operation.SetRange(GetRange(start, t));
					left = operation;
					continue;
				}
				RelationalOperator relation;
				switch (la.Type)
				{
					case TokenType.LessThan: relation = RelationalOperator.LessThan; break;
					case TokenType.LessOrEqual: relation = RelationalOperator.LessOrEqual; break;
					case TokenType.GreaterOrEqual: relation = RelationalOperator.GreaterOrEqual; break;
					case TokenType.GreaterThan:
						// A ">" that starts ">>" or ">>=" is not a comparison; returning left here
						// leaves it for ShiftExpression or ReadAssignmentOperator.
						if (IsShiftRight() || (Peek(1).Type == TokenType.GreaterOrEqual && AreAdjacent(la, Peek(1))))
							return left;
						relation = RelationalOperator.GreaterThan;
						break;
					default:
						return left;
				}
				Get();
				SourceRange relationRange = t.Range;
				Expression right = ShiftExpression();
				RelationalOperation relational = new RelationalOperation(left, relation, right);
				relational.OperatorRange = relationRange;
				relational.SetRange(GetRange(start, t));
				left = relational;
			}
			return left;
		}
		/// <summary>
		/// True at "&gt;&gt;": two "&gt;" side by side, not followed by "=" (that is "&gt;&gt;=").
		/// </summary>
		bool IsShiftRight()
		{
			return la.Type == TokenType.GreaterThan && Peek(1).Type == TokenType.GreaterThan && AreAdjacent(la, Peek(1));
		}
		Expression ShiftExpression()
		{
			Token start = la;
			Expression left = AdditiveExpression();
			while (left != null && (la.Type == TokenType.ShiftLeft || IsShiftRight()))
			{
				Token operatorStart = la;
				BinaryOperatorType binary = BinaryOperatorType.ShiftLeft;
				// ">>" is two tokens: this Get takes the first ">" and the Get below the second,
				// so the operator range spans both; "<<" is a single token.
				if (la.Type == TokenType.GreaterThan)
				{
					Get();
					binary = BinaryOperatorType.ShiftRight;
				}
				Get();
				SourceRange operatorRange = GetRange(operatorStart, t);
				Expression right = AdditiveExpression();
				left = NewBinaryOperation(left, binary, right, operatorRange, start);
			}
			return left;
		}
		Expression AdditiveExpression()
		{
			Token start = la;
			Expression left = MultiplicativeExpression();
			while (left != null && (la.Type == TokenType.Plus || la.Type == TokenType.Minus))
			{
				BinaryOperatorType binary = la.Type == TokenType.Plus ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
				Get();
				SourceRange operatorRange = t.Range;
				Expression right = MultiplicativeExpression();
				left = NewBinaryOperation(left, binary, right, operatorRange, start);
			}
			return left;
		}
		Expression MultiplicativeExpression()
		{
			Token start = la;
			Expression left = UnaryExpression();
			while (left != null && (la.Type == TokenType.Asterisk || la.Type == TokenType.Slash || la.Type == TokenType.Percent))
			{
				// Left-associative: "a / b * c" gives (a / b) * c. Operands are unary expressions,
				// so "-a * b" groups as (-a) * b.
				BinaryOperatorType binary = la.Type == TokenType.Asterisk ? BinaryOperatorType.Multiply
					: la.Type == TokenType.Slash ? BinaryOperatorType.Divide : BinaryOperatorType.Modulus;
				Get();
				SourceRange operatorRange = t.Range;
				Expression right = UnaryExpression();
				left = NewBinaryOperation(left, binary, right, operatorRange, start);
			}
			return left;
		}
		/// <summary>
		/// Shared builder for shift, additive and multiplicative nodes; the range runs from the
		/// start of the whole chain to the last token taken, so each new node covers every earlier
		/// operand.
		/// </summary>
		BinaryOperatorExpression NewBinaryOperation(Expression left, BinaryOperatorType binary, Expression right, SourceRange operatorRange, Token start)
		{
			BinaryOperatorExpression result = new BinaryOperatorExpression(left, binary, right);
			result.OperatorRange = operatorRange;
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// The prefix operators (+ - ! ~ ++ -- * &amp;) and casts, over a primary expression.
		/// </summary>
		Expression UnaryExpression()
		{
			Token start = la;
			switch (la.Type)
			{
				case TokenType.Plus:
				case TokenType.Minus:
				case TokenType.Tilde:
				case TokenType.Asterisk:
				case TokenType.BitwiseAnd:
				{
					// Prefix operators recurse into UnaryExpression, so "- -x" and "-(int)x" nest;
					// "*" and "&" in this position are pointer indirection and address-of.
					Get();
					Token operatorToken = t;
					Expression operand = UnaryExpression();
					UnaryOperatorExpression result = new UnaryOperatorExpression(operatorToken.Value, operand, false);
					result.OperatorRange = operatorToken.Range;
					result.SetRange(GetRange(start, t));
					return result;
				}
				case TokenType.Not:
				{
					Get();
					Token operatorToken = t;
					Expression operand = UnaryExpression();
					LogicalInversion result = new LogicalInversion(operand);
					result.OperatorRange = operatorToken.Range;
					result.SetRange(GetRange(start, t));
					return result;
				}
				case TokenType.Increment:
				case TokenType.Decrement:
				{
					Get();
					Token operatorToken = t;
					Expression operand = UnaryExpression();
					UnaryOperatorExpression result;
					// Prefix ++ and -- build increment and decrement nodes with false as the
					// second argument; the postfix branch in PrimaryExpression passes true.
					if (operatorToken.Type == TokenType.Increment)
						result = new UnaryIncrement(operand, false);
					else
						result = new UnaryDecrement(operand, false);
					result.OperatorRange = operatorToken.Range;
					result.SetRange(GetRange(start, t));
					return result;
				}
				case TokenType.OpenParen:
					// A "(" is a cast only when IsCast agrees; otherwise it falls through to
					// PrimaryExpression as a parenthesized expression. The cast operand is another
					// unary expression, so "(int)-x" works and "(int)a + b" casts only a.
					if (IsCast())
					{
						Get();
						TypeReferenceExpression type = Type(false);
						Expect(TokenType.CloseParen);
						Expression target = UnaryExpression();
						TypeCastExpression cast = new TypeCastExpression(type, target);
						cast.SetRange(GetRange(start, t));
						return cast;
					}
					break;
			}
			return PrimaryExpression();
		}
		/// <summary>
		/// True when the parenthesis at the parser opens a cast: a type in parentheses followed by
		/// what can start the cast's operand (a keyword type in parentheses always casts).
		/// </summary>
		bool IsCast()
		{
			// The type is scanned from the token after "(", outside declaration rules, and must
			// end exactly at ")" or this is no cast.
			int end = ScanType(_Index + 1, false);
			if (end < 0 || _Reader[end].Type != TokenType.CloseParen)
				return false;
			// A single keyword type such as "(int)" always casts, whatever follows.
			if (TokenType.IsPredefinedType(Peek(1).Type) && end == _Index + 2)
				return true;
			// A type longer than one token ending in a type-end token, as in "(T?)" or "(T[])", is
			// taken as a cast without looking further.
			if (end > _Index + 2 && IsTypeEnd(_Reader[end - 1]))
				return true;
			// Otherwise the token after ")" decides: "(a)b" and "(a)(b)" cast, "(a)-b" is a
			// subtraction because "-" is not listed, and "(a) is T" is never a cast; other tokens
			// cast only when IsKeyword accepts them.
			Token next = _Reader[end + 1];
			switch (next.Type)
			{
				case TokenType.Tilde: case TokenType.Not: case TokenType.OpenParen: case TokenType.Identifier:
				case TokenType.IntegerLiteral: case TokenType.RealLiteral: case TokenType.CharLiteral:
				case TokenType.StringLiteral: case TokenType.VerbatimStringLiteral:
					return true;
				case TokenType.As:
				case TokenType.Is:
					return false;
			}
			return TokenType.IsKeyword(next.Type);
		}
		#endregion

		#region Primary expressions
		/// <summary>
		/// A primary expression and what follows it: member access, calls, indexers, ++ and --.
		/// </summary>
		Expression PrimaryExpression()
		{
			Token start = la;
			Expression result = PrimaryExpressionStart();
			while (result != null)
			{
				// Postfix loop: each suffix wraps the result so far and every range starts at
				// start, so "a.b(c)[d]++" builds ++ over an indexer over a call over a member
				// access. Any other token ends the loop.
				switch (la.Type)
				{
					case TokenType.Dot:
					case TokenType.Arrow:
					{
						Get();
						// "->" builds the same qualified reference as "." with IsMulOperator set;
						// a missing name after either returns the expression built so far.
						bool isPointer = t.Type == TokenType.Arrow;
						if (!Expect(TokenType.Identifier))
							return result;
						QualifiedElementReference reference = new QualifiedElementReference(result, t.EscapedValue, t.Range);
						reference.IsMulOperator = isPointer;
						reference.SetRange(GetRange(start, t));
						// Member type arguments are read after the range is set; ReadTypeArguments
						// widens it to the ">" when there are any.
						ReadTypeArguments(reference, start);
						result = reference;
						continue;
					}
					case TokenType.OpenParen:
						result = MethodCall(result, start);
						continue;
					case TokenType.OpenBracket:
					{
						IndexerExpression indexer = new IndexerExpression(result);
						// Indexer arguments use the same reader as calls, between "[" and "]", and
						// are then copied into a new collection on the indexer.
						ExpressionCollection arguments = Arguments(TokenType.OpenBracket, TokenType.CloseBracket);
						indexer.Arguments = new ExpressionCollection();
						foreach (Expression argument in arguments)
						{
							indexer.Arguments.Add(argument);
						}
						indexer.SetRange(GetRange(start, t));
						result = indexer;
						continue;
					}
					case TokenType.Increment:
					case TokenType.Decrement:
					{
						Get();
						UnaryOperatorExpression operation;
						if (t.Type == TokenType.Increment)
							operation = new UnaryIncrement(result, true);
						else
							operation = new UnaryDecrement(result, true);
						operation.OperatorRange = t.Range;
						operation.SetRange(GetRange(start, t));
						result = operation;
						continue;
					}
				}
				break;
			}
			return result;
		}
		/// <summary>
		/// A call of what the expression names: a method reference (with the name's qualifier and
		/// type arguments) and the arguments.
		/// </summary>
		Expression MethodCall(Expression target, Token start)
		{
			MethodReferenceExpression method;
			ReferenceExpressionBase reference = target as ReferenceExpressionBase;
			// A named target (an element or method reference, not an alias) becomes the method's
			// name: "a.F<int>(x)" gives a method reference F with qualifier a and type argument
			// int.
			if (reference != null && (target is ElementReferenceExpression || target is MethodReferenceExpression) && !(target is QualifiedAliasExpression))
			{
				Expression qualifier = reference.Qualifier;
				// The qualifier is moved, not shared: it is cleared on the old reference before
				// going to the new one, and each type argument is cloned for the new node.
				reference.Qualifier = null;
				method = new MethodReferenceExpression(qualifier, reference.Name, reference.NameRange);
				foreach (TypeReferenceExpression argument in new List<TypeReferenceExpression>(EnumerateTypeArguments(reference)))
					method.AddTypeArgument((TypeReferenceExpression)argument.Clone());
				method.SetRange(target.Range);
			}
			else
			{
				// Any other target, as in "(f)(x)" or "a[0](x)", becomes the qualifier of a method
				// reference with an empty name and an empty name range.
				method = new MethodReferenceExpression(target, String.Empty, SourceRange.Empty);
				method.SetRange(target.Range);
			}
			MethodCallExpression call = new MethodCallExpression(method);
			// The parentheses range runs from the "(" to the last token Arguments took.
			Token open = la;
			foreach (Expression argument in Arguments(TokenType.OpenParen, TokenType.CloseParen))
				call.AddArgument(argument);
			call.ParensRange = GetRange(open, t);
			call.SetRange(GetRange(start, t));
			return call;
		}
		static IEnumerable<TypeReferenceExpression> EnumerateTypeArguments(ReferenceExpressionBase reference)
		{
			if (!reference.IsGeneric)
				yield break;
			foreach (TypeReferenceExpression argument in reference.TypeArguments)
				yield return argument;
		}
		/// <summary>
		/// The arguments between the delimiters; "ref x" and "out x" are argument direction
		/// expressions.
		/// </summary>
		ExpressionCollection Arguments(int open, int close)
		{
			// Without the opening delimiter an empty collection comes back and nothing more is
			// read.
			if (!Expect(open))
				return new ExpressionCollection();
			ExpressionCollection result = ArgumentList(close);
			Expect(close);
			return result;
		}
		/// <summary>
		/// The arguments up to the delimiter that closes them (not taken).
		/// </summary>
		ExpressionCollection ArgumentList(int close)
		{
			ExpressionCollection result = new ExpressionCollection();
			// Stops at the closer or at EOF; an argument that yields null is dropped, and the loop
			// ends at the first missing comma, so "f(a b)" keeps only a. SkipIfStuck receives the
			// index where each argument began.
			while (la.Type != close && la.Type != TokenType.EOF)
			{
				int start = _Index;
				Token argumentStart = la;
				Expression argument;
				// "ref" and "out" wrap the following expression in a direction node whose range
				// includes the keyword.
				if (la.Type == TokenType.Ref || la.Type == TokenType.Out)
				{
					ArgumentDirection direction = la.Type == TokenType.Ref ? ArgumentDirection.Ref : ArgumentDirection.Out;
					Get();
					Expression operand = Expression();
					argument = new ArgumentDirectionExpression(direction, operand);
					argument.SetRange(GetRange(argumentStart, t));
				}
				else
					argument = Expression();
				if (argument != null)
					result.Add(argument);
				if (!Accept(TokenType.Comma))
					break;
				SkipIfStuck(start);
			}
			return result;
		}
		Expression PrimaryExpressionStart()
		{
			Token start = la;
			// Literals, including true, false and null, all become primitive nodes holding the
			// token text.
			switch (la.Type)
			{
				case TokenType.IntegerLiteral:
				case TokenType.RealLiteral:
				case TokenType.CharLiteral:
				case TokenType.StringLiteral:
				case TokenType.VerbatimStringLiteral:
				case TokenType.True:
				case TokenType.False:
				case TokenType.Null:
					Get();
					return new PrimitiveExpression(t.Value, t.Range);
				case TokenType.Identifier:
				{
					Get();
					// "alias::Name" in an expression gives a qualified reference whose qualifier
					// is the alias node, flagged when the alias text is global.
					if (la.Type == TokenType.ColonColon)
					{
						QualifiedAliasExpression alias = new QualifiedAliasExpression(t.EscapedValue, t.Value == "global", t.Range);
						Get();
						if (!Expect(TokenType.Identifier))
							return alias;
						QualifiedElementReference qualified = new QualifiedElementReference(alias, t.EscapedValue, t.Range);
						// In expressions a "<" after a name counts as type arguments only when
						// IsTypeArgumentList also accepts the token after ">", so "a < b" stays a
						// comparison.
						ReadGenericArguments(qualified, start);
						return qualified;
					}
					ElementReferenceExpression reference = new ElementReferenceExpression(t.EscapedValue, t.Range);
					ReadGenericArguments(reference, start);
					return reference;
				}
				case TokenType.This:
					Get();
					return new ThisReferenceExpression(t.Value, t.Range);
				case TokenType.Base:
					Get();
					return new BaseReferenceExpression(t.Value, t.Range);
				// Parentheses become their own node; casts were already split off in
				// UnaryExpression before this point is reached.
				case TokenType.OpenParen:
				{
					Get();
					Expression inner = Expression();
					Expect(TokenType.CloseParen);
					ParenthesizedExpression parenthesized = new ParenthesizedExpression(inner);
					parenthesized.SetRange(GetRange(start, t));
					return parenthesized;
				}
				case TokenType.New:
					return NewExpression();
				// typeof, sizeof and default all read one type between parentheses with
				// declaration rules off, so "typeof(Dictionary<,>)" keeps its empty places.
				case TokenType.Typeof:
				{
					Get();
					Expect(TokenType.OpenParen);
					TypeReferenceExpression type = Type(false);
					Expect(TokenType.CloseParen);
					TypeOfExpression result = new TypeOfExpression(type);
					result.SetRange(GetRange(start, t));
					return result;
				}
				case TokenType.Sizeof:
				{
					Get();
					Expect(TokenType.OpenParen);
					TypeReferenceExpression type = Type(false);
					Expect(TokenType.CloseParen);
					SizeOfExpression result = new SizeOfExpression(type);
					result.SetRange(GetRange(start, t));
					return result;
				}
				case TokenType.Default:
				{
					Get();
					Expect(TokenType.OpenParen);
					TypeReferenceExpression type = Type(false);
					Expect(TokenType.CloseParen);
					DefaultValueExpression result = new DefaultValueExpression(type);
					result.SetRange(GetRange(start, t));
					return result;
				}
				case TokenType.Checked:
				case TokenType.Unchecked:
				{
					Get();
					bool isChecked = t.Type == TokenType.Checked;
					Expect(TokenType.OpenParen);
					Expression inner = Expression();
					Expect(TokenType.CloseParen);
					Expression result = isChecked ? (Expression)new CheckedExpression(inner) : new UncheckedExpression(inner);
					result.SetRange(GetRange(start, t));
					return result;
				}
				case TokenType.Delegate:
					return AnonymousMethod();
				case TokenType.Stackalloc:
				{
					// stackalloc reads its element type, then the bracketed size, as an array
					// creation without initializer.
					Get();
					TypeReferenceExpression type = Type(false);
					ExpressionCollection dimensions = Arguments(TokenType.OpenBracket, TokenType.CloseBracket);
					ArrayCreateExpression result = new ArrayCreateExpression(type, dimensions);
					result.SetRange(GetRange(start, t));
					return result;
				}
			}
			// A keyword type in expression position, as in "int.Parse" or "string.Empty", becomes
			// a type reference that the postfix loop then qualifies.
			if (TokenType.IsPredefinedType(la.Type))
			{
				// "int.Parse", "string.Empty": the type qualifies what follows.
				Get();
				return new TypeReferenceExpression(t.Value, t.Range);
			}
			// Nothing matched: nothing is taken, _ErrorCount grows, and null travels up through
			// every operator level.
			_ErrorCount++;
			return null;
		}
		/// <summary>
		/// Type arguments after a name ("Cast&lt;int&gt;"), when the "&lt;" opens some.
		/// </summary>
		void ReadGenericArguments(ReferenceExpressionBase reference, Token start)
		{
			if (la.Type != TokenType.LessThan || !IsTypeArgumentList())
				return;
			foreach (TypeReferenceExpression argument in TypeArgumentList())
				reference.AddTypeArgument(argument);
			reference.SetRange(GetRange(start, t));
		}
		#endregion

		#region Creation
		/// <summary>
		/// "new T(...)" with an optional object or collection initializer, "new T { ... }",
		/// "new T[n] { ... }", "new[] { ... }" and the anonymous type "new { A = 1, b }".
		/// </summary>
		Expression NewExpression()
		{
			Get();
			// start is the "new" token itself, so every creation range begins at "new".
			Token start = t;
			// "new {" is an anonymous type: no type reference, only the initializer.
			if (la.Type == TokenType.OpenCurly)
			{
				ObjectCreationExpression anonymous = new ObjectCreationExpression((TypeReferenceExpression)null);
				anonymous.ObjectInitializer = ObjectInitializer();
				anonymous.SetRange(GetRange(start, t));
				return anonymous;
			}
			if (la.Type == TokenType.OpenBracket)
			{
				// For "new[] { ... }" and "new[,] { ... }" the commas are stepped over and the
				// rank is not kept; the element type is null and the initializer supplies the
				// elements.
				Get();
				while (Accept(TokenType.Comma))
				{
				}
				Expect(TokenType.CloseBracket);
				ArrayInitializerExpression elements = ArrayInitializer();
				ArrayCreateExpression implicitArray = new ArrayCreateExpression(null, new ExpressionCollection(), elements);
				implicitArray.SetRange(GetRange(start, t));
				return implicitArray;
			}
			Token typeStart = la;
			TypeReferenceExpression type = Type(false);
			if (type == null)
				return null;
			// A "[" holding something other than "]" or "," opens size expressions, as in "new
			// int[n]"; rank-only brackets were already taken by Type into the type.
			if (la.Type == TokenType.OpenBracket && Peek(1).Type != TokenType.CloseBracket && Peek(1).Type != TokenType.Comma)
			{
				// "new T[n][]": the base type is the type of the elements (T[]), the dimensions give the rank.
				ExpressionCollection dimensions = Arguments(TokenType.OpenBracket, TokenType.CloseBracket);
				// TypeSuffixes gets typeStart, so the element type's range spans from its first
				// token through any brackets after the sizes; an optional "{...}" initializer
				// follows.
				TypeReferenceExpression elementType = TypeSuffixes(type, typeStart, false);
				ArrayInitializerExpression sizedElements = la.Type == TokenType.OpenCurly ? ArrayInitializer() : null;
				ArrayCreateExpression sized = new ArrayCreateExpression(elementType, dimensions, sizedElements);
				sized.SetRange(GetRange(start, t));
				return sized;
			}
			// "new int[] { 1, 2 }" or "new int[,]": the type already carries the rank, no sizes
			// are given and the initializer is optional.
			if (type.IsArrayType)
			{
				ArrayInitializerExpression elements = la.Type == TokenType.OpenCurly ? ArrayInitializer() : null;
				ArrayCreateExpression array = new ArrayCreateExpression(type, new ExpressionCollection(), elements);
				array.SetRange(GetRange(start, t));
				return array;
			}
			// Parentheses are optional when an initializer follows, as in "new List<int> { 1 }";
			// the argument collection is then empty.
			ExpressionCollection arguments = la.Type == TokenType.OpenParen ? Arguments(TokenType.OpenParen, TokenType.CloseParen) : new ExpressionCollection();
			ObjectCreationExpression creation = new ObjectCreationExpression(type, arguments);
			if (la.Type == TokenType.OpenCurly)
			{
				creation.ObjectInitializer = ObjectInitializer();
			}
			creation.SetRange(GetRange(start, t));
			return creation;
		}
		/// <summary>
		/// "{ A = 1, B = { ... }, c }" or a collection's "{ 1, { 2, 3 } }": member initializers
		/// for "name = value", the expressions themselves otherwise.
		/// </summary>
		ObjectInitializerExpression ObjectInitializer()
		{
			Token start = la;
			Get();
			ObjectInitializerExpression result = new ObjectInitializerExpression();
			// Items end at "}" or EOF, or at the first missing comma; a trailing comma before "}"
			// is allowed because the loop test then sees "}". SkipIfStuck receives each item's
			// start index.
			while (la.Type != TokenType.CloseCurly && la.Type != TokenType.EOF)
			{
				int itemStart = _Index;
				Token itemToken = la;
				Expression item;
				// An identifier directly followed by "=" is a member initializer; its value is a
				// nested initializer when it starts with "{", as in "B = { C = 1 }".
				if (la.Type == TokenType.Identifier && Peek(1).Type == TokenType.Assign)
				{
					Get();
					Token nameToken = t;
					Get();
					Expression value = la.Type == TokenType.OpenCurly ? ObjectInitializer() : Expression();
					MemberInitializerExpression member = new MemberInitializerExpression();
					member.Name = nameToken.EscapedValue;
					member.NameRange = nameToken.Range;
					// A missing value leaves the member node without one rather than storing null.
					if (value != null)
						member.Value = value;
					member.SetRange(GetRange(itemToken, t));
					item = member;
				}
				else if (la.Type == TokenType.OpenCurly)
					item = ObjectInitializer();
				else
					item = Expression();
				// Other items are plain expressions or nested "{...}" lists, as collection
				// initializers use for entries like "{ 2, 3 }"; null items are dropped.
				if (item != null)
					result.AddInitializer(item);
				if (!Accept(TokenType.Comma))
					break;
				SkipIfStuck(itemStart);
			}
			Expect(TokenType.CloseCurly);
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// "{ 1, 2, { 3 } }" of an array.
		/// </summary>
		ArrayInitializerExpression ArrayInitializer()
		{
			Token start = la;
			Get();
			ExpressionCollection elements = new ExpressionCollection();
			while (la.Type != TokenType.CloseCurly && la.Type != TokenType.EOF)
			{
				int itemStart = _Index;
				// A nested "{" recurses for jagged or multi-dimensional initializers; a trailing
				// comma is allowed because the loop ends when "}" comes next.
				Expression element = la.Type == TokenType.OpenCurly ? ArrayInitializer() : Expression();
				if (element != null)
					elements.Add(element);
				if (!Accept(TokenType.Comma))
					break;
				SkipIfStuck(itemStart);
			}
			Expect(TokenType.CloseCurly);
			ArrayInitializerExpression result = new ArrayInitializerExpression(elements);
			result.SetRange(GetRange(start, t));
			return result;
		}
		#endregion

		#region Lambdas and anonymous methods
		/// <summary>
		/// True at "x =&gt;" or at "(...) =&gt;".
		/// </summary>
		bool IsLambdaStart()
		{
			// A single identifier followed by "=>" is a one-parameter lambda.
			if (la.Type == TokenType.Identifier)
				return Peek(1).Type == TokenType.Lambda;
			if (la.Type != TokenType.OpenParen)
				return false;
			// For "(" the matching ")" is found by counting depth over _Reader from _Index without
			// moving it, and "=>" must come right after it; a ";" or brace first means no lambda.
			// "(a, (b)) => x" is a lambda, "(a + b) * c" is not.
			int depth = 0;
			for (int index = _Index; index < _Reader.Count; index++)
			{
				int type = _Reader[index].Type;
				if (type == TokenType.OpenParen)
					depth++;
				else if (type == TokenType.CloseParen && --depth == 0)
					return _Reader[index + 1].Type == TokenType.Lambda;
				else if (type == TokenType.SemiColon || type == TokenType.OpenCurly || type == TokenType.CloseCurly)
					return false;
			}
			return false;
		}
		/// <summary>
		/// "x =&gt; ...", "(int x, y) =&gt; ...": the parameters (implicitly typed ones when no
		/// type is given), then an expression body (a node of the lambda) or a block of
		/// statements.
		/// </summary>
		Expression LambdaExpression()
		{
			Token start = la;
			LambdaExpression lambda = new LambdaExpression();
			if (la.Type == TokenType.Identifier)
			{
				Get();
				lambda.AddParameter(NewImplicitParameter(t));
			}
			else
			{
				Get();
				while (la.Type != TokenType.CloseParen && la.Type != TokenType.EOF)
				{
					int parameterStart = _Index;
					// An identifier followed by "," or ")" is an implicitly typed parameter, as in
					// "(a, b) => ..."; anything else, as "int a", goes to FormalParameter.
					if (la.Type == TokenType.Identifier && (Peek(1).Type == TokenType.Comma || Peek(1).Type == TokenType.CloseParen))
					{
						Get();
						lambda.AddParameter(NewImplicitParameter(t));
					}
					else
					{
						Param parameter = FormalParameter(false);
						if (parameter != null)
							lambda.AddParameter(parameter);
					}
					if (!Accept(TokenType.Comma))
						break;
					SkipIfStuck(parameterStart);
				}
				Expect(TokenType.CloseParen);
			}
			if (Expect(TokenType.Lambda))
				lambda.OperatorRange = t.Range;
			// A block body is read inside the lambda's context, entered before ReadBlock and
			// closed after it; an expression body becomes a node of the lambda.
			if (la.Type == TokenType.OpenCurly)
			{
				EnterContext(lambda);
				ReadBlock(lambda);
				CloseContext();
			}
			else
			{
				Expression body = Expression();
				if (body != null)
					lambda.AddNode(body);
			}
			lambda.SetRange(GetRange(start, t));
			return lambda;
		}
		static LambdaImplicitlyTypedParam NewImplicitParameter(Token name)
		{
			// The parameter's name range and whole range are both the identifier's range.
			LambdaImplicitlyTypedParam parameter = new LambdaImplicitlyTypedParam(name.EscapedValue);
			parameter.NameRange = name.Range;
			parameter.SetRange(name.Range);
			return parameter;
		}
		/// <summary>
		/// "delegate (int x) { ... }": the parameters (when given) and the statements.
		/// </summary>
		Expression AnonymousMethod()
		{
			Get();
			// start is the delegate keyword, which also serves as the method's name range.
			Token start = t;
			AnonymousMethodExpression method = new AnonymousMethodExpression();
			method.NameRange = start.Range;
			// The parameter list is optional: "delegate { ... }" has none, and then no parenthesis
			// ranges are set.
			if (la.Type == TokenType.OpenParen)
			{
				Get();
				method.ParamOpenRange = t.Range;
				while (la.Type != TokenType.CloseParen && la.Type != TokenType.EOF)
				{
					int parameterStart = _Index;
					Param parameter = FormalParameter(false);
					if (parameter != null)
						method.AddParameter(parameter);
					if (!Accept(TokenType.Comma))
						break;
					SkipIfStuck(parameterStart);
				}
				if (Expect(TokenType.CloseParen))
					method.ParamCloseRange = t.Range;
			}
			// As in LambdaExpression, the context is entered before the block is read and closed
			// after it.
			EnterContext(method);
			ReadBlock(method);
			CloseContext();
			method.SetRange(GetRange(start, t));
			return method;
		}
		#endregion

		#region Queries
		/// <summary>
		/// True at "from x in" or "from T x in": a query expression.
		/// </summary>
		bool IsQueryStart()
		{
			// Query clauses open with contextual words that are plain identifiers, so "from" alone
			// is not enough: either "from x in" or a typed range variable must follow.
			if (!IsWord(la, "from"))
				return false;
			if (Peek(1).Type == TokenType.Identifier && Peek(2).Type == TokenType.In)
				return true;
			// The type is scanned with declaration rules, so "from int? x in" matches; end > 0
			// rules out a failed scan.
			int end = ScanType(_Index + 1, true);
			return end > 0 && _Reader[end].Type == TokenType.Identifier && _Reader[end + 1].Type == TokenType.In;
		}
		static bool IsQueryKeyword(Token token)
		{
			if (token.Type != TokenType.Identifier)
				return false;
			switch (token.Value)
			{
				case "from": case "let": case "where": case "join": case "orderby":
				case "select": case "group": case "into":
					return true;
			}
			return false;
		}
		/// <summary>
		/// "from ... [let|where|join|orderby|from ...]* select|group ... [into x ...]": each clause
		/// a detail node of the query, in order.
		/// </summary>
		Expression QueryExpression()
		{
			Token start = la;
			QueryExpression query = new QueryExpression();
			// Clauses are read while the next token is a query word, so a continuation like
			// "select x into y select y" stays in the same query. SkipIfStuck receives each
			// clause's start index.
			while (IsQueryKeyword(la))
			{
				int clauseStart = _Index;
				Expression clause = QueryClause();
				if (clause != null)
					query.AddDetailNode(clause);
				SkipIfStuck(clauseStart);
			}
			query.SetRange(GetRange(start, t));
			return query;
		}
		Expression QueryClause()
		{
			Token start = la;
			Get();
			// The clause kind is the word just taken; start is kept for the clause's range.
			switch (start.Value)
			{
				case "from":
				{
					FromExpression from = new FromExpression();
					from.AddInExpression(InExpression(start));
					from.SetRange(GetRange(start, t));
					return from;
				}
				case "let":
				{
					LetExpression let = new LetExpression();
					// "let x = value": a missing name leaves an empty let clause; the identifier's
					// node is ranged from the name to the end of the value.
					if (Expect(TokenType.Identifier))
					{
						QueryIdent ident = NewQueryIdent(null, t);
						Token nameToken = t;
						Expect(TokenType.Assign);
						Expression value = Expression();
						if (value != null)
							ident.Expression = value;
						ident.SetRange(GetRange(nameToken, t));
						let.AddDeclaration(ident);
					}
					let.SetRange(GetRange(start, t));
					return let;
				}
				case "where":
				{
					WhereExpression where = new WhereExpression();
					Expression condition = Expression();
					if (condition != null)
						where.WhereClause = condition;
					where.SetRange(GetRange(start, t));
					return where;
				}
				case "join":
				{
					// The "x in source" part is read first, then the optional "on k1 equals k2".
					// With "into g" the keys are copied into a JoinIntoExpression that replaces
					// the join node; otherwise the in part goes on the plain join.
					InExpression inExpression = InExpression(start);
					JoinExpression join = new JoinExpression();
					if (IsWord(la, "on"))
					{
						Get();
						Expression key = Expression();
						if (key != null)
							join.AddJoinExpression(key);
						if (IsWord(la, "equals"))
						{
							Get();
							Expression equalKey = Expression();
							if (equalKey != null)
								join.AddEqualsExpression(equalKey);
						}
					}
					// "into" belongs to this join only when an identifier follows; both tokens are
					// taken here.
					if (IsWord(la, "into") && Peek(1).Type == TokenType.Identifier)
					{
						JoinIntoExpression joinInto = new JoinIntoExpression();
						joinInto.SetInExpression(inExpression);
						foreach (Expression key in join.JoinExpressions)
							joinInto.AddJoinExpression(key);
						foreach (Expression key in join.EqualsExpressions)
							joinInto.AddEqualsExpression(key);
						Get();
						Get();
						joinInto.AddIntoElement(NewQueryIdent(null, t));
						join = joinInto;
					}
					else
						join.SetInExpression(inExpression);
					join.SetRange(GetRange(start, t));
					return join;
				}
				case "orderby":
				{
					OrderByExpression orderBy = new OrderByExpression();
					// Orderings are comma-separated; each key may be followed by ascending or
					// descending, else Default, and a null key stops the list. "orderby a, b
					// descending" gives two orderings.
					do
					{
						Token orderingStart = la;
						Expression key = Expression();
						if (key == null)
							break;
						OrderingType order = OrderingType.Default;
						if (IsWord(la, "ascending"))
						{
							Get();
							order = OrderingType.Ascending;
						}
						else if (IsWord(la, "descending"))
						{
							Get();
							order = OrderingType.Descending;
						}
						OrderingExpression ordering = new OrderingExpression(key, order);
						ordering.SetRange(GetRange(orderingStart, t));
						orderBy.AddOrdering(ordering);
					}
					while (Accept(TokenType.Comma));
					orderBy.SetRange(GetRange(start, t));
					return orderBy;
				}
				case "select":
				{
					SelectExpression select = new SelectExpression();
					Expression value = Expression();
					if (value != null)
						select.AddReturnedExpression(value);
					select.SetRange(GetRange(start, t));
					return select;
				}
				case "group":
				{
					GroupByExpression group = new GroupByExpression();
					// "group e by k": the element comes first, then the key after the word "by"
					// when it is present.
					group.AddGroupElement(Expression());
					if (IsWord(la, "by"))
					{
						Get();
						group.AddByElement(Expression());
					}
					group.SetRange(GetRange(start, t));
					return group;
				}
				case "into":
				{
					IntoExpression into = new IntoExpression();
					if (Expect(TokenType.Identifier))
						into.IntoTarget = NewQueryIdent(null, t);
					into.SetRange(GetRange(start, t));
					return into;
				}
			}
			return null;
		}
		/// <summary>
		/// "[T] x in source" of a from or join clause.
		/// </summary>
		InExpression InExpression(Token start)
		{
			InExpression result = new InExpression();
			TypeReferenceExpression type = null;
			// A type is read only when the tokens are not already "x in", so "from x in" has no
			// type and "from int x in" does.
			if (!(la.Type == TokenType.Identifier && Peek(1).Type == TokenType.In))
				type = Type();
			if (Expect(TokenType.Identifier))
				result.QueryIdent = NewQueryIdent(type, t);
			Expect(TokenType.In);
			Expression source = Expression();
			if (source != null)
				result.Expression = source;
			result.SetRange(GetRange(start, t));
			return result;
		}
		static QueryIdent NewQueryIdent(TypeReferenceExpression type, Token name)
		{
			QueryIdent ident = new QueryIdent(name.EscapedValue);
			ident.NameRange = name.Range;
			if (type != null)
				ident.MemberTypeReference = type;
			// The identifier's range starts at the type when there is one, so "int x" is ranged as
			// a whole.
			ident.SetRange(type == null ? name.Range : GetRange(type, name));
			return ident;
		}
		#endregion
	}
}
