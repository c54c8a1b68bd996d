namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Text change visual effect.
	/// </summary>
	public enum TextChangeEffect {
    /// <summary>
    /// No effect.
    /// </summary>
		None,
    /// <summary>
    /// Old text is dissolved/faded then new text fades in.
    /// </summary>
		Dissolve
	}
}
