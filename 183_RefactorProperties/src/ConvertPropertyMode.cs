namespace Refactor_Properties
{
	/// <summary>
	/// Which properties Convert to Auto-implemented Property converts: the active one, or every
	/// convertible property of its type.
	/// </summary>
	public enum ConvertPropertyMode
	{
		Single,
		Multiple
	}
}
