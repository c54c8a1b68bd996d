namespace DevExpress.SolriNex.StructuralParser
{
	public partial interface IAssemblyModel
	{
		/// <summary>
		/// The reference the model was read for.
		/// </summary>
		AssemblyReference Assembly { get; }
	}
}
