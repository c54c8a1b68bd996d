namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What the host shows when it starts (its Environment, Startup options page).
	/// </summary>
	public enum AtStartUpValue
	{
		/// <summary>
		/// The host does not tell.
		/// </summary>
		Unknown = -1,
		ShowStartPage = 0
	}
}
