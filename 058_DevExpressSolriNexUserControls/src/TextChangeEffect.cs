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
		Dissolve,
    /// <summary>
    /// No effect (as None).
    /// </summary>
		Off,
    /// <summary>
    /// The new text fades in over the old one.
    /// </summary>
		Fade,
    /// <summary>
    /// The new text fades in from the background.
    /// </summary>
		FadeIn
	}
}
