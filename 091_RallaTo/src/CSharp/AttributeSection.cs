/*
 * C# attribute section element with base parsing only; Clone makes a new AttributeSection and
 * copies this one's data into it, so copies keep this type.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed AttributeSection element for C-like languages.
	/// </summary>
	public class AttributeSection : DevExpress.SolriNex.StructuralParser.AttributeSection
	{		
		public AttributeSection()
			: base()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AttributeSection result = new AttributeSection();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
