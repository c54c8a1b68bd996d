using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The signature that keys a member among its type's members: its name part (qualifier and
	/// generic arity included) and, for a member with parameters, their directions and types:
	/// Name(Type, ref Type).
	/// </summary>
	public static class SignatureBuilder
	{
		public static string GetSignature(IElement element)
		{
			if (element == null)
				return string.Empty;
			StringBuilder result = new StringBuilder(LiteModelUtils.GetSignaturePart(element));
			IWithParameters withParameters = element as IWithParameters;
			IParameterElementCollection parameters = withParameters == null ? null : withParameters.Parameters;
			if (parameters == null)
				return result.ToString();
			result.Append('(');
			for (int i = 0; i < parameters.Count; i++)
			{
				if (i > 0)
					result.Append(", ");
				IParameterElement parameter = parameters[i];
				if (parameter == null)
					continue;
				if (parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.Out)
					result.Append(parameter.Direction == ArgumentDirection.Ref ? "ref " : "out ");
				else if (parameter.IsParamArray)
					result.Append("params ");
				result.Append(LiteModelUtils.GetSignaturePart(parameter.Type));
			}
			result.Append(')');
			return result.ToString();
		}
	}
}
