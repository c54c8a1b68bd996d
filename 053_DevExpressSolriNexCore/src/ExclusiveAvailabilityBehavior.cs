namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What the Refactor action does when one provider alone is available: apply it at once, or show
	/// the menu first, so its preview can be reviewed before it is applied.
	/// </summary>
	public enum ExclusiveAvailabilityBehavior
	{
		ApplyProvider,
		FirstToFirst,
		AlwaysRun = ApplyProvider
	}

	public delegate void DefaultHandler();
}
