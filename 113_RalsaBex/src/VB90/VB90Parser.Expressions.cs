using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	/// <summary>
	/// Expressions by Visual Basic's precedence (Xor, Or and OrElse, And and AndAlso, Not, the
	/// comparisons, shifts, concatenation, addition, Mod, integer division, multiplication, the
	/// signs, exponentiation), the postfix parts (member access, calls, indexes, type arguments),
	/// and the primary expressions: literals, names, casts, GetType and TypeOf, New with its
	/// object and collection initializers and anonymous types, If(), lambdas and queries. Each
	/// expression's range runs from its first token to its last.
	/// </summary>
	public partial class VB90Parser
	{
		#region Types
		static bool IsPrimitiveTypeKeyword(int type)
		{
			switch (type)
			{
				case Tokens.Boolean: case Tokens.Byte: case Tokens.SByte: case Tokens.Char: case Tokens.Date:
				case Tokens.Decimal: case Tokens.Double: case Tokens.Single: case Tokens.Integer: case Tokens.UInteger:
				case Tokens.Long: case Tokens.ULong: case Tokens.Short: case Tokens.UShort: case Tokens.Object:
				case Tokens.String: case Tokens.Variant:
					return true;
			}
			return false;
		}
		static bool IsTypeStart(Token token)
		{
			return IsIdentifier(token) || IsPrimitiveTypeKeyword(token.Type) || token.Type == Tokens.Global;
		}
		/// <summary>
		/// A type: "Integer", "System.Collections.Generic.List(Of T)", "Global.N.T", with its
		/// array ranks ("T()", "T(,)") and nullable mark ("T?").
		/// </summary>
		TypeReferenceExpression TypeName()
		{
			return TypeName(true);
		}
		TypeReferenceExpression TypeName(bool withArrayRanks)
		{
			if (!IsTypeStart(la))
			{
				_ErrorCount++;
				return null;
			}
			Token start = la;
			TypeReferenceExpression result = null;
			if (IsPrimitiveTypeKeyword(la.Type))
			{
				Get();
				result = new TypeReferenceExpression(t.Value, t.Range);
				result.NameRange = t.Range;
			}
			else
			{
				if (Accept(Tokens.Global))
				{
					result = new TypeReferenceExpression(t.Value, t.Range);
					result.NameRange = t.Range;
					if (!Accept(Tokens.Dot))
						return result;
				}
				while (true)
				{
					if (!IsWord(la))
					{
						_ErrorCount++;
						break;
					}
					Get();
					Token name = t;
					TypeReferenceExpression part = result == null ? new TypeReferenceExpression(name.EscapedValue, name.Range) : new TypeReferenceExpression(name.EscapedValue, name.Range, result);
					part.NameRange = name.Range;
					if (IsTypeParameterListStart())
						foreach (TypeReferenceExpression argument in TypeArguments())
							part.AddTypeArgument(argument);
					part.SetRange(GetRange(start, t));
					result = part;
					if (la.Type != Tokens.Dot)
						break;
					Get();
				}
			}
			if (Accept(Tokens.Question))
			{
				result.IsNullable = true;
				result.SetRange(GetRange(start, t));
			}
			while (withArrayRanks && la.Type == Tokens.ParenOpen && IsRankSpecifier(_Index))
			{
				Get();
				int rank = 1;
				while (Accept(Tokens.Comma))
					rank++;
				Expect(Tokens.ParenClose);
				result = new TypeReferenceExpression(result, rank);
				result.SetRange(GetRange(start, t));
			}
			return result;
		}
		/// <summary>
		/// True at "()" or "(,,)" (the parenthesis at index).
		/// </summary>
		bool IsRankSpecifier(int index)
		{
			int i = index + 1;
			while (_Reader[i].Type == Tokens.Comma)
				i++;
			return _Reader[i].Type == Tokens.ParenClose;
		}
		/// <summary>
		/// "(Of A, B)" of a type or a method reference.
		/// </summary>
		TypeReferenceExpressionCollection TypeArguments()
		{
			TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
			Get();
			Get();
			while (la.Type != Tokens.ParenClose && !AtStatementEnd)
			{
				int start = _Index;
				if (la.Type == Tokens.Comma)
					result.Add(new TypeReferenceExpression(String.Empty, la.Range));
				else
				{
					TypeReferenceExpression argument = TypeName();
					if (argument != null)
						result.Add(argument);
				}
				if (!Accept(Tokens.Comma))
					break;
				SkipIfStuck(start);
			}
			Expect(Tokens.ParenClose);
			return result;
		}
		/// <summary>
		/// A word that can name a member after a dot: an identifier or any keyword.
		/// </summary>
		static bool IsWord(Token token)
		{
			if (IsIdentifier(token))
				return true;
			string value = token.Value;
			return value.Length > 0 && Char.IsLetter(value[0]) && token.Type != Tokens.LineTerminator;
		}
		/// <summary>
		/// "A.B.C" of a Handles or Implements clause: a reference qualified by the names before
		/// it ("MyBase.Load", "IComparable(Of T).CompareTo").
		/// </summary>
		Expression QualifiedNameExpression()
		{
			Token start = la;
			Expression result = null;
			if (la.Type == Tokens.Me || la.Type == Tokens.MyClass)
			{
				Get();
				result = new ThisReferenceExpression(t.Value, t.Range);
			}
			else if (la.Type == Tokens.MyBase)
			{
				Get();
				result = new BaseReferenceExpression(t.Value, t.Range);
			}
			while (true)
			{
				if (result != null && !Accept(Tokens.Dot))
					break;
				if (!IsWord(la))
				{
					_ErrorCount++;
					break;
				}
				Get();
				Token name = t;
				ElementReferenceExpression part = result == null ? new ElementReferenceExpression(name.EscapedValue, name.Range) : new QualifiedElementReference(result, name.EscapedValue, name.Range);
				if (IsTypeParameterListStart())
					foreach (TypeReferenceExpression argument in TypeArguments())
						part.AddTypeArgument(argument);
				part.SetRange(GetRange(start, t));
				result = part;
			}
			return result;
		}
		#endregion

		#region Operators
		/// <summary>
		/// An expression: a lambda, or the operators from Xor down.
		/// </summary>
		Expression Expression()
		{
			if ((la.Type == Tokens.Function || la.Type == Tokens.Sub) && Peek(1).Type == Tokens.ParenOpen)
				return LambdaExpression();
			return XorExpression();
		}
		Expression XorExpression()
		{
			Token start = la;
			Expression left = OrExpression();
			while (left != null && la.Type == Tokens.Xor)
			{
				Get();
				SourceRange operatorRange = t.Range;
				SkipContinuationLineEnd();
				left = NewLogicalOperation(start, left, LogicalOperator.ExclusiveOr, operatorRange, OrExpression());
			}
			return left;
		}
		Expression OrExpression()
		{
			Token start = la;
			Expression left = AndExpression();
			while (left != null && (la.Type == Tokens.Or || la.Type == Tokens.OrElse))
			{
				LogicalOperator logical = la.Type == Tokens.Or ? LogicalOperator.Or : LogicalOperator.ShortCircuitOr;
				Get();
				SourceRange operatorRange = t.Range;
				SkipContinuationLineEnd();
				left = NewLogicalOperation(start, left, logical, operatorRange, AndExpression());
			}
			return left;
		}
		Expression AndExpression()
		{
			Token start = la;
			Expression left = NotExpression();
			while (left != null && (la.Type == Tokens.And || la.Type == Tokens.AndAlso))
			{
				LogicalOperator logical = la.Type == Tokens.And ? LogicalOperator.And : LogicalOperator.ShortCircuitAnd;
				Get();
				SourceRange operatorRange = t.Range;
				SkipContinuationLineEnd();
				left = NewLogicalOperation(start, left, logical, operatorRange, NotExpression());
			}
			return left;
		}
		Expression NewLogicalOperation(Token start, Expression left, LogicalOperator logical, SourceRange operatorRange, Expression right)
		{
			LogicalOperation operation = new LogicalOperation(left, logical, right);
			operation.OperatorRange = operatorRange;
			operation.SetRange(GetRange(start, t));
			return operation;
		}
		Expression NotExpression()
		{
			if (la.Type != Tokens.Not)
				return ComparisonExpression();
			Get();
			Token start = t;
			Expression operand = NotExpression();
			if (operand == null)
				return null;
			LogicalInversion result = new LogicalInversion(operand);
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// The comparisons: =, &lt;&gt;, &lt;, &gt;, &lt;=, &gt;=, Like, Is and IsNot, left to
		/// right.
		/// </summary>
		Expression ComparisonExpression()
		{
			Token start = la;
			Expression left = ShiftExpression();
			while (left != null)
			{
				int type = la.Type;
				RelationalOperator relation = RelationalOperator.None;
				switch (type)
				{
					case Tokens.EqualsSymbol: relation = RelationalOperator.Equality; break;
					case Tokens.NotEquals: relation = RelationalOperator.Inequality; break;
					case Tokens.LessThan: relation = RelationalOperator.LessThan; break;
					case Tokens.GreaterThan: relation = RelationalOperator.GreaterThan; break;
					case Tokens.LessOrEqual: relation = RelationalOperator.LessOrEqual; break;
					case Tokens.GreaterOrEqual: relation = RelationalOperator.GreaterOrEqual; break;
					case Tokens.Like: relation = RelationalOperator.Like; break;
					case Tokens.Is:
					case Tokens.IsNot:
						break;
					default:
						return left;
				}
				Get();
				SourceRange operatorRange = t.Range;
				SkipContinuationLineEnd();
				Expression right = ShiftExpression();
				BinaryOperatorExpression operation;
				if (type == Tokens.Is)
					operation = new Is(left, right);
				else if (type == Tokens.IsNot)
					operation = new IsNot(left, right);
				else
					operation = new RelationalOperation(left, relation, right);
				operation.OperatorRange = operatorRange;
				operation.SetRange(GetRange(start, t));
				left = operation;
			}
			return left;
		}
		Expression ShiftExpression()
		{
			return BinaryOperation(0);
		}
		static readonly int[][] _BinaryTokens = new int[][] {
			new int[] { Tokens.ShiftLeft, Tokens.ShiftRight },
			new int[] { Tokens.BitAnd },
			new int[] { Tokens.Plus, Tokens.Minus },
			new int[] { Tokens.Mod },
			new int[] { Tokens.BackSlash },
			new int[] { Tokens.Asterisk, Tokens.Slash } };
		static readonly BinaryOperatorType[][] _BinaryOperators = new BinaryOperatorType[][] {
			new BinaryOperatorType[] { BinaryOperatorType.ShiftLeft, BinaryOperatorType.ShiftRight },
			new BinaryOperatorType[] { BinaryOperatorType.Concat },
			new BinaryOperatorType[] { BinaryOperatorType.Add, BinaryOperatorType.Subtract },
			new BinaryOperatorType[] { BinaryOperatorType.Modulus },
			new BinaryOperatorType[] { BinaryOperatorType.IntegerDivide },
			new BinaryOperatorType[] { BinaryOperatorType.Multiply, BinaryOperatorType.Divide } };
		/// <summary>
		/// The binary operators from the shifts (level 0) down to multiplication, each binding
		/// tighter than the one before, left to right.
		/// </summary>
		Expression BinaryOperation(int level)
		{
			if (level >= _BinaryTokens.Length)
				return SignExpression();
			Token start = la;
			Expression left = BinaryOperation(level + 1);
			while (left != null)
			{
				int index = Array.IndexOf(_BinaryTokens[level], la.Type);
				if (index < 0)
					break;
				Get();
				SourceRange operatorRange = t.Range;
				SkipContinuationLineEnd();
				Expression right = BinaryOperation(level + 1);
				BinaryOperatorExpression operation = new BinaryOperatorExpression(left, _BinaryOperators[level][index], right);
				operation.OperatorRange = operatorRange;
				operation.SetRange(GetRange(start, t));
				left = operation;
			}
			return left;
		}
		/// <summary>
		/// "-x", "+x" (a sign binds looser than ^: "-2 ^ 2" is -(2 ^ 2)).
		/// </summary>
		Expression SignExpression()
		{
			if (la.Type != Tokens.Minus && la.Type != Tokens.Plus)
				return ExponentExpression();
			Get();
			Token operatorToken = t;
			Expression operand = SignExpression();
			if (operand == null)
				return null;
			UnaryOperatorExpression result = new UnaryOperatorExpression(operatorToken.Value, operand, false);
			result.SetRange(GetRange(operatorToken, t));
			return result;
		}
		Expression ExponentExpression()
		{
			Token start = la;
			Expression left = UnaryExpression();
			while (left != null && la.Type == Tokens.XorSymbol)
			{
				Get();
				SourceRange operatorRange = t.Range;
				SkipContinuationLineEnd();
				Expression right = la.Type == Tokens.Minus || la.Type == Tokens.Plus ? SignExpression() : UnaryExpression();
				BinaryOperatorExpression operation = new BinaryOperatorExpression(left, BinaryOperatorType.Exponent, right);
				operation.OperatorRange = operatorRange;
				operation.SetRange(GetRange(start, t));
				left = operation;
			}
			return left;
		}
		/// <summary>
		/// AddressOf and the postfix expressions.
		/// </summary>
		Expression UnaryExpression()
		{
			if (la.Type == Tokens.AddressOf)
			{
				Get();
				Token start = t;
				Expression operand = PostfixExpression();
				if (operand == null)
					return null;
				AddressOfExpression result = new AddressOfExpression(operand);
				result.SetRange(GetRange(start, t));
				return result;
			}
			return PostfixExpression();
		}
		/// <summary>
		/// A line end after an operator or a comma where Visual Basic 10's implicit continuation
		/// allows it: passed over when the next line goes on with the expression.
		/// </summary>
		void SkipContinuationLineEnd()
		{
			if (la.Type == Tokens.LineTerminator && Peek(1).Type != Tokens.EOF && !IsBlockEndToken(Peek(1).Type))
				_Index++;
		}
		/// <summary>
		/// A line end before a closing parenthesis or brace (or a comma) that goes on with a list
		/// on the next line: passed over.
		/// </summary>
		void SkipLineEndBefore(int close, int separator)
		{
			if (la.Type == Tokens.LineTerminator && (Peek(1).Type == close || Peek(1).Type == separator))
				_Index++;
		}
		static bool IsBlockEndToken(int type)
		{
			return type == Tokens.EndToken || type == Tokens.Next || type == Tokens.Loop || type == Tokens.Else || type == Tokens.ElseIf;
		}
		#endregion

		#region Postfix
		/// <summary>
		/// A primary expression and what follows it: ".Name" (a qualified reference), "(Of T)"
		/// (type arguments), "(arguments)" (a call, or an index of a variable or of a call's
		/// result) and "!key" (a dictionary access).
		/// </summary>
		Expression PostfixExpression()
		{
			Token start = la;
			Expression result = PrimaryExpression();
			while (result != null)
			{
				if (la.Type == Tokens.Dot)
				{
					Get();
					if (la.Type == Tokens.LessThan || la.Type == Tokens.XmlExpressionNode)
					{
						result = XmlMemberAccess(result, start);
						continue;
					}
					SkipContinuationLineEnd();
					if (!IsWord(la))
					{
						_ErrorCount++;
						break;
					}
					Get();
					QualifiedElementReference reference = new QualifiedElementReference(result, t.EscapedValue, t.Range);
					reference.SetRange(GetRange(start, t));
					result = reference;
				}
				else if (la.Type == Tokens.ExclamationSymbol && IsWord(Peek(1)))
				{
					Get();
					Get();
					PrimitiveExpression key = new PrimitiveExpression("\"" + t.EscapedValue + "\"", t.Range);
					key.PrimitiveType = PrimitiveType.String;
					key.PrimitiveValue = t.EscapedValue;
					IndexerExpression indexer = new IndexerExpression(result);
					indexer.AddArgument(key);
					indexer.SetRange(GetRange(start, t));
					result = indexer;
				}
				else if (la.Type == Tokens.TripleDot || la.Type == Tokens.CommAtSymbol)
					result = XmlMemberAccess(result, start);
				else if (IsTypeParameterListStart() && result is ReferenceExpressionBase)
				{
					foreach (TypeReferenceExpression argument in TypeArguments())
						((ReferenceExpressionBase)result).AddTypeArgument(argument);
					result.SetRange(GetRange(start, t));
				}
				else if (la.Type == Tokens.ParenOpen)
					result = IsIndexed(result) ? Indexer(result, start) : MethodCall(result, start);
				else
					break;
			}
			return result;
		}
		/// <summary>
		/// "(...)" after a name indexes it when the name is a local variable or parameter (or
		/// when what stands before is not a name at all, as the result of a call); else it calls
		/// what the name names.
		/// </summary>
		bool IsIndexed(Expression target)
		{
			if (target is MethodCallExpression || target is IndexerExpression || target is ParenthesizedExpression
				|| target is PrimitiveExpression || target is ObjectCreationExpression)
				return true;
			ElementReferenceExpression reference = target as ElementReferenceExpression;
			if (reference == null || reference is QualifiedElementReference || reference.Qualifier != null)
				return false;
			return IsDeclaredName(reference.Name);
		}
		/// <summary>
		/// True when name is a local variable or a parameter declared before in the code around
		/// the context (up to its type).
		/// </summary>
		bool IsDeclaredName(string name)
		{
			for (LanguageElement element = Context; element != null && !(element is TypeDeclaration) && !(element is SourceFile); element = element.Parent)
			{
				if (HasDeclaration(element.Nodes, name) || HasDeclaration(element.DetailNodes, name))
					return true;
				For loop = element as For;
				if (loop != null && HasDeclaration(loop.Initializers, name))
					return true;
				MemberWithParameters member = element as MemberWithParameters;
				if (member != null && HasDeclaration(member.Parameters, name))
					return true;
				LambdaExpression lambda = element as LambdaExpression;
				if (lambda != null && HasDeclaration(lambda.Parameters, name))
					return true;
			}
			return false;
		}
		static bool HasDeclaration(System.Collections.IEnumerable elements, string name)
		{
			if (elements == null)
				return false;
			foreach (object element in elements)
			{
				BaseVariable variable = element as BaseVariable;
				if (variable != null && String.Compare(variable.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}
		Expression Indexer(Expression target, Token start)
		{
			IndexerExpression indexer = new IndexerExpression(target);
			foreach (Expression argument in Arguments())
				indexer.AddArgument(argument);
			indexer.SetRange(GetRange(start, t));
			return indexer;
		}
		/// <summary>
		/// A call of what the expression names: a method reference (with the name's qualifier and
		/// type arguments) and the arguments.
		/// </summary>
		Expression MethodCall(Expression target, Token start)
		{
			MethodReferenceExpression method;
			ReferenceExpressionBase reference = target as ReferenceExpressionBase;
			if (reference != null && target is ElementReferenceExpression && !(target is QualifiedAliasExpression))
			{
				Expression qualifier = reference.Qualifier;
				reference.Qualifier = null;
				method = new MethodReferenceExpression(qualifier, reference.Name, reference.NameRange);
				if (reference.IsGeneric)
					foreach (TypeReferenceExpression argument in reference.TypeArguments)
						method.AddTypeArgument((TypeReferenceExpression)argument.Clone());
				method.SetRange(target.Range);
			}
			else
			{
				method = new MethodReferenceExpression(target, String.Empty, SourceRange.Empty);
				method.SetRange(target.Range);
			}
			MethodCallExpression call = new MethodCallExpression(method);
			Token open = la;
			foreach (Expression argument in Arguments())
				call.AddArgument(argument);
			call.ParensRange = GetRange(open, t);
			call.SetRange(GetRange(start, t));
			return call;
		}
		/// <summary>
		/// "(a, , name:=b)": the arguments; a named one is an attribute variable initializer, an
		/// omitted one is left out.
		/// </summary>
		ExpressionCollection Arguments()
		{
			ExpressionCollection result = new ExpressionCollection();
			if (!Expect(Tokens.ParenOpen))
				return result;
			SkipContinuationLineEnd();
			while (la.Type != Tokens.ParenClose && la.Type != Tokens.EOF)
			{
				int start = _Index;
				Token argumentStart = la;
				Expression argument = null;
				if (la.Type == Tokens.Comma)
				{
				}
				else if (IsWord(la) && Peek(1).Type == Tokens.ColonEquals)
				{
					Get();
					Token nameToken = t;
					Get();
					ElementReferenceExpression left = new ElementReferenceExpression(nameToken.EscapedValue, nameToken.Range);
					Expression value = Expression();
					AttributeVariableInitializer initializer = new AttributeVariableInitializer(left, value);
					initializer.SetRange(GetRange(argumentStart, t));
					argument = initializer;
				}
				else
				{
					argument = Expression();
					if (argument == null)
						break;
				}
				if (argument != null)
					result.Add(argument);
				SkipLineEndBefore(Tokens.ParenClose, Tokens.Comma);
				if (!Accept(Tokens.Comma))
					break;
				SkipContinuationLineEnd();
				SkipIfStuck(start);
			}
			SkipLineEndBefore(Tokens.ParenClose, Tokens.ParenClose);
			Expect(Tokens.ParenClose);
			return result;
		}
		/// <summary>
		/// "x.&lt;a&gt;", "x...&lt;a&gt;", "x.@b": an XML axis, a reference to the named
		/// elements or attribute.
		/// </summary>
		Expression XmlMemberAccess(Expression qualifier, Token start)
		{
			Token nameStart = la;
			if (la.Type == Tokens.TripleDot || la.Type == Tokens.CommAtSymbol)
				Get();
			if (la.Type == Tokens.XmlExpressionNode)
				Get();
			else if (Accept(Tokens.LessThan))
			{
				while (la.Type != Tokens.GreaterThan && !AtStatementEnd)
					Get();
				Expect(Tokens.GreaterThan);
			}
			else if (IsWord(la))
				Get();
			QualifiedElementReference reference = new QualifiedElementReference(qualifier, SourceText(nameStart, t), GetRange(nameStart, t));
			reference.SetRange(GetRange(start, t));
			return reference;
		}
		#endregion

		#region Primary expressions
		Expression PrimaryExpression()
		{
			Token start = la;
			switch (la.Type)
			{
				case Tokens.IntegerLiteral:
				case Tokens.FloatingPointLiteral:
				case Tokens.StringLiteral:
				case Tokens.CharacterLiteral:
				case Tokens.DateLiteral:
				case Tokens.True:
				case Tokens.False:
				case Tokens.Nothing:
					Get();
					return Literal(t);
				case Tokens.XmlExpressionNode:
					{
						Get();
						PrimitiveExpression xml = new PrimitiveExpression(t.Value, t.Range);
						xml.PrimitiveType = PrimitiveType.Object;
						return xml;
					}
				case Tokens.Me:
				case Tokens.MyClass:
					Get();
					return new ThisReferenceExpression(t.Value, t.Range);
				case Tokens.MyBase:
					Get();
					return new BaseReferenceExpression(t.Value, t.Range);
				case Tokens.Global:
					{
						Get();
						return new QualifiedAliasExpression(t.Value, true, t.Range);
					}
				case Tokens.ParenOpen:
					{
						Get();
						SkipContinuationLineEnd();
						Expression inner = Expression();
						SkipLineEndBefore(Tokens.ParenClose, Tokens.ParenClose);
						Expect(Tokens.ParenClose);
						if (inner == null)
							return null;
						ParenthesizedExpression parenthesized = new ParenthesizedExpression(inner);
						parenthesized.SetRange(GetRange(start, t));
						return parenthesized;
					}
				case Tokens.CType:
				case Tokens.DirectCast:
				case Tokens.TryCast:
					return CastExpression();
				case Tokens.CBool: case Tokens.CByte: case Tokens.CChar: case Tokens.CDate: case Tokens.CDbl:
				case Tokens.CDec: case Tokens.CInt: case Tokens.CLng: case Tokens.CObj: case Tokens.CSByte:
				case Tokens.CShort: case Tokens.CSng: case Tokens.CStr: case Tokens.CUInt: case Tokens.CULng:
				case Tokens.CUShort:
					return CastTargetExpression();
				case Tokens.GetTypeToken:
					{
						Get();
						Expect(Tokens.ParenOpen);
						TypeReferenceExpression type = TypeName();
						Expect(Tokens.ParenClose);
						if (type == null)
							return null;
						TypeOfExpression result = new TypeOfExpression(type);
						result.SetRange(GetRange(start, t));
						return result;
					}
				case Tokens.TypeOf:
					return TypeOfIsExpression();
				case Tokens.New:
					return NewExpression();
				case Tokens.CurlyBraceOpen:
					return ArrayInitializer();
				case Tokens.IfToken:
					if (Peek(1).Type == Tokens.ParenOpen)
						return IfOperator();
					break;
				case Tokens.Dot:
				case Tokens.ExclamationSymbol:
					{
						// ".Member" or "!key" in a With block: a member of the With's object.
						Get();
						Token accessToken = t;
						Expression access = new MemberAccessExpression(accessToken.Value, accessToken.Range);
						access.SetRange(accessToken.Range);
						if (!IsWord(la))
							return access;
						Get();
						QualifiedElementReference reference = new QualifiedElementReference(access, t.EscapedValue, t.Range);
						reference.SetRange(GetRange(start, t));
						return reference;
					}
				case Tokens.From:
				case Tokens.Aggregate:
					if (IsQueryStart())
						return QueryExpression();
					break;
			}
			if (IsPrimitiveTypeKeyword(la.Type))
			{
				Get();
				TypeReferenceExpression type = new TypeReferenceExpression(t.Value, t.Range);
				type.NameRange = t.Range;
				return type;
			}
			if (IsIdentifier(la))
			{
				Get();
				return new ElementReferenceExpression(t.EscapedValue, t.Range);
			}
			return null;
		}
		/// <summary>
		/// A literal, named by its text as written; its type and value are read from it.
		/// </summary>
		static PrimitiveExpression Literal(Token token)
		{
			string text = token.Value;
			if (token.Type == Tokens.IntegerLiteral || token.Type == Tokens.FloatingPointLiteral)
				text = NumberText(text);
			PrimitiveExpression result = new PrimitiveExpression(text, token.Range);
			result._Name = token.Value;
			return result;
		}
		/// <summary>
		/// A number written the way a literal is read: an octal one in decimal digits, a type
		/// character ("%", "&amp;", "@", "!", "#") as its letter, a decimal ("D") as money ("M").
		/// </summary>
		static string NumberText(string text)
		{
			string upper = text.ToUpperInvariant();
			bool isHex = upper.StartsWith("&H");
			string suffix = String.Empty;
			char last = upper.Length > 0 ? upper[upper.Length - 1] : ' ';
			switch (last)
			{
				case '%': suffix = String.Empty; break;
				case '&': suffix = "L"; break;
				case '!': suffix = "F"; break;
				case '#': suffix = "R"; break;
				case '@': suffix = "M"; break;
				case 'D':
					if (!isHex)
						suffix = "M";
					else
						last = ' ';
					break;
				default:
					last = ' ';
					break;
			}
			string number = last == ' ' ? upper : upper.Substring(0, upper.Length - 1);
			if (number.StartsWith("&O"))
			{
				string digits = number.Substring(2).TrimEnd('S', 'I', 'L', 'U');
				string octalSuffix = number.Substring(2 + digits.Length);
				try
				{
					number = Convert.ToUInt64(digits, 8).ToString(System.Globalization.CultureInfo.InvariantCulture) + octalSuffix;
				}
				catch (FormatException)
				{
				}
				catch (OverflowException)
				{
				}
			}
			return number + suffix;
		}
		/// <summary>
		/// "CType(x, T)", "DirectCast(x, T)", "TryCast(x, T)".
		/// </summary>
		Expression CastExpression()
		{
			Get();
			Token keyword = t;
			Expect(Tokens.ParenOpen);
			Expression target = Expression();
			Expect(Tokens.Comma);
			TypeReferenceExpression type = TypeName();
			Expect(Tokens.ParenClose);
			TypeCastExpression result;
			if (keyword.Type == Tokens.CType)
				result = new CTypeExpression(type, target);
			else if (keyword.Type == Tokens.DirectCast)
				result = new DirectCastExpression(type, target);
			else
			{
				result = new TryCastExpression();
				result.SetTypeReference(type);
				result.SetTarget(target);
			}
			result.SetRange(GetRange(keyword, t));
			return result;
		}
		/// <summary>
		/// "CInt(x)", "CStr(x)" ...: a cast to the type the keyword names.
		/// </summary>
		Expression CastTargetExpression()
		{
			Get();
			Token keyword = t;
			Expect(Tokens.ParenOpen);
			Expression target = Expression();
			Expect(Tokens.ParenClose);
			TypeReferenceExpression type = new TypeReferenceExpression(CastTypeName(keyword.Type), keyword.Range);
			type.NameRange = keyword.Range;
			CastTargetExpression result = new CastTargetExpression(type, target);
			result.SetRange(GetRange(keyword, t));
			return result;
		}
		/// <summary>
		/// The type a conversion keyword converts to ("CInt" gives "Integer").
		/// </summary>
		static string CastTypeName(int keyword)
		{
			switch (keyword)
			{
				case Tokens.CBool: return "Boolean";
				case Tokens.CByte: return "Byte";
				case Tokens.CChar: return "Char";
				case Tokens.CDate: return "Date";
				case Tokens.CDbl: return "Double";
				case Tokens.CDec: return "Decimal";
				case Tokens.CInt: return "Integer";
				case Tokens.CLng: return "Long";
				case Tokens.CSByte: return "SByte";
				case Tokens.CShort: return "Short";
				case Tokens.CSng: return "Single";
				case Tokens.CStr: return "String";
				case Tokens.CUInt: return "UInteger";
				case Tokens.CULng: return "ULong";
				case Tokens.CUShort: return "UShort";
			}
			return "Object";
		}
		/// <summary>
		/// "TypeOf x Is T" (or IsNot).
		/// </summary>
		Expression TypeOfIsExpression()
		{
			Get();
			Token start = t;
			Expression operand = ShiftExpression();
			if (!Accept(Tokens.Is))
				Expect(Tokens.IsNot);
			TypeReferenceExpression type = TypeName();
			if (operand == null || type == null)
				return operand;
			TypeOfIsExpression result = new TypeOfIsExpression(operand, type);
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// "If(c, a, b)" chooses by c; "If(a, b)" gives a unless it is Nothing.
		/// </summary>
		Expression IfOperator()
		{
			Get();
			Token start = t;
			ExpressionCollection arguments = Arguments();
			ConditionalExpression result;
			if (arguments.Count >= 3)
				result = new ConditionalExpression(arguments[0], arguments[1], arguments[2]);
			else if (arguments.Count == 2)
				result = new IfOperatorExpression(arguments[0], arguments[1]);
			else
				return arguments.Count == 1 ? arguments[0] : null;
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// "New T(args)", "New T(args) With {.A = 1}", "New T From {1, 2}", "New T(n) {}" and
		/// "New T() {1, 2}" (arrays), "New With {Key .A = 1}" (an anonymous type).
		/// </summary>
		Expression NewExpression()
		{
			Get();
			Token start = t;
			if (la.Type == Tokens.With)
			{
				Get();
				ObjectCreationExpression anonymous = new ObjectCreationExpression((TypeReferenceExpression)null);
				anonymous.ObjectInitializer = ObjectInitializer();
				anonymous.SetRange(GetRange(start, t));
				return anonymous;
			}
			TypeReferenceExpression type = TypeName(false);
			if (type == null)
				return null;
			ExpressionCollection arguments = null;
			int rank = 0;
			if (la.Type == Tokens.ParenOpen)
			{
				if (IsRankSpecifier(_Index) && IsArrayCreationAfter(_Index))
				{
					Get();
					rank = 1;
					while (Accept(Tokens.Comma))
						rank++;
					Expect(Tokens.ParenClose);
				}
				else
					arguments = Arguments();
			}
			if (la.Type == Tokens.CurlyBraceOpen || (rank > 0 && la.Type != Tokens.CurlyBraceOpen) || (arguments != null && la.Type == Tokens.ParenOpen))
			{
				// An array: its bounds ("New T(2) {}") or its rank ("New T() {1}").
				while (la.Type == Tokens.ParenOpen && IsRankSpecifier(_Index))
				{
					Get();
					while (Accept(Tokens.Comma))
					{
					}
					Expect(Tokens.ParenClose);
				}
				int dimensions = Math.Max(1, Math.Max(rank, arguments == null ? 0 : arguments.Count));
				TypeReferenceExpression arrayType = new TypeReferenceExpression(type, dimensions);
				arrayType.SetRange(GetRange(start, t));
				ArrayInitializerExpression elements = la.Type == Tokens.CurlyBraceOpen ? ArrayInitializer() : null;
				ArrayCreateExpression array = new ArrayCreateExpression(arrayType, arguments == null ? new ExpressionCollection() : arguments, elements);
				array.SetRange(GetRange(start, t));
				return array;
			}
			ObjectCreationExpression creation = new ObjectCreationExpression(type, arguments == null ? new ExpressionCollection() : arguments);
			if (Accept(Tokens.With) || (la.Type == Tokens.From && Peek(1).Type == Tokens.CurlyBraceOpen && Accept(Tokens.From)))
			{
				creation.ObjectInitializer = ObjectInitializer();
			}
			creation.SetRange(GetRange(start, t));
			return creation;
		}
		/// <summary>
		/// True when "()" (or "(,)") at index is followed by an array's elements or another rank:
		/// "New T() {1}" creates an array, "New T()" an object.
		/// </summary>
		bool IsArrayCreationAfter(int index)
		{
			int i = index + 1;
			while (_Reader[i].Type == Tokens.Comma)
				i++;
			int next = _Reader[i + 1].Type;
			return next == Tokens.CurlyBraceOpen || next == Tokens.ParenOpen;
		}
		/// <summary>
		/// "{.A = 1, Key .B = 2}" of an object or anonymous type (member initializers), or
		/// "{1, {2, 3}}" of a collection (the expressions themselves).
		/// </summary>
		ObjectInitializerExpression ObjectInitializer()
		{
			Token start = la;
			ObjectInitializerExpression result = new ObjectInitializerExpression();
			if (!Expect(Tokens.CurlyBraceOpen))
				return result;
			SkipContinuationLineEnd();
			while (la.Type != Tokens.CurlyBraceClose && la.Type != Tokens.EOF)
			{
				int itemStart = _Index;
				Token itemToken = la;
				Expression item;
				bool isKey = Accept(Tokens.KeyToken);
				if ((la.Type == Tokens.Dot && IsWord(Peek(1)) && Peek(2).Type == Tokens.EqualsSymbol) || isKey)
				{
					Accept(Tokens.Dot);
					Token nameToken = la;
					Get();
					MemberInitializerExpression member = new MemberInitializerExpression();
					member.Name = nameToken.EscapedValue;
					member.NameRange = nameToken.Range;
					member.IsKey = isKey;
					Expression value = null;
					if (Accept(Tokens.EqualsSymbol))
						value = la.Type == Tokens.CurlyBraceOpen ? ObjectInitializer() : Expression();
					if (value != null)
						member.Value = value;
					member.SetRange(GetRange(itemToken, t));
					item = member;
				}
				else if (la.Type == Tokens.CurlyBraceOpen)
					item = ObjectInitializer();
				else
					item = Expression();
				if (item != null)
					result.AddInitializer(item);
				SkipLineEndBefore(Tokens.CurlyBraceClose, Tokens.Comma);
				if (!Accept(Tokens.Comma))
					break;
				SkipContinuationLineEnd();
				SkipIfStuck(itemStart);
			}
			SkipLineEndBefore(Tokens.CurlyBraceClose, Tokens.CurlyBraceClose);
			Expect(Tokens.CurlyBraceClose);
			result.SetRange(GetRange(start, t));
			return result;
		}
		/// <summary>
		/// "{1, 2, {3}}" of an array.
		/// </summary>
		ArrayInitializerExpression ArrayInitializer()
		{
			Token start = la;
			Get();
			SkipContinuationLineEnd();
			ExpressionCollection elements = new ExpressionCollection();
			while (la.Type != Tokens.CurlyBraceClose && la.Type != Tokens.EOF)
			{
				int itemStart = _Index;
				Expression element = la.Type == Tokens.CurlyBraceOpen ? ArrayInitializer() : Expression();
				if (element != null)
					elements.Add(element);
				SkipLineEndBefore(Tokens.CurlyBraceClose, Tokens.Comma);
				if (!Accept(Tokens.Comma))
					break;
				SkipContinuationLineEnd();
				SkipIfStuck(itemStart);
			}
			Expect(Tokens.CurlyBraceClose);
			ArrayInitializerExpression result = new ArrayInitializerExpression(elements);
			result.SetRange(GetRange(start, t));
			return result;
		}
		#endregion

		#region Lambdas
		/// <summary>
		/// "Function(x, y As T) x + y": the parameters (implicitly typed ones when no type is
		/// given) and the expression, a node of the lambda; "Sub(x) statement" holds the
		/// statement.
		/// </summary>
		Expression LambdaExpression()
		{
			Get();
			Token start = t;
			bool isSub = t.Type == Tokens.Sub;
			LambdaExpression lambda = new LambdaExpression();
			Get();
			while (la.Type != Tokens.ParenClose && !AtStatementEnd)
			{
				int parameterStart = _Index;
				if (IsIdentifier(la) && (Peek(1).Type == Tokens.Comma || Peek(1).Type == Tokens.ParenClose))
				{
					Get();
					LambdaImplicitlyTypedParam parameter = new LambdaImplicitlyTypedParam(t.EscapedValue);
					parameter.NameRange = t.Range;
					parameter.SetRange(t.Range);
					lambda.AddParameter(parameter);
				}
				else
				{
					Param parameter = FormalParameter();
					if (parameter != null)
						lambda.AddParameter(parameter);
				}
				if (!Accept(Tokens.Comma))
					break;
				SkipIfStuck(parameterStart);
			}
			Expect(Tokens.ParenClose);
			if (!isSub && Accept(Tokens.As))
				TypeName();
			EnterContext(lambda);
			if (isSub)
			{
				if (!AtStatementEnd)
					SingleLineStatement();
			}
			else
			{
				Expression body = Expression();
				if (body != null)
					lambda.AddNode(body);
			}
			CloseContext();
			lambda.SetRange(GetRange(start, t));
			return lambda;
		}
		#endregion

		/// <summary>
		/// "From x In" or "From x As T In", "Aggregate x In": a query starts here (from Visual
		/// Basic 9.0 on).
		/// </summary>
		bool IsQueryStart()
		{
			if (_LanguageVersion < 90 || !IsIdentifier(Peek(1)))
				return false;
			int next = Peek(2).Type;
			return next == Tokens.In || next == Tokens.As || next == Tokens.Question;
		}
		bool IsQueryClauseStart(Token token)
		{
			switch (token.Type)
			{
				case Tokens.From:
				case Tokens.Aggregate:
					return IsIdentifier(_Reader[IndexOf(token) + 1]);
				case Tokens.Where:
				case Tokens.Distinct:
				case Tokens.Let:
				case Tokens.Join:
				case Tokens.Skip:
				case Tokens.Take:
				case Tokens.Into:
					return true;
				case Tokens.Select:
					return _Reader[IndexOf(token) + 1].Type != Tokens.Case;
				case Tokens.Order:
					return _Reader[IndexOf(token) + 1].Type == Tokens.By;
				case Tokens.Group:
					return true;
			}
			return false;
		}
	}
}
