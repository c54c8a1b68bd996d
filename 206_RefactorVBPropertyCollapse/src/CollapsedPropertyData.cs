using DevExpress.SolriNex.StructuralParser;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// What a painted summary tile stands for: the hidden region, the field it starts with and the property after it.
	/// </summary>
	public class CollapsedPropertyData
	{
		readonly IVsHiddenRegion _Region;
		readonly LanguageElement _Field;
		readonly Property _Property;

		public CollapsedPropertyData(IVsHiddenRegion region, LanguageElement field, Property property)
		{
			_Region = region;
			_Field = field;
			_Property = property;
		}
		public IVsHiddenRegion Region { get { return _Region; } }
		public LanguageElement Field { get { return _Field; } }
		public Property Property { get { return _Property; } }
	}
}
