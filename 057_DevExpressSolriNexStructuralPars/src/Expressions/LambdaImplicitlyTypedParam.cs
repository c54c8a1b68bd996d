using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lambda's parameter written without a type ("x" of "x => x * 2"); the type comes from
	/// the delegate the lambda converts to.
	/// </summary>
	[Serializable]
	public class LambdaImplicitlyTypedParam : Param, ILambdaImplicitlyTypedParam
	{
		public LambdaImplicitlyTypedParam()
		{
		}
		public LambdaImplicitlyTypedParam(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			LambdaImplicitlyTypedParam result = new LambdaImplicitlyTypedParam();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LambdaImplicitlyTypedParam; }
		}
	}
}
