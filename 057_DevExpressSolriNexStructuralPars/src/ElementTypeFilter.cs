using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Selects the elements of the given kinds: of one of the element types (Type: any type
	/// declaration), or instances of one of the classes or interfaces.
	/// </summary>
	public class ElementTypeFilter : ElementFilterBase
	{
		readonly LanguageElementType[] _ElementTypes;
		readonly Type[] _Types;

		public ElementTypeFilter(params LanguageElementType[] elementTypes)
		{
			_ElementTypes = elementTypes == null ? new LanguageElementType[0] : elementTypes;
			_Types = new Type[0];
		}
		public ElementTypeFilter(params Type[] types)
		{
			_ElementTypes = new LanguageElementType[0];
			_Types = types == null ? new Type[0] : types;
		}
		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			foreach (LanguageElementType elementType in _ElementTypes)
				if (element.ElementType == elementType || elementType == LanguageElementType.Type && element is ITypeElement)
					return true;
			foreach (Type type in _Types)
				if (type != null && type.IsInstanceOfType(element))
					return true;
			return false;
		}
	}
}
