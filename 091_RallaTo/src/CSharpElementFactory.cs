using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Makes the C# kinds of the elements that elements create as they read themselves.
	/// </summary>
	public class CSharpElementFactory : ElementFactoryBase
	{
		public override ConstructorInitializer NewConstructorInitializer()
		{
			return new RallaTo.CSharp.ConstructorInitializer();
		}
		public override Param NewParam()
		{
			return new RallaTo.CSharp.Param();
		}
	}
}
