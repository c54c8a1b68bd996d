/*
 * Turns parsed expression nodes into C++ and C++/CLI source text by overriding the per-kind
 * writers of CExpressionCodeGenBase, and these overrides write to the shared Code output. Nested
 * parts such as qualifiers, object types, arguments, dimensions and initializers are written by
 * handing them back to GenerateExpression. Constructs with no counterpart here, such as typeof,
 * default values, null coalescing, lambdas and query clauses, have empty overrides and emit
 * nothing. Qualified names go through one shared writer that takes the separator (::, ->, ->* or
 * none). The six C++ cast kinds are picked out in GenerateSpecificExpression and share one
 * template-style writer. String and char literals share one per-character escaping routine.
 */
using System;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro {
	/// <summary>
	/// Empty overrides in this class write nothing, so a construct they handle simply drops out of
	/// the generated text.
	/// </summary>
	public class CppExpressionCodeGen : CExpressionCodeGenBase {
		public CppExpressionCodeGen (CodeGen codeGen) : base (codeGen) { }

		protected override void GenerateParametizedArrayCreateExpression (ParametrizedArrayCreateExpression expression) {
			// for future release
		}

		protected override void GenerateParametizedObjectCreationExpression(ParametrizedObjectCreationExpression expression)
		{
			// for future release
		}

		protected override void GenerateBaseReferenceExpression (BaseReferenceExpression expression) {
			// Do not generate
		}

		protected override void GenerateCheckedExpression (CheckedExpression expression) {
			// Do not generate
		}

		protected override void GenerateGenericTypeArguments(TypeReferenceExpressionCollection arguments) {
			// Do not generate
		}

		protected override void GenerateArgumentDirection(ArgumentDirection direction) {
			// Do not generate
		}

		protected override void GenerateArgumentDirectionExpression(ArgumentDirectionExpression expression)
		{
			// Only the wrapped expression is written; the direction itself is dropped, matching
			// the empty GenerateArgumentDirection.
			GenerateExpression(expression.Expression);
		}

		protected override void GenerateTypeOfExpression(TypeOfExpression expression) {
			// Do not generate
		}

		protected override void GenerateUncheckedExpression (UncheckedExpression expression) {
			// Do not generate
		}

		protected override void GenerateTypeCheck (TypeCheck expression) {
			// Do not generate
		}

		protected override void GenerateConditionalTypeCast(ConditionalTypeCast expression) {
			// Do not generate
		}

		protected override void GenerateDefaultValueExpression (DefaultValueExpression expression) {
			// Do not generate
		}

		protected override void GenerateNullCoalescingExpression (NullCoalescingExpression expression) {
			// Do not generate
		}

		protected override void GenerateAddressOfExpression (AddressOfExpression expression) {
			// Writes the operator directly before the operand with no space, e.g. "&x".
			Code.Write("&"); 
			GenerateExpression(expression.Expression);
		}

		protected override bool IsEscapedString(string value) {
			// Reports true only for a non-null value whose first character is an uppercase S; null
			// and empty both give false.
			return value != null && value.StartsWith("S");
		}

		private string ReplaceEscapeChars(string value) {
			// Builds the escaped text one character at a time, so the output length grows only
			// where ReplaceChar returns a two-character or six-character sequence.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
				sb.Append(ReplaceChar(value[i]));
			return sb.ToString();
		}

		/// <summary>
		/// Only these nine characters are escaped. Quotes and backslashes are escaped as well,
		/// so a value holding them keeps the literal intact.
		/// </summary>
		private string ReplaceChar(char c) {
			switch (c) {
				case '\"':
					return "\\\"";
				case '\'':
					return "\\\'";
				case '\\':
					return "\\\\";
				case '\0':
					return "\\0";
				case '\t':
					return "\\t";
				case '\n':
					return "\\n";
				case '\r':
					return "\\r";
				case '\u2028':
					return "\\u2028";
				case '\u2029':
					return "\\u2029";
				default:
					// Every other character, including other control characters, is copied
					// unchanged.
					return c.ToString();
			}
		}

		protected override void GenerateStringLiteral(string value) {
			// A null value writes nothing at all, not even quotes.
			if (value == null)
				return;
			if (value.Length == 0) {
				// An empty value still yields a valid empty literal.
				Code.Write("\"\"");
				return;
			}
			string newValue = ReplaceEscapeChars(value);
			// Example: the value a"b with a tab after it is written as "a\"b\t" with the
			// surrounding quotes added here.
			Code.Write("\"" + newValue + "\"");
		}

		/// <summary>
		/// Uses the same escaping as strings, so a tab becomes '\t' and a quote character is
		/// written escaped.
		/// </summary>
		protected override void GenerateCharLiteral(char value) {
			// Example: a single quote becomes the four characters '\'' in the output.
			string replaced = ReplaceChar(value);
			Code.Write("\'" + replaced + "\'");
		}

		protected override void GenerateBooleanLiteral(bool value) {
			Code.Write(value ? "true" : "false");
		}

		protected override void GenerateDateTimeMinValue() {
			// Writes the C++/CLI static member access form with ::, not a dot.
			Code.Write("DateTime::MinValue");
		}

		protected override void GenerateNullLiteral() {
			Code.Write("nullptr");
		}

		protected override void GenerateNumberLiteral(string name, object value, PrimitiveType type) {
			// The name and type arguments are not used; only the text form of the value is
			// written, and nothing is written when that text is null or empty.
			string stringValue = GetStringValue(value);
			if (stringValue != null && stringValue != String.Empty)
				Code.Write(stringValue);
		}

		protected override void GenerateDeleteExpression(DeleteExpression expression) {
			Code.Write("delete ");
			// Writes just the Name of the first detail node, e.g. "delete p"; a more complex
			// operand expression is not generated through GenerateExpression here.
			Code.Write(((LanguageElement)expression.DetailNodes[0]).Name);
		}

		protected override void GenerateDeleteArrayExpression(DeleteArrayExpression expression) {
			// Same as the scalar form but with the array form of delete, e.g. "delete [] buf".
			Code.Write("delete [] ");
			Code.Write(((LanguageElement)expression.DetailNodes[0]).Name);
		}

		protected override void GenerateObjectCreationExpression (ObjectCreationExpression expression) {
			Code.Write("new ");
			// The type is written through the expression writer, so qualified or templated type
			// names come out in full.
			GenerateExpression(expression.ObjectType);
			Code.Write("("); 
			// With null arguments the parentheses are still written, giving e.g. "new Foo()".
			if(expression.Arguments != null)
				GenerateExpressionList(expression.Arguments);
			Code.Write(")");
		}

		protected override void GenerateManagedObjectCreationExpression (ManagedObjectCreationExpression expression) {
			// Same shape as native creation but with the managed allocator, e.g. "gcnew Foo(1,
			// 2)".
			Code.Write("gcnew "); 
			GenerateExpression(expression.ObjectType);
			Code.Write("(");
			if (expression.Arguments != null)
				GenerateExpressionList(expression.Arguments);
			Code.Write(")"); 
		}

		protected override void GenerateComplexExpression (ComplexExpression expression) {
			for (int i = 0; i < expression.Expressions.Count; i++) {
				GenerateExpression(expression.Expressions[i]);
				// Separators go only between items, so three expressions give "a, b, c" and an
				// empty collection writes nothing.
				if (i != expression.Expressions.Count - 1) {
					Code.Write(", ");
				}
			}
		}

		protected override void GenerateElaboratedTypeReference (ElaboratedTypeReference expression) {
			// As a statement this emits a full forward declaration ending the line; inside an
			// expression the helper writes the type reference instead.
			if (IsStatement) {
				string t = CppHelperCodeGen.GenerateElaboratedTypeReferenceKind(expression);
				Code.Write(t);
				Code.Write(" ");
				// The inheritance keyword sits between the kind and the name, e.g. if the kind
				// text is class and the model is Single, the result is "class __single_inheritance
				// Foo;".
				WriteElaboratedTypePrefix(expression); 

				Code.Write(expression.Name);
				Code.WriteLine(";");
			} else {
				CppHelperCodeGen.GenerateFullElaboratedType(CodeGen, expression);
			}
		}

		private void WriteElaboratedTypePrefix(ElaboratedTypeReference expression) {
			if (expression == null)
				return;
			// Any other model, or a null expression, writes no prefix.
			switch (expression.InheritanceModel) {
				case InheritanceModel.Multiple:
					Code.Write("__multiple_inheritance ");
					break;
				case InheritanceModel.Single:
					Code.Write("__single_inheritance ");
					break;
				case InheritanceModel.Virtual:
					Code.Write("__virtual_inheritance ");
					break;
				default:
					return;
			}
		}

		protected override void GenerateManagedArrayCreateExpression(ManagedArrayCreateExpression expression) {
			// for future release
		}

		protected override void GenerateArrayCreateExpression (ArrayCreateExpression expression) {
			// The __nogc keyword goes before new, e.g. "__nogc new int[10]".
			if(expression.HasNOGCModifier)
				Code.Write("__nogc ");
			Code.Write("new ");
			GenerateArrayWithoutNewModifier(expression);
		}

		protected override void GenerateObjectInitializerExpression(ObjectInitializerExpression expression) {
			if (expression == null)
				return;
			// Initializers are separated by ", " and wrapped in braces with inner spaces, e.g. "{
			// a, b }".
			Code.Write("{ ");
			GenerateElementCollection(expression.Initializers, ", ");
			Code.Write(" }");
		}

		public void GenerateArrayWithoutNewModifier(ArrayCreateExpression expression) {
			GenerateArrayWithoutNewModifier(expression.BaseType, expression.Dimensions, expression.ArrayKind);
			// The initializer is written after the closing bracket.
			GenerateExpression(expression.Initializer);
		}

		public void GenerateArrayWithoutNewModifier(TypeReferenceExpression type, ExpressionCollection dimensions, ArrayKindModifier arrayModifier) {
			GenerateExpression(type);
			// The managed or no-GC keyword follows the element type, e.g. element int with Managed
			// and one dimension 10 gives "int __gc[10]".
			if(arrayModifier == ArrayKindModifier.Managed)
				Code.Write(" __gc");
			else if(arrayModifier == ArrayKindModifier.NOGC)
				Code.Write(" __nogc");
			
			TypeReferenceExpression innerType = type.BaseType;
			Code.Write("[");
			// With no dimensions the brackets are still written, giving "[]".
			if(dimensions != null && dimensions.Count > 0)
				GenerateExpressionList(dimensions);
			Code.Write("]");
		}

		protected override void GeneratePointerElementReference(PointerElementReference expression) {
			// The member-pointer operator is used only when the node is marked as a
			// multiplication-style access; otherwise plain arrow access is written.
			if(expression != null && expression.IsMulOperator) {
				GenerateReferenceExpression(expression, "->*");
			}
			else
				GenerateReferenceExpression(expression, "->");
		}

		protected override void GeneratePointerMethodReference(PointerMethodReference expression) {
			if(expression != null && expression.IsMulOperator) {
				GenerateReferenceExpression(expression, "->*");
			}		
			else 
				GenerateReferenceExpression(expression, "->");
		}

		protected override void GenerateQualifiedAliasExpression(QualifiedAliasExpression expression) {
			// An empty delimiter means the qualifier and the name are written back to back.
			GenerateReferenceExpression(expression, string.Empty);
		}
		
		protected override void GenerateQualifiedNestedReference(QualifiedNestedReference expression) {
			GenerateReferenceExpression(expression, "::");
		}

		protected override void GenerateQualifiedNestedTypeReference (QualifiedNestedTypeReference expression) {
			GenerateReferenceExpression(expression, "::");
		}

		protected override void GenerateQualifiedTypeReferenceExpression(QualifiedTypeReferenceExpression expression) {
			GenerateReferenceExpression(expression, "::");
		}

		protected override void GenerateQualifiedMethodReference(QualifiedMethodReference expression) {
			GenerateReferenceExpression(expression, "::");
		}

		protected override void GenerateCppQualifiedElementReference(CppQualifiedElementReference expression) {
			GenerateReferenceExpression(expression, "::");
		}

		protected void GenerateReferenceExpression(ReferenceExpressionBase expression, string delimiter) {
			Expression qualifierExpression = expression.Qualifier;
			// The qualifier comes first; its separator is skipped when the qualifier is a base
			// reference, because the base reference writer emits nothing and a leading separator
			// would be left dangling.
			if(qualifierExpression != null) {
				this.GenerateExpression(qualifierExpression);
				if(qualifierExpression.ElementType != LanguageElementType.BaseReferenceExpression)
					Code.Write(delimiter);
			}

			Expression nameQualifierExpression = expression.NameQualifier;
			// A name qualifier is written only when a qualifier also exists and the two names
			// differ, which keeps a repeated name from appearing twice; it is always joined with
			// "::" whatever delimiter was passed.
			if(nameQualifierExpression != null && qualifierExpression != null && nameQualifierExpression.Name != qualifierExpression.Name) {
				this.GenerateExpression(nameQualifierExpression);
				if(nameQualifierExpression.ElementType != LanguageElementType.BaseReferenceExpression)
					Code.Write("::");
			}

			// Example: qualifier A, delimiter "::", name f and type argument int produce
			// "A::f<int>".
			Code.Write(expression.Name);
			GenererateTypeArguments(expression);
		}

		private void GenererateTypeArguments(ReferenceExpressionBase expression) {
			if(expression == null)
				return;

			TypeReferenceExpressionCollection typeArgs = expression.TypeArguments;
			// No type arguments means no angle brackets at all.
			if(typeArgs == null ||  typeArgs.Count == 0)
				return;

			Code.Write("<");
			GenerateExpressionList(typeArgs);
			Code.Write(">");
		}
		
		protected override void GenerateTypeReferenceExpression(TypeReferenceExpression expression) {
			if(expression == null) 
				return;

			CppHelperCodeGen.GetSourceType(CodeGen, expression);

			// A space is written between the two helper calls only for const or volatile types,
			// separating the qualifier text from what follows.
			if(expression.IsConst || expression.IsVolatile)
				Code.Write(" ");
			CppHelperCodeGen.GenerateWithoutSourceType(CodeGen, expression);
		}

		protected override void GenerateDistinctExpression(DistinctExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateMemberInitializerExpression(MemberInitializerExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateLambdaExpression(LambdaExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateFromExpression(FromExpression expression) {
			// This feature absent in C++
		}
		protected override void GenerateJoinExpression(JoinExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateQueryExpression(QueryExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateLetExpression(LetExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateWhereExpression(WhereExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateOrderingExpression(OrderingExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateOrderByExpression(OrderByExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateSelectExpression(SelectExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateIntoExpression(IntoExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateInExpression(InExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateEqualsExpression(EqualsExpression expression) {
			// This feature absent in C++
		} 

		protected override void GenerateJoinIntoExpression(JoinIntoExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateGroupByExpression(GroupByExpression expression) {
			// This feature absent in C++
		}

		protected override void GenerateFunctionPointerTypeReference(FunctionPointerTypeReference functionPointerTypeReference) {
			if(functionPointerTypeReference == null)
				return;

			// Produces the member-function-pointer shape, e.g. return type int with name qualifier
			// C gives "int(C::*)" followed by the parameters and any const or volatile specifiers.
			GenerateExpression(functionPointerTypeReference.ReturnType);
			Code.Write("(");
			if(functionPointerTypeReference.NameQualifier != null) {
				this.CodeGen.GenerateElement(functionPointerTypeReference.NameQualifier);
				Code.Write("::");
			}
			Code.Write("*)");
			if(functionPointerTypeReference.Parameters != null)
				GenerateParameters(functionPointerTypeReference.Parameters);
			else
				GenerateParameters(LanguageElementCollection.Empty);

			CppHelperCodeGen.GenerateConstVolatileAccessSpecifiers(Code, functionPointerTypeReference.AccessSpecifiers);
		}

		protected override void GenerateMethodReferenceExpression(MethodReferenceExpression expression) {
			if(expression == null) 
				return;

			Expression qualifierExpression = expression.Qualifier;
			// The single-argument call is used for no qualifier, reference or call qualifiers, or
			// a parenthesized qualifier with a non-empty name; every other qualifier kind goes
			// through the overload given an empty string.
			if(qualifierExpression == null || 
				qualifierExpression is ReferenceExpressionBase || 
				qualifierExpression is MethodCallExpression || 
				(qualifierExpression is ParenthesizedExpression && !String.IsNullOrEmpty(expression.Name))) {
				GenerateReferenceExpressionBase(expression);
			}
			else {
				GenerateReferenceExpressionBase(expression, string.Empty);
			}
			return;
		} 

		protected override bool GenerateSpecificExpression(Expression expression) {
			// Returns true only for the six cast kinds written here; any other element type
			// returns false and is not written by this method.
			switch (expression.ElementType) {
				case LanguageElementType.TryCastExpression:
					GenerateTryCastExpression(expression as TryCastExpression);
					return true;
				case LanguageElementType.DynamicCastExpression:
					GenerateDynamicCastExpression(expression as DynamicCastExpression);
					return true;
				case LanguageElementType.ReinterpretCastExpression:
					GenerateReinterpretCastExpression(expression as ReinterpretCastExpression);
					return true;
				case LanguageElementType.StaticCastExpression:
					GenerateStaticCastExpression(expression as StaticCastExpression);
					return true;
				case LanguageElementType.SafeCastExpression:
					GenerateSafeCastExpression(expression as SafeCastExpression);
					return true;
				case LanguageElementType.ConstCastExpression:
					GenerateConstCastExpression(expression as ConstCastExpression);
					return true;
				default:
					return false;
			}
		}

		private void GenerateCppSpecificCastExpression(Expression expression) {
			// The caller writes the cast keyword first, then this adds the target type from the
			// detail nodes and the operand from the nodes, each joined with spaces, e.g.
			// "static_cast" + "<int>(x)".
			Code.Write("<");
			NodeList detailNodes = expression.DetailNodes;
			GenerateElementCollection(detailNodes, " ");
			Code.Write(">(");
			NodeList nodes = expression.Nodes;
			GenerateElementCollection(nodes, " ");
			Code.Write(")");
		}

		private void GenerateDynamicCastExpression(DynamicCastExpression expression) {
			if(expression == null)
				return;
			// Each cast writer below writes nothing for a null expression and otherwise emits its
			// keyword followed by the shared template-style body.
			Code.Write("dynamic_cast");
			GenerateCppSpecificCastExpression(expression);
		}

		private void GenerateTryCastExpression(TryCastExpression expression) {
			if(expression == null)
				return;
			// Uses the Managed Extensions keyword form with leading underscores.
			Code.Write("__try_cast");
			GenerateCppSpecificCastExpression(expression);
		}

		private void GenerateSafeCastExpression(SafeCastExpression expression) {
			if(expression == null)
				return;
			Code.Write("safe_cast");
			GenerateCppSpecificCastExpression(expression);
		}

		private void GenerateStaticCastExpression(StaticCastExpression expression) {
			if(expression == null)
				return;
			Code.Write("static_cast");
			GenerateCppSpecificCastExpression(expression);
		}

		private void GenerateConstCastExpression(ConstCastExpression expression) {
			if(expression == null)
				return;
			Code.Write("const_cast");
			GenerateCppSpecificCastExpression(expression);
		}

		protected void GenerateReinterpretCastExpression(ReinterpretCastExpression expression) {
			if(expression == null)
				return;
			// Accessible to derived classes, unlike the other cast writers, but produces output
			// the same way.
			Code.Write("reinterpret_cast");
			GenerateCppSpecificCastExpression(expression);
		}
	}
}
