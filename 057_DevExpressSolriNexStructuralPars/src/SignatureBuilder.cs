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
		/// <summary>
		/// The signature with its parameter list (or, without withParameters, its name part alone),
		/// the element's name and where that name stands in the signature (-1 where it does not).
		/// </summary>
		public static string GetSignature(IElement element, bool withParameters, out string name, out int nameIndex)
		{
			name = element == null ? string.Empty : element.Name;
			if (element == null)
			{
				nameIndex = -1;
				return string.Empty;
			}
			string namePart = LiteModelUtils.GetSignaturePart(element);
			nameIndex = string.IsNullOrEmpty(name) ? -1 : namePart.LastIndexOf(name);
			return withParameters ? GetSignature(element) : namePart;
		}
		/// <summary>
		/// The member's documentation ID, under which a documentation file keeps its comment: the
		/// kind (T: type, M: method, P: property, F: field, E: event), the full name (a constructor
		/// as #ctor) and the full names of the parameters' types, a ref or out one marked @:
		/// M:N.C.Parse(System.String,System.Int32@).
		/// </summary>
		public static string GetSignatureForXmlDocumentation(IMemberElement member)
		{
			if (member == null)
				return string.Empty;
			StringBuilder result = new StringBuilder();
			result.Append(GetDocumentationKind(member)).Append(':');
			if (member is ITypeElement)
				return result.Append(member.FullName).ToString();
			if (member.ParentType != null)
				result.Append(member.ParentType.FullName).Append('.');
			IMethodElement method = member as IMethodElement;
			result.Append(method != null && method.IsConstructor ? "#ctor" : member.Name);
			IWithParameters withParameters = member as IWithParameters;
			IParameterElementCollection parameters = withParameters == null ? null : withParameters.Parameters;
			if (parameters == null || parameters.Count == 0)
				return result.ToString();
			result.Append('(');
			for (int i = 0; i < parameters.Count; i++)
			{
				if (i > 0)
					result.Append(',');
				IParameterElement parameter = parameters[i];
				if (parameter == null)
					continue;
				result.Append(GetDocumentationTypeName(parameter.Type));
				if (parameter.Direction == ArgumentDirection.Ref || parameter.Direction == ArgumentDirection.Out)
					result.Append('@');
			}
			return result.Append(')').ToString();
		}
		static char GetDocumentationKind(IMemberElement member)
		{
			if (member is ITypeElement)
				return 'T';
			switch (member.ElementType)
			{
				case LanguageElementType.Property:
					return 'P';
				case LanguageElementType.Event:
					return 'E';
				case LanguageElementType.Variable:
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.Const:
				case LanguageElementType.EnumElement:
					return 'F';
			}
			return 'M';
		}
		static string GetDocumentationTypeName(ITypeReferenceExpression type)
		{
			if (type == null)
				return string.Empty;
			if (type.IsArrayType)
				return GetDocumentationTypeName(type.BaseType) + "[]";
			IElement declaration = ParserServices.HasSourceTreeResolver ? ParserServices.SourceTreeResolver.ResolveType(type) : null;
			return declaration != null ? declaration.FullName : type.FullName;
		}
	}
}
