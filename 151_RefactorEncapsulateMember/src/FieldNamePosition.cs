namespace Refactor_EncapsulateMember
{
	/// <summary>
	/// Where the name taken from the field stands in a new member's name: before or after the
	/// encapsulated member's name.
	/// </summary>
	public enum FieldNamePosition
	{
		Before,
		After
	}
}
