namespace Refactor_InlineResult
{
	/// <summary>
	/// What Inline Result does with the result variable's declaration: leaves it, deletes it, inlines
	/// its initializer into the return, or both.
	/// </summary>
	public enum DeclarationOperation
	{
		None,
		Delete,
		Inline,
		InlineDelete
	}
}
