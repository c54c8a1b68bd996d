namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Represents an object that stores string constants.
	/// </summary>
	public interface ITextStrings
	{
		/// <summary>
		/// String constants held by this object.
		/// </summary>
		TextStringCollection TextStrings { get; }
	}
}
