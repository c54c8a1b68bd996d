namespace RalsaBex
{
	using DevExpress.SolriNex.StructuralParser;
	/// <summary>
	/// Factory overrides make the shared parser build VB-specific elements for these kinds wherever
	/// it asks the factory.
	/// </summary>
	public class VBElementFactoryBase : ElementFactoryBase
	{
		//overriden methods
		public override Attribute NewAttribute()
		{
			// The name is qualified so that the VB Attribute is built, not the structural parser's
			// one, since only that namespace is imported.
			return new RalsaBex.Basic.Attribute();
		}
		public override AttributeSection NewAttributeSection()
		{
			return new RalsaBex.Basic.AttributeSection();
		}
		public override MethodCall NewMethodCall()
		{
			return new RalsaBex.Basic.MethodCall();
		}
		public override Param NewParam()
		{
			return new RalsaBex.Basic.Param();
		}
		public override CaseClause NewCaseClause()
		{
			return new RalsaBex.Basic.CaseClause();
		}
	}
	public class VB71ElementFactory : VBElementFactoryBase
	{
	}
}
