namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The type of an anonymous object creation expression (new { A = 1 }).
	/// </summary>
	public interface IAnonymousTypeElement : ITypeElement
	{
	}
}
