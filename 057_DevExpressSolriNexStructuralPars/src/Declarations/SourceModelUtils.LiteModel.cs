using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The helpers that work through the light model's utilities (LiteModelUtils) or the
	/// language service.
	/// </summary>
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// A reference to the type, qualified by its outer types and namespaces and with the type
		/// arguments of an activated generic; an array type gives an array of its element type.
		/// </summary>
		public static TypeReferenceExpression CreateTypeReference(ITypeElement type)
		{
			if (type == null)
				return null;
			IArrayTypeElement arrayType = type as IArrayTypeElement;
			if (arrayType != null)
			{
				TypeReferenceExpression elementType = CreateTypeReference(arrayType.BaseType);
				return elementType == null ? null : new TypeReferenceExpression(elementType, arrayType.Rank);
			}
			TypeReferenceExpression qualifier = CreateQualifier(type.Parent);
			TypeReferenceExpression result = qualifier == null ? new TypeReferenceExpression(type.Name) : new TypeReferenceExpression(type.Name, SourceRange.Empty, qualifier);
			ITypeReferenceExpressionCollection arguments = LiteModelUtils.GetActivatedGenericTypeArguments(type);
			if (arguments != null)
				foreach (ITypeReferenceExpression argument in arguments)
					result.AddTypeArgument(CreateTypeReferenceExpression(argument));
			return result;
		}
		static TypeReferenceExpression CreateQualifier(IElement parent)
		{
			if (parent is ITypeElement)
				return CreateTypeReference((ITypeElement)parent);
			if (!(parent is INamespaceElement) || String.IsNullOrEmpty(parent.Name))
				return null;
			TypeReferenceExpression qualifier = CreateQualifier(parent.Parent);
			return qualifier == null ? new TypeReferenceExpression(parent.Name) : new TypeReferenceExpression(parent.Name, SourceRange.Empty, qualifier);
		}
		/// <summary>
		/// A new type reference of the element model for a type, or a copy of a type reference of
		/// either model.
		/// </summary>
		public static TypeReferenceExpression CreateTypeReferenceExpression(IElement element)
		{
			return CreateTypeReferenceExpression(element, false);
		}
		/// <summary>
		/// With isPointer, a pointer to the type (a managed one where the language has managed
		/// pointers).
		/// </summary>
		public static TypeReferenceExpression CreateTypeReferenceExpression(IElement element, bool isPointer)
		{
			TypeReferenceExpression result = null;
			if (element is TypeReferenceExpression)
				result = ((TypeReferenceExpression)element).Clone() as TypeReferenceExpression;
			else if (element is ITypeElement)
				result = CreateTypeReference((ITypeElement)element);
			else if (element is ITypeReferenceExpression)
				result = CopyTypeReference((ITypeReferenceExpression)element);
			if (result == null || !isPointer)
				return result;
			TypeReferenceExpression pointer = new TypeReferenceExpression(result, TypeReferenceType.Pointer);
			pointer.IsManaged = ParserServices.HasLanguageService && ParserServices.LanguageService.HasManagedPointers();
			return pointer;
		}
		static TypeReferenceExpression CopyTypeReference(ITypeReferenceExpression type)
		{
			if (type == null)
				return null;
			TypeReferenceExpression baseType = CopyTypeReference(type.BaseType);
			TypeReferenceExpression result;
			if (type.HasElementType && baseType != null)
			{
				result = new TypeReferenceExpression(baseType, type.TypeReferenceType);
				result.Rank = type.Rank;
			}
			else if (baseType != null)
				result = new TypeReferenceExpression(type.Name, SourceRange.Empty, baseType);
			else
				result = new TypeReferenceExpression(type.Name);
			result.IsNullable = type.IsNullable;
			if (type.IsGeneric)
				foreach (ITypeReferenceExpression argument in type.TypeArguments)
					result.AddTypeArgument(CopyTypeReference(argument));
			return result;
		}
		/// <summary>
		/// The name without the generic arity: "List`1" gives "List".
		/// </summary>
		public static string RemoveSignaturePart(string name)
		{
			return LiteModelUtils.RemoveSignaturePart(name);
		}
		public static bool IsEventHandler(IMethodElement method)
		{
			return LiteModelUtils.IsEventHandler(method);
		}
		/// <summary>
		/// True where Basic's Option Infer is off for the element's file.
		/// </summary>
		public static bool IsInferOptionOff(IElement element)
		{
			return ParserServices.HasLanguageService && ParserServices.LanguageService.IsOptionInferOff(element);
		}
		/// <summary>
		/// The element as the light model holds it, so that elements of both models compare.
		/// </summary>
		public static IElement ReduceToCommonType(IElement element)
		{
			return LiteModelUtils.ReduceToCommonType(element);
		}
		/// <summary>
		/// Adds the node to parent unless parent holds one of that name already; a member with
		/// parameters is added unless parent holds one with the same parameters.
		/// </summary>
		public static void AddNodeIfNeeded(LanguageElement parent, LanguageElement node)
		{
			if (parent == null || node == null)
				return;
			IElement existing = LiteModelUtils.FindElementChild(parent, LiteModelUtils.GetSignaturePart(node));
			if (existing != null && !(node is IWithParameters))
				return;
			if (LiteModelUtils.ContainsMemberWithParameters(((IElement)parent).Children, node))
				return;
			parent.AddNode(node);
		}
	}
}
