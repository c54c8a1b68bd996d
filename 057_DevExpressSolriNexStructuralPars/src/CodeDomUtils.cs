using System.CodeDom;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Builds and finds the parameters of System.CodeDom methods.
	/// </summary>
	public static class CodeDomUtils
	{
		public static CodeParameterDeclarationExpression GenerateParameter(string name, string type, FieldDirection direction)
		{
			CodeParameterDeclarationExpression result = new CodeParameterDeclarationExpression(type, name);
			result.Direction = direction;
			return result;
		}
		/// <summary>
		/// The first parameter of the name; null when there is none.
		/// </summary>
		public static CodeParameterDeclarationExpression FindParameter(CodeParameterDeclarationExpressionCollection parameters, string name)
		{
			if (parameters == null)
				return null;
			foreach (CodeParameterDeclarationExpression parameter in parameters)
				if (parameter.Name == name)
					return parameter;
			return null;
		}
		public static bool ContainsParameter(CodeParameterDeclarationExpressionCollection parameters, string name)
		{
			return FindParameter(parameters, name) != null;
		}
	}
}
