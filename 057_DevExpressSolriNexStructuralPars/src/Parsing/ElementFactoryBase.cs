namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Makes the elements that elements create while they read themselves; a language's factory
	/// hands out its own kinds of them (ParserBase.ElementFactory).
	/// </summary>
	public class ElementFactoryBase
	{
		public virtual ConstructorInitializer NewConstructorInitializer()
		{
			return new ConstructorInitializer();
		}
		public virtual Param NewParam()
		{
			return new Param();
		}
		public virtual Attribute NewAttribute()
		{
			return new Attribute();
		}
		public virtual AttributeSection NewAttributeSection()
		{
			return new AttributeSection();
		}
		public virtual MethodCall NewMethodCall()
		{
			return new MethodCall();
		}
		public virtual CaseClause NewCaseClause()
		{
			return new CaseClause();
		}
	}
}
