using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The statements of code embedded in a page, standing among statements as the body of the
	/// method they are compiled into; its statements are its nodes.
	/// </summary>
	[Serializable]
	public class NestedMethod : ParentingStatement
	{
		public NestedMethod()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			NestedMethod result = new NestedMethod();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.NestedMethod; }
		}
	}
}
