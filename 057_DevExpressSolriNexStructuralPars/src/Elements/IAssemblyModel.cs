namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The code model of a referenced assembly: the elements read from its metadata.
	/// </summary>
	public interface IAssemblyModel : IElement
	{
	}
}
