namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Speed of the animating control.
	/// </summary>
	public enum AnimationSpeed {
    /// <summary>
    /// Slow speed.
    /// </summary>
		Slow,
    /// <summary>
    /// Fast speed.
    /// </summary>
		Fast
	}
}
