namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The answer to a context: No or Yes, or Unavailable when it cannot be told. False and True,
	/// Satisfied and Available name the same answers.
	/// </summary>
	public enum ContextResult
	{
		No,
		Yes,
		Unavailable,
		False = No,
		True = Yes,
		Satisfied = Yes,
		Available = Yes
	}
}
