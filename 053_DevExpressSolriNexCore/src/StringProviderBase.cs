namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A provider of a string that a template or expansion names (?Name(parameters)?), with the
	/// parameters it takes.
	/// </summary>
	public abstract class StringProviderBase : ProviderBase
	{
		public abstract ParameterCollection Parameters { get; }
	}
}
