namespace CR_MemberOrg
{
	/// <summary>
	/// Chooses how a filter surrounds its output. Nothing is emitted when the filter produced no
	/// text.
	/// </summary>
	public enum WrapperMode
	{
		/// <summary>
		/// No Wrapping
		/// </summary>
		None,
		/// <summary>
		/// Puts a comment before wrapped lines
		/// </summary>
		Comment,
		/// <summary>
		/// Puts a region around wrapped lines
		/// </summary>
		Region
	}
}
