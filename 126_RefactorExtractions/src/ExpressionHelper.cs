using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Extractions
{
	/// <summary>
	/// The call of an extracted method, and the type parameters it takes over from the member
	/// it is extracted from.
	/// </summary>
	public sealed class ExpressionHelper
	{
		private ExpressionHelper()
		{
		}

		/// <summary>
		/// A call of the method with the arguments.
		/// </summary>
		public static MethodCallExpression GenerateInvokeExpression(Method method, ExpressionCollection arguments)
		{
			if (method == null)
				return null;
			return SolriNex.Language.GetActiveElementBuilder().BuildMethodCallExpression(method.Name, arguments);
		}

		/// <summary>
		/// Gives the method those type parameters of the target that the selected code or the
		/// method's signature name.
		/// </summary>
		public static void AddGenericModifierIfNeeded(AccessSpecifiedElement target, Method method, SourceRange range)
		{
			if (target == null || method == null || !target.IsGeneric)
				return;
			ArrayList names = new ArrayList();
			foreach (TypeReferenceExpression type in new ElementEnumerable(target, typeof(TypeReferenceExpression), true))
				if (range.Contains(type.Range))
					names.Add(type.Name);
			foreach (TypeReferenceExpression type in new ElementEnumerable(method, typeof(TypeReferenceExpression), true))
				names.Add(type.Name);
			if (method.MemberTypeReference != null)
				names.Add(method.MemberTypeReference.Name);
			TypeParameterCollection used = new TypeParameterCollection();
			foreach (TypeParameter parameter in target.TypeParameters)
				if (names.Contains(parameter.Name))
					used.Add((TypeParameter)parameter.Clone());
			if (used.Count > 0)
				method.SetGenericModifier(new GenericModifier(used));
		}
	}
}
