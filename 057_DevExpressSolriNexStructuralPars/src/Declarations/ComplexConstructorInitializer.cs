using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The list of C++ member initializers a constructor starts with (: a(1), b(2)): each
	/// initializer is a detail node.
	/// </summary>
	[Serializable]
	public class ComplexConstructorInitializer : ConstructorInitializer
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ComplexConstructorInitializer result = new ComplexConstructorInitializer();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ComplexConstructorInitializer; }
		}
	}
}
