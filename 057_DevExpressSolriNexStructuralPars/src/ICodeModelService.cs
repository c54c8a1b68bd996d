namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The host's code model (the IDE's view of a project's code elements), as the core registers
	/// it with ParserServices.
	/// </summary>
	public interface ICodeModelService
	{
	}
}
