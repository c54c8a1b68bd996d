namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// How fast a shortcuts hint slides into view: None and Zero show it at once, Auto takes the
	/// speed from the hint settings.
	/// </summary>
	public enum AnimationSpeed
	{
		Auto,
		None,
		Zero,
		Slow,
		Medium,
		Normal,
		Fast,
		SuperFast
	}
}
