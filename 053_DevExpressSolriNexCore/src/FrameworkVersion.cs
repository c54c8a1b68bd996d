namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The .NET Framework version that the IDE targets (CodeModelServices.GetFrameworkVersion).
	/// </summary>
	public enum FrameworkVersion
	{
		Default,
		net10,
		net11,
		net20,
		net35
	}
}
