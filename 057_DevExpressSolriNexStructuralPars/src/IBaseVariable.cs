namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A variable of any kind: a field, a local, a parameter.
	/// </summary>
	public interface IBaseVariable : IElement
	{
	}
}
