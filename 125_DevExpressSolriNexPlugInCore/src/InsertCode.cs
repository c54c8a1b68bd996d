namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// Where new code goes: where the user picks it with the target picker, right before or after
	/// the target (or the member), or at once with no picker (Atomic). The options pages store
	/// AboveSourceMethod and BelowSourceMethod; SourceUtils.GetInsertCodeOption gives the picker's value.
	/// </summary>
	public enum InsertCode
	{
		UsePicker,
		BeforeTarget,
		AfterTarget,
		BeforeMember,
		AfterMember,
		Atomic,
		AboveSourceMethod,
		BelowSourceMethod,
		/// <summary>The user picks where the new method goes, from the start element.</summary>
		NewMethodCreationPoint
	}
}
