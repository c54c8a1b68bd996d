namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The .NET language of a project, a page or a script block; Unknown when it is not found out
	/// yet, None where there is no code.
	/// </summary>
	public enum DotNetLanguageType
	{
		Unknown,
		None,
		CSharp,
		VB,
		Cpp,
		JSharp,
		JavaScript
	}
}
