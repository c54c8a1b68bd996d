namespace Refactor_ExtraConditionals
{
	/// <summary>
	/// How far a conditional is split: the whole condition into all its parts, or only the
	/// operator at the caret.
	/// </summary>
	public enum BreakConditionalType
	{
		BreakEverything,
		BreakCurrentOnly
	}
}
