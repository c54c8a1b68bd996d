namespace ElmeLix
{
	/// <summary>
	/// What a check of the active links found: whether the set of active link lists changed since
	/// the last check.
	/// </summary>
	public enum CheckActiveResult
	{
		ActiveStateNotChanged,
		ActiveStateChanged
	}
}
