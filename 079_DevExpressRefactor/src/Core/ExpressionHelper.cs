using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// The type parameters of a generic member that code moved out of it into a new method takes
	/// along: those the code or the new method's parameters name. The new method declares them, and
	/// its call passes them on.
	/// </summary>
	public class ExpressionHelper
	{
		private ExpressionHelper()
		{
		}

		static bool NamesType(LanguageElement element, string name, SourceRange range)
		{
			if (element == null)
				return false;
			if (element is TypeReferenceExpression && element.Name == name && (range.IsEmpty || range.Contains(element.Range)))
				return true;
			TypeReferenceExpression typeReference = element as TypeReferenceExpression;
			if (typeReference != null && NamesType(typeReference.BaseType, name, range))
				return true;
			ReferenceExpressionBase reference = element as ReferenceExpressionBase;
			if (reference != null)
				foreach (TypeReferenceExpression argument in reference.TypeArguments)
					if (NamesType(argument, name, range))
						return true;
			foreach (object detail in element.DetailNodes)
				if (NamesType(detail as LanguageElement, name, range))
					return true;
			foreach (object node in element.Nodes)
				if (NamesType(node as LanguageElement, name, range))
					return true;
			return false;
		}
		static bool NamedByParameters(LanguageElementCollection parameters, string name)
		{
			if (parameters == null)
				return false;
			foreach (LanguageElement parameter in parameters)
			{
				BaseVariable variable = parameter as BaseVariable;
				if (variable != null && NamesType(variable.MemberTypeReference, name, SourceRange.Empty))
					return true;
			}
			return false;
		}
		static TypeParameterCollection GetUsedTypeParameters(AccessSpecifiedElement source, LanguageElementCollection parameters, SourceRange range)
		{
			TypeParameterCollection result = new TypeParameterCollection();
			if (source == null || !source.IsGeneric || range.IsEmpty)
				return result;
			foreach (TypeParameter typeParameter in source.TypeParameters)
				if (NamesType(source, typeParameter.Name, range) || NamedByParameters(parameters, typeParameter.Name))
					result.Add(typeParameter);
			return result;
		}

		/// <summary>
		/// True when the code in range of the generic source, or the types of the parameters, name
		/// one of its type parameters.
		/// </summary>
		public static bool NeedToAddGenericModifier(AccessSpecifiedElement source, LanguageElementCollection parameters, SourceRange range)
		{
			return GetUsedTypeParameters(source, parameters, range).Count > 0;
		}

		/// <summary>
		/// Declares on method the type parameters of source that the code in range, or the
		/// parameters it needs from source, name.
		/// </summary>
		public static void AddGenericModifierIfNeeded(AccessSpecifiedElement source, Method method, SourceRange range)
		{
			if (source == null || method == null)
				return;
			LanguageElementCollection parameters = ParametersHelper.CalculateRequiredParameters(source, range);
			TypeParameterCollection used = GetUsedTypeParameters(source, parameters, range);
			if (used.Count == 0)
				return;
			TypeParameterCollection typeParameters = new TypeParameterCollection();
			foreach (TypeParameter typeParameter in used)
				typeParameters.Add((TypeParameter)typeParameter.Clone());
			method.SetGenericModifier(new GenericModifier(typeParameters));
		}

		/// <summary>
		/// Passes the type parameters of the generic method on as the type arguments of the
		/// reference that calls it.
		/// </summary>
		public static void AddTypeArguments(MethodReferenceExpression element, Method method)
		{
			if (element == null || method == null || !method.IsGeneric)
				return;
			foreach (TypeParameter typeParameter in method.TypeParameters)
				element.AddTypeArgument(new TypeReferenceExpression(typeParameter.Name));
		}
	}
}
