namespace Refactor_PropertyToMethod
{
	/// <summary>
	/// Where the new methods go: before or after the source property, or where the target picker
	/// puts them. The options page names the same three places Beginning, End and UserPick.
	/// </summary>
	public enum MemberPosition
	{
		InFrontOfSourceProperty,
		AfterSourceProperty,
		AtCursor,
		Beginning = InFrontOfSourceProperty,
		End = AfterSourceProperty,
		UserPick = AtCursor
	}
}
