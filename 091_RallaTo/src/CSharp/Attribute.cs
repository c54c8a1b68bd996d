/*
 * C# attribute element that adds nothing to base parsing; Clone makes a new Attribute and copies
 * this one's data into it, so copies keep this concrete type.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed Attribute element for C-like languages.
	/// </summary>
	public class Attribute : DevExpress.SolriNex.StructuralParser.Attribute
	{		
		public Attribute()
			: base()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Attribute result = new Attribute();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
