/*
 * Writes C# source text for expression elements. GenerateElement tests the element against each
 * expression kind in turn and writes its text to the shared Code writer, sending every
 * sub-expression back through CodeGen.GenerateElement so nested parts reach whichever generator
 * handles them. The first matching test wins, so a kind that derives from a type tested earlier
 * would be caught by that earlier branch. Any element that matches no test returns false and
 * nothing is written.
 */
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Writes C# expressions: literals, references, calls, object creation, the operators (the conditional one too), lambdas and anonymous methods.
	/// </summary>
	public class CSharpExpressionCodeGen : ExpressionCodeGenBase
	{
		public CSharpExpressionCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Writes a comma-separated list in parentheses, so an empty list still gives "()"; calls,
		/// object creation, lambda parameters and anonymous method parameters all share it.
		/// </summary>
		void GenerateArguments(IEnumerable arguments)
		{
			Code.Write("(");
			GenerateElementCollection(arguments, ", ");
			Code.Write(")");
		}
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is PrimitiveExpression)
				Code.Write(((PrimitiveExpression)element).Literal);
			else if (element is TypeReferenceExpression)
				Code.Write(element.ToString());
			else if (element is MethodCallExpression)
			{
				MethodCallExpression call = (MethodCallExpression)element;
				// The qualifier carries the called name (for example "obj.Run"), so only the
				// argument list follows it.
				CodeGen.GenerateElement(call.Qualifier);
				GenerateArguments(call.Arguments);
			}
			else if (element is IndexerExpression)
			{
				IndexerExpression indexer = (IndexerExpression)element;
				CodeGen.GenerateElement(indexer.Qualifier);
				Code.Write("[");
				GenerateElementCollection(indexer.Arguments, ", ");
				Code.Write("]");
			}
			else if (element is ObjectCreationExpression)
			{
				ObjectCreationExpression creation = (ObjectCreationExpression)element;
				Code.Write("new ");
				CodeGen.GenerateElement(creation.ObjectType);
				// The parentheses are always written, even before an initializer: "new Point() { X
				// = 1 }".
				GenerateArguments(creation.Arguments);
				if (creation.ObjectInitializer != null)
				{
					Code.Write(" ");
					CodeGen.GenerateElement(creation.ObjectInitializer);
				}
			}
			else if (element is ObjectInitializerExpression)
			{
				Code.Write("{ ");
				GenerateElementCollection(((ObjectInitializerExpression)element).Initializers, ", ");
				Code.Write(" }");
			}
			else if (element is MemberInitializerExpression)
			{
				Code.Write(element.Name + " = ");
				CodeGen.GenerateElement(((MemberInitializerExpression)element).Value);
			}
			else if (element is ReferenceExpressionBase)
			{
				ReferenceExpressionBase reference = (ReferenceExpressionBase)element;
				if (reference.Qualifier != null)
				{
					CodeGen.GenerateElement(reference.Qualifier);
					Code.Write(".");
				}
				Code.Write(reference.Name);
				// Type arguments follow the name, so "Get" with int becomes "Get<int>".
				if (reference.IsGeneric)
				{
					Code.Write("<");
					GenerateElementCollection(reference.TypeArguments, ", ");
					Code.Write(">");
				}
			}
			else if (element is BinaryOperatorExpression)
			{
				BinaryOperatorExpression operation = (BinaryOperatorExpression)element;
				CodeGen.GenerateElement(operation.LeftSide);
				// C# compares references with the == it compares values with.
				Code.Write(" " + (operation.BinaryOperator == BinaryOperatorType.IdentityEquality ? "==" : operation.OperatorText) + " ");
				CodeGen.GenerateElement(operation.RightSide);
			}
			else if (element is UnaryOperatorExpression)
			{
				UnaryOperatorExpression operation = (UnaryOperatorExpression)element;
				// An operation under a prefix operator keeps its parentheses (!(d == null), not !d == null).
				bool parens = !operation.IsPostOperator && (operation.Expression is BinaryOperatorExpression || operation.Expression is ConditionalExpression);
				// A prefix operator goes before its operand, a postfix one after it: "-(a + b)"
				// but "i++"; parentheses are only added in the prefix case.
				if (!operation.IsPostOperator)
					Code.Write(operation.OperatorText + (parens ? "(" : ""));
				CodeGen.GenerateElement(operation.Expression);
				if (parens)
					Code.Write(")");
				if (operation.IsPostOperator)
					Code.Write(operation.OperatorText);
			}
			else if (element is TypeCastExpression)
			{
				TypeCastExpression cast = (TypeCastExpression)element;
				Code.Write("(");
				CodeGen.GenerateElement(cast.TypeReference);
				Code.Write(")");
				// The target is written as it stands, with no parentheses of its own: "(int)x".
				CodeGen.GenerateElement(cast.Target);
			}
			else if (element is ConditionalExpression)
			{
				ConditionalExpression conditional = (ConditionalExpression)element;
				CodeGen.GenerateElement(conditional.Condition);
				Code.Write(" ? ");
				CodeGen.GenerateElement(conditional.TrueExpression);
				Code.Write(" : ");
				CodeGen.GenerateElement(conditional.FalseExpression);
			}
			else if (element is ParenthesizedExpression)
			{
				Code.Write("(");
				CodeGen.GenerateElement(((ParenthesizedExpression)element).Expression);
				Code.Write(")");
			}
			else if (element is LambdaExpression)
			{
				// The parameters, then the body: the expression it returns, or its block of statements.
				LambdaExpression lambda = (LambdaExpression)element;
				GenerateArguments(lambda.Parameters);
				Code.Write(" => ");
				// A lambda whose only node is an expression is written inline ("(x) => x * 2");
				// any other body goes on a new line as a braced block.
				if (lambda.NodeCount == 1 && lambda.Nodes[0] is Expression)
					CodeGen.GenerateElement((Expression)lambda.Nodes[0]);
				else
				{
					Code.WriteLine();
					((CSharpCodeGen)CodeGen).GenerateBlock(lambda);
				}
			}
			else if (element is AnonymousMethodExpression)
				GenerateAnonymousMethod((AnonymousMethodExpression)element);
			else
				return false;
			// True tells the caller that this generator wrote the element.
			return true;
		}
		/// <summary>
		/// "delegate(int x)", then its statements in braces (the closing one ends the expression).
		/// </summary>
		void GenerateAnonymousMethod(AnonymousMethodExpression method)
		{
			Code.Write("delegate");
			GenerateArguments(method.Parameters);
			// The parameter list ends its line, and the braces and the indented statements each go
			// on lines of their own.
			Code.WriteLine();
			Code.WriteLine("{");
			Code.IncreaseIndent();
			foreach (LanguageElement node in method.Nodes)
				CodeGen.GenerateElement(node);
			Code.DecreaseIndent();
			// Write rather than WriteLine leaves the cursor after the brace, so whatever encloses
			// the expression (a ")" or ";") continues on the same line.
			Code.Write("}");
		}
	}
}
