namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A declaration that is given its value where it is declared (int i = 0; Dim i As New T()):
	/// the expression of that value, and whether it is the short form that declares the type by
	/// creating it (As New).
	/// </summary>
	public interface InitializedValue
	{
		Expression Expression { get; set; }
		bool IsShortInitialize { get; }
	}
}
