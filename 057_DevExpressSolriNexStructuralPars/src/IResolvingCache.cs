namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The results the resolver keeps for a solution, so that an element is resolved once.
	/// </summary>
	public interface IResolvingCache
	{
	}
}
