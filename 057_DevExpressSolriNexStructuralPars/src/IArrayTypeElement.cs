namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An array type: its element type and its number of dimensions.
	/// </summary>
	public interface IArrayTypeElement : ITypeElement
	{
		ITypeElement BaseType { get; }
		int Rank { get; }
	}
}
