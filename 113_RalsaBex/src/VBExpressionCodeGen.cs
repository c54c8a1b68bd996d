/*
 * Turns expression nodes into Visual Basic source text. GenerateElement tests the node's type and
 * writes its text through Code. Each sub-expression goes back through CodeGen, the generator this
 * one was made with, so an argument or a lambda body can be any element that generator can write.
 * The private helpers write the shared pieces: argument lists, type argument lists, literals and
 * operator words. A false result tells the owning generator that the node is not an expression
 * this class writes.
 */
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// Writes Visual Basic expressions: literals (Nothing, True, False), references with their
	/// type arguments "(Of ...)", Me and MyBase, calls and indexes, New with its object initializer, casts,
	/// the operators in their Visual Basic words (the conditional one as IIf) and lambdas.
	/// </summary>
	public class VBExpressionCodeGen : ExpressionCodeGenBase
	{
		public VBExpressionCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Always writes the parentheses, so an empty list still gives "()", as in "New Foo()" or
		/// "Save()". The items are joined with ", " by GenerateElementCollection.
		/// </summary>
		void GenerateArguments(IEnumerable arguments)
		{
			Code.Write("(");
			GenerateElementCollection(arguments, ", ");
			Code.Write(")");
		}
		/// <summary>
		/// Follows a generic name with its type arguments, e.g. "List(Of Integer)" or
		/// "Dictionary(Of String, Integer)".
		/// </summary>
		void GenerateTypeArguments(IEnumerable typeArguments)
		{
			Code.Write("(Of ");
			GenerateElementCollection(typeArguments, ", ");
			Code.Write(")");
		}
		void GeneratePrimitive(PrimitiveExpression primitive)
		{
			// The Boolean branch also checks that PrimitiveValue really holds a bool before
			// casting it. Any other literal, and a Boolean literal without a bool value, is
			// written with its own Literal text.
			if (primitive.IsNullLiteral)
				Code.Write("Nothing");
			else if (primitive.IsBooleanLiteral && primitive.PrimitiveValue is bool)
				Code.Write((bool)primitive.PrimitiveValue ? "True" : "False");
			else
				Code.Write(primitive.Literal);
		}
		/// <summary>
		/// The Visual Basic word or sign of the operator; the written text for one it has no word
		/// for.
		/// </summary>
		static string GetOperatorText(BinaryOperatorExpression operation)
		{
			// Relational operations are looked up by RelationalOperator first. One that is not in
			// that switch falls through to the BinaryOperator switch below. An operator in neither
			// keeps its OperatorText: "+" stays "+", while Modulus becomes "Mod".
			RelationalOperation relation = operation as RelationalOperation;
			if (relation != null)
				switch (relation.RelationalOperator)
				{
					case RelationalOperator.Equality: return "=";
					case RelationalOperator.Inequality: return "<>";
					case RelationalOperator.LessThan: return "<";
					case RelationalOperator.GreaterThan: return ">";
					case RelationalOperator.LessOrEqual: return "<=";
					case RelationalOperator.GreaterOrEqual: return ">=";
					case RelationalOperator.Like: return "Like";
				}
			switch (operation.BinaryOperator)
			{
				case BinaryOperatorType.Modulus: return "Mod";
				case BinaryOperatorType.BitwiseAnd: return "And";
				case BinaryOperatorType.BitwiseOr: return "Or";
				case BinaryOperatorType.BooleanAnd: return "AndAlso";
				case BinaryOperatorType.BooleanOr: return "OrElse";
				case BinaryOperatorType.LogicalXOr: return "Xor";
				case BinaryOperatorType.ValueEquality: return "=";
				case BinaryOperatorType.ValueInequality: return "<>";
				case BinaryOperatorType.IdentityEquality: return "Is";
				case BinaryOperatorType.IdentityInequality: return "IsNot";
				case BinaryOperatorType.Like: return "Like";
			}
			return operation.OperatorText;
		}
		static string GetOperatorText(UnaryOperatorExpression operation)
		{
			switch (operation.Operator)
			{
				// Logical not and ones' complement share one Visual Basic word. The trailing space
				// keeps "Not x" apart, while the signs stay attached, as in "-x".
				case UnaryOperatorType.LogicalNot:
				case UnaryOperatorType.OnesComplement:
					return "Not ";
				case UnaryOperatorType.UnaryNegation:
					return "-";
				case UnaryOperatorType.UnaryPlus:
					return "+";
				case UnaryOperatorType.AddressOf:
					return "AddressOf ";
			}
			return operation.OperatorText;
		}
		public override bool GenerateElement(LanguageElement element)
		{
			// An element is written by the first branch whose type it matches. Sub-elements go
			// back through CodeGen.GenerateElement, so nested statements or types reach whichever
			// generator handles them.
			if (element is PrimitiveExpression)
				GeneratePrimitive((PrimitiveExpression)element);
			else if (element is ThisReferenceExpression)
				Code.Write("Me");
			else if (element is BaseReferenceExpression)
				Code.Write("MyBase");
			else if (element is TypeReferenceExpression)
			{
				TypeReferenceExpression type = (TypeReferenceExpression)element;
				// A qualifier is written first and joined by a dot, so a nested name comes out as
				// "System.Text.StringBuilder".
				if (type.Qualifier != null)
				{
					CodeGen.GenerateElement(type.Qualifier);
					Code.Write(".");
				}
				Code.Write(type.Name);
				if (type.IsGeneric)
					GenerateTypeArguments(type.TypeArguments);
			}
			else if (element is MethodCallExpression)
			{
				MethodCallExpression call = (MethodCallExpression)element;
				// Calls and indexers are written the same way, since Visual Basic uses parentheses
				// for both: "items(0)" as well as "Run(0)".
				CodeGen.GenerateElement(call.Qualifier);
				GenerateArguments(call.Arguments);
			}
			else if (element is IndexerExpression)
			{
				IndexerExpression indexer = (IndexerExpression)element;
				CodeGen.GenerateElement(indexer.Qualifier);
				GenerateArguments(indexer.Arguments);
			}
			else if (element is ObjectCreationExpression)
			{
				ObjectCreationExpression creation = (ObjectCreationExpression)element;
				Code.Write("New ");
				CodeGen.GenerateElement(creation.ObjectType);
				GenerateArguments(creation.Arguments);
				// With an initializer the result reads "New Point() With {.X = 1, .Y = 2}". The
				// braces come from the ObjectInitializerExpression branch, and each ".X = 1" comes
				// from the MemberInitializerExpression branch.
				if (creation.ObjectInitializer != null)
				{
					Code.Write(" With ");
					CodeGen.GenerateElement(creation.ObjectInitializer);
				}
			}
			else if (element is ObjectInitializerExpression)
			{
				Code.Write("{");
				GenerateElementCollection(((ObjectInitializerExpression)element).Initializers, ", ");
				Code.Write("}");
			}
			else if (element is MemberInitializerExpression)
			{
				Code.Write("." + element.Name + " = ");
				CodeGen.GenerateElement(((MemberInitializerExpression)element).Value);
			}
			else if (element is ReferenceExpressionBase)
			{
				// This general reference test comes after the specific kinds above, so an element
				// that matches one of them as well is written by that earlier branch. Here the
				// name gets its qualifier and "(Of ...)" the same way a type reference does.
				ReferenceExpressionBase reference = (ReferenceExpressionBase)element;
				if (reference.Qualifier != null)
				{
					CodeGen.GenerateElement(reference.Qualifier);
					Code.Write(".");
				}
				Code.Write(reference.Name);
				if (reference.IsGeneric)
					GenerateTypeArguments(reference.TypeArguments);
			}
			else if (element is TypeCastExpression)
			{
				TypeCastExpression cast = (TypeCastExpression)element;
				// A DirectCastExpression becomes "DirectCast(x, T)" and any other cast becomes
				// "CType(x, T)", with the target first and the type second.
				Code.Write(element is DirectCastExpression ? "DirectCast(" : "CType(");
				CodeGen.GenerateElement(cast.Target);
				Code.Write(", ");
				CodeGen.GenerateElement(cast.TypeReference);
				Code.Write(")");
			}
			else if (element is BinaryOperatorExpression)
			{
				BinaryOperatorExpression operation = (BinaryOperatorExpression)element;
				// No parentheses are added around the sides here; those present as
				// ParenthesizedExpression nodes are written by the last branch. Example: a && b
				// gives "a AndAlso b".
				CodeGen.GenerateElement(operation.LeftSide);
				Code.Write(" " + GetOperatorText(operation) + " ");
				CodeGen.GenerateElement(operation.RightSide);
			}
			else if (element is UnaryOperatorExpression)
			{
				UnaryOperatorExpression operation = (UnaryOperatorExpression)element;
				// An operation under Not keeps its parentheses (Not (a AndAlso b)).
				bool parens = operation.Expression is BinaryOperatorExpression || operation.Expression is ConditionalExpression;
				// The same rule holds for every unary operator: -(a - b) is written "-(a - b)",
				// since "-a - b" would negate only a.
				Code.Write(GetOperatorText(operation) + (parens ? "(" : ""));
				CodeGen.GenerateElement(operation.Expression);
				if (parens)
					Code.Write(")");
			}
			else if (element is ConditionalExpression)
			{
				ConditionalExpression conditional = (ConditionalExpression)element;
				// The conditional is written as a call to IIf with the condition, the true value
				// and the false value in that order, e.g. "IIf(x > 0, x, 0)".
				Code.Write("IIf(");
				CodeGen.GenerateElement(conditional.Condition);
				Code.Write(", ");
				CodeGen.GenerateElement(conditional.TrueExpression);
				Code.Write(", ");
				CodeGen.GenerateElement(conditional.FalseExpression);
				Code.Write(")");
			}
			else if (element is LambdaExpression && ((LambdaExpression)element).NodeCount == 1 && element.Nodes[0] is Expression)
			{
				// A lambda that returns its expression: "Function(x) x * 2".
				Code.Write("Function");
				// The parameters reuse GenerateArguments, so a lambda without parameters still
				// gets "Function()". A lambda whose body is not a single expression skips this
				// branch and meets the later tests.
				GenerateArguments(((LambdaExpression)element).Parameters);
				Code.Write(" ");
				CodeGen.GenerateElement((Expression)element.Nodes[0]);
			}
			else if (element is AnonymousMethodExpression)
			{
				// A method of statements: "Sub(x)", its statements one level in, "End Sub".
				Code.Write("Sub");
				GenerateArguments(((AnonymousMethodExpression)element).Parameters);
				// The cast to VBCodeGen means this branch needs its owning generator to be a
				// VBCodeGen. No end text is passed. "End Sub" is written below with Write, not
				// WriteLine, so the expression that holds the lambda goes on along the same line.
				Code.WriteLine();
				((VBCodeGen)CodeGen).GenerateBlock(element, null);
				Code.Write("End Sub");
			}
			else if (element is ArgumentDirectionExpression)
				// Visual Basic passes ByRef without a word at the call: the argument alone.
				CodeGen.GenerateElement(((ArgumentDirectionExpression)element).Expression);
			else if (element is ParenthesizedExpression)
			{
				Code.Write("(");
				CodeGen.GenerateElement(((ParenthesizedExpression)element).Expression);
				Code.Write(")");
			}
			else
				return false;
			return true;
		}
	}
}
