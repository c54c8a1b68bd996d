/*
 * Turns the parser's language-element tree back into C-family source text. Each generator class
 * covers one group of elements. Its GenerateElement tests the element against a chain of type
 * checks in a fixed order, hands the first match to a virtual method that writes to Code, and
 * returns false when nothing matched. Nested parts are passed to CodeGen.GenerateElement, so
 * writing descends the tree while every method appends to the same Code and its indent level. The
 * shared-syntax methods have C-like bodies, while empty-bodied and abstract members are for a
 * language's subclass to supply.
 */
using System;
using System.Collections;
using System.Globalization;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Writes the expressions of a C-family language: each kind goes to its own method, which
	/// writes the syntax the C languages share (operators, calls, member access, literals, casts,
	/// creation); a language overrides the methods of the kinds it writes otherwise, and those of
	/// kinds it has no syntax for.
	/// </summary>
	public abstract class CExpressionCodeGenBase : ExpressionCodeGenBase
	{
		/// <summary>
		/// Recomputed at the start of every GenerateElement call, so it describes the most recent
		/// expression passed in, not necessarily the outermost one being written.
		/// </summary>
		bool _IsStatement;

		/// <summary>
		/// Only passes codeGen on; the Code and CodeGen used throughout come from the base.
		/// </summary>
		protected CExpressionCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// True while the expression written stands as a statement of its own.
		/// </summary>
		protected bool IsStatement
		{
			get { return _IsStatement; }
		}
		/// <summary>
		/// Returns false for a non-expression, and for an expression that no branch matches,
		/// without writing anything.
		/// </summary>
		public override bool GenerateElement(LanguageElement element)
		{
			Expression expression = element as Expression;
			if (expression == null)
				return false;
			// True only when the parent is a Statement that is not itself an Expression, and that
			// statement's SourceExpression is this very expression. An expression nested in
			// another expression has an Expression parent, so it is always false there.
			_IsStatement = expression.Parent is Statement && !(expression.Parent is Expression) && ((Statement)expression.Parent).SourceExpression == expression;
			// The language hook runs before the shared chain, so an override that returns true
			// takes over any kind, including the kinds that have C bodies here.
			if (GenerateSpecificExpression(expression))
				return true;
			// The chain is tested top to bottom, and a later test is reached only when no earlier
			// one matched, so a type must stay above any type it derives from. "this" (the
			// expression's Name when that is set) and sizeof are written inline, with no virtual
			// method, so a language changes them only through GenerateSpecificExpression.
			if (expression is PrimitiveExpression) GeneratePrimitiveExpression((PrimitiveExpression)expression);
			else if (expression is FunctionPointerTypeReference) GenerateFunctionPointerTypeReference((FunctionPointerTypeReference)expression);
			else if (expression is ElaboratedTypeReference) GenerateElaboratedTypeReference((ElaboratedTypeReference)expression);
			else if (expression is QualifiedTypeReferenceExpression) GenerateQualifiedTypeReferenceExpression((QualifiedTypeReferenceExpression)expression);
			else if (expression is QualifiedNestedTypeReference) GenerateQualifiedNestedTypeReference((QualifiedNestedTypeReference)expression);
			else if (expression is TypeReferenceExpression) GenerateTypeReferenceExpression((TypeReferenceExpression)expression);
			else if (expression is PointerElementReference) GeneratePointerElementReference((PointerElementReference)expression);
			else if (expression is CppQualifiedElementReference) GenerateCppQualifiedElementReference((CppQualifiedElementReference)expression);
			else if (expression is QualifiedNestedReference) GenerateQualifiedNestedReference((QualifiedNestedReference)expression);
			else if (expression is QualifiedAliasExpression) GenerateQualifiedAliasExpression((QualifiedAliasExpression)expression);
			else if (expression is PointerMethodReference) GeneratePointerMethodReference((PointerMethodReference)expression);
			else if (expression is QualifiedMethodReference) GenerateQualifiedMethodReference((QualifiedMethodReference)expression);
			else if (expression is MethodReferenceExpression) GenerateMethodReferenceExpression((MethodReferenceExpression)expression);
			else if (expression is ThisReferenceExpression) Code.Write(expression.Name == null || expression.Name.Length == 0 ? "this" : expression.Name);
			else if (expression is BaseReferenceExpression) GenerateBaseReferenceExpression((BaseReferenceExpression)expression);
			else if (expression is ReferenceExpressionBase) GenerateReferenceExpressionBase((ReferenceExpressionBase)expression);
			else if (expression is MethodCallExpression) GenerateMethodCallExpression((MethodCallExpression)expression);
			else if (expression is IndexerExpression) GenerateIndexerExpression((IndexerExpression)expression);
			else if (expression is ParametrizedObjectCreationExpression) GenerateParametizedObjectCreationExpression((ParametrizedObjectCreationExpression)expression);
			else if (expression is ManagedObjectCreationExpression) GenerateManagedObjectCreationExpression((ManagedObjectCreationExpression)expression);
			else if (expression is ObjectCreationExpression) GenerateObjectCreationExpression((ObjectCreationExpression)expression);
			else if (expression is ParametrizedArrayCreateExpression) GenerateParametizedArrayCreateExpression((ParametrizedArrayCreateExpression)expression);
			else if (expression is ManagedArrayCreateExpression) GenerateManagedArrayCreateExpression((ManagedArrayCreateExpression)expression);
			else if (expression is ArrayCreateExpression) GenerateArrayCreateExpression((ArrayCreateExpression)expression);
			else if (expression is ArrayInitializerExpression) GenerateArrayInitializerExpression((ArrayInitializerExpression)expression);
			else if (expression is ObjectInitializerExpression) GenerateObjectInitializerExpression((ObjectInitializerExpression)expression);
			else if (expression is MemberInitializerExpression) GenerateMemberInitializerExpression((MemberInitializerExpression)expression);
			else if (expression is TypeCheck) GenerateTypeCheck((TypeCheck)expression);
			else if (expression is ConditionalTypeCast) GenerateConditionalTypeCast((ConditionalTypeCast)expression);
			else if (expression is NullCoalescingExpression) GenerateNullCoalescingExpression((NullCoalescingExpression)expression);
			else if (expression is EqualsExpression) GenerateEqualsExpression((EqualsExpression)expression);
			else if (expression is AssignmentExpression) GenerateAssignmentExpression((AssignmentExpression)expression);
			else if (expression is BinaryOperatorExpression) GenerateBinaryOperatorExpression((BinaryOperatorExpression)expression);
			else if (expression is UnaryOperatorExpression) GenerateUnaryOperatorExpression((UnaryOperatorExpression)expression);
			else if (expression is AddressOfExpression) GenerateAddressOfExpression((AddressOfExpression)expression);
			else if (expression is CheckedExpression) GenerateCheckedExpression((CheckedExpression)expression);
			else if (expression is UncheckedExpression) GenerateUncheckedExpression((UncheckedExpression)expression);
			else if (expression is ArgumentDirectionExpression) GenerateArgumentDirectionExpression((ArgumentDirectionExpression)expression);
			else if (expression is DeleteArrayExpression) GenerateDeleteArrayExpression((DeleteArrayExpression)expression);
			else if (expression is DeleteExpression) GenerateDeleteExpression((DeleteExpression)expression);
			else if (expression is TypeCastExpression) GenerateTypeCastExpression((TypeCastExpression)expression);
			else if (expression is ConditionalExpression) GenerateConditionalExpression((ConditionalExpression)expression);
			else if (expression is ParenthesizedExpression) GenerateParenthesizedExpression((ParenthesizedExpression)expression);
			else if (expression is ComplexExpression) GenerateComplexExpression((ComplexExpression)expression);
			else if (expression is TypeOfExpression) GenerateTypeOfExpression((TypeOfExpression)expression);
			else if (expression is SizeOfExpression)
			{
				// Always the C form sizeof(T); the type reference is written through CodeGen like
				// any other expression.
				Code.Write("sizeof(");
				GenerateExpression(((SizeOfExpression)expression).TypeReference);
				Code.Write(")");
			}
			else if (expression is DefaultValueExpression) GenerateDefaultValueExpression((DefaultValueExpression)expression);
			else if (expression is LambdaExpression) GenerateLambdaExpression((LambdaExpression)expression);
			else if (expression is DistinctExpression) GenerateDistinctExpression((DistinctExpression)expression);
			else if (expression is FromExpression) GenerateFromExpression((FromExpression)expression);
			else if (expression is JoinIntoExpression) GenerateJoinIntoExpression((JoinIntoExpression)expression);
			else if (expression is JoinExpression) GenerateJoinExpression((JoinExpression)expression);
			else if (expression is LetExpression) GenerateLetExpression((LetExpression)expression);
			else if (expression is WhereExpression) GenerateWhereExpression((WhereExpression)expression);
			else if (expression is OrderingExpression) GenerateOrderingExpression((OrderingExpression)expression);
			else if (expression is OrderByExpression) GenerateOrderByExpression((OrderByExpression)expression);
			else if (expression is SelectExpression) GenerateSelectExpression((SelectExpression)expression);
			else if (expression is IntoExpression) GenerateIntoExpression((IntoExpression)expression);
			else if (expression is InExpression) GenerateInExpression((InExpression)expression);
			else if (expression is GroupByExpression) GenerateGroupByExpression((GroupByExpression)expression);
			else if (expression is QueryExpression) GenerateQueryExpression((QueryExpression)expression);
			else
				return false;
			// True after any branch ran, even when the method behind it has an empty body and
			// wrote nothing.
			return true;
		}

		#region Helpers
		/// <summary>
		/// Writes an expression (none for null).
		/// </summary>
		protected void GenerateExpression(LanguageElement expression)
		{
			// A null part is skipped silently, so a missing qualifier or an absent optional
			// operand simply writes nothing.
			if (expression != null)
				CodeGen.GenerateElement(expression);
		}
		/// <summary>
		/// Writes the expressions, ", " between them.
		/// </summary>
		protected void GenerateExpressionList(IEnumerable expressions)
		{
			// Used for argument, initializer and type-argument lists, which is why all of them
			// come out comma-separated.
			GenerateElementCollection(expressions, ", ");
		}
		/// <summary>
		/// Writes a reference: its qualifier and its delimiter before the name, its type arguments
		/// after. A member of this takes "->", another member access (a QualifiedElementReference)
		/// ".", a name in a namespace or class (any other qualifier) "::".
		/// </summary>
		protected void GenerateReferenceExpressionBase(ReferenceExpressionBase expression)
		{
			// Example: a reference x qualified by this becomes this->x. The this test comes first,
			// so even a QualifiedElementReference whose qualifier is this gets "->". Other
			// qualified element references get ".", and everything else gets "::". A null
			// expression falls through to "::" and is then ignored by the overload.
			string delimiter = expression != null && expression.Qualifier is ThisReferenceExpression ? "->" : expression is QualifiedElementReference ? "." : "::";
			GenerateReferenceExpressionBase(expression, delimiter);
		}
		/// <summary>
		/// Writes the qualifier, then the delimiter, then the name, then any type arguments; a null
		/// expression writes nothing.
		/// </summary>
		protected void GenerateReferenceExpressionBase(ReferenceExpressionBase expression, string delimiter)
		{
			if (expression == null)
				return;
			if (expression.Qualifier != null)
			{
				GenerateExpression(expression.Qualifier);
				// After a base qualifier, the delimiter is written only when Code already holds
				// text. The test looks at all of Code, not just at what the qualifier wrote. The
				// base class's GenerateBaseReferenceExpression writes nothing.
				if (!(expression.Qualifier is BaseReferenceExpression) || Code.ToString().Length > 0)
					Code.Write(delimiter);
			}
			Code.Write(expression.Name);
			// Type arguments are written only for a non-null, non-empty list, so a reference never
			// gets an empty "<>".
			if (expression.TypeArguments != null && expression.TypeArguments.Count > 0)
				GenerateGenericTypeArguments(expression.TypeArguments);
		}
		/// <summary>
		/// The text of a number's value: the value itself, its literal when it has none.
		/// </summary>
		protected static string GetStringValue(object value)
		{
			// A null value gives null. A formattable number is printed with the invariant culture,
			// so 1.5 gives "1.5" even where the current culture would write "1,5". Anything else,
			// such as a name passed as a string, goes through ToString unchanged.
			if (value == null)
				return null;
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}
		/// <summary>
		/// Writes an array's creation after "new": its element type and its dimensions in
		/// brackets, its initializer after them.
		/// </summary>
		protected void GenerateArrayWithoutNewModifier(ArrayCreateExpression expression)
		{
			// Example: element type int with no dimensions and an initializer gives int[] { 1, 2
			// }. With one dimension 3 it gives int[3]. A null dimension writes empty brackets,
			// since GenerateExpression skips null.
			GenerateExpression(expression.BaseType);
			if (expression.Dimensions.Count == 0)
				Code.Write("[]");
			foreach (Expression dimension in expression.Dimensions)
			{
				Code.Write("[");
				GenerateExpression(dimension);
				Code.Write("]");
			}
			if (expression.Initializer != null)
			{
				Code.Write(" ");
				GenerateExpression(expression.Initializer);
			}
		}
		#endregion

		#region What the C languages share
		/// <summary>
		/// The hook behind GenerateElement; returning true here ends the dispatch, and false lets
		/// the shared chain run.
		/// </summary>
		protected virtual bool GenerateSpecificExpression(Expression expression)
		{
			return false;
		}
		/// <summary>
		/// A literal: its text as parsed, else what its type and value make (null in the language's own word).
		/// </summary>
		protected virtual void GeneratePrimitiveExpression(PrimitiveExpression expression)
		{
			// Literal text as parsed wins whenever it is present, so a number written 0x1F stays
			// 0x1F instead of becoming 31. Strings, null, and literals with no text go through the
			// switch, which lets a language substitute its own quoting and null keyword.
			if (expression.Literal != null && expression.Literal.Length > 0 && !expression.IsStringLiteral && !expression.IsNullLiteral)
			{
				Code.Write(expression.Literal);
				return;
			}
			object value = expression.PrimitiveValue;
			switch (expression.PrimitiveType)
			{
				case PrimitiveType.String:
					// When the value is not a string, the element's Name is written as the string
					// instead.
					GenerateStringLiteral(value as string != null ? (string)value : expression.Name);
					break;
				case PrimitiveType.Char:
					// A value that is not a char leaves the Name written as it stands.
					if (value is char)
						GenerateCharLiteral((char)value);
					else
						Code.Write(expression.Name);
					break;
				case PrimitiveType.Boolean:
					// Without a bool value, only a Name of exactly "true" gives true; "True" or
					// anything else gives false.
					GenerateBooleanLiteral(value is bool ? (bool)value : expression.Name == "true");
					break;
				// A Void-typed primitive is the null literal, so it goes through the language's
				// GenerateNullLiteral.
				case PrimitiveType.Void:
					GenerateNullLiteral();
					break;
				// Any DateTime primitive is written as the minimum value, whatever PrimitiveValue
				// holds.
				case PrimitiveType.DateTime:
					GenerateDateTimeMinValue();
					break;
				default:
					// Every other type is a number: the value is passed when present, otherwise
					// the Name stands in for it.
					GenerateNumberLiteral(expression.Name, value != null ? value : expression.Name, expression.PrimitiveType);
					break;
			}
		}
		/// <summary>
		/// True for a string written with its escapes already.
		/// </summary>
		protected virtual bool IsEscapedString(string value)
		{
			// Needs at least two characters, with a double quote both first and last. A lone quote
			// character (length 1) does not count.
			return value != null && value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"';
		}
		protected virtual void GenerateStringLiteral(string value)
		{
			// Example: abc becomes "abc". A value already in quotes is written as it stands, and
			// the text inside is never changed.
			Code.Write(IsEscapedString(value) ? value : "\"" + value + "\"");
		}
		protected virtual void GenerateCharLiteral(char value)
		{
			// The character goes between single quotes as it stands.
			Code.Write("'" + value + "'");
		}
		protected virtual void GenerateBooleanLiteral(bool value)
		{
			Code.Write(value ? "true" : "false");
		}
		protected virtual void GenerateNullLiteral()
		{
			Code.Write("null");
		}
		/// <summary>
		/// This is the C# spelling; a language with another spelling overrides it.
		/// </summary>
		protected virtual void GenerateDateTimeMinValue()
		{
			Code.Write("DateTime.MinValue");
		}
		protected virtual void GenerateNumberLiteral(string name, object value, PrimitiveType type)
		{
			// The base ignores name and type and writes only the formatted value; the other two
			// arguments are there for overrides.
			Code.Write(GetStringValue(value));
		}
		protected virtual void GenerateTypeReferenceExpression(TypeReferenceExpression expression)
		{
			// Uses the reference's own ToString rather than writing its parts through CodeGen.
			Code.Write(expression.ToString());
		}
		protected virtual void GenerateGenericTypeArguments(TypeReferenceExpressionCollection arguments)
		{
			// Example: arguments int and string give <int, string>.
			Code.Write("<");
			GenerateExpressionList(arguments);
			Code.Write(">");
		}
		protected virtual void GenerateMethodReferenceExpression(MethodReferenceExpression expression)
		{
			// Same text as any reference, with the delimiter chosen by the one-argument overload.
			GenerateReferenceExpressionBase(expression);
		}
		protected virtual void GenerateMethodCallExpression(MethodCallExpression expression)
		{
			// The qualifier is what is called; GenerateParameters then writes the arguments.
			GenerateExpression(expression.Qualifier);
			GenerateParameters(expression.Arguments);
		}
		protected virtual void GenerateIndexerExpression(IndexerExpression expression)
		{
			// Example: a[i, j], with the arguments comma-separated inside one pair of brackets.
			GenerateExpression(expression.Qualifier);
			Code.Write("[");
			GenerateExpressionList(expression.Arguments);
			Code.Write("]");
		}
		protected virtual void GenerateObjectCreationExpression(ObjectCreationExpression expression)
		{
			// Example: new Foo followed by the arguments that GenerateParameters writes.
			Code.Write("new ");
			GenerateExpression(expression.ObjectType);
			GenerateParameters(expression.Arguments);
		}
		protected virtual void GenerateArrayCreateExpression(ArrayCreateExpression expression)
		{
			// The part after "new" is a separate helper, so an override can reuse it under another
			// keyword.
			Code.Write("new ");
			GenerateArrayWithoutNewModifier(expression);
		}
		protected virtual void GenerateArrayInitializerExpression(ArrayInitializerExpression expression)
		{
			// Example: { 1, 2 }, with a space inside each brace.
			Code.Write("{ ");
			GenerateExpressionList(expression.Initializers);
			Code.Write(" }");
		}
		protected virtual void GenerateBinaryOperatorExpression(BinaryOperatorExpression expression)
		{
			GenerateExpression(expression.LeftSide);
			// The identity operators are written as == and !=, and every other operator as its own
			// text. No parentheses are added, so grouping in the output comes only from
			// ParenthesizedExpression nodes.
			Code.Write(" " + (expression.BinaryOperator == BinaryOperatorType.IdentityEquality ? "==" : expression.BinaryOperator == BinaryOperatorType.IdentityInequality ? "!=" : expression.OperatorText) + " ");
			GenerateExpression(expression.RightSide);
		}
		protected virtual void GenerateAssignmentExpression(AssignmentExpression expression)
		{
			GenerateExpression(expression.LeftSide);
			// Example: x += 1; the operator text comes from AssignmentExpression.GetOperatorText,
			// which the Assignment statement uses as well.
			Code.Write(" " + AssignmentExpression.GetOperatorText(expression.AssignmentOperator) + " ");
			GenerateExpression(expression.RightSide);
		}
		/// <summary>
		/// A prefix operator keeps an operation under it in parentheses (!(a == b)).
		/// </summary>
		protected virtual void GenerateUnaryOperatorExpression(UnaryOperatorExpression expression)
		{
			// Only a prefix operator over a binary or conditional operand gets parentheses: !(a ==
			// b) and -(c ? x : y), but -x without them. A postfix operator is written after its
			// operand and never adds parentheses.
			bool parens = !expression.IsPostOperator && (expression.Expression is BinaryOperatorExpression || expression.Expression is ConditionalExpression);
			if (!expression.IsPostOperator)
				Code.Write(expression.OperatorText + (parens ? "(" : ""));
			GenerateExpression(expression.Expression);
			if (parens)
				Code.Write(")");
			if (expression.IsPostOperator)
				Code.Write(expression.OperatorText);
		}
		protected virtual void GenerateTypeCastExpression(TypeCastExpression expression)
		{
			// Example: (int)x, with the target written straight after the closing parenthesis.
			Code.Write("(");
			GenerateExpression(expression.TypeReference);
			Code.Write(")");
			GenerateExpression(expression.Target);
		}
		protected virtual void GenerateConditionalExpression(ConditionalExpression expression)
		{
			// Example: c ? a : b, with one space around each symbol.
			GenerateExpression(expression.Condition);
			Code.Write(" ? ");
			GenerateExpression(expression.TrueExpression);
			Code.Write(" : ");
			GenerateExpression(expression.FalseExpression);
		}
		protected virtual void GenerateParenthesizedExpression(ParenthesizedExpression expression)
		{
			// Writes exactly the parentheses the tree holds; none are added or removed.
			Code.Write("(");
			GenerateExpression(expression.Expression);
			Code.Write(")");
		}
		protected virtual void GenerateComplexExpression(ComplexExpression expression)
		{
			// The parts of a complex expression are written comma-separated, like an argument
			// list.
			GenerateExpressionList(expression.Expressions);
		}
		#endregion

		#region Kinds each language writes its own way
		/// <summary>
		/// These kinds write nothing in the base, yet GenerateElement still returns true for them.
		/// A language that has such a construct must override its method, or the construct vanishes
		/// from the output.
		/// </summary>
		protected virtual void GenerateFunctionPointerTypeReference(FunctionPointerTypeReference functionPointerTypeReference) { }
		protected virtual void GenerateElaboratedTypeReference(ElaboratedTypeReference expression) { }
		protected virtual void GenerateQualifiedTypeReferenceExpression(QualifiedTypeReferenceExpression expression) { }
		protected virtual void GenerateQualifiedNestedTypeReference(QualifiedNestedTypeReference expression) { }
		protected virtual void GeneratePointerElementReference(PointerElementReference expression) { }
		protected virtual void GenerateCppQualifiedElementReference(CppQualifiedElementReference expression) { }
		protected virtual void GenerateQualifiedNestedReference(QualifiedNestedReference expression) { }
		protected virtual void GenerateQualifiedAliasExpression(QualifiedAliasExpression expression) { }
		protected virtual void GeneratePointerMethodReference(PointerMethodReference expression) { }
		protected virtual void GenerateQualifiedMethodReference(QualifiedMethodReference expression) { }
		protected virtual void GenerateBaseReferenceExpression(BaseReferenceExpression expression) { }
		protected virtual void GenerateParametizedObjectCreationExpression(ParametrizedObjectCreationExpression expression) { }
		protected virtual void GenerateManagedObjectCreationExpression(ManagedObjectCreationExpression expression) { }
		protected virtual void GenerateParametizedArrayCreateExpression(ParametrizedArrayCreateExpression expression) { }
		protected virtual void GenerateManagedArrayCreateExpression(ManagedArrayCreateExpression expression) { }
		protected virtual void GenerateObjectInitializerExpression(ObjectInitializerExpression expression) { }
		protected virtual void GenerateMemberInitializerExpression(MemberInitializerExpression expression) { }
		protected virtual void GenerateTypeCheck(TypeCheck expression) { }
		protected virtual void GenerateConditionalTypeCast(ConditionalTypeCast expression) { }
		protected virtual void GenerateNullCoalescingExpression(NullCoalescingExpression expression) { }
		protected virtual void GenerateEqualsExpression(EqualsExpression expression) { }
		protected virtual void GenerateAddressOfExpression(AddressOfExpression expression) { }
		protected virtual void GenerateCheckedExpression(CheckedExpression expression) { }
		protected virtual void GenerateUncheckedExpression(UncheckedExpression expression) { }
		protected virtual void GenerateArgumentDirection(ArgumentDirection direction) { }
		protected virtual void GenerateArgumentDirectionExpression(ArgumentDirectionExpression expression) { }
		protected virtual void GenerateDeleteExpression(DeleteExpression expression) { }
		protected virtual void GenerateDeleteArrayExpression(DeleteArrayExpression expression) { }
		protected virtual void GenerateTypeOfExpression(TypeOfExpression expression) { }
		protected virtual void GenerateDefaultValueExpression(DefaultValueExpression expression) { }
		protected virtual void GenerateLambdaExpression(LambdaExpression expression) { }
		protected virtual void GenerateDistinctExpression(DistinctExpression expression) { }
		protected virtual void GenerateFromExpression(FromExpression expression) { }
		protected virtual void GenerateJoinExpression(JoinExpression expression) { }
		protected virtual void GenerateJoinIntoExpression(JoinIntoExpression expression) { }
		protected virtual void GenerateLetExpression(LetExpression expression) { }
		protected virtual void GenerateWhereExpression(WhereExpression expression) { }
		protected virtual void GenerateOrderingExpression(OrderingExpression expression) { }
		protected virtual void GenerateOrderByExpression(OrderByExpression expression) { }
		protected virtual void GenerateSelectExpression(SelectExpression expression) { }
		protected virtual void GenerateIntoExpression(IntoExpression expression) { }
		protected virtual void GenerateInExpression(InExpression expression) { }
		protected virtual void GenerateGroupByExpression(GroupByExpression expression) { }
		protected virtual void GenerateQueryExpression(QueryExpression expression) { }
		#endregion
	}

	/// <summary>
	/// Writes the statements of a C-family language: if and else, the loops, switch and case,
	/// try, catch and finally, return, break, continue, goto, labels, blocks, assignments and
	/// calls, each kind in its own method, in the syntax the C languages share; a language
	/// overrides the methods of the kinds it writes otherwise.
	/// </summary>
	public abstract class CStatementCodeGenBase : StatementCodeGenBase
	{
		/// <summary>
		/// Only passes codeGen on to the base.
		/// </summary>
		protected CStatementCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			// ElseIf must be tested before If. GenerateElseIfStatement hands an ElseIf to
			// GenerateIfStatement, so an ElseIf is an If and would otherwise be caught by the If
			// test. The same top-down rule holds for every pair in the chain.
			if (element is ElseIf) GenerateElseIfStatement((ElseIf)element);
			else if (element is If) GenerateIfStatement((If)element);
			else if (element is Else) GenerateElseStatement((Else)element);
			else if (element is ForEach) GenerateForEachStatement((ForEach)element);
			else if (element is For) GenerateForStatement((For)element);
			else if (element is While) GenerateWhileStatement((While)element);
			else if (element is Do) GenerateDoStatement((Do)element);
			else if (element is Switch) GenerateSwitchStatement((Switch)element);
			else if (element is Case) GenerateCaseStatement((Case)element);
			else if (element is Try) GenerateTryStatement((Try)element);
			else if (element is Catch) GenerateCatchStatement((Catch)element);
			else if (element is Finally) GenerateFinallyStatement((Finally)element);
			else if (element is Checked) GenerateCheckedStatement((Checked)element);
			else if (element is Unchecked) GenerateUncheckedStatement((Unchecked)element);
			else if (element is Fixed) GenerateFixedStatement((Fixed)element);
			else if (element is Lock) GenerateLockStatement((Lock)element);
			else if (element is With) GenerateWithStatement((With)element);
			else if (element is Block) GenerateBlockStatement((Block)element);
			else if (element is Return) GenerateReturnStatement((Return)element);
			else if (element is Throw) GenerateThrowStatement((Throw)element);
			else if (element is Continue) GenerateContinueStatement((Continue)element);
			else if (element is Break) GenerateBreakStatement((Break)element);
			else if (element is Goto) GenerateGotoStatement((Goto)element);
			else if (element is YieldBreak) GenerateYieldBreakStatement((YieldBreak)element);
			else if (element is YieldReturn) GenerateYieldReturnStatement((YieldReturn)element);
			else if (element is RaiseEvent) GenerateRaiseEventStatement((RaiseEvent)element);
			else if (element is Label) GenerateLabelStatement((Label)element);
			else if (element is Assignment) GenerateAssignmentStatement((Assignment)element);
			else if (element is MethodCall) GenerateMethodCallStatement((MethodCall)element);
			else if (element is ConstructorInitializer) GenerateConstructorInitializer((ConstructorInitializer)element);
			else if (element is Statement && ((Statement)element).SourceExpression != null) GenerateExpressionStatement((Statement)element);
			else if (element.GetType() == typeof(Statement)) GenerateStatementStatement((Statement)element);
			else
				return GenerateAccessor(element);
			// A Statement of another type that has a SourceExpression is written as that
			// expression followed by ";". Only an element of exactly type Statement writes its
			// Name. Anything else goes to GenerateAccessor, whose result becomes this method's
			// result.
			return true;
		}

		#region Helpers
		/// <summary>
		/// Ends a statement's line with terminator.
		/// </summary>
		protected void WriteLineEndStatement(LanguageElement statement, string terminator)
		{
			// The statement argument is not read; the terminator ends the current line.
			Code.WriteLine(terminator);
		}
		/// <summary>
		/// Writes what a statement holds: its statements in braces, or a single statement that
		/// stood without braces on a line of its own, one level in.
		/// </summary>
		protected void GenerateBlockStatementContents(LanguageElement statement)
		{
			// Ends the header's line first, so "if (x)" and the opening brace or single statement
			// sit on separate lines.
			Code.WriteLine();
			// Null when the statement is not a DelimiterCapableBlock; the brace rule below then
			// always chooses braces.
			DelimiterCapableBlock block = statement as DelimiterCapableBlock;
			// A try, its handlers and a switch always have braces; a single statement in another
			// statement needs none.
			bool braces = statement is Try || statement is Catch || statement is Finally || statement is Switch
				|| statement.NodeCount != 1 || block == null || block.HasDelimitedBlock || !(statement.Nodes[0] is Statement) || statement.Nodes[0] is If;
			// Example: an if whose only child is a return, and which had no braces in the source,
			// gives "if (x)" followed by the indented return. A lone nested if is always braced,
			// so an else written after the outer statement cannot be read as the inner if's.
			if (braces)
				Code.WriteLine("{");
			// The contents are indented one level whether or not braces are written.
			Code.IncreaseIndent();
			// Constructor initializers and comments among the nodes are skipped here.
			foreach (LanguageElement node in statement.Nodes)
				if (!(node is ConstructorInitializer) && !(node is Comment))
					CodeGen.GenerateElement(node);
			Code.DecreaseIndent();
			if (braces)
				Code.WriteLine("}");
		}
		/// <summary>
		/// Example: while (c). A null condition gives "while ()". The line is left open for
		/// GenerateBlockStatementContents to end.
		/// </summary>
		void GenerateHeader(string keyword, LanguageElement condition)
		{
			Code.Write(keyword + " (");
			if (condition != null)
				CodeGen.GenerateElement(condition);
			Code.Write(")");
		}
		/// <summary>
		/// Writes the keyword, then the expression after a space when there is one, then ";" and
		/// the line end: "return x;" or "break;".
		/// </summary>
		void GenerateSimple(Statement statement, string keyword, Expression expression)
		{
			Code.Write(keyword);
			if (expression != null)
			{
				Code.Write(" ");
				CodeGen.GenerateElement(expression);
			}
			WriteLineEndStatement(statement, ";");
		}
		#endregion

		#region What the C languages share
		protected virtual void GenerateIfStatement(If statement)
		{
			// The condition goes through GenerateHeader, and the body follows on the next lines.
			GenerateHeader("if", statement.Expression);
			GenerateBlockStatementContents(statement);
		}
		protected virtual void GenerateElseIfStatement(ElseIf statement)
		{
			// Writes "else " and then the full if form, giving "else if (x)" with its own body.
			Code.Write("else ");
			GenerateIfStatement(statement);
		}
		protected virtual void GenerateElseStatement(Else statement)
		{
			// The else body starts on the next line, braced or not by the same rule as the other
			// blocks.
			Code.Write("else");
			GenerateBlockStatementContents(statement);
		}
		protected virtual void GenerateForStatement(For statement)
		{
			// Example: for (i = 0; i < n; i++). With no condition this gives "for (i = 0; ; i++)",
			// and empty lists leave their slot blank.
			Code.Write("for (");
			GenerateElementCollection(statement.Initializers, ", ");
			Code.Write("; ");
			if (statement.Condition != null)
				CodeGen.GenerateElement(statement.Condition);
			Code.Write("; ");
			GenerateElementCollection(statement.Incrementors, ", ");
			Code.Write(")");
			GenerateBlockStatementContents(statement);
		}
		protected virtual void GenerateWhileStatement(While statement)
		{
			GenerateHeader("while", statement.Condition);
			GenerateBlockStatementContents(statement);
		}
		protected virtual void GenerateDoStatement(Do statement)
		{
			// The body comes first, then "while (c);" on a line of its own after the closing brace
			// or the single statement.
			Code.Write("do");
			GenerateBlockStatementContents(statement);
			GenerateHeader("while", statement.Condition);
			WriteLineEndStatement(statement, ";");
		}
		protected virtual void GenerateSwitchStatement(Switch statement)
		{
			// The switch adds no indent of its own, so case labels line up with the switch keyword
			// and only their bodies are indented, by GenerateCaseStatement.
			GenerateHeader("switch", statement.Expression);
			Code.WriteLine();
			Code.WriteLine("{");
			foreach (LanguageElement node in statement.Nodes)
				CodeGen.GenerateElement(node);
			Code.WriteLine("}");
		}
		protected virtual void GenerateCaseStatement(Case statement)
		{
			// A default case writes "default:" and takes no expression; any other case writes its
			// expression followed by a colon.
			if (statement.IsDefault)
				Code.WriteLine("default:");
			else
			{
				Code.Write("case ");
				CodeGen.GenerateElement(statement.Expression);
				Code.WriteLine(":");
			}
			// The case body is indented one level without braces; nothing is added after it, so a
			// break is written only if the tree holds one.
			Code.IncreaseIndent();
			foreach (LanguageElement node in statement.Nodes)
				CodeGen.GenerateElement(node);
			Code.DecreaseIndent();
		}
		protected virtual void GenerateTryStatement(Try statement)
		{
			// A try always gets braces, because GenerateBlockStatementContents forces them for
			// Try.
			Code.Write("try");
			GenerateBlockStatementContents(statement);
		}
		protected virtual void GenerateCatchStatement(Catch statement)
		{
			// A handler of any exception catches "...".
			Code.Write("catch (");
			// Example: with exception variable Exception e, this writes catch (Exception e).
			if (statement.ExceptionVariable != null)
				CodeGen.GenerateElement(statement.ExceptionVariable);
			else
				Code.Write("...");
			Code.Write(")");
			GenerateBlockStatementContents(statement);
		}
		protected virtual void GenerateFinallyStatement(Finally statement)
		{
			// Braced by the same forced rule as try and catch.
			Code.Write("finally");
			GenerateBlockStatementContents(statement);
		}
		protected virtual void GenerateBlockStatement(Block statement)
		{
			// Always braced. Unlike GenerateBlockStatementContents, this writes every node,
			// comments included.
			Code.WriteLine("{");
			Code.IncreaseIndent();
			foreach (LanguageElement node in statement.Nodes)
				CodeGen.GenerateElement(node);
			Code.DecreaseIndent();
			Code.WriteLine("}");
		}
		protected virtual void GenerateReturnStatement(Return statement)
		{
			// A return with no expression writes "return;".
			GenerateSimple(statement, "return", statement.Expression);
		}
		protected virtual void GenerateContinueStatement(Continue statement)
		{
			GenerateSimple(statement, "continue", null);
		}
		protected virtual void GenerateBreakStatement(Break statement)
		{
			GenerateSimple(statement, "break", null);
		}
		protected virtual void GenerateGotoStatement(Goto statement)
		{
			// The label name is joined to the keyword, so GenerateSimple writes "goto name;".
			GenerateSimple(statement, "goto " + statement.Name, null);
		}
		protected virtual void GenerateLabelStatement(Label statement)
		{
			// The label and its colon take a line of their own.
			Code.WriteLine(statement.Name + ":");
		}
		protected virtual void GenerateAssignmentStatement(Assignment statement)
		{
			// Same operator text as AssignmentExpression, followed by ";" and the line end.
			CodeGen.GenerateElement(statement.LeftSide);
			Code.Write(" " + AssignmentExpression.GetOperatorText(statement.AssignmentOperator) + " ");
			CodeGen.GenerateElement(statement.Expression);
			WriteLineEndStatement(statement, ";");
		}
		protected virtual void GenerateMethodCallStatement(MethodCall statement)
		{
			// Unlike MethodCallExpression, the parentheses and the comma-separated arguments are
			// written here directly, not through GenerateParameters.
			CodeGen.GenerateElement(statement.Qualifier);
			Code.Write("(");
			GenerateElementCollection(statement.Arguments, ", ");
			Code.Write(")");
			WriteLineEndStatement(statement, ";");
		}
		/// <summary>
		/// A statement that is one expression.
		/// </summary>
		protected virtual void GenerateExpressionStatement(Statement statement)
		{
			// The expression goes through CodeGen, and ";" then ends the line.
			CodeGen.GenerateElement(statement.SourceExpression);
			WriteLineEndStatement(statement, ";");
		}
		protected virtual void GenerateStatementStatement(Statement statement)
		{
			// The statement's Name is written as its full text, followed by ";".
			Code.Write(statement.Name);
			WriteLineEndStatement(statement, ";");
		}
		#endregion

		#region Kinds each language writes its own way
		/// <summary>
		/// "throw x;", or "throw;" when there is no expression, from the same helper as return.
		/// </summary>
		protected virtual void GenerateThrowStatement(Throw statement)
		{
			GenerateSimple(statement, "throw", statement.Expression);
		}
		/// <summary>
		/// Empty bodies: these statements write nothing unless a language overrides them, yet
		/// GenerateElement still returns true.
		/// </summary>
		protected virtual void GenerateForEachStatement(ForEach statement) { }
		protected virtual void GenerateCheckedStatement(Checked statement) { }
		protected virtual void GenerateUncheckedStatement(Unchecked statement) { }
		protected virtual void GenerateFixedStatement(Fixed statement) { }
		protected virtual void GenerateLockStatement(Lock statement) { }
		protected virtual void GenerateWithStatement(With statement) { }
		protected virtual void GenerateYieldBreakStatement(YieldBreak statement) { }
		protected virtual void GenerateYieldReturnStatement(YieldReturn statement) { }
		protected virtual void GenerateRaiseEventStatement(RaiseEvent statement) { }
		protected virtual void GenerateConstructorInitializer(ConstructorInitializer initializer) { }
		protected virtual void GeneratePropertyAccessorGetStatement(Get getter) { }
		protected virtual void GeneratePropertyAccessorSetStatement(Set setter) { }
		protected virtual void GenerateEventAddStatement(EventAdd statement) { }
		protected virtual void GenerateEventRemoveStatement(EventRemove statement) { }
		protected virtual void GenerateEventRaiseStatement(EventRaise statement) { }
		/// <summary>
		/// A property's or event's accessor, which a C language writes as a statement of its
		/// property's block.
		/// </summary>
		public bool GenerateAccessor(LanguageElement element)
		{
			// Public, so it can be called directly. Returns false for anything that is not an
			// accessor, which is what GenerateElement then returns for an element it does not
			// know.
			if (element is Get) GeneratePropertyAccessorGetStatement((Get)element);
			else if (element is Set) GeneratePropertyAccessorSetStatement((Set)element);
			else if (element is EventAdd) GenerateEventAddStatement((EventAdd)element);
			else if (element is EventRemove) GenerateEventRemoveStatement((EventRemove)element);
			else if (element is EventRaise) GenerateEventRaiseStatement((EventRaise)element);
			else
				return false;
			return true;
		}
		#endregion
	}

	/// <summary>
	/// Writes the support elements of a C-family language: comments, attributes and attribute
	/// sections.
	/// </summary>
	public abstract class CSupportElementCodeGen : SupportElementCodeGenBase
	{
		/// <summary>
		/// Only passes codeGen on to the base.
		/// </summary>
		protected CSupportElementCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is XmlDocComment)
				return false;
			if (element is Comment)
			{
				Comment comment = (Comment)element;
				if (comment.CommentType == CommentType.SingleLine)
					Code.WriteLine("//" + comment.Name);
				else
					Code.WriteLine("/*" + comment.Name + "*/");
				return true;
			}
			if (element is Attribute)
			{
				// Returns true once the attribute's text is written; GenerateAttribute does not
				// end the line.
				GenerateAttribute((Attribute)element);
				return true;
			}
			if (element is CppAttributeSection)
			{
				// Tested before AttributeSection; the base GenerateCppAttribute writes nothing.
				GenerateCppAttribute((CppAttributeSection)element);
				return true;
			}
			if (element is AttributeSection)
			{
				// Example: [A, B(1)], followed by a line end.
				Code.Write("[");
				GenerateElementCollection(((AttributeSection)element).AttributeCollection, ", ");
				Code.WriteLine("]");
				return true;
			}
			// Anything not handled above goes to the language hook, which returns false in the
			// base.
			return GenerateSpecificElement(element);
		}
		protected virtual void GenerateCppAttribute(CppAttributeSection element)
		{
		}
		protected virtual bool GenerateSpecificElement(LanguageElement element)
		{
			return false;
		}
		/// <summary>
		/// An attribute: its qualifier, name and arguments.
		/// </summary>
		protected virtual void GenerateAttribute(Attribute attribute)
		{
			// Example: Serializable gives Serializable with no parentheses, because arguments are
			// written only when ArgumentCount is above zero; Obsolete("x") keeps its argument
			// list.
			GenerateAttributeQualifier(attribute, ".");
			Code.Write(attribute.Name);
			if (attribute.ArgumentCount > 0)
			{
				Code.Write("(");
				GenerateElementCollection(attribute.Arguments, ", ");
				Code.Write(")");
			}
		}
		protected virtual void GenerateAttributeQualifier(Attribute attribute, string delimiter)
		{
			// With no qualifier nothing is written. Otherwise the qualifier is written, then the
			// delimiter: with "." this gives System.Serializable.
			if (attribute.Qualifier == null)
				return;
			CodeGen.GenerateElement(attribute.Qualifier);
			Code.Write(delimiter);
		}
	}

	/// <summary>
	/// Writes the preprocessor directives of a C-family language, each kind in its own method.
	/// </summary>
	public abstract class DirectiveCodeGenBase : LanguageElementCodeGenBase
	{
		/// <summary>
		/// Only passes codeGen on to the base.
		/// </summary>
		protected DirectiveCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// The more specific directive types are tested first (Elif before If, EndRegion before
		/// Region). Every branch reports true, so an element that matches is reported as handled
		/// here even when its method has an empty body.
		/// </summary>
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is DefineDirective) GenerateDefineDirective((DefineDirective)element);
			else if (element is IfDefDirective) GenerateIfDefDirective((IfDefDirective)element);
			else if (element is IfnDefDirective) GenerateIfnDefDirective((IfnDefDirective)element);
			else if (element is ElifDirective) GenerateElifDirective((ElifDirective)element);
			else if (element is IfDirective) GenerateIfDirective((IfDirective)element);
			else if (element is ElseDirective) GenerateElseDirective((ElseDirective)element);
			else if (element is EndIfDirective) GenerateEndIfDirective((EndIfDirective)element);
			else if (element is UndefDirective) GenerateUndefDirective((UndefDirective)element);
			else if (element is ErrorDirective) GenerateErrorDirective((ErrorDirective)element);
			else if (element is WarningDirective) GenerateWarningDirective((WarningDirective)element);
			else if (element is LineDirective) GenerateLineDirective((LineDirective)element);
			else if (element is EndRegionDirective) GenerateEndRegion((EndRegionDirective)element);
			else if (element is RegionDirective) GenerateRegion((RegionDirective)element);
			else if (element is IncludeDirective) GenerateIncludeDirective((IncludeDirective)element);
			else if (element is ImportDirective) GenerateImportDirective((ImportDirective)element);
			else
				return false;
			return true;
		}
		/// <summary>
		/// All directive methods are empty in the base, so directives appear in the output only
		/// where a language overrides them.
		/// </summary>
		protected virtual void GenerateDefineDirective(DefineDirective directive) { }
		protected virtual void GenerateIfDirective(IfDirective directive) { }
		protected virtual void GenerateElifDirective(ElifDirective directive) { }
		protected virtual void GenerateElseDirective(ElseDirective directive) { }
		protected virtual void GenerateEndIfDirective(EndIfDirective directive) { }
		protected virtual void GenerateUndefDirective(UndefDirective directive) { }
		protected virtual void GenerateErrorDirective(ErrorDirective directive) { }
		protected virtual void GenerateWarningDirective(WarningDirective directive) { }
		protected virtual void GenerateLineDirective(LineDirective directive) { }
		protected virtual void GenerateRegion(RegionDirective directive) { }
		protected virtual void GenerateEndRegion(EndRegionDirective directive) { }
		protected virtual void GenerateIfDefDirective(IfDefDirective directive) { }
		protected virtual void GenerateIfnDefDirective(IfnDefDirective directive) { }
		protected virtual void GenerateIncludeDirective(IncludeDirective directive) { }
		protected virtual void GenerateImportDirective(ImportDirective directive) { }
	}

	/// <summary>
	/// Writes a template ("template &lt;class T&gt;") and the declaration it makes a template of.
	/// </summary>
	public abstract class TemplateCodeGenBase : LanguageElementCodeGenBase
	{
		/// <summary>
		/// Only passes codeGen on to the base.
		/// </summary>
		protected TemplateCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			// A non-template element returns false without calling GenerateTemplate; for a
			// template, GenerateTemplate's result is returned.
			TemplateModifier modifier = element as TemplateModifier;
			return modifier != null && GenerateTemplate(modifier);
		}
		/// <summary>
		/// Must return whether it wrote the template; that value becomes GenerateElement's result.
		/// </summary>
		public abstract bool GenerateTemplate(TemplateModifier modifier);
	}

	/// <summary>
	/// Writes a template's parameters, each kind in its own method.
	/// </summary>
	public abstract class TemplateParameterCodeGenBase : LanguageElementCodeGenBase
	{
		/// <summary>
		/// Only passes codeGen on to the base.
		/// </summary>
		protected TemplateParameterCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		public override bool GenerateElement(LanguageElement element)
		{
			// Any other element returns false; a match returns true after its abstract method
			// runs.
			if (element is ClassTemplateParameter) GenerateClassTemplateParameter((ClassTemplateParameter)element);
			else if (element is NamedTemplateParameter) GenerateNamedTemplateParameter((NamedTemplateParameter)element);
			else if (element is NestedTemplateParameter) GenerateNestedTemplateParameter((NestedTemplateParameter)element);
			else
				return false;
			return true;
		}
		/// <summary>
		/// Abstract, so every language's template parameter generator must supply all three kinds.
		/// </summary>
		protected abstract void GenerateClassTemplateParameter(ClassTemplateParameter parameter);
		protected abstract void GenerateNamedTemplateParameter(NamedTemplateParameter parameter);
		protected abstract void GenerateNestedTemplateParameter(NestedTemplateParameter parameter);
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Writes a snippet of a C-family language: its code as it stands, a statement's ending its
	/// line.
	/// </summary>
	public class CSnippetCodeGen : SnippetCodeGenBase
	{
		/// <summary>
		/// Only passes codeGen on to the base.
		/// </summary>
		public CSnippetCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		protected override bool GenerateSnippet(LanguageElement snippet)
		{
			// An element that is not an ISnippetCodeElement returns false and writes nothing.
			ISnippetCodeElement code = snippet as ISnippetCodeElement;
			if (code == null)
				return false;
			// The snippet's code is written exactly as stored, with no indentation or
			// reformatting.
			Code.Write(code.Code);
			// a statement's snippet ends its line
			if (!(snippet is Expression) && code.Code.Length > 0 && !code.Code.EndsWith("\n"))
				Code.WriteLine();
			return true;
		}
	}
}
