/*
 * Represents a method call inside an expression, built from already-parsed parts. The method name
 * is passed to the base as an Expression and is also added as a child node when it is a
 * LanguageElement; the arguments become detail nodes.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class MethodCallExpression : DevExpress.SolriNex.StructuralParser.MethodCallExpression
	{
	  /// <summary>
	  /// Protected, so outside code uses the full constructor, while Clone fills an empty instance
	  /// through CloneDataFrom.
	  /// </summary>
	  protected MethodCallExpression() : base() { }
		public MethodCallExpression(string name, object methodName, SourceRange nameRange, ExpressionCollection arguments, SourceRange range)
      : base((Expression)methodName)
		{
			_Name = name;
			Arguments = arguments;
			LanguageElement elem = methodName as LanguageElement;
			if (elem != null)
				AddNode(elem);

			AddDetailNodes(arguments);
			SetRange(range);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			MethodCallExpression result = new MethodCallExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
	}	
}
