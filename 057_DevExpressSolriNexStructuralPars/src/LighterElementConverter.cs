/*
 * Builds a lightweight copy of a parsed element tree by turning each IElement into a matching
 * Common* object chosen by its ElementType. Convert dispatches to one builder per kind; every
 * builder first recreates the node with the same name and element type, then calls
 * ConvertChildren, which calls Convert again on each child. The tree is therefore copied
 * depth-first, and depth of recursion equals the depth of the source tree. Depending on the kind,
 * a builder also copies visibility, parameters, a type reference and type parameters. The class
 * keeps no fields, so calls share no state.
 */
using System;
using DevExpress.SolriNex.Common;
namespace DevExpress.SolriNex.StructuralParser
{
	public class LighterElementConverter
	{
		/// <summary>
		/// Null input gives null; otherwise the element type picks the builder, and any type not
		/// listed falls through to a plain CommonElement. For example, a LambdaExpression becomes a
		/// CommonAnonymousMethod with children and parameters but no visibility or type reference.
		/// </summary>
		public IElement Convert(IElement baseElement)
		{
			if (baseElement == null)
				return null;
			switch (baseElement.ElementType)
			{
				// EnumElement is sent to the visibility builder, so it keeps name, element type,
				// children and visibility and nothing more.
				case LanguageElementType.EnumElement:
					return ConvertToVisibilityElement(baseElement);
				case LanguageElementType.AnonymousMethodExpression:
				case LanguageElementType.LambdaExpression:
					return ConvertToAnonymousMethod(baseElement);
				case LanguageElementType.MethodPrototype:
				case LanguageElementType.Delegate:
				case LanguageElementType.Method:
					return ConvertToMethod(baseElement);
				case LanguageElementType.Event:
				case LanguageElementType.Property:
					return ConvertToProperty(baseElement);
				case LanguageElementType.Const:
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.Variable:
					return ConvertToField(baseElement);
				case LanguageElementType.LambdaImplicitlyTypedParam:
				case LanguageElementType.ExtensionMethodParam:
				case LanguageElementType.Parameter:
					// These branches pass the element through an as cast, so the builder receives
					// the typed interface rather than IElement.
					return ConverToParameter(baseElement as IParameterElement);
				case LanguageElementType.QueryIdent:
				case LanguageElementType.ImplicitVariable:
				case LanguageElementType.BitFieldVolatile:
				case LanguageElementType.BitFieldConst:
					return ConvertToLocalDeclaration(baseElement);
				case LanguageElementType.TypeReferenceExpression:
				case LanguageElementType.QualifiedTypeReferenceExpression:
				case LanguageElementType.FunctionPointerTypeReference:
					return ConvertToTypeReference(baseElement as ITypeReferenceExpression);
				case LanguageElementType.TypeParameter:
				case LanguageElementType.NamedTemplateParameter:
				case LanguageElementType.ClassTemplateParameter:
				case LanguageElementType.NestedTemplateParameter:
					return ConvertToTypeParameter(baseElement as ITypeParameter);
				case LanguageElementType.NamedTypeParameterConstraint:
				case LanguageElementType.StructTypeParameterConstraint:
				case LanguageElementType.ClassTypeParameterConstraint:
				case LanguageElementType.NewTypeParameterConstraint:
					return ConvertToConstraint(baseElement as ITypeParameterConstraint);
				case LanguageElementType.Module:
				case LanguageElementType.Class:
				case LanguageElementType.Enum:
				case LanguageElementType.Interface:
				case LanguageElementType.Struct:
				case LanguageElementType.TypeDeclaration:
				case LanguageElementType.ElaboratedTypeReference:
				case LanguageElementType.Union:
				case LanguageElementType.ManagedClass:
				case LanguageElementType.ManagedStruct:
				case LanguageElementType.InterfaceClass:
				case LanguageElementType.InterfaceStruct:
				case LanguageElementType.ValueClass:
				case LanguageElementType.ValueStruct:
					return ConvertToTypeDeclaration(baseElement);
				default:
					return ConvertToCommonElement(baseElement);
			}
		}
		private IElement ConvertToCommonElement(IElement baseElement)
		{
			CommonElement result = new CommonElement(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			return result;
		}
		/// <summary>
		/// A null or empty collection leaves the result's children untouched; otherwise children
		/// are converted in index order, appended in that order, and each is given the new node as
		/// its parent after being added.
		/// </summary>
		private void ConvertChildren(CommonElement result, IElementCollection children)
		{
			if (children == null || children.Count == 0)
				return;
			for (int i = 0; i < children.Count; i++)
			{
				CommonElement child = Convert(children[i]) as CommonElement;
				result.Children.Add(child);
				child.SetParent(result);
			}
		}
		/// <summary>
		/// Type declarations get children, then visibility, then type parameters, each step skipped
		/// if the source lacks the matching interface.
		/// </summary>
		private IElement ConvertToTypeDeclaration(IElement baseElement)
		{
			CommonTypeDeclaration result = new CommonTypeDeclaration(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			ConvertVisibility(result, baseElement as IMemberElement);
			ConvertTypeParameters(result, baseElement as IGenericElement);
			return result;
		}
		/// <summary>
		/// When the source is not an IMemberElement, Visibility is not assigned and keeps whatever
		/// the result already holds.
		/// </summary>
		private void ConvertVisibility(CommonVisibilityElement result, IMemberElement baseElement)
		{
			if (baseElement == null)
				return;
			result.Visibility = baseElement.Visibility;
		}
		/// <summary>
		/// Type parameters go through ConvertToTypeParameter directly, not Convert, so they land in
		/// the TypeParameters list and not among Children; a missing or empty list adds nothing.
		/// </summary>
		private void ConvertTypeParameters(CommonElementWithTypeParameters result, IGenericElement baseElement)
		{
			if (baseElement == null || baseElement.TypeParameters == null || baseElement.TypeParameters.Count == 0)
				return;
			for (int i = 0; i < baseElement.TypeParameters.Count; i++)
			{
				result.TypeParameters.Add(ConvertToTypeParameter(baseElement.TypeParameters[i]));
			}
		}
		private CommonTypeParameter ConvertToTypeParameter(ITypeParameter baseParameter)
		{
			CommonTypeParameter result = new CommonTypeParameter(baseParameter.Name, baseParameter.ElementType);
			ConvertChildren(result, baseParameter.Children);
			// Constraints are converted in order into the parameter's Constraints list, separate
			// from its converted children.
			if (baseParameter.Constraints != null && baseParameter.Constraints.Count > 0)
			{
				for (int i = 0; i < baseParameter.Constraints.Count; i++)
				{
					result.Constraints.Add(ConvertToConstraint(baseParameter.Constraints[i]));
				}
			}
			return result;
		}
		private CommonConstraint ConvertToConstraint(ITypeParameterConstraint baseConstraint)
		{
			CommonConstraint result = new CommonConstraint(baseConstraint.Name, baseConstraint.ElementType);
			ConvertChildren(result, baseConstraint.Children);
			return result;
		}
		/// <summary>
		/// A null source type gives null, so the Type of a field, parameter, method, property or
		/// local stays null when the source has none.
		/// </summary>
		private ITypeReferenceExpression ConvertToTypeReference(ITypeReferenceExpression baseElement)
		{
			if (baseElement == null)
				return null;
			CommonTypeReferenceElement result = new CommonTypeReferenceElement(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			return result;
		}
		/// <summary>
		/// Query identifiers, implicit variables and the two bit-field kinds become a variable
		/// declaration statement whose Type is taken from the source's IHasType.
		/// </summary>
		private IElement ConvertToLocalDeclaration(IElement baseElement)
		{
			CommonVariableDeclarationStatement result = new CommonVariableDeclarationStatement(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
			return result;
		}
		/// <summary>
		/// Shared by Convert and ConvertParameters, so a parameter found among children and one
		/// found in a parameter list are built the same way.
		/// </summary>
		private CommonParameter ConverToParameter(IParameterElement baseElement)
		{
			CommonParameter result = new CommonParameter(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			result.Type = ConvertToTypeReference(baseElement.Type);
			return result;
		}
		private IElement ConvertToField(IElement baseElement)
		{
			CommonField result = new CommonField(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			ConvertVisibility(result, baseElement as IMemberElement);
			result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
			return result;
		}
		private IElement ConvertToVisibilityElement(IElement baseElement)
		{
			CommonVisibilityElement result = new CommonVisibilityElement(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			ConvertVisibility(result, baseElement as IMemberElement);
			return result;
		}
		/// <summary>
		/// Parameters are handed over through IParameterSetter.AddParameter in source order; a null
		/// or empty collection adds none.
		/// </summary>
		private void ConvertParameters(IParameterSetter result, IParameterElementCollection parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return;
			for (int i = 0; i < parameters.Count; i++)
			{
				result.AddParameter(ConverToParameter(parameters[i]));
			}
		}
		private IElement ConvertToAnonymousMethod(IElement baseElement)
		{
			CommonAnonymousMethod result = new CommonAnonymousMethod(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			ConvertParameters(result, (baseElement as IWithParameters).Parameters);
			return result;
		}
		/// <summary>
		/// Methods, prototypes and delegates get the fullest copy: children, visibility,
		/// parameters, type reference and type parameters, in that order.
		/// </summary>
		private IElement ConvertToMethod(IElement baseElement)
		{
			CommonMethod result = new CommonMethod(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			ConvertVisibility(result, baseElement as IMemberElement);
			ConvertParameters(result, (baseElement as IWithParameters).Parameters);
			result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
			ConvertTypeParameters(result, baseElement as IGenericElement);
			return result;
		}
		/// <summary>
		/// Events and properties get children, visibility, parameters and a type reference, but
		/// unlike methods no type parameters.
		/// </summary>
		private IElement ConvertToProperty(IElement baseElement)
		{
			CommonMemberWithParameters result = new CommonMemberWithParameters(baseElement.Name, baseElement.ElementType);
			ConvertChildren(result, baseElement.Children);
			ConvertVisibility(result, baseElement as IMemberElement);
			ConvertParameters(result, (baseElement as IWithParameters).Parameters);
			result.Type = ConvertToTypeReference((baseElement as IHasType).Type);
			return result;
		}
	}
}
