namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Resolves references of the code model to their declarations and types.
	/// </summary>
	public interface ISourceTreeResolver
	{
		IElement Resolve(IXmlNode node);
	}
}
